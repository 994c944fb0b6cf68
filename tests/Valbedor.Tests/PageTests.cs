using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xunit;
using Xunit.Abstractions;
using static Valbedor.Tests.Phone;

// Building every page leaves each one's view model listening to the models, as pages do in the
// app: that test runs after all the others.
[assembly: TestCollectionOrderer("Valbedor.Tests.PagesLast", "Valbedor.Tests")]

namespace Valbedor.Tests
{
    public class PagesLast : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections) =>
            testCollections.OrderBy(c => c.DisplayName.Contains(nameof(PageTests)));
    }

    /// <summary>
    /// Every page and view of the app, built on the host's platform with the app's resources.
    /// </summary>
    public class PageTests
    {
        [Fact]
        public async Task EveryPageAndViewLoadsItsXamlAndResources()
        {
            await ConnectFromDiscovery<RootMasterDetailPage>(wizardDone: true);
            var views = typeof(App).Assembly.GetTypes()
                .Where(t => (typeof(Page).IsAssignableFrom(t) || typeof(ContentView).IsAssignableFrom(t)) && !t.IsAbstract && t != typeof(App) && t.GetConstructor(Type.EmptyTypes) != null)
                .ToList();
            Assert.True(views.Count > 40);
            await Ui(() =>
            {
                foreach (var type in views)
                {
                    Activator.CreateInstance(type);
                }
            });
        }
    }
}
