/*
 * Extension methods that copy model rule violations into MVC model state, so views show each error
 * next to the property it names.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using BulletOnRails4NET.Models;
using System.ComponentModel.DataAnnotations;

namespace BulletOnRails4NET.Controllers
{
	/* GENERAL CONTROLLER HELPERS */
    public static class ControllerHelpers
    {
        public static void AddRuleViolations(this ModelStateDictionary modelState, IEnumerable<RuleViolation> errors)
        {
            foreach (var issue in errors)
            {
                modelState.AddModelError(issue.PropertyName, issue.ErrorMessage);
            }
        }

        /// <summary>
        /// Besides the error, stores the posted value under the same key, so a re-rendered form
        /// shows what the user typed instead of the model's value.
        /// </summary>
        public static void AddRuleViolations(this ModelStateDictionary modelState, IEnumerable<RuleViolation> errors, FormCollection formValues)
        {
            foreach (var issue in errors)
            {
                modelState.AddModelError(issue.PropertyName, issue.ErrorMessage);
                modelState.SetModelValue(issue.PropertyName, formValues.GetValue(issue.PropertyName));
            }
        }
    }
}
