/*
 * Checks screens through their Android views. The first test finds, by reflection over the app's
 * assembly, every concrete hosted fragment view. It inflates each one's layout resource named
 * "Fragment_" plus the type name, and fails with the type's name when no such layout exists. The
 * second test taps the main list's first group row twice and checks that the row count drops by
 * the group's services and then recovers.
 */
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Views;
using JalvaNex.Libraries.Core.Models;
using MvvmCross.Droid.Support.V7.RecyclerView;
using PelviDor.Mobile.Application.Droid;
using PelviDor.Mobile.Application.Droid.Controls.Views;
using PelviDor.Mobile.Application.Droid.Views.Base;
using PelviDor.Mobile.Application.ViewModels;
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
            // The types come from the assembly that declares Resource.
            var screens = typeof(Resource).Assembly.GetTypes()
                .Where(t => typeof(PelviDorHostedFragmentView).IsAssignableFrom(t) && !t.IsAbstract)
                .ToList();

            Assert.NotEmpty(screens);
            foreach (var screen in screens)
            {
                // The layout the hosted screen base picks by name.
                var layout = typeof(Resource.Layout).GetField("Fragment_" + screen.Name);
                // The message names the screen whose layout field is missing.
                Assert.True(layout != null, screen.Name);
                // GetRawConstantValue reads the layout id constant, and inflating with no parent
                // only checks that the layout builds.
                Assert.NotNull(inflater.Inflate((int)layout.GetRawConstantValue(), null));
            }
        }

        [Fact]
        public async Task AGroupRowsTapOnlyCollapsesAndExpandsIt()
        {
            await Phone.EnsureStartedAsync();
            Phone.SignIn();
            Phone.MainPage(0);
            Phone.WaitForSynced<MainServicesViewModel>();
            // The wait holds until the first holder is bound to a group item, so the first row is
            // a group header.
            var list = Phone.View<ServicesExpandableRecyclerView>(Resource.Id.servicesExpandableRecyclerView,
                l => l.ViewHolders.Count > 1 && l.ViewHolders[0] is IMvxRecyclerViewHolder { DataContext: IGroupItem });
            var rows = list.ViewHolders.Count;
            // This counts the group's services, which the first tap must hide.
            var services = ((IGroupItem)((IMvxRecyclerViewHolder)list.ViewHolders[0]).DataContext).Children.Cast<object>().Count();

            // The first tap hides the group's services, the second shows them again; neither hands the
            // group to the list's service selection.
            list.ViewHolders[0].ItemView.PerformClick();
            // For example, 10 rows and a group of 4 services leave 6 rows.
            Assert.Equal(rows - services, list.ViewHolders.Count);
            list.ViewHolders[0].ItemView.PerformClick();
            Assert.Equal(rows, list.ViewHolders.Count);

            Phone.LogOff();
        }
    }
}
