/*
 * A return type with id, description, an ask-return flag and sync fields, which Parse can fill
 * from a pipe-separated text.
 */
using JalvaNex.Libraries.Utilities.Extensions;
using System;

namespace PelviDor.Mobile.Business.Entities.Operation
{
    public class ServiceReturnType
    {
        public String ID { get; set; }
        public String Description { get; set; }
        public Boolean AskReturn { get; set; }
        public Guid RecordUID { get; set; }       
        public byte[] RowVersion { get; set; }

        /// <summary>
        /// Expects "description|flag" with an integer flag; "Returned|1" sets Description to
        /// "Returned" and AskReturn to true, "|0" sets an empty Description and false. ID and the
        /// sync fields are left unchanged.
        /// </summary>
        public void Parse(String text)
        {
            // Null or empty text leaves the object untouched.
            if (text.IsNullOrEmpty())
                return;

            var values = text.Split('|');
            Description = values[0];
            // Any non-zero integer becomes true; text after the flag is ignored, and a second part
            // that is not an integer makes Convert.ToInt32 throw.
            AskReturn = Convert.ToBoolean(Convert.ToInt32(values[1]));
        }
    }
}
