/*
 * Wraps a mobile operation model as an uploadable record. Every constructor goes through
 * Initialize, which stamps the model with user, store, timestamp and GMT offset and then
 * serializes it to JSON once. Anomaly models and vehicle enter or exit models use their own
 * contract resolvers; other models use default Newtonsoft.Json settings. The JSON, description and
 * timestamp-derived fields are fixed at construction, while Details, Information, Volumes, AuxId
 * and Id can be set afterwards. The logged user and the device are resolved lazily from the
 * MvvmCross container and cached.
 */
using System;
using PelviDor.Mobile.Libraries.Interfaces.UserManagement;
using PelviDor.Mobile.Libraries.Utilities;
using MvvmCross;
using Newtonsoft.Json;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;

namespace PelviDor.Mobile.Business.Logic.Sync
{
    /// <summary>
    /// Manages operations that will be sent back to server
    /// </summary>
    public class UploadOperation : IUploadable
    {
        private string _description;
        private string _parameters;
        /// <summary>
        /// Stays null until a caller sets Volumes.
        /// </summary>
        private byte[] _volumes;
        private string _details = "";
        private string _information = "";
        private ILoggedUser _loggedUser;
        private JalvaNex.Plugins.Device.Core.IDevice _device;

        protected ILoggedUser LoggedUser
        {
            // Resolved on first use and cached. Initialize always reads LoggedUser.User.StoreID,
            // so a logged-in user must exist even when a userID is passed.
            get { return _loggedUser ?? (_loggedUser = Mvx.IoCProvider.Resolve<ILoggedUser>()); }
        }

        protected JalvaNex.Plugins.Device.Core.IDevice Device
        {
            get { return _device ?? (_device = Mvx.IoCProvider.Resolve<JalvaNex.Plugins.Device.Core.IDevice>()); }
        }

        /// <summary>
        /// Additional text field for operations
        /// </summary>
        public string AuxId { get; set; } = "";


        public UploadOperation(string description, MobileOperationBaseModel model, string userID = "")
        {
            this.Initialize(description, model, DateTimeExtensions.GetCurrentDateTime(DateTime.Now), userID);
        }

        public UploadOperation(MobileOperationBaseModel model, string userID = "") : this("", model, userID) { }

        /// <summary>
        /// Constructor para uso específico en trazas. Se usa tmTime para el timestamp
        /// </summary>
        public UploadOperation(DateTime tmTime, MobileOperationBaseModel model)
        {
            // Trace constructor: the timestamp comes from tmTime and the user ID from the logged
            // user.
            this.Initialize("", model, tmTime);
        }

        private void Initialize(string description, MobileOperationBaseModel model, DateTime datetime, string userID = "")
        {
            Timestamp = datetime;
            _volumes = null;
            _description = description;

            // An explicit userID takes precedence over the logged user's ID.
            model.User = string.IsNullOrEmpty(userID) ? LoggedUser.User.UserID : userID;
            model.Franchise = LoggedUser.User.StoreID;
            // Timestamp.ToString() uses the current culture's date format.
            model.TmTime = Timestamp.ToString();
            // Integer division turns the bias into whole hours, and the sign is flipped for
            // display. Example: bias -120 gives zone -2 and "GMT+2"; bias 300 gives "GMT-5"; bias
            // 0 gives "GMT+0"; bias 330 truncates to 5, dropping the half hour.
            int zone = Device.TimeZoneBias / 60;
            model.TmTimeZone = string.Format("GMT{1}{0}",
                                             zone * -1,
                                             zone <= 0 ? "+" : "");

            // The types are tested in this order, so a model matching more than one uses the first
            // resolver that matches.
            if (model is IAnomaliesModel modelAnomalies)
            {
                this._parameters = JsonConvert.SerializeObject(modelAnomalies, new JsonSerializerSettings()
                {
                    ContractResolver = new AnomaliesModelContractResolver(modelAnomalies)
                });
            }
            else if (model is MobileOperationVehicleEntersPlatformModel modelEnter)
            {
                this._parameters = JsonConvert.SerializeObject(modelEnter, new JsonSerializerSettings()
                {
                    ContractResolver = new RouteDetailsEntryModelContractResolver(modelEnter)
                });
            }
            else if (model is MobileOperationVehicleExitsPlatformModel modelExit)
            {
                this._parameters = JsonConvert.SerializeObject(modelExit, new JsonSerializerSettings()
                {
                    ContractResolver = new RouteDetailsExitsModelContractResolver(modelExit)
                });
            }
            else
            {
                this._parameters = JsonConvert.SerializeObject(model);
            }

            Id = Guid.Empty;
        }

        public string GetOperationDescription()
        {
            return _description;
        }

        public string GetOperationParameters()
        {
            // Returns the JSON made at construction; later edits to the model or to Timestamp do
            // not show up in it.
            return _parameters;
        }

        public string Details
        {
            get { return _details; }
            set { _details = value; }
        }

        public string Information
        {
            get { return _information; }
            set { _information = value; }
        }

        public Byte[] Volumes
        {
            get
            {
                return _volumes;
            }
            set
            {
                _volumes = value;
            }
        }

        /// <summary>
        /// The guid that identfies the uploadopration
        /// </summary>
        /// <value>The identifier.</value>
        public Guid Id { get; set; }
        /// <summary>
        /// Changing Timestamp afterwards does not update the TmTime already written into the model
        /// and its JSON.
        /// </summary>
        public DateTime Timestamp { get; set; }
    }
}
