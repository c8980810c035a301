namespace PelviDor.Mobile.Libraries.Interfaces.Resources.Local
{
	using PelviDor.Mobile.Business.Entities.Operation.PointCorners;
	using PelviDor.Mobile.Resources.Local;
	using System.Threading.Tasks;

	/// <summary>
	/// Defines the <see cref="IPointCornersResourceAccess" />
	/// </summary>
	public interface IPointCornersResourceAccess : IResourceAccess<PointCorner>
	{
		/// <summary>
		/// Method to get the pointcorner by its code and type
		/// </summary>
		/// <param name="pointCornerCode"></param>
		/// <param name="type"></param>
		/// <returns></returns>
		Task<PointCorner> GetPointCornerAsync(string pointCornerCode, string type);
	}
}
