/*
 * Declares evaluation of expression strings over services: filtering entities or presentations,
 * computing a display value under a given order, and choosing an icon name. Every result comes
 * wrapped in a FunctionResult. RegisterImport takes the types to register.
 */
using JalvaNex.Libraries.Utilities.Results;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.ServiceLists;
using PelviDor.Mobile.Busines.Entities.Operation;
using System;
using System.Collections.Generic;

namespace PelviDor.Mobile.Business.Logic.Operation.Services.Lists
{
    public interface IServiceExpressionEvaluator
    {
        /// <summary>
        /// Because of params, callers can pass several types at once or none, which yields an empty
        /// array rather than null.
        /// </summary>
        void RegisterImport(params Type[] types);

        FunctionResult<IEnumerable<ServiceEntity>> Filter(string filter, IEnumerable<ServiceEntity> servicesToFilter);

        FunctionResult<IEnumerable<ServiceEntity>> Filter(string filter, IEnumerable<ServiceEntity> servicesToFilter, string fieldToSearchValue);

        FunctionResult<IEnumerable<IServicePresentation>> Filter(SearchFilters searchFilters, IEnumerable<IServicePresentation> servicesToFilter, string fieldToSearchValue);

        FunctionResult<string> GetValue(string expressionString, ServiceEntity serviceToEvaluate, ServicesOrderEnum orderType);

        FunctionResult<string> GetIconName(string expressionString, ServiceEntity serviceToEvaluate);
    }
}
