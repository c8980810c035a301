/*
 * Evaluates Flee expressions against services. Boolean filters pick services from a list, and
 * dynamic expressions yield a text value for ordering or an icon name. Each expression is compiled
 * against a context built from one service, then reused for every other service by rewriting the
 * _service variable and the expression Owner. Compiled expressions are cached by their text and
 * reused under a lock on their context. RegisterImport must run before any expression is built.
 */
#region using directives

using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using PelviDor.Mobile.Business.Entities;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.ServiceLists;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Busines.Entities.Operation;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.UserManagement;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Libraries.Utilities;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Libraries.Utilities.Results;

using Flee.PublicTypes;

#endregion

namespace PelviDor.Mobile.Business.Logic.Operation.Services.Lists
{
    public class ServiceExpressionEvaluator : IServiceExpressionEvaluator
    {
        #region Fields

        /// <summary>
        /// Types whose members expressions may call; set only by RegisterImport and null until
        /// then, in which case building any context throws and the public methods return that as an
        /// error result.
        /// </summary>
        private Type[] _types;
        /// <summary>
        /// Cache of compiled boolean filters used only by the search-filter overload of Filter; the
        /// two string overloads compile afresh on every call.
        /// </summary>
        private ConcurrentBag<EvaluatorInfo> _valuatorInfoList = new ConcurrentBag<EvaluatorInfo>();
        /// <summary>
        /// Cache of compiled dynamic expressions shared by GetValue and GetIconName, so whichever
        /// method first compiles a given text fixes the context the other reuses for that text.
        /// </summary>
        private ConcurrentBag<EvaluatorInfo> _expressionEvaluatorInfoList = new ConcurrentBag<EvaluatorInfo>();

        #endregion

        #region Properties

        protected ILoggedUser LoggedUser { get; }
        protected IGeneralConfiguration GeneralConfiguration { get; }

        #endregion

        #region Constructors

        public ServiceExpressionEvaluator(ILoggedUser loggedUser, IGeneralConfiguration generalConfiguration)
        {
            this.LoggedUser = loggedUser ?? throw new ArgumentNullException(nameof(loggedUser));
            this.GeneralConfiguration = generalConfiguration ?? throw new ArgumentNullException(nameof(generalConfiguration));
        }

        #endregion

        #region Methods

        /// <inheritdoc/>
        public FunctionResult<IEnumerable<ServiceEntity>> Filter(string filter, IEnumerable<ServiceEntity> servicesToFilter)
        {
            // Compiles the filter once per call with the first service as owner, then tests each
            // service by swapping _service and the expression Owner; services that yield true are
            // kept in input order.
            var filteredResult = new List<ServiceEntity>();
            // A null or empty input returns an empty success without compiling, so a malformed
            // filter only surfaces once there is something to filter.
            if (!servicesToFilter.SafeAny())
                return FunctionResult<IEnumerable<ServiceEntity>>.Success(Enumerable.Empty<ServiceEntity>());

            try
            {
                // The time variables are captured once here, so every service in the loop is
                // tested against the same current time.
                var expressionContext = this.GetExpressionContext(servicesToFilter.First(), LoggedUser.User, DateTime.Now);
                var expression = expressionContext.CompileGeneric<bool>(filter);
                foreach (var t in servicesToFilter)
                {
                    expressionContext.Variables["_service"] = t;
                    expression.Owner = t;
                    if (expression.Evaluate())
                        filteredResult.Add(t);
                }

                return FunctionResult<IEnumerable<ServiceEntity>>.Success(filteredResult);
            }
            catch (Exception ex)
            {
                // Compile or evaluation errors are returned as a failed result with details
                // instead of being thrown.
                return FunctionResult<IEnumerable<ServiceEntity>>.ErrorWithDetails(ex);
            }
        }

        /// <summary>
        /// Works like the first overload, but also exposes fieldToSearchValue to the expression as
        /// _filter, so a filter can compare service fields with a search text.
        /// </summary>
        public FunctionResult<IEnumerable<ServiceEntity>> Filter(string filter, IEnumerable<ServiceEntity> servicesToFilter, string fieldToSearchValue)
        {
            var filteredResult = new List<ServiceEntity>();
            if (!servicesToFilter.SafeAny())
            {
                return FunctionResult<IEnumerable<ServiceEntity>>.Success(Enumerable.Empty<ServiceEntity>());
            }

            try
            {
                var expressionContext = this.GetExpressionContext(servicesToFilter.First(), LoggedUser.User, DateTime.Now, fieldToSearchValue);
                var expression = expressionContext.CompileGeneric<bool>(filter);
                foreach (var t in servicesToFilter)
                {
                    expressionContext.Variables["_service"] = t;
                    // GetExpressionContext defines _filter only for a non-empty search value, so
                    // with an empty value a filter that names _filter fails at compilation, before
                    // this loop runs.
                    expressionContext.Variables["_filter"] = fieldToSearchValue;
                    expression.Owner = t;
                    if (expression.Evaluate())
                        filteredResult.Add(t);
                }

                return FunctionResult<IEnumerable<ServiceEntity>>.Success(filteredResult);
            }
            catch (Exception ex)
            {
                return FunctionResult<IEnumerable<ServiceEntity>>.ErrorWithDetails(ex);
            }
        }

