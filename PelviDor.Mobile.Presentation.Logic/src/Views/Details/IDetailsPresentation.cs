/*
 * Details of one service: the entity, its barcode, service and envelope numbers and title, and
 * grouped service rows in an observable collection. It also holds an optional photo as a memory
 * stream, and the volumes kept for a non-documented service.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Busines.Entities.Operation;

namespace PelviDor.Mobile.Presentation.Logic.Views.Details {
    public interface IDetailsPresentation {
        ServicePickTypeEnum PickType { get; set; }
        ObservableCollection<GroupItem<IServicePresentation>> Presentation { get; set; }
        ServiceEntity Service { get; set; }
        string ServiceBarcode { get; set; }
        string ServiceNumber { get; set; }
        string EnvelopeNumber { get; set; }
        string Title { get; set; }
        MemoryStream Photo { get; set; }
        /// <summary>
        /// HasPhoto is read-only, while Photo is settable, so the flag comes from the implementing
        /// class rather than from callers.
        /// </summary>
        bool HasPhoto { get; }
        bool IsNonDocumented { get; set; }
        bool IsSelected { get; set; }
        List<Volume> NonDocumentedVolumes { get; set; }
        bool IsEmpty { get; set; }
    }
}
