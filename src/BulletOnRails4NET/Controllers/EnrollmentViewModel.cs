/*
 * View model for assigning enrollable records to an owner. It holds the owners, the candidates,
 * the records already enrolled and the chosen owner, and derives a selection flag and an action
 * name from the constructor arguments.
 */
using System.Collections.Generic;
using System.Web;
using BulletOnRails4NET.Models;

namespace BulletOnRails4NET.Controllers
{
    public class EnrollmentViewModel
    {
        public const string RemoveFieldPrefix = "remove_";
        public const string AddFieldPrefix = "add_";
        public string EnrollmentType { get; set; }
        public IEnumerable<CrudModel> AllOwners { get; set; }
        public IEnumerable<CrudModel> AllCanEnroll { get; set; }
        public IEnumerable<CrudModel> EnrolledAlready { get; set; }
        public CrudModel OwnerSelected { get; set; }
        public bool OwnerHasBeenSelected { get; set; }
        public string ActionName { get; set; }

        public EnrollmentViewModel(
            IEnumerable<CrudModel> all_owners, 
            IEnumerable<CrudModel> all_can_enroll, 
            CrudModel owner_selected, 
            IEnumerable<CrudModel> enrolled_already, 
            string enrollment_type)
        {
            this.AllOwners = all_owners;
            this.AllCanEnroll = all_can_enroll;
            this.OwnerSelected = owner_selected;
            this.EnrolledAlready = enrolled_already;
            this.EnrollmentType = enrollment_type;
            // Lets the view branch on whether an owner was passed, without a null test of its own.
            this.OwnerHasBeenSelected = ! (OwnerSelected == null);
            // For an enrollment type of "Members", the action name becomes "AssignMembers".
            this.ActionName = "Assign" + EnrollmentType;
        }
        
    }
}
