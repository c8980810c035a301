/*
 * Sets up the car route-planning speed factor as a read-only numeric setting in the TravelTime
 * group. InitializeAsync stores a placeholder Value. SetConfigOnUserLoginAsync, called later,
 * replaces that placeholder with a value read through ParametersManager.
 */
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Utilities;
using System;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Configuration.ConfigurationTypes
{
    public class ConfigurationRoutePlanningSpeedFactorCar : ConfigurationNumeric
    {
        public ConfigurationRoutePlanningSpeedFactorCar(ConfigurationTypeEnum configType, IGeneralConfiguration generalConfiguration, IParametersManager parametersManager) 
            : base(configType, generalConfiguration, parametersManager)
        {
        }

        public override Task InitializeAsync()
        {
            ConfigurationType = ConfigurationTypeEnum.RoutePlanningSpeedFactorCar;
            Order = 4;
            Accessibility = ConfigurationAccessibilityEnum.Read;
            ConfigurationKind = ConfigurationKindEnum.RoutePlanningSpeedFactorCar;
            Description = ConfigurationTypeEnum.RoutePlanningSpeedFactorCar.GetStringVal();
            // The double literals 1.9 and 0.1 become 1.9m and 0.1m, the same bounds as the other
            // four speed factors.
            MaxValue = Convert.ToDecimal(1.9);
            MinValue = Convert.ToDecimal(0.1);
            // "-2147483648" can never be a valid factor in 0.1 to 1.9, so it marks that no factor
            // has been loaded yet.
            Value = int.MinValue.ToString();
            ConfigurationGroup = ConfigurationGroupEnum.TravelTime;
            return Task.FromResult(true);
        }

        public async override Task SetConfigOnUserLoginAsync()
        {
            if (Value == int.MinValue.ToString())
            {
                // Reads YPSPD_MIN_FACTOR_VELOCIDAD_VAN as a string and defaults to "1.1"; this
                // runs only while Value still equals the placeholder.
                var arg = await ParametersManager.GetTypedValueAsync<string>(ParametersEnum.YPSPD_MIN_FACTOR_VELOCIDAD_VAN, "1.1");
                Value = arg.ToString();
            }
        }
    }
}