        /// <summary>
        /// Keeps the presentations whose parent service passes the search filters. A set Common
        /// expression applies to all of them; otherwise the Delivery expression applies to delivery
        /// services and the Picking expression to the rest. Compiled expressions are cached in
        /// _valuatorInfoList, so repeated calls with the same filter text skip compilation.
        /// </summary>
        public FunctionResult<IEnumerable<IServicePresentation>> Filter(SearchFilters searchFilters, IEnumerable<IServicePresentation> servicesToFilter, string fieldToSearchValue)
        {
            var filteredResult = new List<IServicePresentation>();
            if (!servicesToFilter.SafeAny())
            {
                return FunctionResult<IEnumerable<IServicePresentation>>.Success(Enumerable.Empty<IServicePresentation>());
            }

            // Without search filters there is no expression to narrow by, so every service is kept.
            if (searchFilters == null)
            {
                // Returns the input sequence itself, not a copy.
                return FunctionResult<IEnumerable<IServicePresentation>>.Success(servicesToFilter);
            }

            try
            {
                var commonInfo = new FilterInfo();
                var deliveriesInfo = new FilterInfo();
                var pickingsInfo = new FilterInfo();

                // A non-empty Common filter replaces the separate delivery and picking filters.
                if (searchFilters != null && !string.IsNullOrEmpty(searchFilters.Common))
                {
                    // When Common is set, the delivery and picking FilterInfo objects stay empty;
                    // the loop below makes the same Common test, so it never reaches them.
                    CreateExpressionAndAddToList(commonInfo, searchFilters.Common, fieldToSearchValue, servicesToFilter);
                }
                else
                {
                    // Both expressions are prepared even if the list holds only one kind of
                    // service.
                    CreateExpressionAndAddToList(deliveriesInfo, searchFilters.Delivery, fieldToSearchValue, servicesToFilter);
                    CreateExpressionAndAddToList(pickingsInfo, searchFilters.Picking, fieldToSearchValue, servicesToFilter);
                }

                foreach (var serviceInfo in servicesToFilter)
                {
                    if (!string.IsNullOrEmpty(searchFilters.Common))
                    {
                        EvaluateService(commonInfo, serviceInfo, fieldToSearchValue, filteredResult);
                    }
                    else if (serviceInfo.Parent.IsDeliveryType())
                    {
                        EvaluateService(deliveriesInfo, serviceInfo, fieldToSearchValue, filteredResult);
                    }
                    else
                    {
                        EvaluateService(pickingsInfo, serviceInfo, fieldToSearchValue, filteredResult);
                    }
                }

                return FunctionResult<IEnumerable<IServicePresentation>>.Success(filteredResult);
            }
            catch (Exception ex)
            {
                return FunctionResult<IEnumerable<IServicePresentation>>.ErrorWithDetails(ex);
            }
        }

        /// <summary>
        /// Looks up the filter text in the cache by exact string match. On a miss it builds a
        /// context from the first service's parent, compiles a boolean expression and stores both.
        /// On a hit it reuses the stored pair, whose variables EvaluateService then overwrites.
        /// </summary>
        private void CreateExpressionAndAddToList(FilterInfo filterInfo, string filter, string fieldToSearchValue, IEnumerable<IServicePresentation> servicesToFilter)
        {
            var value = _valuatorInfoList.SafeFirstOrDefault(a => a.Filter == filter);

            if (value == null)
            {
                filterInfo.ExpressionContext = this.GetExpressionContext(servicesToFilter.First().Parent, LoggedUser.User, DateTime.Now, fieldToSearchValue);
                filterInfo.Expression = filterInfo.ExpressionContext.CompileGeneric<bool>(filter);

                _valuatorInfoList.Add(new EvaluatorInfo { Filter = filter, Context = filterInfo.ExpressionContext, Expression = filterInfo.Expression });
            }
            else
            {
                filterInfo.ExpressionContext = value.Context;
                filterInfo.Expression = value.Expression as IGenericExpression<bool>;
            }
        }

