/*
 * Base type for one configurable setting. It holds the setting's type, kind, display and
 * persistence data, along with the shared general configuration and parameter manager, and offers
 * asynchronous hooks that subclasses override. The constructor derives the persistence key from
 * the setting type and rejects a null configuration or parameter manager. Clone builds a new
 * instance of the same runtime type through reflection, then copies the settable values across
 * with LoadCloneValues, so subclasses with extra state must extend that method. The enum lists
 * each setting type, most with a label attribute, followed by extra members and aliases that share
 * numbers with earlier members.
 */
using PelviDor.Mobile.Business.Entities.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using System;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Libraries.Interfaces.Configuration
{
    public abstract class ConfigurationBase
    {
        #region [ Properties ]

        /// <summary>
        /// Set only by the constructor, which refuses null, so both stay non-null afterwards; Clone
        /// passes the same instances to the new object, so a clone shares them with its source.
        /// </summary>
        public IGeneralConfiguration GeneralConfiguration { get; }
        public IParametersManager ParametersManager { get; }
        /// <summary>
        /// Settable after construction, but ConfigurationPersistenceKey is derived only once, in
        /// the constructor, so changing the type later leaves the old key in place unless the key
        /// is also set.
        /// </summary>
        public ConfigurationTypeEnum ConfigurationType { get; set; }
        public ConfigurationKindEnum ConfigurationKind { get; set; }
        public ConfigurationAccessibilityEnum Accessibility { get; set; }
        public string Description { get; set; }
        public string Value { get; set; }
        public int Order { get; set; }
        public bool Active { get; set; }
        public ConfigurationGroupEnum ConfigurationGroup { get; set; }
        /// <summary>
        /// Starts as the member name of ConfigurationType and is copied as is by LoadCloneValues,
        /// so a key changed after construction carries over into clones.
        /// </summary>
        public string ConfigurationPersistenceKey { get; set; }

        #endregion


        protected ConfigurationBase(ConfigurationTypeEnum configType, IGeneralConfiguration generalConfiguration,
            IParametersManager parametersManager)
        {
            // Every new setting starts active; on a clone, LoadCloneValues then overwrites this
            // with the source's flag.
            Active = true;
            ConfigurationType = configType;
            // The key comes from the enum value, not from the name the caller wrote:
            // ConfigurationLanguage and Language are the same value, 1, so passing either gives
            // the same key.
            ConfigurationPersistenceKey = JalvaNex.Libraries.Utilities.Extensions.EnumExtensions.GetMemberName(ConfigurationType);
            // A null argument throws here and aborts construction, so no instance ever exists
            // without both services.
            GeneralConfiguration = generalConfiguration?? throw new ArgumentNullException("generalConfiguration");
            ParametersManager = parametersManager?? throw new ArgumentNullException("parametersManager");
        }


        /// <summary>
        /// Copies the nine settable properties from configuration onto configurationClone. The two
        /// get-only services are not copied here because Clone already passes them to the
        /// constructor. A subclass that adds its own state must override this and copy that state
        /// too, or the clone keeps whatever its constructor set.
        /// </summary>
        protected virtual void LoadCloneValues(ConfigurationBase configuration, ConfigurationBase configurationClone)
        {
            configurationClone.Accessibility = configuration.Accessibility;
            configurationClone.Active = configuration.Active;
            configurationClone.ConfigurationGroup = configuration.ConfigurationGroup;
            configurationClone.ConfigurationKind = configuration.ConfigurationKind;
            configurationClone.ConfigurationPersistenceKey = configuration.ConfigurationPersistenceKey;
            configurationClone.ConfigurationType = configuration.ConfigurationType;
            configurationClone.Description = configuration.Description;
            configurationClone.Order = configuration.Order;
            configurationClone.Value = configuration.Value;
        }

        /// <summary>
        /// Returns a new object of the same runtime type with the same values, sharing the same
        /// service instances.
        /// </summary>
        public virtual ConfigurationBase Clone()
        {
            // Reflection looks on the concrete subclass for a constructor taking
            // (ConfigurationTypeEnum, IGeneralConfiguration, IParametersManager). This overload
            // binds only public constructors, so a subclass without a public constructor of that
            // shape makes Clone throw at run time rather than fail at compile time.
            ConfigurationBase cloned = (ConfigurationBase)Activator.CreateInstance(GetType(), ConfigurationType, GeneralConfiguration, ParametersManager);

            // Runs after construction so the copied values replace the constructor's defaults,
            // such as Active being true and the key recomputed from the type.
            cloned.LoadCloneValues(this, cloned);

            return cloned;
        }

        /// <summary>
        /// By default this hook does nothing and completes at once; subclasses override it to react
        /// to a value read from file.
        /// </summary>
        public virtual Task OnLoadConfigFromFile(string value)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// No-op by default; it returns an already completed task, so callers can await it even
        /// when a subclass does not override it.
        /// </summary>
        public virtual Task InitializeAsync()
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Receives the proposed value and a configuration before the value is set; the default
        /// does nothing, so no value is rejected here.
        /// </summary>
        public virtual Task OnBeforeSetConfigValueAsync(string newValue, ConfigurationBase configurationBase)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// By default this returns a finished task with no effect; subclasses put their login-time
        /// setup here.
        /// </summary>
        public virtual Task SetConfigOnUserLoginAsync()
        {
            return Task.FromResult(true);
        }
    }

    /// <summary>
    /// Setting types numbered from 0 in declaration order, starting with ServerURL. Members written
    /// with an explicit = take the number of an earlier member instead of a new one.
    /// </summary>
    public enum ConfigurationTypeEnum
    {
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("URL")]
        ServerURL,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("Idioma")]
        Language,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("Cámara de fotos")]
        CameraType,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("Lector de códigos")]
        BarcodeReaderType,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("Predescargar recogidas sin mensajero")]
        DownloadUnassignedPickings,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("Predescargar entregas sin mensajero")]
        DownloadUnassignedDeliveries,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("Sonido en avisos urgentes")]
        PlayWarningSound,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("Operador")]
        MobileOperatorName,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("APN")]
        MobileOperatorAPN,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("Usuario")]
        MobileOperatorUser,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("Contraseña")]
        MobileOperatorPassword,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("Nombre de la conexión")]
        MobileOperatorOtherOp,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("Search Networks")]
        WifiSearchNetworks,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("Available Network Connections")]
        WifiAvailableNetworks,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("Network Name")]
        WifiNetworkName,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("Security Type")]
        WifiSecurityType,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("Authentication Type")]
        WifiAuthenticationType,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("Encryption Type")]
        WifiEncryptionType,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("Hexadecimal Keys")]
        WifiHexadecimalKeys,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("Password")]
        WifiPassword,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("Switch wifi radio")]
        WifiRadio,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("Allow WPA2 Mixed Mode")]
        WifiWPA2MixedMode,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("Sugerencias en campos DNI")]
        DniFieldsSuggest,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("Sugerencias en emisor/receptor")]
        SignerNameFieldsSuggest,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("Sonido en avisos normales")]
        PlayNormalWarningSound,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("Sonido al recibir entregas pendientes")]
        PlaySoundPendingDeliveries,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("Sonido al recibir recogidas pendientes")]
        PlaySoundPendingPickings,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("Label_Item_AssignedServicesOrder_Configuration")]
        AssignedServicesOrder,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("Server Channel")]
        ServerChannel,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("Continuous Barcode Delay")]
        ContinuousBarcodeDelay,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("Frequent Menus")]
        FrequentMenus,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("Assign Incident Group Type")]
        AssignIncidentGroupType,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("Bluetooth devices")]
        BluetoothDevices,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("Vibration")]
        Vibration,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("TasksDueNotification")]
        TasksDueNotification,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("DeliveriesDueInterval")]
        DeliveriesDueInterval,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("PickingsDueInterval")]
        PickingsDueInterval,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("BarcodeTimeout")]
        BarcodeTimeout,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("VehiclesTimeBetweenStops")]
        VehiclesTimeBetweenStops,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("VehiclesStopTime")]
        VehiclesStopTime,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("ListBarcodeType")]
        ListBarcodeType,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("SelfAssignBarcodeType")]
        SelfAssignBarcodeType,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("PlannedRouteVehicleType")]
        PlannedRouteVehicleType,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("PlannedRouteStartTime")]
        PlannedRouteStartTime,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("PlannedRouteTimeByParcel")]
        PlannedRouteTimeByParcel,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("PlannedRouteTimeByRouteStop")]
        PlannedRouteTimeByRouteStop,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("RoutePlanningSpeedFactorSmallTruck")]
        RoutePlanningSpeedFactorSmallTruck,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("RoutePlanningSpeedFactorCar")]
        RoutePlanningSpeedFactorCar,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("RoutePlanningSpeedFactorScooter")]
        RoutePlanningSpeedFactorScooter,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("RoutePlanningSpeedFactorFoot")]
        RoutePlanningSpeedFactorFoot,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("RoutePlanningSpeedFactorBike")]
        RoutePlanningSpeedFactorBike,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        ConfigurationFactorHCV,
        /// <summary>
        /// Pin is a new setting, numbered 52. Numbering continues after
        /// RoutePlanningSpeedFactorBike (50) and ConfigurationFactorHCV (51) and runs through
        /// AudioGuiada (55); these five members carry no StringValue attribute.
        /// </summary>
        Pin,
        IsTestModeActivated,
        VehiclesConfigurationProfile,
        AudioGuiada,
        /// <summary>
        /// Every member from here on is an alias. HandyHK_AddVehicle_Minutes equals
        /// VehiclesStopTime, 39, as PlatformStopTime below does; because aliases share a number, a
        /// switch cannot list both names as separate cases, and a stored value cannot show which
        /// name was used.
        /// </summary>
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("VehiclesStopTime")]
        HandyHK_AddVehicle_Minutes = VehiclesStopTime,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("Idioma")]
        ConfigurationLanguage = Language,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("Server Channel")]
        ConfigurationServerChannel = ServerChannel,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("Frequent Menus")]
        ConfigurationFrequentMenus = FrequentMenus,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("Assign Incident Group Type")]
        ConfigurationAssignIncidentGroupBy = AssignIncidentGroupType,
        /// <summary>
        /// DEFAULT_BLUETOOTH and ConfigurationBluetoothDevice both equal BluetoothDevices, 32, so
        /// all three names compare equal.
        /// </summary>
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("Bluetooth devices")]
        DEFAULT_BLUETOOTH = BluetoothDevices,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("Bluetooth devices")]
        ConfigurationBluetoothDevice = BluetoothDevices,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("DeliveriesDueInterval")]
        ConfigurationDeliveriesDueNotification = DeliveriesDueInterval,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("PickingsDueInterval")]
        ConfigurationPickingsDueNotification = PickingsDueInterval,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("TasksDueNotification")]
        ConfigurationTasksDueNotification = TasksDueNotification,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("Vibration")]
        ConfigurationVibration = Vibration,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("ListBarcodeType")]
        ConfigurationListBarcodeType = ListBarcodeType,
        /// <summary>
        /// EditBarcodeType, like ConfigurationListBarcodeType, equals ListBarcodeType, 40, and
        /// repeats its label.
        /// </summary>
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("ListBarcodeType")]
        EditBarcodeType = ListBarcodeType,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("SelfAssignBarcodeType")]
        ConfigurationSelfAssignBarcodeType = SelfAssignBarcodeType,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("PlannedRouteVehicleType")]
        ConfigurationPlanRouteVehicleType = PlannedRouteVehicleType,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("Label_Item_AssignedServicesOrder_Configuration")]
        AsignedServicesOrder = AssignedServicesOrder,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("Lector de códigos")]
        BarcodeReader = BarcodeReaderType,
        /// <summary>
        /// The speed factor aliases map onto RoutePlanningSpeedFactor members: Car 47, Scooter 48,
        /// SmallTruck 46 and Foot 49. RoutePlanningSpeedFactorBike has no alias, and
        /// ConfigurationFactorHCV is a separate member, 51, not an alias.
        /// </summary>
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("RoutePlanningSpeedFactorCar")]
        ConfigurationFactorCar = RoutePlanningSpeedFactorCar,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("RoutePlanningSpeedFactorScooter")]
        ConfigurationFactorMotorcycle = RoutePlanningSpeedFactorScooter,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("RoutePlanningSpeedFactorSmallTruck")]
        ConfigurationFactorLCV = RoutePlanningSpeedFactorSmallTruck,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("RoutePlanningSpeedFactorFoot")]
        ConfigurationFactorWalk = RoutePlanningSpeedFactorFoot,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("Sonido en avisos urgentes")]
        UrgentWarning = PlayWarningSound,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("Sonido en avisos normales")]
        MessagesSound = PlayNormalWarningSound,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("PlannedRouteTimeByParcel")]
        PlannedRouteDeliveryTimeInMinutes = PlannedRouteTimeByParcel,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("PlannedRouteTimeByRouteStop")]
        PlannedRoutePreparationTimeInMinutes = PlannedRouteTimeByRouteStop,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("VehiclesTimeBetweenStops")]
        ExtraRouteTimeBetweenStops = VehiclesTimeBetweenStops,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("VehiclesStopTime")]
        PlatformStopTime = VehiclesStopTime,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("PlannedRouteStartTime")]
        DefaultStartTime = PlannedRouteStartTime,
        /// <summary>
        /// These alias names differ from the members they equal: DeliveryEnabled is
        /// DownloadUnassignedDeliveries, 5, and RouteByPhone is DownloadUnassignedPickings, 4, so
        /// go by the value rather than the name.
        /// </summary>
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("Predescargar entregas sin mensajero")]
        DeliveryEnabled = DownloadUnassignedDeliveries,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("Predescargar recogidas sin mensajero")]
        RouteByPhone = DownloadUnassignedPickings,
        /// <summary>
        /// InformIncidentsFranchisee is PlaySoundPendingDeliveries, 25, and
        /// ChangeNotificationFranchise below is PlaySoundPendingPickings, 26.
        /// </summary>
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("Sonido al recibir entregas pendientes")]
        InformIncidentsFranchisee = PlaySoundPendingDeliveries,
        [JalvaNex.Libraries.Utilities.Attributes.StringValue("Sonido al recibir recogidas pendientes")]
        ChangeNotificationFranchise = PlaySoundPendingPickings,
    }
}
