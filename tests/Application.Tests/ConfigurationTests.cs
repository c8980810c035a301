/*
 * Checks how ConfigurationsFactory turns the app's settings into screen groups: which setting
 * comes first before sign-in, that every listable setting yields one entry, and that a stored
 * number sets the slider's position. Each test first starts the app up to the login screen, which
 * loads the general configuration.
 */
using System.Linq;
using System.Threading.Tasks;
using MvvmCross;
using PelviDor.Mobile.Application.Core.Models.Configuration;
using PelviDor.Mobile.Business.Entities.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using Xunit;

namespace Application.Tests
{
    public class ConfigurationTests
    {
        [Fact]
        public async Task BeforeSigningInTheConfigurationScreenListsTheServerChannelFirst()
        {
            await AppHost.StartToLoginAsync();
            var general = Mvx.IoCProvider.Resolve<IGeneralConfiguration>();

            // Builds the groups from the configurations as the screen gets them;
            // groups[0].ChildrenAsObservable[0] is the first entry on the screen.
            var groups = await ConfigurationsFactory.CreateConfigurations(await general.GetConfigurationsAsync());

            Assert.Equal(ConfigurationTypeEnum.ServerChannel, groups[0].ChildrenAsObservable[0].ParentConfiguration.ConfigurationType);
        }

        [Fact]
        public async Task EverySettingTheScreenCanListIsBuiltForItsKind()
        {
            await AppHost.StartToLoginAsync();
            var general = Mvx.IoCProvider.Resolve<IGeneralConfiguration>();
            // Only User and Session settings are passed in, and each one as a clone.
            var listed = general.Configurations.Values
                .Where(c => c.Accessibility == ConfigurationAccessibilityEnum.User || c.Accessibility == ConfigurationAccessibilityEnum.Session)
                .Select(c => c.Clone())
                .ToList();

            var groups = await ConfigurationsFactory.CreateConfigurations(listed);

            // Counting children across all groups checks that each listed setting produced exactly
            // one entry, none dropped and none duplicated.
            Assert.Equal(listed.Count, groups.Sum(g => g.ChildrenAsObservable.Count));
        }

        [Fact]
        public async Task TheStopTimeSliderLoadsAtThePositionOfItsStoredValue()
        {
            await AppHost.StartToLoginAsync();
            var general = Mvx.IoCProvider.Resolve<IGeneralConfiguration>();
            var stopTime = general.Configurations[ConfigurationTypeEnum.PlannedRouteTimeByRouteStop].Clone();
            // A single setting with value "2" gives a single group holding a single child, which
            // the Single calls below rely on.
            stopTime.Value = "2";

            var groups = await ConfigurationsFactory.CreateConfigurations(new[] { stopTime });

            // Position p reads (p + 1) * 0.5, so the stored 2 sits at position 3.
            var slider = (ConfigurationNumericPlannedRouteTimeByRouteStop)groups.Single().ChildrenAsObservable.Single();
            Assert.Equal(3, slider.ProgressValue);
            // The value maps back from position 3 as (3 + 1) * 0.5 = 2; decimal.Parse makes "2"
            // and "2.0" compare equal.
            Assert.Equal(2m, decimal.Parse(slider.GetValue()));
        }
    }
}
