/*
 * Supplies the analytics labels for the services detail screen. Each change of the current detail
 * reports a view name. Offline, that name comes from the current service's kind and its one-based
 * page position, so index 1 of 3 delivery pages gives DeliveryView[2]/[3]. Online, the name is
 * empty and the hint is fixed.
 */
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Libraries.Utilities;

namespace PelviDor.Mobile.Application.ViewModels
{
	public partial class ServicesDetailViewModel
	{
		private async Task _LogPageChangeAsync()
		{
			await AnalyticsManager.ViewSwitchedAsync(this, await GetViewNameForAnalyticsAsync());
		}
		protected override Task<string> GetViewNameForAnalyticsAsync()
		{
			if (IsOnline)
			{
				return Task.FromResult("");
			}

			var viewName = "PickingView";

			if (CurrentDetail?.Details?.Service?.IsDeliveryType() == true)
			{
				viewName = "DeliveryView";
			}

			return Task.FromResult($"{viewName}[{CurrentPageIndex + 1}]/[{ServicesDetail.Count}]");
		}

		protected override Task<string> GetHintForAnalyticsAsync()
		{
			if (IsOnline)
			{
				return Task.FromResult("ServiceInfoHint");
			}
			return base.GetHintForAnalyticsAsync();
		}
	}
}
