using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Views;
using PelviDor.Mobile.Application.Droid;
using PelviDor.Mobile.Application.Droid.Views.Base;
using Xunit;

namespace Droid.Tests
{
    public class ScreensTests
    {
        [Fact]
        public async Task EveryHostedScreenInflatesItsLayout()
        {
            await Phone.EnsureStartedAsync();
            var inflater = LayoutInflater.From(ActivityThread.Current.TopActivity);
            var screens = typeof(Resource).Assembly.GetTypes()
                .Where(t => typeof(PelviDorHostedFragmentView).IsAssignableFrom(t) && !t.IsAbstract)
                .ToList();

            Assert.NotEmpty(screens);
            foreach (var screen in screens)
            {
                // The layout the hosted screen base picks by name.
                var layout = typeof(Resource.Layout).GetField("Fragment_" + screen.Name);
                Assert.True(layout != null, screen.Name);
                Assert.NotNull(inflater.Inflate((int)layout.GetRawConstantValue(), null));
            }
        }
    }
}
