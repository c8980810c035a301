/*
 * Declares the asynchronous calls a client makes to a remote web service: fetching assigned
 * services, reference data, the server date, service info, user messages and franchise GPS info,
 * sending uploads and files, validating logins and registering for push, plus a settable service
 * URL and timeout.
 */
using PelviDor.Mobile.Business.Entities.Sync;
using System;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Resources.Remote
{
    /// <summary>
    /// Methods for the remote web service
    /// </summary>
    public interface IRemoteStore
    {
        Task<AssignedServicesResponse> GetAssignedServicesAsync(DeviceDetails deviceDetails);
        Task<ReferenceDataResponse> GetReferenceDataAsync(ReferenceDataRequest refDataReq, int platform);
        Task<DateTime> GetServerDateAsync(ServerDateRequest dateRequest);
        Task<ServiceInfoResponse> GetServiceInfoAsync(ServiceInfoRequest servInfoRequest);
        Task<UserMessagesResponse> GetUserMessagesAsync(UserMessagesRequest userMessagesReq);
        Task<MobileUploadResponse> SendMobileUploadsAsync(MobileUploadRequest mobileUploadReq);
        Task<bool> UploadFileAsync(FileUploadInfo uploadInfo);
        Task<ValidateLoginResponse> ValidateUserLoginAsync(ValidateLoginRequest validateReq, int version, int platform);
        Task<bool> RegisterPushAsync(PushRegistrationRequest request);
        Task<FranchiseGpsInfoResponse> GetFranchiseGpsInfoAsync(FranchiseGpsInfoRequest request);

        string ServiceUrl { get; set; }

        /// <summary>
        /// Write-only, so the current timeout cannot be read back through this interface, and
        /// ResetTimeout takes no value to reset to.
        /// </summary>
        int Timeout { set; }
        void ResetTimeout();
    }
}
