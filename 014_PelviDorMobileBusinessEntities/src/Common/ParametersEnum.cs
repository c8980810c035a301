namespace PelviDor.Mobile.Business.Entities.Common
{
    /// <summary>
    /// Values follow declaration order except where pinned, so inserting a member shifts every
    /// later unpinned value.
    /// </summary>
    public enum ParametersEnum
    {
        TasksDueInterval,
        TasksDueNotification,
        ServicesDueInterval,
        NotificationsVerifiyInterval,
        IntervalBetweenDownloads,
        IntervalAfterUploadOrder,
        IntervalOnDownloadError,
        IntervalOnUploadError,
        /// <summary>
        /// Pinned at 10, leaving 8 and 9 unused after IntervalOnUploadError (7).
        /// </summary>
        ServiceConfirmationsPhoneNumber = 10,
        SignatureBitmapDefaultLocation,
        SignatureBitmapAlternativeLocation,
        PhotoDefaultLocation,
        PhotoAlternativeLocation,
        /// <summary>
        /// Pinned at 16; 15 is skipped.
        /// </summary>
        StorageCardPath = 16,
        IntervalRetryOnUploadError,
        MaxNumberOfOperationsPerUpload,
        ValidateESNWhenLogin,
        MaxServicesSelectedAllowed,
        /// <summary>
        /// Pinned at 22; 21 is skipped.
        /// </summary>
        ImageDaysAntiquity = 22,
        MobileOperationsAntiquity,
        SignatureCaptureType,
        MaxMobileOperations,
        /// <summary>
        /// Pinned at 27; 26 is skipped.
        /// </summary>
        MaxMarginToServerTime = 27,
        GenerateMOsOnTimeUpdate,
        /// <summary>
        /// Pinned at 30; 29 is skipped.
        /// </summary>
        FileCheckInterval = 30,
        MOBackupDefaultLocation,
        MOBackupAlternativeLocation,
        MOsBackupDaysAntiquity,
        StorageCardPathSubstitute,
        Logging,
        LoggingAntiquity,
        /// <summary>
        /// Pinned at 38; 37 is skipped.
        /// </summary>
        ServiceRequestsTimeout = 38,
        /// <summary>
        /// Pinned at 40; 39 is skipped.
        /// </summary>
        RetryMOPersistence = 40,
        GpsCoordinatesObsoleteTime,
        PickingSignatureCaptureType,
        DeliverySignatureCaptureType,
        DocumentBitmapDefaultPath,
        DocumentBitmapAlternativePath,
        MinimumRequiredAndroidVersion,
        MobilePaymentAllowed,
        MobilePaymentURL,
        GcmSenderID,
        IntervalRetryOnDownloadError,
        DeliveryDistanceForNotification,
        PickingDistanceForNotification,
        GoogleAPIKey,
        MaxRequestDailyLimitAutoFixAddresses,
        RoutePlanningUserDailyLimit,
        RoutePlanningSpeedFactorSmallTruck,
        RoutePlanningSpeedFactorCar,
        RoutePlanningSpeedFactorScooter,
        RoutePlanningSpeedFactorFoot,
        RoutePlanningSpeedFactorBike,
        GraphHopperApiKey,
        RoutePlanningMaxLocationPerRequest,
        TelephoneCountryCode,
        CitiboxBaseURI,
        CitiboxAuthorizationURI,
        CitiboxDeliveryParcelURI,
        CitiboxDeliveryParcelEventsURI,
        CitiboxDeliveryParcelCancelURI,
        CitiboxDeliveryParcelRetryURI,
        CitiboxALVIVOClientId,
        CitiboxALVIVOClientSecretId,
        /// <summary>
        /// Pinned at 73; 72 is skipped after CitiboxALVIVOClientSecretId (71).
        /// </summary>
        CitiboxPhoneSupport = 73,
        NotificationViewActive,
        UserIdsExcluded,
        CitiboxMultipleDeliveryParcelAllowed,
        AllowViewFixAddressesDeliverySignature,
        AllowViewFixAddressesPickingSignature,
        DefaultNotificationPickingLate,
        DefaultNotificationDeliveryLate,
        GooglePlacesAPIKey,
        CountryCodesAllowedForGooglePlace,
        DefaultAllowedFields,
        DefaultObligatoryFields,
        DefaultSignTypesAllowed,
        NotificationMinSDKVersion,
        AppCenterDistributeAPIToken,
        AppCenterDistributeSetEnabled,
        AppCenterOwnerName,
        AppCenterAppName,
        AppCenterBaseURI,
        AppCenterDistributeRelease,
        AppCenterDistributeReleaseId,
        InAppUpdateForLastVersion,
        /// <summary>
        /// Last member, value 95.
        /// </summary>
        RoutePlanningChangeStartAddress
    }
}
