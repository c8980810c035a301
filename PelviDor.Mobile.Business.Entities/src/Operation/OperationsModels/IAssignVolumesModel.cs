/*
 * Contract for models carrying volume data as raw bytes, marked JsonIgnore for Json.NET.
 */
using Newtonsoft.Json;

namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    public interface IAssignVolumesModel
    {
        [JsonIgnore]
        byte[] Volumes { get; set; }
    }
}
