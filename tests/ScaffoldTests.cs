/*
 * Exercises the generic scaffold actions through the Club controller, anonymously, plus one admin
 * case on Clubber. The tests cover redirects, grid metadata and paging, details, create, single
 * and batch edit, and delete. Each test makes its own uniquely named records and reads back counts
 * or newest rows, so the tests tolerate data that other tests left behind.
 */
using System;
using System.Linq;
using System.Net;
using Xunit;

namespace BulletOnRails4NET.Tests
{
    public class ScaffoldTests
    {
        private readonly App _app = new App();

        private string ClubDetails(int id)
        {
            return App.Text(_app.Get("Club/Details/" + id));
        }

        [Fact]
        public void IndexRedirectsToTheListScreen()
        {
            // Location is read without following it, since App turns off redirects.
            Assert.EndsWith("/Club/List", _app.Get("Club").Headers.Location.ToString());
            var list = App.Text(_app.Get("Club/List"));
            Assert.Contains("/Club/GetGridData", list);
            // The list page configures the grid for five rows per page.
            Assert.Contains("rowNum: 5", list);
        }

        [Fact]
        public void GridMetaDataNamesTheColumns()
        {
            var metadata = _app.GetJson("Club/GetGridMetaData");
            // Column names are humanized property names, so ClubId shows as "Club Id". Each column
            // model is indexed by the raw property name.
            Assert.Equal(new object[] { "Club Id", "Name" }, metadata["column_names"]);
            Assert.Equal("Name", metadata["column_models"][1]["index"]);
        }

        [Fact]
        public void GridDataSortsDescendingAndPages()
        {
            // Six clubs guarantee at least two pages of five.
            for (var i = 0; i < 6; i++)
                _app.Create("Club", App.UniqueName());
            var first_page = _app.GetJson("Club/GetGridData?page=1&rows=5&sidx=Name&sord=desc");
            var names = ((object[])first_page["rows"]).Select(row => (string)((dynamic)row)["cell"][1]).ToList();
            // The page must already be in ordinal descending order by Name.
            Assert.Equal(names.OrderByDescending(n => n, StringComparer.Ordinal), names);
            var second_page = _app.GetJson("Club/GetGridData?page=2&rows=5&sidx=Name&sord=desc");
            int records = second_page["records"];
            Assert.Equal(2, second_page["page"]);
            // For example, 12 records give total Ceiling(12 / 5.0) = 3, and page 2 holds Min(5, 12
            // - 5) = 5 rows.
            Assert.Equal((int)Math.Ceiling(records / 5.0), second_page["total"]);
            Assert.Equal(Math.Min(5, records - 5), second_page["rows"].Length);
        }

        [Fact]
        public void DetailsShowTheRecordOrNotFound()
        {
            var name = App.UniqueName();
            Assert.Contains("Name:" + name, ClubDetails(_app.Create("Club", name)));
            // The id 999999 is taken to be absent.
            Assert.Contains("Not Found", ClubDetails(999999));
        }

        [Fact]
        public void CreateSavesOrShowsTheErrorsAndSavesNothing()
        {
            var records = _app.GetJson("Club/GetGridData?page=1")["records"];
            _app.Create("Club", App.UniqueName());
            var refused = App.Text(_app.Post("Club/Create", "Name", " "));
            Assert.Contains("Name is required.", refused);
            Assert.Contains("<form", refused);
            // Exactly one more record than before: the valid create saved, and the blank one saved
            // nothing.
            Assert.Equal(records + 1, _app.GetJson("Club/GetGridData?page=1")["records"]);
        }

        [Fact]
        public void EditCheckFindsTheRecord()
        {
            var id = _app.Create("Club", App.UniqueName());
            // A GET on Edit only checks that the record exists and answers a status.
            Assert.Equal("Operation Succesful", _app.GetJson("Club/Edit/" + id)["Status"]);
            Assert.Equal("Not Found", _app.GetJson("Club/Edit/999999")["Status"]);
        }

        [Fact]
        public void EditSavesOrAnswersTheViolationsAndSavesNothing()
        {
            var id = _app.Create("Club", App.UniqueName());
            var new_name = App.UniqueName();
            // Grid-style post: the id comes as a form field with oper=edit rather than in the
            // route.
            Assert.Equal("Operation Succesful", _app.PostJson("Club/Edit", "Name", new_name, "id", id.ToString(), "oper", "edit")["Status"]);
            var refused = _app.PostJson("Club/Edit/" + id, "Name", "");
            Assert.Equal("Error", refused["Status"]);
            Assert.Equal("Name", refused["Data"][0]["PropertyName"]);
            // After the refused blank name, the details still show the name from the first edit.
            Assert.Contains("Name:" + new_name, ClubDetails(id));
            Assert.Equal("Not Found", _app.PostJson("Club/Edit/999999", "Name", "X")["Status"]);
        }

        [Fact]
        public void EditMultipleSetsEachRecordAndReportsUnknownIds()
        {
            var ids = new[] { _app.Create("Club", App.UniqueName()), _app.Create("Club", App.UniqueName()) };
            var new_name = App.UniqueName();
            // The trailing unknown id gets its own entry in Data. Known ids get an empty result
            // list, and the unknown one gets "ID Not Found".
            var results = _app.PostJson("Club/EditMultiple", "ids_to_change", ids[0] + "," + ids[1] + ",999999", "Name", new_name);
            Assert.Equal("Batch Results", results["Status"]);
            Assert.Empty(results["Data"][0]["result"]);
            Assert.Equal("ID Not Found", results["Data"][2]["result"][0]["ErrorMessage"]);
            Assert.All(ids, id => Assert.Contains("Name:" + new_name, ClubDetails(id)));
            var admin = new App("admin", "admin-password");
            var clubber = admin.Create("Clubber", App.UniqueName());
            var refused = admin.PostJson("Clubber/EditMultiple", "ids_to_change", clubber.ToString(), "Name", new_name, "Gender", "MF");
            Assert.Equal("Gender", refused["Data"][0]["result"][0]["PropertyName"]);
            // Gender "MF" is refused, so the valid Name in the same post is not saved either.
            Assert.DoesNotContain("Name:" + new_name, App.Text(admin.Get("Clubber/Details/" + clubber)));
        }

        [Fact]
        public void DeleteRemovesTheRecordsOrNothingWhenOneIsUnknown()
        {
            var ids = new[] { _app.Create("Club", App.UniqueName()), _app.Create("Club", App.UniqueName()) };
            // One unknown id in the list, or a non-numeric id, answers Not Found and deletes
            // nothing, as the next line checks.
            Assert.Equal("Not Found", _app.PostJson("Club/Delete", "id", ids[0] + ",999999")["Status"]);
            Assert.Equal("Not Found", _app.PostJson("Club/Delete", "id", "x")["Status"]);
            Assert.DoesNotContain("Not Found", ClubDetails(ids[0]));
            // Both ids in one comma-separated post are deleted together.
            Assert.Equal("Operation Succesful", _app.PostJson("Club/Delete", "id", ids[0] + "," + ids[1], "oper", "del")["Status"]);
            Assert.All(ids, id => Assert.Contains("Not Found", ClubDetails(id)));
        }
    }
}
