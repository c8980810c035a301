/*
 * Contract for a model that holds anomaly values keyed by string, plus a state type.
 */
using System.Collections.Generic;

namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    public interface IAnomaliesModel
    {
        Dictionary<string, object> AnomalyValues { get; set; }
        string StateType { get; set; }
    }
}
