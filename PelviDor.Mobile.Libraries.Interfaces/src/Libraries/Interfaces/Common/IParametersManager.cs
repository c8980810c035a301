/*
 * Contract for a parameter store that is loaded through IAsyncLoadable. It exposes parameters
 * keyed by string, plus asynchronous existence checks, validity checks and typed reads by enum
 * key, with a fallback value chosen by the caller.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Common;

namespace PelviDor.Mobile.Libraries.Interfaces.Common
{
    public interface IParametersManager: IAsyncLoadable
    {
        Dictionary<string, Parameter> Parameters { get; }

        Task<bool> ExistsAsync(ParametersEnum param);

        Task<T> GetTypedValueAsync<T>(ParametersEnum param, T defaultValue = default(T));

        Task<bool> IsParameterValidAsync(ParametersEnum param);  
    }
}
