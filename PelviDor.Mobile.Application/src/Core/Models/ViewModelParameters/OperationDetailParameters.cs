/*
 * Holds one operation Guid, which is Guid.Empty until assigned.
 */
using System;

namespace PelviDor.Mobile.Application.Core.Models.ViewModelParameters
{
    public class OperationDetailParameters
    {
        public Guid OperationId { get; set; }
    }
}
