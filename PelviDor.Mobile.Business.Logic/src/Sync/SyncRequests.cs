/*
 * Builds request objects for back-office calls from the logged user's name, that user's stored
 * password, the device ID and, for some requests, the sync culture or the user and franchise IDs.
 * Each dependency is resolved from the MvvmCross IoC container on first use and then cached in its
 * field. The async builders load credentials through GetUserNameAndPasswordAsync and then either
 * set the fields themselves or pass the pair to GetRequest, which fills any IAuthenticatable type.
 * Callers reach the single object through Instance.
 */
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.UserManagement;
using PelviDor.Mobile.Libraries.CustomExceptions;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.UserManagement;
using PelviDor.Mobile.Libraries.Logging;
using JalvaNex.Plugins.Device.Core;
using System;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Sync
{
    /// <summary>
    /// A lazily created singleton that fills the credential, device and user fields of back-office
    /// requests.
    /// </summary>
    public class SyncRequests
    {
        /// <summary>
        /// Cached after the first resolve, so a registration replaced later in the container is not
        /// seen by this object; the other three lazy properties below work the same way.
        /// </summary>
        private ILoggedUser _loggedUser;
        protected ILoggedUser LoggedUser
        { get { return _loggedUser ?? (_loggedUser = MvvmCross.Mvx.IoCProvider.Resolve<ILoggedUser>()); } }

        private IDevice device;
        protected IDevice Device
        { get { return device ?? (device = MvvmCross.Mvx.IoCProvider.Resolve<IDevice>()); } }

        private IGeneralConfiguration _generalConfiguration;
        protected IGeneralConfiguration GeneralConfiguration
        { get { return _generalConfiguration ?? (_generalConfiguration = MvvmCross.Mvx.IoCProvider.Resolve<IGeneralConfiguration>()); } }

        private IAsyncLoadableFactory<ICredentialsList> _credentialsListFactory;
        protected IAsyncLoadableFactory<ICredentialsList> CredentialsListFactory
        { get { return _credentialsListFactory ?? (_credentialsListFactory = MvvmCross.Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<ICredentialsList>>()); } }

        /// <summary>
        /// Set on the first read of Instance and kept from then on; the private constructor leaves
        /// Instance as the only way to get an object.
        /// </summary>
        private static SyncRequests _instance;
        public static SyncRequests Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new SyncRequests();
                }
                return _instance;
            }
        }

        private SyncRequests() { }

        /// <summary>
        /// Needs a logged-in user, because GetUserNameAndPasswordAsync reads
        /// LoggedUser.User.Username directly; the service number is copied as given, with no check.
        /// </summary>
        public async Task<ServiceInfoRequest> GetServiceInfoRequestAsync(string serviceNumber)
        {
            ServiceInfoRequest request = new ServiceInfoRequest();
            var userNameAndPass = await GetUserNameAndPasswordAsync();
            request.UserName = userNameAndPass.Item1;
            request.Password = userNameAndPass.Item2;
            request.DeviceID = Device.DeviceId;
            request.Culture = await GeneralConfiguration.GetCurrentSyncCultureAsync();
            request.ServiceNumber = serviceNumber;
            return request;
        }

        public async Task<FranchiseGpsInfoRequest> GetFranchiseGpsInfoRequestAsync()
        {
            FranchiseGpsInfoRequest request = new FranchiseGpsInfoRequest();
            // Credentials are loaded only when UserLoggedIn is true; otherwise user name and
            // password are both empty strings, so this request can be built before anyone logs in.
            var userNameAndPass = LoggedUser.UserLoggedIn ? await GetUserNameAndPasswordAsync() : new Tuple<String, String>("", "");
            request.UserName = userNameAndPass.Item1;
            request.Password = userNameAndPass.Item2;
            request.DeviceID = Device.DeviceId;
            // The culture is read from the configuration on every call rather than cached, so a
            // culture change shows up in the next request.
            request.Culture = await GeneralConfiguration.GetCurrentSyncCultureAsync();
            // If no user is logged in, the franchise is sent as an empty string.
            request.FranchiseId = LoggedUser.UserLoggedIn ? LoggedUser.User.StoreID : "";
            return request;
        }
        
        /// <summary>
        /// Loads the logged user's credentials and passes them to GetRequest; unlike the two
        /// builders above, it sets no culture.
        /// </summary>
        public async Task<T> GetRequestAsync<T>()
            where T : IAuthenticatable
        {
            var userNameAndPass = await GetUserNameAndPasswordAsync();
            return GetRequest<T>(userNameAndPass.Item1, userNameAndPass.Item2);
        }

        /// <summary>
        /// T needs a public parameterless constructor for Activator. Only SyncRequestBaseClass
        /// requests also get the user and franchise IDs, which are empty when no user is set.
        /// </summary>
        public T GetRequest<T>(string userName, string password)
            where T : IAuthenticatable
        {
            var request = Activator.CreateInstance<T>();
            request.DeviceID = Device.DeviceId;
            request.UserName = userName;
            request.Password = password;
            // Types that implement IAuthenticatable without deriving from SyncRequestBaseClass get
            // only the device ID, user name and password.
            if (request is SyncRequestBaseClass)
            {
                var tmpRequest = request as SyncRequestBaseClass;
                tmpRequest.UserID = LoggedUser.User != null ? LoggedUser.User.UserID : "";
                tmpRequest.FranchiseID = LoggedUser.User != null ? LoggedUser.User.StoreID : "";
            }
            return request;
        }

        /// <summary>
        /// LoggedUser.User must be set, because its Username is read directly. The password is
        /// empty when no credentials are stored for that user.
        /// </summary>
        private async Task<Tuple<String, String>> GetUserNameAndPasswordAsync()
        {
            var credentialsList = await CredentialsListFactory.LoadAndGetInstanceAsync();
            var userName = LoggedUser.User.Username;
            var password = credentialsList.ContainsKey(userName) ? credentialsList[userName].Password : "";
            // Item1 holds the user name and Item2 the password, which is the order every caller
            // reads them in.
            return new Tuple<String, String>(userName, password);
        }
    }
}
