/*
 * Records one taken photo for a capture slot, with the slot's id, the chosen capture type, capture
 * and app enums, the optional flag and its PhotoInfo.
 */
using System;
using PelviDor.Mobile.Business.Entities.Common;

namespace PelviDor.Mobile.Business.Entities.Operation.Assistants
{
	public class CapturePhoto
	{
        public String Id { get; set; }
        public String SelectedCaptureType { get; set; }
        public AssistantCaptureEnum Capture { get; set; }
        public AssistantCaptureAppEnum App { get; set; }
        public Boolean Optional { get; set; }

        public PhotoInfo Photo { get; set; }
	}
}
