using System;

namespace PelviDor.Mobile.Business.Entities.Common
{
    public class UsualExpression
    {
        public string Context { get; set; }
        public string Statement { get; set; }

        public Guid RecordUID { get; set; }
        public byte[] RowVersion { get; set; }

        //Format code: 
        //      Line Separator | represents the first separator. So we'll have 2 elements divided.
        //      (Context | Statement | |)
        public void Parse(string text)
        {
            // Null or text without '|' leaves both properties unchanged; from "A|B|" only "A" and
            // "B" are taken.
            var parts = text?.Split(new char[]{ '|' }) ?? new string[] { };

            if (parts.Length < 2)
                return;

            Context = parts[0];
            Statement = parts[1];
        }
    }
}
