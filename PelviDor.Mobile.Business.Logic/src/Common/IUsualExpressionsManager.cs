/*
 * Declares access to stored autocomplete expression lists selected by a context string, and also
 * implements IAsyncLoadable for loading.
 */
using PelviDor.Mobile.Libraries.Interfaces.Common;
using System.Collections.Generic;

namespace PelviDor.Mobile.Business.Logic.Common
{
	/// <summary>
	/// Provides access to Expression Lists persisted on local storage, that are used to autocomplete some text fields.
	/// </summary>
	public interface IUsualExpressionsManager : IAsyncLoadable
	{
		List<string> GetUsualExpressionsByContext(string context);
	}
}
