/*
 * Describes one selectable option for a capture: its text, the app to use, input and output
 * parameter strings, record identity fields and an ICaptureEngine; every property is publicly
 * settable.
 */
using System;
using PelviDor.Mobile.Business.Entities.Operation.Assistants.CaptureEngines;

namespace PelviDor.Mobile.Business.Entities.Operation.Assistants
{
    public class AssistantCaptureType
    {
        public String Capture { get; set; }
        public String Description { get; set; }

        public AssistantCaptureAppEnum App { get; set; }
        public String InputParams { get; set; }
        public String OutputParams { get; set; }
        public Guid RecordUID { get; set; }
        public Byte[] RowVersion { get; set; }
        public Boolean Default { get; set; }

        public ICaptureEngine CaptureEngine { get; set; }
    }
}
