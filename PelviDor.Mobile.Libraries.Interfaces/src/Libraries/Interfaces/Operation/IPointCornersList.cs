/*
 * Reads point corners, either one by code and type or several filtered by a set of type strings.
 */
namespace PelviDor.Mobile.Libraries.Interfaces.Operation.Reference
{
	using PelviDor.Mobile.Business.Entities.Operation.PointCorners;
	using System.Collections.Generic;
	using System.Threading.Tasks;

	public interface IPointCornersList
	{
		/// <summary>
		/// The overloads that take a PointCorner collection get the set to search from the caller,
		/// while the others take no such set.
		/// </summary>
		Task<string> GetPointCornerNameAsync(string pointCornerCode, string type, IEnumerable<PointCorner> pointCorners);
		Task<PointCorner> GetPointCornerAsync(string pointCornerCode, string type);
		Task<IEnumerable<PointCorner>> GetPointCornersAsync(IEnumerable<string> pointCornerTypes, IEnumerable<PointCorner> allPointCorners);
		Task<IEnumerable<PointCorner>> GetPointCornersAsync(IEnumerable<string> pointCornerTypes);
		Task<IEnumerable<PointCorner>> GetPointCornersAsync();
	}
}
