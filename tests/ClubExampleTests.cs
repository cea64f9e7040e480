/*
 * Exercises the Club example screens over HTTP. Enrolling and removing clubbers is checked through
 * the admin grid. DetailsToFile is checked by comparing the file it writes with the page it
 * answers.
 */
using System;
using System.IO;
using Xunit;

namespace BulletOnRails4NET.Tests
{
    public class ClubExampleTests
    {
        private readonly App _app = new App();
        private readonly App _admin = new App("admin", "admin-password");

        [Fact]
        public void AssignClubbersAddsAndRemoves()
        {
            // The club is created anonymously, while clubbers need the admin caller.
            var club_id = _app.Create("Club", App.UniqueName());
            var first = _admin.Create("Clubber", App.UniqueName());
            var second = _admin.Create("Clubber", App.UniqueName());
            Assert.Contains("name=\"add_" + first + "\"", App.Text(_app.Get("Club/AssignClubbers/" + club_id)));
            _app.Post("Club/AssignClubbers/" + club_id, "add_" + first, "on", "add_" + second, "on");
            // The second post ticks only remove for the first clubber, so the second clubber stays
            // enrolled. The screen it answers lists the second as removable and the first as
            // addable again.
            var screen = App.Text(_app.Post("Club/AssignClubbers/" + club_id, "remove_" + first, "on"));
            Assert.Contains("name=\"remove_" + second + "\"", screen);
            Assert.Contains("name=\"add_" + first + "\"", screen);
            var clubbers = _admin.GetJson("Clubber/GetGridData?page=1&sidx=ClubberId&sord=desc")["rows"];
            // Sorted newest first, row 0 is the second clubber and row 1 the first. Cell 5 is
            // ClubId, and a null ClubId shows as "".
            Assert.Equal(club_id.ToString(), clubbers[0]["cell"][5]);
            Assert.Equal("", clubbers[1]["cell"][5]);
        }

        [Fact]
        public void DetailsToFileWritesTheRenderedDetails()
        {
            var name = App.UniqueName();
            var id = _app.Create("Club", name);
            var page = App.Text(_app.Get("Club/DetailsToFile/" + id));
            // Climbs four directories from the test output folder to the app's App_Data, so it
            // depends on where the tests are built.
            var written = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../src/BulletOnRails4NET/App_Data/Club" + id + ".html"));
            Assert.Contains("Name:" + name, written);
            Assert.Equal(written, page);
        }
    }
}
