/*
 * Holds the display state of one photo slot: its key, title, photo and thumbnail paths, and a list
 * of check-list instructions. SelectInstruction flips one instruction's flag and then hands the
 * whole instruction list back to the owning ServicePhotosPresentation. That owner pushes the
 * selection into the current assistant and persists it.
 */
using PelviDor.Mobile.Presentation.Logic.Common.Assistants;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JalvaNex.Libraries.Core.Models;
using JalvaNex.Libraries.Utilities.Extensions;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Operation.Assistants;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Presentation.Logic.Common;

namespace PelviDor.Mobile.Presentation.Logic.Views.Photos
{
    public class PhotoPresentation
    {
        public AssistantCaptureEnum Capture { get; set; }
        public string Title { get; set; }
        public string SubTitle { get; set; }
        public string Key { get; set; }
        public string Path { get; set; }
        public string ThumbnailPath { get; set; }
        /// <summary>
        /// HasPhoto depends only on Path, so a slot that has a thumbnail path but no Path still
        /// counts as having no photo.
        /// </summary>
        public bool HasPhoto => !string.IsNullOrEmpty(Path);
        public IEnumerable<ICheckListItemPresentation> Instructions { get; internal set; }
        public bool IsOptional { get; set; }
        public IList<AssistantCaptureType> AvailableCaptureTypes { get; set; }

        private ServicePhotosPresentation _parent;

        public PhotoPresentation(ServicePhotosPresentation parent, IList<AssistantCaptureType> availableCaptureEngines = null)
        {
            AvailableCaptureTypes = availableCaptureEngines;
            Instructions = new List<ICheckListItemPresentation>();
            _parent = parent;
        }

        public void SelectInstruction(int instructionId, bool isSelected)
        {
            // Returns without calling the parent when Instructions is null or no instruction has
            // the id. When ids repeat, only the first match is changed.
            if (Instructions == null || !Instructions.Any(i => i.Id == instructionId))
            {
                return;
            }

            Instructions.FirstOrDefault(i => i.Id == instructionId).IsSelected = isSelected;
            // The parent passed to the constructor is used here. The full list is sent, not just
            // the changed item.
            _parent.SelectInstructions(Instructions);
        }
    }
}
