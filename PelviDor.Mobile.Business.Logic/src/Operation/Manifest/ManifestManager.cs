/*
 * Records a manifest for a batch of deliveries. It saves the extra photos once for the whole
 * batch, saves the manifest photo once per group of deliveries that share a time string, and
 * queues one manifest upload operation per delivery. Photos come from ManifestPhotoService, texts
 * from TextSource, and the operation code from the loaded operation types. The
 * GUID-to-service-number map built first goes to every photo save, and the file names from the
 * batch save are shared by all operations.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.Manifest;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Logic.MobileOperations;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Utilities;
using JalvaNex.Libraries.Utilities.Extensions;
using MvvmCross.Localization;

namespace PelviDor.Mobile.Business.Logic.Operation.Manifest
{
    public class ManifestManager : IManifestManager
    {
        public IManifestPhotoService ManifestPhotoService { get; }

        public IMvxLanguageBinder TextSource { get; }

        protected IAsyncLoadableFactory<IAllOperationTypes> AllOperationTypesFactory { get; }

        /// <summary>
        /// Passed unchanged as the state argument of both photo saves.
        /// </summary>
        private readonly string _imagesState = "00";

        /// <summary>
        /// A fixed culture keeps the "/" separators and digits of ManifestDate the same under any
        /// device setting.
        /// </summary>
        private static CultureInfo _cultureInfo = new CultureInfo("en-US");
        
        public ManifestManager(IManifestPhotoService manifestPhotoService, IMvxLanguageBinder textSource, IAsyncLoadableFactory<IAllOperationTypes> allOperationTypesFactory)
        {
            ManifestPhotoService = manifestPhotoService ?? throw new ArgumentNullException(nameof(manifestPhotoService));
            TextSource = textSource ?? throw new ArgumentNullException(nameof(textSource));
            AllOperationTypesFactory = allOperationTypesFactory ?? throw new ArgumentNullException(nameof(allOperationTypesFactory));
        }
        
        /// <summary>
        /// Expects at least one delivery; the first one supplies the batch's parent service number
        /// and time.
        /// </summary>
        public async Task CreateManifestAsync(IEnumerable<ManifestDelivery> manifestDeliveries, string notes, DateTime dateTime, string manifestPhotoPath, string userID)
        {
            var parentServiceNumber = manifestDeliveries.FirstOrDefault().ServiceNumber;
            var parentDateTime = manifestDeliveries.FirstOrDefault().Time;

            // The date comes from dateTime and the time from the first delivery, with seconds
            // zero: dateTime on some day at 09:10 and a first delivery at 14:35 give that day at
            // 14:35:00.
            var manifestDateTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, parentDateTime.Hour, parentDateTime.Minute, 0);

            // Deliveries with the same TimeString form one group, which gets its own manifest
            // photo and parent service number below.
            var groupedDeliveries = manifestDeliveries.GroupBy(a => a.TimeString);
            // Every delivery gets a fresh GUID mapped to its service number, so a service number
            // listed twice gets two entries.
            var deliveriesGuids = new Dictionary<Guid, string>();
            foreach (var deliveriesGroup in groupedDeliveries)
            {
                foreach (var manifestDelivery in deliveriesGroup)
                {
                    deliveriesGuids.Add(Guid.NewGuid(), manifestDelivery.ServiceNumber);
                }
            }
         
            // With more than one delivery, the caption is the localized template filled with the
            // count, so 3 deliveries give the template with 3; a single delivery uses its service
            // number.
            var finished = manifestDeliveries.Count() > 1
                                ? TextSource.GetText("Photo_Manifest_Deliveries_Template").SafeFormatTemplate(manifestDeliveries.Count())
                                : parentServiceNumber;

            // One save for all additional photos, stamped with the batch time; its Item2 becomes
            // ImagesFileNames of every operation.
            var savePhotoResult = await ServiceImages.SavePhotosAsync(ManifestPhotoService.Photos, manifestDateTime, parentServiceNumber, TextSource.GetText("Common_Finished_Delivery") + "|" + finished, _imagesState, deliveriesGuids);

            foreach (var group in groupedDeliveries)
            {
                var serviceNumber = group.First().ServiceNumber;
                var time = group.First().Time;
                var groupDateTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, time.Hour, time.Minute, 0);
                // Null when there is no photo collection, and the nullable addition then leaves
                // NumberPictures null as well.
                var additionalPhotosCount = ManifestPhotoService.Photos?.Count();
                var groupFinished = group.First().ServiceNumber;
                // Applies the batch caption rule to the group's size.
                if (group.Count() > 1)
                {
                     groupFinished = TextSource.GetText("Photo_Manifest_Deliveries_Template").SafeFormatTemplate(group.Count());
				}
                
                var finishedText = TextSource.GetText("Common_Finished_Delivery") + "|" + groupFinished;

                // Saved once per group with the group's own time; the file name from Item2 becomes
                // SignImage for each delivery in the group.
                var result = await ServiceImages.SaveManifestPhotoAsync(manifestPhotoPath, serviceNumber, finishedText, TextSource.GetText("Photo_Manifest_Title"), _imagesState, groupDateTime, deliveriesGuids);

                // Save operations
                foreach (var manifestDelivery in @group)
                {
                    // Each delivery points to its group's first service number as parent, and
                    // NumberPictures counts the additional photos plus the manifest photo.
                    var model= new MobileOperationManifestDeliveryModel
                    {
                        ServiceNumber = manifestDelivery.ServiceNumber,
                        ParentServiceNumber = serviceNumber,
                        Notes = notes,
                        ManifestDate = groupDateTime.ToString("dd/MM/yyyy HH:mm:ss", _cultureInfo),
                        PickType = manifestDelivery.IsManualRead ? (int)ServicePickTypeEnum.UserTyped : (int)ServicePickTypeEnum.BarcodeRead,
                        NumberPictures = additionalPhotosCount + 1,
                        SavedImages = additionalPhotosCount,
                        G3code = null,
                        ImagesFileNames = savePhotoResult.Item2,
                        SignImage = Path.GetFileName(result.Item2),
                        SignType = SignatureCaptureTypeEnum.Signature.GetCode()
                    };

                    // Operation types are fetched for each delivery, and the G3 code replaces the
                    // null set in the initializer.
                    var allOperations = await AllOperationTypesFactory.LoadAndGetInstanceAsync();
                    model.G3code = allOperations.GetMobileOperationG3Code(OperationTypeEnum.Manifest);
                    var operation = await MobileOperationsFactory.GetUploadOperationAsync(OperationTypeEnum.Manifest, model, userID);
                    // Each operation is queued under a new GUID.
                    await MobileOperationsList.Instance.AddOperationAsync(OperationTypeEnum.Manifest, operation, Guid.NewGuid());
                }
            }
        }
    }
}
