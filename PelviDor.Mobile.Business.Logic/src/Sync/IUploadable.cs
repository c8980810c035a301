/*
 * Declares an uploadable record: a Guid id, a timestamp, text fields and a raw Volumes byte array,
 * plus methods giving its operation description and parameters.
 */
using PelviDor.Mobile.Business.Entities.Sync;
using System;

namespace PelviDor.Mobile.Business.Logic.Sync
{
    public interface IUploadable
    {
        Guid Id { get; set; }

        DateTime Timestamp { get; set; }

        string Details { get; set; }

        string Information { get; set; }

        string AuxId { get; set; }

        byte[] Volumes { get; set; }

        string GetOperationDescription();

        string GetOperationParameters();
    }
}
