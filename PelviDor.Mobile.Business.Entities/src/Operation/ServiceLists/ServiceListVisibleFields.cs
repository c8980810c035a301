/*
 * Names a list by ListId and the ids of the fields shown in it.
 */
using System.Collections.Generic;

namespace PelviDor.Mobile.Business.Entities.Operation.ServiceLists
{
    public class ServiceListVisibleFields
    {
        public string ListId { get; set; }

        public List<string> FieldsId { get; set; }
    }
}
