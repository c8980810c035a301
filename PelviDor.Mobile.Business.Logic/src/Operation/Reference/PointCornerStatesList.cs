/*
 * Builds the list of point corners offered when finalizing a delivery or picking, from stored
 * PointCornerState records. GetPointCornerStatesForExecutionAsync filters the states by action and
 * by the profile's allowed types. Each remaining state becomes one entry, or for source states the
 * corners that PointCornersList allows the logged user. GetDefaultPointCornerForExecutionAsync
 * then preselects one entry, checking the user's credentials first and the parent service second.
 */
namespace PelviDor.Mobile.Business.Logic.Operation.Reference
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading.Tasks;
	using PelviDor.Mobile.Business.Entities.Operation;
	using PelviDor.Mobile.Business.Entities.Operation.PointCorners;
	using PelviDor.Mobile.Business.Entities.UserManagement;
	using PelviDor.Mobile.Business.Logic.Common;
	using PelviDor.Mobile.Business.Logic.UserManagement;
	using PelviDor.Mobile.Libraries.Interfaces.Common;
	using PelviDor.Mobile.Libraries.Interfaces.Operation.Reference;
	using PelviDor.Mobile.Libraries.Interfaces.Resources.Local;
	using PelviDor.Mobile.Libraries.Interfaces.UserManagement;
	using PelviDor.Mobile.Resources.Local;
	using JalvaNex.Libraries.Utilities.Extensions;

    public class PointCornerStatesList : SyncableEntityList<PointCornerState>, IPointCornerStatesList
	{
		private readonly IResourceAccess<PointCornerState> _dataAccess;

        public PointCornerStatesList(IAsyncLoadableFactory<ICredentialsList> credentialsListFactory, Store store, IPointCornersList pointCornersList
			                        , IAsyncLoadableFactory<IProfileParametersList> profileParametersFactory, ILoggedUser loggedUser)
            : base(store)
        {
            // Construction fails fast when the store or its PointCornerStates accessor is null.
            _dataAccess = store?.PointCornerStates ?? throw new ArgumentNullException("PointCornerStates");
            CredentialsListFactory = credentialsListFactory ?? throw new ArgumentNullException("credentialsListFactory");
            PointCornersList = pointCornersList ?? throw new ArgumentNullException("pointCornersList");
			ProfileParametersFactory = profileParametersFactory ?? throw new ArgumentNullException("profileParametersFactory");
            LoggedUser = loggedUser;
		}

		/// <summary>
		/// Maps each record's RecordUid to its row version; two records with the same RecordUid
		/// make ToDictionary throw.
		/// </summary>
		protected override IDictionary<Guid, byte[]> GetRowversionDictionary(List<PointCornerState> list)
        {
            return list.ToDictionary(s => s.RecordUid, s => s.Rowversion);
        }

        protected override IResourceAccess<PointCornerState> DataAccess => _dataAccess;
        public IAsyncLoadableFactory<ICredentialsList> CredentialsListFactory { get; }
		protected IPointCornersList PointCornersList { get; }
		public IAsyncLoadableFactory<IProfileParametersList> ProfileParametersFactory { get; }
		protected ILoggedUser LoggedUser { get; }

		public Task<IEnumerable<PointCornerState>> GetAllPointCornerStatesAsync()
        {
            return DataAccess.SelectAsync();
		}

        public async Task<IEnumerable<ExecutionPointCorner>> GetPointCornerStatesForExecutionAsync(bool isDeliveryType, bool isPartialDelivery, 
                                                                             IEnumerable<PointCornerState> pointCornerStates, 
                                                                             IEnumerable<PointCorner> allPointCorners)
        {
			// Profile parameters are loaded before use, and the allowed set differs between
			// delivery and picking.
			var profileParameters = await ProfileParametersFactory.LoadAndGetInstanceAsync();
			var allowedPointCornerStates = await profileParameters.GetAllowedFinalizePointCornersAsync(isDeliveryType);
            // Delivery keeps Delivery and PartialDelivery states, picking keeps Picking states;
            // the query is lazy, so later Where calls just narrow it.
            var filteredServiceTypePointCornerStates = pointCornerStates.Where(p => (isDeliveryType && (p.Action == (int)PointCornerStateActionEnum.Delivery || p.Action == (int)PointCornerStateActionEnum.PartialDelivery)) || (!isDeliveryType && p.Action == (int)PointCornerStateActionEnum.Picking));
            var filteredPointCorners = new List<ExecutionPointCorner>();
            Func<PointCornerState, string> getG3CodeFunc = pcs => pcs.G3Code;
			Func<PointCornerState, string> getPartialServiceG3CodeFunc = pcs => "";

			// Partial delivery pairs codes by point type: a PartialDelivery state of type X with
			// G3Code B and a Delivery state of type X with G3Code A give an entry with G3Code A
			// and PartialServiceG3Code B; with no Delivery state of type X, G3Code is empty.
			if (isDeliveryType && isPartialDelivery)
            {
				// Materialized once so the lookup lambda below does not re-run the filter per
				// state; the first Delivery state of a type wins.
				var fullServicesPointCorners = filteredServiceTypePointCornerStates.Where(p => p.Action == (int)PointCornerStateActionEnum.Delivery).ToList();
                getPartialServiceG3CodeFunc = pcs => pcs.G3Code;
				getG3CodeFunc = pcs => fullServicesPointCorners.FirstOrDefault(p => p.PointType == pcs.PointType)?.G3Code ?? "";
				filteredServiceTypePointCornerStates = filteredServiceTypePointCornerStates.Where(p => p.Action == (int)PointCornerStateActionEnum.PartialDelivery);
			}
			else if (isDeliveryType)
			{
				filteredServiceTypePointCornerStates = filteredServiceTypePointCornerStates.Where(p => p.Action == (int)PointCornerStateActionEnum.Delivery);
			}

			foreach (var pointState in filteredServiceTypePointCornerStates)
            {
                // The point type is trimmed and lowercased before the lookup, and states not in
                // the allowed set are dropped.
                if (allowedPointCornerStates.Contains(pointState.PointType.Trim().ToLower()))
                {
                    var g3Code = getG3CodeFunc.Invoke(pointState);
					var partialServiceG3Code = getPartialServiceG3CodeFunc.Invoke(pointState);
                    // Source states expand into one entry per allowed corner of that type, with
                    // the corner's Id, Code and Name and the state's Order and type.
                    if (pointState.Source)
                    {
						var pcs = await PointCornersList.GetPointCornersAsync(new[] { pointState.PointType }, allPointCorners);
                        foreach (var point in pcs)
                        {
							filteredPointCorners.Add(new ExecutionPointCorner { Id = point.Id.ToString(), Code = point.Code, G3Code = g3Code, PartialServiceG3Code = partialServiceG3Code, Name = point.Name, Order = pointState.Order, Type = pointState.PointType });
                        }
                    }
                    else
					{
						// Other states give a single entry with the state's Id and Description and
						// an empty Code.
						filteredPointCorners.Add(new ExecutionPointCorner { Id = pointState.Id, Code = "", G3Code = g3Code, PartialServiceG3Code = partialServiceG3Code, Name = pointState.Description, Order = pointState.Order, Type = pointState.PointType });
                    }
                }
            }

            return filteredPointCorners;
        }

        public async Task<ExecutionPointCorner> GetDefaultPointCornerForExecutionAsync(IEnumerable<ExecutionPointCorner> pointCornerStates, ServiceEntity parentService, bool hasMultipleServices)
		{
			var pointCornerCode = "";
			var pointCornerType = "";

            // A single candidate is returned whatever hasMultipleServices says; a null collection
            // makes this comparison false and falls through.
            if (pointCornerStates?.Count() == 1)
			{
				return pointCornerStates.FirstOrDefault();
			}

			// Without multiple services and with zero or several candidates, no default is chosen
			// and null is returned.
			if (hasMultipleServices)
            {
                var loggedUserCredentials = await CredentialsListFactory.GetLoggedUserCredentialsAsync(LoggedUser);
                if (loggedUserCredentials.HasPointCorner)
                {
                    pointCornerCode = loggedUserCredentials.PointCornerCode;
                    pointCornerType = loggedUserCredentials.PointCornerType;
                }
				// The parent service's point corner is used when the credentials have no point
				// corner or leave its code or type empty.
				if (pointCornerCode.IsNullOrEmpty() || pointCornerType.IsNullOrEmpty())
                {
                    if (parentService.HasPointCorner())
					{
                        pointCornerCode = parentService.GetPointCornerCode();
                        pointCornerType = parentService.GetPointCornerType();
					}
                }
                if (!pointCornerCode.IsNullOrEmpty() && !pointCornerType.IsNullOrEmpty())
                {
					// Code and type must both match after trimming and lowercasing; the first
					// match wins, and no match falls through to null.
					var defaultPointState = pointCornerStates.FirstOrDefault(p => p.Code?.Trim().ToLower() == pointCornerCode.Trim().ToLower() && p.Type?.Trim().ToLower() == pointCornerType.Trim().ToLower());
                    if (defaultPointState != null)
                        return defaultPointState;
                }
			}

			return null;
		}

		public async Task<string> GetCitiboxG3CodeAsync(bool isDeliveryType)
		{
			var pointCornerStates = await DataAccess.SelectAsync();
			// Takes the first state whose action fits the service kind and whose uppercased point
			// type equals "DMC"; if none exists, an empty string is returned.
			var pointCornerState = pointCornerStates.FirstOrDefault(p => (isDeliveryType && (p.Action == (int)PointCornerStateActionEnum.Delivery) || (!isDeliveryType && p.Action == (int)PointCornerStateActionEnum.Picking)) && p.PointType.ToUpperInvariant() == "DMC");

			return pointCornerState?.G3Code ?? "";
		}

		public ExecutionPointCorner GetCitiboxExecutionPointCorner(IEnumerable<ExecutionPointCorner> availablePointCorners)
		{
			// Applies the same type test as GetCitiboxG3CodeAsync to entries that are already
			// built; returns null when none match.
			return availablePointCorners.FirstOrDefault(p => p.Type.ToUpperInvariant() == "DMC");
		}
	}
}
