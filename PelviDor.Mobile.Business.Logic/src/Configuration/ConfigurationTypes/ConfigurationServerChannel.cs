using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Business.Entities.Configuration;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Libraries.Interfaces.Common;

namespace PelviDor.Mobile.Business.Logic.Configuration.ConfigurationTypes
{
    /// <summary>
    /// Class to manage the application channel
    /// </summary>
    public class ConfigurationServerChannel : ConfigurationList
    {
        /// <summary>
        /// Gets the server channel list.
        /// </summary>
        /// <value>The server channel list.</value>
        public ObservableCollection<ServerChannelInfo> ServerChannelList { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:PelviDor.Mobile.Business.Logic.Configuration.ConfigurationTypes.ConfigurationServerChannel"/> class.
        /// </summary>
        /// <param name="configType">Configuration t.</param>
        /// <param name="generalConfiguration">General configuration.</param>
        /// <param name="parametersManager">Parameters manager.</param>
        public ConfigurationServerChannel(ConfigurationTypeEnum configType, IGeneralConfiguration generalConfiguration, IParametersManager parametersManager)
            : base(configType, generalConfiguration, parametersManager)
        {
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public override Task InitializeAsync()
        {
            // Order 0 is the lowest order among these settings. Only admins see this setting, and
            // it sits in the Restricted group.
            ConfigurationType = ConfigurationTypeEnum.ServerChannel;
            Order = 0;
            Accessibility = ConfigurationAccessibilityEnum.OnlyAdmin;
            ConfigurationKind = ConfigurationKindEnum.ChoicesWithConstraint;
            Description = ConfigurationTypeEnum.ServerChannel.GetStringVal();
            // LoadDefaultChannelsList also fills ServerChannelList, so GetCurrentServerChannel
            // works only after this runs. Keys use Id.GetStringVal(), and ToDictionary throws if
            // two channels share an Id.
            Options = LoadDefaultChannelsList().ToDictionary(k => k.Id.GetStringVal(), v => v.Description);
            // The default must be one of the Options keys, in the same GetStringVal form that
            // GetCurrentServerChannel compares against.
            Value = ServerChannelTypeEnum.PRO.GetStringVal();
            ConfigurationGroup = ConfigurationGroupEnum.Restricted;
            return Task.FromResult(true);
        }

        /// <summary>
        /// Loads the default channels list.
        /// </summary>
        /// <returns>The default channels list.</returns>
        private ObservableCollection<ServerChannelInfo> LoadDefaultChannelsList()
        {
            // Channels are added in the order TEST, PRO, PRE, DEV, VALLEDEX. Each entry carries the
            // sync service URL plus the Firebase settings for that environment.
            List<ServerChannelInfo> channels = new List<ServerChannelInfo>();

            var TEST = new ServerChannelInfo()
            {
                Id = ServerChannelTypeEnum.TEST,
                Description = ServerChannelTypeEnum.TEST.ToString(),
                ApiKey = "<TEST_API_KEY>",
                URL = "sync-test.courier.example/ALVIVOService/SyncService.svc",
                FirebaseApiKey = "<TEST_FIREBASE_API_KEY>",
                FirebaseDatabaseUrl = "https://<TEST_FIREBASE_PROJECT>.firebaseio.com",
                FirebaseApplicationId = "<TEST_FIREBASE_APPLICATION_ID>",
                FirebaseStorageBucket = "<TEST_FIREBASE_STORAGE_BUCKET>",
            };
            channels.Add(TEST);

            var PRO = new ServerChannelInfo()
            {
                Id = ServerChannelTypeEnum.PRO,
                Description = ServerChannelTypeEnum.PRO.ToString(),
                ApiKey = "<PRO_API_KEY>",
                URL = "sync.courier.example/ALVIVOService/SyncService.svc",
                FirebaseApiKey = "<PRO_FIREBASE_API_KEY>",
                FirebaseDatabaseUrl = "https://<PRO_FIREBASE_PROJECT>.firebaseio.com",
                FirebaseApplicationId = "<PRO_FIREBASE_APPLICATION_ID>",
                FirebaseStorageBucket = "<PRO_FIREBASE_STORAGE_BUCKET>"
            };
            channels.Add(PRO);

            var PRE = new ServerChannelInfo()
            {
                Id = ServerChannelTypeEnum.PRE,
                Description = ServerChannelTypeEnum.PRE.ToString(),
                ApiKey = "<PRE_API_KEY>",
                URL = "sync-pre.courier.example/ALVIVOService/SyncService.svc",
                FirebaseApiKey = "<PRE_FIREBASE_API_KEY>",
                FirebaseDatabaseUrl = "https://<PRE_FIREBASE_PROJECT>.firebaseio.com",
                FirebaseApplicationId = "<PRE_FIREBASE_APPLICATION_ID>",
                FirebaseStorageBucket = "<PRE_FIREBASE_STORAGE_BUCKET>"
            };
            channels.Add(PRE);

            var DEV = new ServerChannelInfo()
            {
                Id = ServerChannelTypeEnum.DEV,
                Description = ServerChannelTypeEnum.DEV.ToString(),
                ApiKey = "<DEV_API_KEY>",
                URL = "sync-dev.courier.example/ALVIVOService/SyncService.svc",
                FirebaseApiKey = "<DEV_FIREBASE_API_KEY>",
                FirebaseDatabaseUrl = "https://<DEV_FIREBASE_PROJECT>.firebaseio.com",
                FirebaseApplicationId = "<DEV_FIREBASE_APPLICATION_ID>",
                FirebaseStorageBucket = "<DEV_FIREBASE_STORAGE_BUCKET>"
            };
            channels.Add(DEV);

            var VALLEDEX = new ServerChannelInfo()
            {
                Id = ServerChannelTypeEnum.VALLEDEX,
                Description = ServerChannelTypeEnum.VALLEDEX.ToString(),
                ApiKey = "<VALLEDEX_API_KEY>",
                URL = "office01.vendor.example:82/ALVIVOService/SyncService.svc",
                FirebaseApiKey = "<VALLEDEX_FIREBASE_API_KEY>",
                FirebaseDatabaseUrl = "https://<VALLEDEX_FIREBASE_PROJECT>.firebaseio.com",
                FirebaseApplicationId = "<VALLEDEX_FIREBASE_APPLICATION_ID>",
                FirebaseStorageBucket = "<VALLEDEX_FIREBASE_STORAGE_BUCKET>"
            };
            channels.Add(VALLEDEX);

            // ServerChannelList and the returned collection are two separate collections built
            // from the same list. Adding to one does not change the other.
            ServerChannelList = new ObservableCollection<ServerChannelInfo>(channels);

            return new ObservableCollection<ServerChannelInfo>(channels);
        }

        /// <summary>
        /// Reset on SyncType.Login despues de editar el fichero de configuración para usar los parametros del servidor del cliente.
        /// En el SplashScreen la app mira el fichero de configuración interno para obtener y cargar el usuario, instalador y password y hacer login
        /// </summary>
        /// <returns>The on before set config value async.</returns>
        /// <param name="newValue">New value.</param>
        public override Task OnBeforeSetConfigValueAsync(string newValue, ConfigurationBase configurationBase)
        {
            // Modificamos los campos Login en SQLite porque si un usuario ya esta logeado, en el SplashScreen no se hara Login al cambiar entre PRO y TEST 
            return SyncReset.ResetAsync(SyncTypeEnum.Login);
        }

        /// <summary>
        /// Gets the current server channel from the selected value.
        /// </summary>
        /// <returns>The current server channel.</returns>
        /// <param name="selectedChannelKeyString">Selected channel key string.</param>
        public ServerChannelInfo GetCurrentServerChannel(string selectedChannelKeyString)
        {
            // First throws if no channel Id matches the key. ServerChannelList is still null if
            // InitializeAsync has not run yet.
            return ServerChannelList.First(a => a.Id.GetStringVal() == selectedChannelKeyString);
        }
    }
}
