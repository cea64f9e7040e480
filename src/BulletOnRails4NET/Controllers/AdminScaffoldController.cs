/*
 * Restricts the generic scaffolding controller to users in the admin role. Each override adds an
 * Authorize attribute for that role and then calls the same action on ScaffoldController. Grid
 * listing, grid data, association values, details and every create, edit and delete endpoint
 * therefore behave as in the base once the check passes. POST-only overrides declare AcceptVerbs
 * themselves, and EditMultiple gains a POST restriction that the base action does not carry.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;

namespace BulletOnRails4NET.Controllers
{
    public class AdminScaffoldController<CModelType> : ScaffoldController<CModelType>
        where CModelType : Models.CrudModel
    {

        /// <summary>
        /// Leaves the base to fetch the repository for CModelType by its type name from the
        /// repository factory.
        /// </summary>
        public AdminScaffoldController() : base() { }

        /// <summary>
        /// Hands a ready repository to the base instead of using the factory lookup.
        /// </summary>
        public AdminScaffoldController(string model_name, Suteki.Common.Repositories.IRepository<CModelType> repository) : base(model_name, repository) { }

        #region Grid methods

        /// <summary>
        /// Index and GetGridMetaData are not overridden here, so they run as inherited from the
        /// base.
        /// </summary>
        [Authorize(Roles = "admin")]
        public override ActionResult List()
        {
            return base.List();
        }

        [Authorize(Roles = "admin")]
        public override ActionResult GetAssociationsPossibleValues()
        {
            return base.GetAssociationsPossibleValues();
        }

        [Authorize(Roles = "admin")]
        public override ActionResult GetGridData()
        {
            return base.GetGridData();
        }

        #endregion Grid methods
        #region CRUD methods

        [Authorize(Roles = "admin")]
        public override ActionResult Details(int id)
        {
            return base.Details(id);
        }


        [Authorize(Roles = "admin")]
        public override ActionResult Create()
        {
            return base.Create();
        }

        [AcceptVerbs(HttpVerbs.Post)]
        [Authorize(Roles = "admin")]
        public override ActionResult Create(FormCollection formValues)
        {
            return base.Create(formValues);
        }
                
        [Authorize(Roles = "admin")]
        public override JsonResult Edit(int id)
        {            
            return base.Edit(id);
        }

        [AcceptVerbs(HttpVerbs.Post)]
        [Authorize(Roles = "admin")]
        public override JsonResult Edit(int id, FormCollection formValues)
        {
            return base.Edit(id, formValues);
        }

        [AcceptVerbs(HttpVerbs.Post)]
        [Authorize(Roles = "admin")]
        public override ActionResult EditMultiple(FormCollection formValues)
        {
            return base.EditMultiple(formValues);
        }

        [Authorize(Roles = "admin")]
        [AcceptVerbs(HttpVerbs.Post)]
        public override ActionResult Delete()
        {
            return base.Delete();
        }

        #endregion CRUD methods
    }
}
