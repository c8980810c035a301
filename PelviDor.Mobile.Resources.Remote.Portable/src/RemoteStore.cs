/*
 * Implements the device's sync calls against the service. Most calls hand a request object
 * carrying credentials to RemoteStoreBase, which posts it as JSON under a versioned path such as
 * "101/AssignedServices" and deserializes the reply. Uploads and push registration instead send a
 * prebuilt stream as octet-stream through the stream overload. ServiceUrl must be set before any
 * call. Timeout, in seconds, takes effect on the next request because the base class rebuilds its
 * HttpClient when the value changes.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Remote;

namespace PelviDor.Mobile.Resources.Remote.Portable
{
    public sealed class RemoteStore : RemoteStoreBase, IRemoteStore
    {
        private const int TimeoutDefautValue = 100;
        public string ServiceUrl { get; set; }

        private int _timeout = TimeoutDefautValue;

        public int Timeout
        {
            get { return _timeout; }
            set { _timeout = value; }
        }

        public void ResetTimeout()
        {
            Timeout = TimeoutDefautValue;
        }

        protected override TimeSpan GetTimeout()
        {
            // The three-argument TimeSpan is hours, minutes, seconds, so _timeout counts seconds
            // and 100 gives 100 seconds.
            return new TimeSpan(0, 0, _timeout);
        }

        protected override string GetServiceUrl()
        {
            // Appends a trailing slash and stores it back into ServiceUrl, so relative paths such
            // as "101/ServiceInfo" are added after the last path segment instead of replacing it;
            // a base ending in "api" becomes "api/". A null ServiceUrl throws here.
            if (!ServiceUrl.EndsWith("/"))
            {
                return ServiceUrl += "/";
            }

            return ServiceUrl;
        }


        public Task<AssignedServicesResponse> GetAssignedServicesAsync(DeviceDetails deviceDetails)
        {
            return SafeRequest<AssignedServicesResponse>("AssignedServices", "101", deviceDetails);

        }


        public Task<UserMessagesResponse> GetUserMessagesAsync(UserMessagesRequest userMessagesReq)
        {
            return SafeRequest<UserMessagesResponse>("UserMessages", "103", userMessagesReq);

        }

        /// <summary>
        /// Get all reference data asyncronously
        /// </summary>
        /// <param name="platform">Platform for which the reference data is to be asked for</param>
        public Task<ReferenceDataResponse> GetReferenceDataAsync(ReferenceDataRequest refDataReq, Int32 platform)
        {
            // The platform goes into the path, so platform 2 yields "118/ReferenceData/2".
            return SafeRequest<ReferenceDataResponse>("ReferenceData/" + platform, "118", refDataReq);
        }


        public Task<ValidateLoginResponse> ValidateUserLoginAsync(ValidateLoginRequest validateReq, int version, int platform)
        {
            // Both numbers go into the path, so version 3 and platform 2 yield
            // "104/ValidateLogin/3/2".
            return SafeRequest<ValidateLoginResponse>
                ("ValidateLogin/" + version + "/" + platform, "104", validateReq);

        }

        public Task<ServiceInfoResponse> GetServiceInfoAsync(ServiceInfoRequest servInfoRequest)
        {
            return SafeRequest<ServiceInfoResponse>
                ("ServiceInfo", "101", servInfoRequest);
        }

        public Task<DateTime> GetServerDateAsync(ServerDateRequest dateRequest)
        {
            // The franchise ID selects the resource in the path, while the body still supplies the
            // credentials.
            return SafeRequest<DateTime>
                ("FranchiseDate/" + dateRequest.FranchiseID, "101", dateRequest);
        }

        public async Task<MobileUploadResponse> SendMobileUploadsAsync(MobileUploadRequest mobileUploadReq)
        {
            string relativeUrl = "MobileUploads";
            string version = "102";
            var response = new MobileUploadResponse { ProcessedOperationsList = new System.Collections.Generic.List<Guid>() };

            // Serialization runs on a thread-pool thread through Task.Run, so the calling context
            // is not blocked while the request is turned into JSON.
            string reqBody = await Task.Run(() => JsonConverter.SerializeObject(mobileUploadReq));

            // The JSON travels as raw bytes through the stream overload with logInfo true, so a
            // response summary reaches the sync log. The using keeps the MemoryStream open until
            // the awaited request completes.
            using (var bodyStream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(reqBody)))
            {
                response = await SafeRequest<MobileUploadResponse>
                    (relativeUrl, version, mobileUploadReq.UserName, mobileUploadReq.Password, mobileUploadReq.DeviceID, bodyStream, true);
            }

            return response;
        }

        public async Task<bool> UploadFileAsync(FileUploadInfo uploadInfo)
        {
            // All upload metadata travels in the query string, and the format loses surrounding
            // dots (".jpg" becomes "jpg"). The file bytes form the body, read from
            // uploadInfo.Stream, and the result is whatever bool the server's JSON deserializes
            // to.
            string relativeUrl = $"FileUpload/{uploadInfo.FileName}?type={uploadInfo.Type}&format={uploadInfo.Format.Trim('.')}&gpsInfo={uploadInfo.GpsInfo}&device={uploadInfo.DeviceID}&user={uploadInfo.UserID}&franchise={uploadInfo.FranchiseID}&session={uploadInfo.SessionID.ToString()}&compressed={uploadInfo.Compressed.ToString()}&operationfile={uploadInfo.IsOperationFile.ToString()}";
            string version = "104";

            return await SafeRequest<bool>
                (relativeUrl, version, uploadInfo.UserName, uploadInfo.Password, uploadInfo.DeviceID, uploadInfo.Stream);
        }

        public async Task<bool> RegisterPushAsync(PushRegistrationRequest request)
        {
            string relativeUrl = $"RegisterPush/{request.DeviceID}?user={request.UserName}&registrationid={request.RegistrationID}&platform={request.Platform}";
            string version = "100";
            string reqBody = MvvmCross.Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxJsonConverter>().SerializeObject(request);
            using (var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(reqBody)))
            {
                await SafeRequest<string>
            (relativeUrl, version, request.UserName, request.Password, request.DeviceID, stream);
            }

            // The server's reply is read as a string and discarded, so true only means that no
            // exception was thrown.
            return true;
        }

        public Task<FranchiseGpsInfoResponse> GetFranchiseGpsInfoAsync(FranchiseGpsInfoRequest request)
        {
            return SafeRequest<FranchiseGpsInfoResponse>
                ("FranchiseGpsInfo", "100", request);
        }
    }
}
