using System;
using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.Reflection;
using System.Text.RegularExpressions;

namespace BulletOnRails4NET.Models
{
    public class RuleViolation
    {
        public string ErrorMessage { get; private set; }
        public string PropertyName { get; private set; }

        public RuleViolation(string error_message)
        {
            this.ErrorMessage = error_message;
        }

        public RuleViolation(string error_message, string property_name)
        {
            this.ErrorMessage = error_message;
            this.PropertyName = property_name;
        }

        /// <summary>
        /// Tries to set the mapped property pi of obj from a form value, and returns what the database would refuse:
        /// a blank required column, a string longer than its DbType allows, or a value of another type.
        /// Database-generated columns are never set from a form. The value is set only with set_value and no violation.
        /// </summary>
        public static List<RuleViolation> CheckBasicDBCobnstraints(Object obj, PropertyInfo pi, ColumnAttribute ca, string value, bool set_value)
        {
            var violations = new List<RuleViolation>();
            if (ca.IsDbGenerated)
                return violations;
            var field_name = StringUtils.HumanizeString(pi.Name);
            var value_type = Nullable.GetUnderlyingType(pi.PropertyType) ?? pi.PropertyType;
            object converted_value = null;
            var max_length = Regex.Match(ca.DbType ?? "", @"Char\((\d+)\)");

            if (StringUtils.IsBlank(value))
            {
                if (!ca.CanBeNull)
                    violations.Add(new RuleViolation(field_name + " is required.", pi.Name));
            }
            else if (value_type == typeof(string))
            {
                if (max_length.Success && value.Length > int.Parse(max_length.Groups[1].Value))
                    violations.Add(new RuleViolation(field_name + " can't be longer than " + max_length.Groups[1].Value + " characters.", pi.Name));
                converted_value = value;
            }
            else
            {
                try
                {
                    converted_value = Convert.ChangeType(value.Trim(), value_type);
                }
                catch (Exception exception) when (exception is FormatException || exception is OverflowException)
                {
                    violations.Add(new RuleViolation(field_name + " is not a valid " + value_type.Name + ".", pi.Name));
                }
            }

            if (set_value && violations.Count == 0)
                pi.SetValue(obj, converted_value, null);
            return violations;
        }
    }

    public class RuleViolationException : Exception
    {
        public IEnumerable<RuleViolation> RulesViolations { get; private set; }

        public RuleViolationException(string message, IEnumerable<RuleViolation> rules_violations) : base(message)
        {
            this.RulesViolations = rules_violations;
        }
    }
}
