/*
 * Narrows stored PointCorner records to those the logged user may use, based on the point corner
 * and root in the user's credentials. The two-argument GetPointCornersAsync does the matching, and
 * its one-argument overload feeds it every stored corner. The other members return stored rows or
 * names without credential checks.
 */
namespace PelviDor.Mobile.Business.Logic.Operation.Reference
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading.Tasks;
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

	public class PointCornersList : SyncableEntityList<PointCorner>, IPointCornersList
	{
		private readonly IPointCornersResourceAccess _dataAccess;

		public PointCornersList(IAsyncLoadableFactory<ICredentialsList> credentialsListFactory, Store store, ILoggedUser loggedUser)
            : base(store)
        {
            _dataAccess = store?.PointCorners ?? throw new ArgumentNullException("PointCorners");
            CredentialsListFactory = credentialsListFactory ?? throw new ArgumentNullException("credentialsListFactory");
            LoggedUser = loggedUser ?? throw new ArgumentNullException("loggedUser");
		}

		/// <summary>
		/// Maps RecordUid to row version; duplicate RecordUid values make ToDictionary throw.
		/// </summary>
		protected override IDictionary<Guid, byte[]> GetRowversionDictionary(List<PointCorner> list)
        {
            return list.ToDictionary(s => s.RecordUid, s => s.Rowversion);
        }

        public IAsyncLoadableFactory<ICredentialsList> CredentialsListFactory { get; }
		protected ILoggedUser LoggedUser { get; }

		protected override IResourceAccess<PointCorner> DataAccess => _dataAccess;

		public Task<string> GetPointCornerNameAsync(string pointCornerCode, string type, IEnumerable<PointCorner> pointCorners)
		{
			// Code and type are compared exactly and case-sensitively; a null list or no match
			// yields an empty name.
			var selectedPointCorner = pointCorners?.FirstOrDefault(p => p.Code == pointCornerCode && p.Type == type);
			return Task.FromResult(selectedPointCorner?.Name ?? "");
		}

		public Task<PointCorner> GetPointCornerAsync(string pointCornerCode, string type)
		{
			return _dataAccess.GetPointCornerAsync(pointCornerCode, type);
		}

		public async Task<IEnumerable<PointCorner>> GetPointCornersAsync(IEnumerable<string> pointCornerTypes, IEnumerable<PointCorner> allPointCorners)
		{
			var loggedUserCredentials = await CredentialsListFactory.GetLoggedUserCredentialsAsync(LoggedUser);
			var hasPointCorner = loggedUserCredentials.HasPointCorner;

			var pointCorners = new List<PointCorner>();
			foreach (var point in allPointCorners)
			{
				// All comparisons ignore case. A user with a point corner only gets corners that
				// match the credentials' type, code, root type and root code, and only if that
				// type was requested.
				if (hasPointCorner)
				{
					if (pointCornerTypes.Any(p => p.Equals(point.Type, StringComparison.OrdinalIgnoreCase))
						&& loggedUserCredentials.PointCornerType.Equals(point.Type, StringComparison.OrdinalIgnoreCase)
						&& loggedUserCredentials.PointCornerCode.Equals(point.Code, StringComparison.OrdinalIgnoreCase)
						&& loggedUserCredentials.PointCornerRootType.Equals(point.RootType, StringComparison.OrdinalIgnoreCase)
						&& loggedUserCredentials.PointCornerRootCode.Equals(point.RootCode, StringComparison.OrdinalIgnoreCase))
					{
						pointCorners.Add(point);
					}
				}
				else
				{
					// Without a point corner, every corner under the user's root whose type was
					// requested is kept; for example, with types ["a"], corners of type "a" or "A"
					// under that root.
					if (loggedUserCredentials.PointCornerRootType.Equals(point.RootType, StringComparison.OrdinalIgnoreCase)
						&& loggedUserCredentials.PointCornerRootCode.Equals(point.RootCode, StringComparison.OrdinalIgnoreCase)
						&& pointCornerTypes.Any(p => p.Equals(point.Type, StringComparison.OrdinalIgnoreCase)))
						pointCorners.Add(point);
				}
			}

			return pointCorners;
		}

		public async Task<IEnumerable<PointCorner>> GetPointCornersAsync(IEnumerable<string> pointCornerTypes)
		{
			// Loads every stored corner so the credential filter runs over the whole store.
			var allPointCorners = await DataAccess.SelectAsync();
			return await GetPointCornersAsync(pointCornerTypes, allPointCorners);
		}

		public Task<IEnumerable<PointCorner>> GetPointCornersAsync()
        {
            // Returns all stored corners without any credential filter.
            return _dataAccess.SelectAsync();
		}
	}
}
