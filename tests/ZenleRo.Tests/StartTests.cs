/*
 * Uses the statically imported TestPhone helpers to check that a first app start shows only the
 * tutorial tab, and a drawer whose developer plugin holds its downloaded entries in a fixed order.
 */
using System.Linq;
using Xunit;
using ZenleRo.Forms;
using static ZenleRo.Tests.TestPhone;

namespace ZenleRo.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartShowsTutorialTabAndDrawerWithDownloadedDeveloperEntries()
        {
            Start();

            Assert.IsType<FavoritePage.TutorialPage>(Tabs.Children.Single());
            var drawer = (NavigationDrawerPage)Main.Master;
            Assert.NotNull(Text("Stundenplan", drawer));
            Assert.NotNull(Text("Entwickler", drawer));
            // Titles are read from the developer plugin's page content, and Assert.Equal compares
            // them as a sequence, so their order matters.
            var entries = Find<HtmlEntry>(CurrentApp.Plugins["Entwickler"].PageContent).Select(entry => entry.Title).ToList();
            Assert.Equal(new[] { "Über uns", "Feedback", "Version" }, entries);
        }
    }
}