        /// <summary>
        /// Locks the context because the same cached context and expression serve every caller with
        /// this filter text, and each evaluation first rewrites _service, _filter and Owner;
        /// without the lock, two threads could evaluate against each other's service.
        /// </summary>
        private void EvaluateService(FilterInfo filterInfo, IServicePresentation service, string fieldToSearchValue, List<IServicePresentation> result)
        {
            lock (filterInfo.ExpressionContext)
            {
                filterInfo.ExpressionContext.Variables["_service"] = service.Parent;
                filterInfo.ExpressionContext.Variables["_filter"] = fieldToSearchValue;
                filterInfo.Expression.Owner = service.Parent;
                if (filterInfo.Expression.Evaluate())
                    result.Add(service);
            }
        }

        /// <summary>
        /// Builds a context for filter expressions. It imports the registered types and uses the
        /// first service as owner. It defines _service, the logged user's UserID and StoreID, the
        /// current time from DateTimeExtensions and the raw device time, and _filter when a search
        /// value is given.
        /// </summary>
        private ExpressionContext GetExpressionContext(ServiceEntity firstOwner, UserInfo userInfo, DateTime currentDatetimeDevice, string fieldToSearchValue = "")
        {
            ExpressionContext expressionContext = new ExpressionContext(firstOwner);
            foreach (var type in this._types)
                expressionContext.Imports.AddType(type);

            if (!string.IsNullOrEmpty(fieldToSearchValue))
                expressionContext.Variables["_filter"] = fieldToSearchValue;
            expressionContext.Variables["_service"] = firstOwner;
            expressionContext.Variables["_loggedMessenger"] = userInfo.UserID;
            expressionContext.Variables["_loggedFranchise"] = userInfo.StoreID;
            expressionContext.Variables["_currentDateTime"] = DateTimeExtensions.GetCurrentDateTime(currentDatetimeDevice);
            expressionContext.Variables["_currentDateTimeDevice"] = currentDatetimeDevice;
            // With en-US parsing, numeric literals in expressions use a dot for decimals, so 1.5
            // reads as one and a half whatever the device culture is.
            expressionContext.Options.ParseCulture = new CultureInfo("en-US");

            return expressionContext;
        }

        /// <summary>
        /// Context for GetValue, defining only _service and, when the order is not None, _order;
        /// GetValue sets _order again before each evaluation.
        /// </summary>
        private ExpressionContext GetExpressionContext(ServiceEntity firstOwner, ServicesOrderEnum orderType, string fieldToSearchValue = "")
        {
            ExpressionContext expressionContext = new ExpressionContext(firstOwner);
            foreach (var type in this._types)
                expressionContext.Imports.AddType(type);

            expressionContext.Variables["_service"] = firstOwner;
            if (orderType != ServicesOrderEnum.None)
                expressionContext.Variables["_order"] = orderType;
            expressionContext.Options.ParseCulture = new CultureInfo("en-US");

            return expressionContext;
        }

        /// <summary>
        /// Context for GetIconName, with only _service defined besides the imported types.
        /// </summary>
        private ExpressionContext GetExpressionContextForIconName(ServiceEntity firstOwner, string fieldToSearchValue = "")
        {
            var expressionContext = new ExpressionContext(firstOwner);
            foreach (var type in this._types)
                expressionContext.Imports.AddType(type);

            expressionContext.Variables["_service"] = firstOwner;
            expressionContext.Options.ParseCulture = new CultureInfo("en-US");

            return expressionContext;
        }

