/*
 * Holds the description, service number, photo strings and signature strings shown for one
 * operation; HasPhotos and HasSignatures treat a null list the same as an empty one.
 */
using System.Collections.Generic;
using PelviDor.Mobile.Business.Entities.Sync;

namespace PelviDor.Mobile.Presentation.Logic.Views.Operations
{
    public class OperationDetailsPresentation
    {
        public IList<string> Photos { get; set; }
        public IList<string> Signatures { get; set; }

        public bool HasPhotos => Photos != null && Photos.Count > 0;
        public bool HasSignatures => Signatures != null && Signatures.Count > 0;

        public string OperationDescription { get; set; }

        public string ServiceNumber { get; set; }
    }
}
