/*
 * Maps a barcode reader engine name to a provider id asynchronously.
 */
namespace PelviDor.Mobile.Libraries.Interfaces.Operation.Reference
{
	using System.Threading.Tasks;

	public interface IScannerProvidersIdsMapper
	{
		Task<string> GetProviderIdAsync(string barcodeReaderEngine);
	}
}
