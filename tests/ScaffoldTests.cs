using Xunit;

namespace BulletOnRails4NET.Tests
{
    public class ScaffoldTests
    {
        private readonly App _app = new App();

        [Fact]
        public void GridDataAnswersJson()
        {
            var data = _app.GetJson("Club/GetGridData?page=1");
            Assert.Equal(1, data["page"]);
            Assert.NotNull(data["rows"]);
        }
    }
}
