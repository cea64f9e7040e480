using System.IO;
using System.Linq;
using System.Web.Mvc;
using BulletOnRails4NET.Models;
using BulletOnRailsControllers.Controllers;
using Suteki.Common.Repositories;

namespace BulletOnRails4NET.Controllers
{
    /// <summary>
    /// Example scaffold: the clubs, with the screen that enrols clubbers in a club.
    /// </summary>
    public class ClubController : ScaffoldController<Club>
    {
        private static IRepository<Clubber> ClubbersRepository()
        {
            return (IRepository<Clubber>)RepositoryFactory.GetInstance().GetRepository("Clubber");
        }

        /// <summary>
        /// The clubs to pick from and, for the club picked (id), its clubbers and those who can enrol.
        /// </summary>
        public ActionResult AssignClubbers(int? id)
        {
            var club = id.HasValue ? _db.GetById(id.Value) : null;
            var clubbers = ClubbersRepository().GetAll().ToList();
            var enrolled_already = clubbers.Where(c => club != null && c.ClubId == club.ClubId).ToList();
            return View("Enrollment", new EnrollmentViewModel(_db.GetAll().ToList(), clubbers.Except(enrolled_already), club, enrolled_already, "Clubbers"));
        }

        /// <summary>
        /// Enrols each clubber ticked add_(id) in the club, and takes out each ticked remove_(id).
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult AssignClubbers(int id, FormCollection formValues)
        {
            var clubbers = ClubbersRepository();
            foreach (var clubber in clubbers.GetAll())
            {
                if (formValues[EnrollmentViewModel.AddFieldPrefix + clubber.ClubberId] != null)
                    clubber.ClubId = id;
                else if (formValues[EnrollmentViewModel.RemoveFieldPrefix + clubber.ClubberId] != null)
                    clubber.ClubId = null;
            }
            clubbers.SubmitChanges();
            return AssignClubbers((int?)id);
        }

        /// <summary>
        /// Example of RenderToFileHelper: renders the Details view of a club to a string,
        /// writes it to App_Data/Club(id).html and answers with it.
        /// </summary>
        public ActionResult DetailsToFile(int id)
        {
            var club = _db.GetById(id);
            if (club == null)
                return View("NotFound");
            var html = RenderToFileHelper.RenderViewToString(this.ControllerContext, "~/Views/Shared/Details.aspx", null,
                new ViewDataDictionary(new CrudViewModel(club, this.GetDisplayableModelProperties())), this.TempData);
            Directory.CreateDirectory(Server.MapPath("~/App_Data"));
            System.IO.File.WriteAllText(Server.MapPath("~/App_Data/Club" + id + ".html"), html);
            return Content(html);
        }
    }
}
