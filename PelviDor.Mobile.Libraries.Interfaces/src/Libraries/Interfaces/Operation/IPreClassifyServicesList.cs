namespace PelviDor.Mobile.Libraries.Interfaces.Operation
{
	using PelviDor.Mobile.Business.Entities.Operation;
	using System.Threading.Tasks;

	/// <summary>
	/// Classifies a scanned service barcode into a PreClassifyResultEnum.
	/// </summary>
	public interface IPreClassifyServicesList
	{
		/// <summary>
		/// Method to get the result from the destination information
		/// </summary>
		/// <param name="serviceBarcode"></param>
		/// <returns></returns>
		Task<PreClassifyResultEnum> GetPreClassifyServiceResultAsync(ServiceBarcode serviceBarcode);
	}
}
