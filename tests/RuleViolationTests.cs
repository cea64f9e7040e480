/*
 * Unit-tests RuleViolation.CheckBasicDBCobnstraints against Clubber's mapped columns, and
 * StringUtils.HumanizeString. Each test checks both the violations returned and whether the
 * property was changed, since the value is written only when no violation is found.
 */
using System.Data.Linq.Mapping;
using BulletOnRails4NET.Models;
using Xunit;

namespace BulletOnRails4NET.Tests
{
    public class RuleViolationTests
    {
        /// <summary>
        /// Reads the property's ColumnAttribute by reflection, as the scaffold does. set_value
        /// defaults to true.
        /// </summary>
        private static System.Collections.Generic.List<RuleViolation> Check(Clubber clubber, string property, string value, bool set_value = true)
        {
            var pi = typeof(Clubber).GetProperty(property);
            var ca = (ColumnAttribute)pi.GetCustomAttributes(typeof(ColumnAttribute), true)[0];
            return RuleViolation.CheckBasicDBCobnstraints(clubber, pi, ca, value, set_value);
        }

        [Fact]
        public void BlankIsRequiredOnlyWhereTheColumnCanNotBeNull()
        {
            var clubber = new Clubber { Name = "Ann", ClubId = 3 };
            // Whitespace counts as blank, and Name is NOT NULL, so exactly one violation results.
            // The old name is kept.
            var violation = Assert.Single(Check(clubber, "Name", "  "));
            Assert.Equal("Name", violation.PropertyName);
            Assert.Equal("Ann", clubber.Name);
            // ClubId can be null, so a blank gives no violation and the null converted value is
            // written, replacing 3.
            Assert.Empty(Check(clubber, "ClubId", ""));
            Assert.Null(clubber.ClubId);
        }

        [Fact]
        public void StringLongerThanItsDbTypeIsRefused()
        {
            var clubber = new Clubber();
            // Two characters exceed NChar(1), so Gender stays null.
            Assert.Equal("Gender", Assert.Single(Check(clubber, "Gender", "MF")).PropertyName);
            Assert.Null(clubber.Gender);
            Assert.Empty(Check(clubber, "Gender", "F"));
            Assert.Equal("F", clubber.Gender);
        }

        [Fact]
        public void ValueOfAnotherTypeIsRefusedAndSurroundingWhiteSpaceIsAllowed()
        {
            var clubber = new Clubber();
            var violation = Assert.Single(Check(clubber, "ClubId", "abc"));
            Assert.Equal("ClubId", violation.PropertyName);
            Assert.Contains("Club Id", violation.ErrorMessage);
            // The value is trimmed before Convert.ChangeType converts it to int, the underlying
            // type of int?, so "\r\n7 " becomes 7.
            Assert.Empty(Check(clubber, "ClubId", "\r\n7 "));
            Assert.Equal(7, clubber.ClubId);
        }

        [Fact]
        public void DatabaseGeneratedKeyIsLeftAlone()
        {
            var clubber = new Clubber { ClubberId = 4 };
            // IsDbGenerated makes the method return an empty list before any check, so ClubberId
            // keeps 4.
            Assert.Empty(Check(clubber, "ClubberId", "9"));
            Assert.Equal(4, clubber.ClubberId);
        }

        [Fact]
        public void CheckingWithoutSettingChangesNothing()
        {
            var clubber = new Clubber { Name = "Ann" };
            // A valid value with set_value false yields no violations and leaves Name as it was.
            Assert.Empty(Check(clubber, "Name", "Bob", false));
            Assert.Equal("Ann", clubber.Name);
        }

        [Fact]
        public void HumanizeStringSplitsWords()
        {
            Assert.Equal("Clubber Id", StringUtils.HumanizeString("ClubberId"));
            Assert.Equal("Name", StringUtils.HumanizeString("Name"));
        }
    }
}
