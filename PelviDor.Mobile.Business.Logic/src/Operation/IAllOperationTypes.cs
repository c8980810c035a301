/*
 * Declares operation-type lookup keyed by OperationTypeEnum: the full dictionary, one type's
 * G3Code, and whether that type has backup.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using System.Collections.Generic;

namespace PelviDor.Mobile.Business.Logic.Operation
{
    public interface IAllOperationTypes : IAsyncLoadable
    {
        string GetMobileOperationG3Code(OperationTypeEnum type);

        bool HasBackup(OperationTypeEnum type);

        Dictionary<OperationTypeEnum, OperationType> OperationTypes { get; }
    }
}
