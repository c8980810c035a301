/*
 * Mutable data for one instruction row: order, description, code, observation text, conditions and
 * record identity.
 */
using System;

namespace PelviDor.Mobile.Business.Entities.Operation.Assistants
{
    public class Instruction
    {
        public Int32 Id { get; set; }
        public Int32 StepTypeId { get; set; }
        public Int32 Order { get; set; }
        public String Description { get; set; }
        public String G3Code { get; set; }
        public String Observation { get; set; }
        /// <summary>
        /// RecordUID and RowVersion are plain settable values; nothing in this class fills or
        /// checks them.
        /// </summary>
        public Guid RecordUID { get; set; }
        public Byte[] RowVersion { get; set; }
        public String Conditions { get; set; }
        public String ObservationStateParameterId { get; set; }
    }
}
