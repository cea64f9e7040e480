/*
 * Checks the admin-only Clubber scaffold over HTTP. Callers without the right credentials get a
 * 401 and a Basic challenge, and change no data. The tests also check that association values list
 * the clubs by name, and that the Create form renders each column kind and saves into the club
 * chosen.
 */
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace BulletOnRails4NET.Tests
{
    public class AdminScaffoldTests
    {
        private readonly App _admin = new App("admin", "admin-password");

        [Fact]
        public void RefusesAnyoneWhoIsNotAdmin()
        {
            // The record count is read as admin before the refused calls and compared after them.
            // Equal counts show that no refused Create saved anything.
            var records = _admin.GetJson("Clubber/GetGridData?page=1")["records"];
            // Three callers: one with no credentials, another user, and the admin name with a
            // wrong password.
            foreach (var app in new[] { new App(), new App("member", "member-password"), new App("admin", "wrong") })
            {
                var refused = app.Get("Clubber/List");
                Assert.Equal(HttpStatusCode.Unauthorized, refused.StatusCode);
                // Only the scheme word is compared, not the realm that follows it.
                Assert.Equal("Basic", refused.Headers.WwwAuthenticate.ToString().Split(' ')[0]);
                Assert.Equal(HttpStatusCode.Unauthorized, app.Post("Clubber/Create", "Name", App.UniqueName()).StatusCode);
            }
            Assert.Equal(records, _admin.GetJson("Clubber/GetGridData?page=1")["records"]);
        }

        [Fact]
        public void AssociationValuesListTheClubs()
        {
            var name = App.UniqueName();
            var id = _admin.Create("Club", name);
            // The ClubId entry holds ID/Label pairs, and the label is the club's ToString, which
            // is its name.
            var clubs = _admin.GetJson("Clubber/GetAssociationsPossibleValues")["ClubId"];
            Assert.Contains(clubs, (System.Predicate<dynamic>)(pair => pair["ID"] == id && pair["Label"] == name));
        }

        /// <summary>
        /// The Create form is cached for a day once shown, so this is the one test that shows it,
        /// with a club created before.
        /// </summary>
        [Fact]
        public void CreateFormHasAFieldForEachKindOfColumnAndCreatesInTheClubSelected()
        {
            var club_name = App.UniqueName();
            // The markup in the name checks that the option label comes out HTML-encoded.
            _admin.Create("Club", "<b>" + club_name + "</b>");
            var form = App.Text(_admin.Get("Clubber/Create"));
            Assert.Contains(" >&lt;b&gt;" + club_name + "&lt;/b&gt;</option>", form);
            Assert.Contains("<input id=\"Name\" name=\"Name\" type=\"text\"", form);
            Assert.Matches("<select id=\"Gender\" name=\"Gender\"><option>M</option>\\s*<option>F</option>", form);
            Assert.Contains("<input id=\"Password\" name=\"Password\" type=\"password\"", form);
            Assert.Contains("<textarea cols=\"20\" id=\"Notes\" name=\"Notes\"", form);
            Assert.Contains("<select id=\"ClubId\" name=\"ClubId\">", form);
            // ClubberId is database-generated, so the form must not offer a field for it.
            Assert.DoesNotContain("ClubberId", form);
            // Takes the value of the first option that carries a value attribute. That is some
            // club, not necessarily the one created above.
            var option_value = Regex.Match(form, "<option value=\"([^\"]*)\" >").Groups[1].Value;
            var name = App.UniqueName();
            var created = _admin.Post("Clubber/Create", "Name", name, "Gender", "F", "Password", "secret", "Notes", "n", "ClubId", option_value);
            Assert.Equal(HttpStatusCode.Redirect, created.StatusCode);
            var newest = _admin.GetJson("Clubber/GetGridData?page=1&sidx=ClubberId&sord=desc")["rows"][0]["cell"];
            // Skip(1) drops the ClubberId cell. The ClubId cell is compared with the trimmed
            // option value because the value is trimmed before it is converted to int.
            Assert.Equal(new object[] { name, "F", "secret", "n", option_value.Trim() }, ((object[])newest).Skip(1));
        }
    }
}
