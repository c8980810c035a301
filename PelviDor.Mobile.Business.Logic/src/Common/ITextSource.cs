/*
 * Declares text lookup by resource key and loading of resources for one language.
 */
namespace PelviDor.Mobile.Business.Logic.Common
{
	/// <summary>
	/// Provides a unified method to get the text of resources in the configured language
	/// </summary>
	public interface ITextSource
	{
		string GetText(string textResourceKey);

		void LoadResources(string language);
	}
}