        /// <inheritdoc/>
        public FunctionResult<string> GetValue(string expressionString, ServiceEntity serviceToEvaluate, ServicesOrderEnum orderType)
        {
            // The log text records each step reached and is written out only if an exception
            // occurs, showing how far the call got.
            StringBuilder orderLog = new StringBuilder();
            orderLog.Append($"GetValue ExpressionString: {expressionString}");

            try
            {
                ExpressionContext expressionContext;
                IDynamicExpression expression;

                // A cache hit reuses the context and compiled expression, even if GetIconName
                // first built them for the same text.
                var value = _expressionEvaluatorInfoList.FirstOrDefault(a => a.Filter == expressionString);
                if (value != null)
                {
                    orderLog.AppendLine("GetValue Expression Exist.");
                    expressionContext = value.Context;
                    expression = value.Expression as IDynamicExpression;
                }
                else
                {                    
                    orderLog.AppendLine("Create Expression init");

                    orderLog.AppendLine("GetExpressionContext init");
                    expressionContext = GetExpressionContext(serviceToEvaluate, orderType);
                    orderLog.AppendLine("GetExpressionContext end");

                    orderLog.AppendLine("Compile Dynamic expression init");
                    expression = expressionContext.CompileDynamic(expressionString);
                    orderLog.AppendLine("Compile Dynamic expression end");

                    orderLog.AppendLine("Add expression to _expressionEvaluatorInfoList init");
                    _expressionEvaluatorInfoList.Add(new EvaluatorInfo { Filter = expressionString, Context = expressionContext, Expression = expression });
                    orderLog.AppendLine("Add expression to _expressionEvaluatorInfoList end");

                    orderLog.AppendLine("Create Expression end");
                }

                string valueResult;
                // Locked because the cached context is shared between callers; the variables and
                // Owner set here must not change before Evaluate reads them.
                lock (expressionContext)
                {
                    orderLog.AppendLine("add expression variables init");
                    expressionContext.Variables["_service"] = serviceToEvaluate;
                    expressionContext.Variables["_order"] = orderType;
                    expression.Owner = serviceToEvaluate;
                    orderLog.AppendLine("add expression variables end");

                    // A result of any type becomes text through ToString, so a number or date
                    // comes back formatted with the current culture.
                    valueResult = expression.Evaluate().ToString();
                }
                orderLog.Append("GetValue end");

                return FunctionResult<string>.Success(valueResult);
            }
            catch (Exception ex)
            {
                // The failure is logged with the step trail and returned as an error result, so
                // callers never see the exception.
                LoggingManager.Instance.ErrorAsync(ex, orderLog.ToString());
                return FunctionResult<string>.ErrorWithDetails(ex);
            }
        }

        /// <inheritdoc/>
        public FunctionResult<string> GetIconName(string expressionString, ServiceEntity serviceToEvaluate)
        {
            // Works like GetValue, but builds its context with GetExpressionContextForIconName and
            // sets no _order before evaluating.
            StringBuilder orderLog = new StringBuilder();
            orderLog.Append($"GetIconName ExpressionString: {expressionString}");

            try
            {                

                ExpressionContext expressionContext;
                IDynamicExpression expression;

                var value = _expressionEvaluatorInfoList.FirstOrDefault(a => a.Filter == expressionString);
                if (value != null)
                {
                    orderLog.AppendLine("GetIconName Expression Exist.");
                    expressionContext = value.Context;
                    expression = value.Expression as IDynamicExpression;
                }
                else
                {
                    orderLog.AppendLine("Create Expression init");

                    orderLog.AppendLine("GetExpressionContext init");
                    expressionContext = GetExpressionContextForIconName(serviceToEvaluate);
                    orderLog.AppendLine("GetExpressionContext end");

                    orderLog.AppendLine("Compile Dynamic expression init");
                    expression = expressionContext.CompileDynamic(expressionString);
                    orderLog.AppendLine("Compile Dynamic expression end");

                    orderLog.AppendLine("Add expression to _expressionEvaluatorInfoList init");
                    _expressionEvaluatorInfoList.Add(new EvaluatorInfo { Filter = expressionString, Context = expressionContext, Expression = expression });
                    orderLog.AppendLine("Add expression to _expressionEvaluatorInfoList end");

                    orderLog.AppendLine("Create Expression end");
                }

                string valueResult;
                lock (expressionContext)
                {
                    orderLog.AppendLine("add expression variables init");
                    expressionContext.Variables["_service"] = serviceToEvaluate;
                    expression.Owner = serviceToEvaluate;
                    orderLog.AppendLine("add expression variables end");

                    valueResult = expression.Evaluate().ToString();
                }
                orderLog.Append("GetIconName end");

                return FunctionResult<string>.Success(valueResult);
            }
            catch (Exception ex)
            {
                LoggingManager.Instance.ErrorAsync(ex, orderLog.ToString());
                return FunctionResult<string>.ErrorWithDetails(ex);
            }
        }

        /// <summary>
        /// Replaces rather than extends the imported types; only contexts built afterwards see the
        /// new set, because cached contexts keep the types they were built with.
        /// </summary>
        public void RegisterImport(params Type[] types)
        {
            this._types = types;
        }

        #endregion

        #region Auxiliars Classes

        /// <summary>
        /// Holds the context and boolean expression for one branch (common, delivery or picking)
        /// within a single Filter call.
        /// </summary>
        private class FilterInfo
        {
            public ExpressionContext ExpressionContext { get; set; }

            public IGenericExpression<bool> Expression { get; set; }
        }

        /// <summary>
        /// Cache entry keyed by expression text; Expression holds a boolean or a dynamic expression
        /// depending on which cache holds it, and readers cast it back.
        /// </summary>
        private class EvaluatorInfo
        {
            public string Filter { get; set; }

            public ExpressionContext Context { get; set; }

            public IExpression Expression { get; set; }
        }

        #endregion

    }
}
