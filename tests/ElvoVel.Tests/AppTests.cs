using System.Windows.Forms;
using Xunit;

namespace ElvoVel.Tests
{
    public class AppTests
    {
        [Fact]
        public void FirstStartCancelExits()
        {
            AppWindow.SaveSettings("", "");
            using (var app = new AppWindow(false))
            {
                Assert.Equal("Settings", app.Answer("Cancel"));
                Assert.Equal("You must complete your Customer ID and API Key to use this App.", app.Answer("OK"));
            }
        }
    }
}
