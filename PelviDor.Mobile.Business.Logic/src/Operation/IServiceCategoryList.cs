/*
 * A loadable string-keyed ServiceCategory dictionary that adds a name lookup for a return service
 * code.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using System.Collections.Generic;

namespace PelviDor.Mobile.Business.Logic.Operation
{
    public interface IServiceCategoryList : IAsyncLoadable, IDictionary<string, ServiceCategory>
    {
        string GetReturnServiceName(string returnServiceCode);
    }
}
