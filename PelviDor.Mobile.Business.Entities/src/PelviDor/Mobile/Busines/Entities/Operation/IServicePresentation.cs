/*
 * Declares what a service list entry exposes to presentation code. This includes display texts
 * (Info1 to Info3, location, time limit, volumes), flags for selection, unread and late, ordering,
 * the parent ServiceEntity, and coordinates with a GPS check. It also carries a barcode and
 * settings for multiple selection and document capture. Two Initialize overloads fill these values
 * from different sets of inputs.
 */
using System.Collections.ObjectModel;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.ServiceLists;

namespace PelviDor.Mobile.Busines.Entities.Operation
{
    public interface IServicePresentation
    {
        string Category { get; set; }
        string Id { get; set; }
        string ImageId { get; set; }
        string Info1 { get; set; }
        string Info2 { get; set; }
        string Info3 { get; set; }
        int Volumes { get; set; }

        bool IsSelected { get; set; }
        bool IsUnread { get; set; }
        bool IsLate { get; set; }

        string Location { get; set; }
        string CompletionTriesInfo { get; set; }
        string TimeLimit { get; set; }
        string AditionalInfo { get; set; }

        ObservableCollection<AditionalInfo> AditionalInfoList { get; set; }

        string VolumesInfo { get; set; }

        int Order { get; set; }
        PelviDor.Mobile.Business.Entities.Operation.ServiceEntity Parent { get; set; }
        PelviDor.Mobile.Business.Entities.Operation.ServiceTypeEnum Type { get; set; }
        PelviDor.Mobile.Business.Entities.Operation.ServicesOrderEnum OrderType { get; set; }

        System.Collections.Generic.List<ServiceListFieldsConfigSetting> SelectedServicesFields { get; set; }
        /// <summary>
        /// Get-only, so each implementer decides deletability from its own state.
        /// </summary>
        bool CanBeDeleted { get; }
        double? Latitud { get; set; }
        double? Longitud { get; set; } 

        /// <summary>
        /// Get-only; implementers derive it, presumably from Latitud and Longitud, which are
        /// nullable.
        /// </summary>
        bool HasGpsLocation { get; }

        string Barcode { get; set; }
        bool AllowsMultipleServicesSelected { get; set; }

        bool AllowMultipleServiceWithDocumentCapture { get; set; }

        bool HasDocumentCapture { get; set; }

        /// <summary>
        /// This overload takes the unread flag, service type, volume count, selected field
        /// settings, order type and coordinates.
        /// </summary>
        void Initialize(string category, string completionTriesInfo, string id, string imageId, string info1, string info2,
            string info3, bool isUnread, string location, ServiceTypeEnum serviceType, int volumes, System.Collections.Generic.List<ServiceListFieldsConfigSetting> selectedServicesFields, ServicesOrderEnum orderType, double? latitud, double? longitud);

        /// <summary>
        /// This overload takes late and selected flags, a time limit and a volume info string in
        /// place of the type, count, fields and order arguments.
        /// </summary>
        void Initialize(string category, string completionTriesInfo, string id, string imageId, string info1, string info2, 
            string info3, bool isLate, bool isSelected, string timeLimit, string volumeInfo, double? latitud, double? longitud);
    }
}
