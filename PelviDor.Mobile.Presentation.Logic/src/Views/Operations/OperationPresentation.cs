/*
 * Carries one operation's display values for a list row: its type, id, texts, raw and formatted
 * time, image index and whether the row can be selected.
 */
using System;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Presentation.Logic.Common;

namespace PelviDor.Mobile.Presentation.Logic.Views.Operations
{
    public class OperationPresentation
    {
        public bool IsSelectable { get; set; }
        public OperationTypeEnum Type { get; set; }
        public Guid OperationId { get; set; }
        public string AuxID { get; set; }
        public string Description { get; set; }
        public string Detail { get; set; }
        public string Information { get; set; }
        public DateTime Time { get; set; }
        public string FomattedTime { get; set; }
        public int ImageIndex { get; set; }
        /// <summary>
        /// Looked up in Constants.OperationsImageMapping on every read, so ImageIndex must name an
        /// entry that mapping holds.
        /// </summary>
        public string OperationImageResourcePath => Constants.OperationsImageMapping[ImageIndex];
    }
}
