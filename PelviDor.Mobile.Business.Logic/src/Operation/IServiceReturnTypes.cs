/*
 * A loadable string-keyed ServiceReturnType dictionary with a description lookup per id and a flag
 * for whether to ask about the return.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using System.Collections.Generic;

namespace PelviDor.Mobile.Business.Logic.Operation
{
    public interface IServiceReturnTypes : IAsyncLoadable, IDictionary<string, ServiceReturnType>
    {
        string GetDescription(string returnTypeID);

        bool MustAskReturn(string returnTypeID);
    }
}
