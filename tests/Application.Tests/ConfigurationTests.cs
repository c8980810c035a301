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

            var groups = await ConfigurationsFactory.CreateConfigurations(await general.GetConfigurationsAsync());

            Assert.Equal(ConfigurationTypeEnum.ServerChannel, groups[0].ChildrenAsObservable[0].ParentConfiguration.ConfigurationType);
        }

        [Fact]
        public async Task EverySettingTheScreenCanListIsBuiltForItsKind()
        {
            await AppHost.StartToLoginAsync();
            var general = Mvx.IoCProvider.Resolve<IGeneralConfiguration>();
            var listed = general.Configurations.Values
                .Where(c => c.Accessibility == ConfigurationAccessibilityEnum.User || c.Accessibility == ConfigurationAccessibilityEnum.Session)
                .Select(c => c.Clone())
                .ToList();

            var groups = await ConfigurationsFactory.CreateConfigurations(listed);

            Assert.Equal(listed.Count, groups.Sum(g => g.ChildrenAsObservable.Count));
        }
    }
}
