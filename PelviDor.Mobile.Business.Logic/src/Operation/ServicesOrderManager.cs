/*
 * Keeps the logged-in user's chosen service ordering in the configuration service and applies it
 * to lists of services. Each call reads the current order type for the user's name, asks
 * ServicesOrderFactory for the matching strategy and lets it order, group or store the list.
 * Changing the type writes the type first, so any ordering done later in the same call already
 * uses the new type. With no user logged in, reads return NONE and writes are skipped.
 */
namespace PelviDor.Mobile.Business.Logic.Operation
{
	using System;
	using System.Linq;
	using System.Threading.Tasks;

	using Common;

	using Entities.Configuration;

	using PelviDor.Mobile.Business.Entities.Operation;
	using PelviDor.Mobile.Business.Logic.Operation.Services.Order;
	using PelviDor.Mobile.Busines.Entities.Operation;
	using PelviDor.Mobile.Libraries.Interfaces.Resources.Configuration;
	using PelviDor.Mobile.Libraries.Interfaces.UserManagement;

	using MvvmCross;

	public static class ServicesOrderManager
	{
		#region Private parameters

		/// <summary>
		/// Resolved from the MvvmCross IoC container on first use and then shared by all calls,
		/// like the field below.
		/// </summary>
		private static ILoggedUser _loggedUser;
		private static IConfigurationServiceLoader _configurationServiceLoader;

		#endregion Private parameters

		#region Public parameters

		/// <summary>
		/// Gets logged user
		/// </summary>
		private static ILoggedUser LoggedUser => _loggedUser ??= Mvx.IoCProvider.Resolve<ILoggedUser>();

		/// <summary>
		/// Gets configuration service
		/// </summary>
		private static IConfigurationServiceLoader ConfigurationServiceLoader => _configurationServiceLoader ??= Mvx.IoCProvider.Resolve<IConfigurationServiceLoader>();

		#endregion Public parameters

		#region Tasks

		/// <summary>
		/// Only MANUAL and NONE change anything here; any other current order type leaves the
		/// services and the settings as they are.
		/// </summary>
		public static async Task ReorderAsync(System.Collections.Generic.IEnumerable<ServiceEntity> servicesToOrder)
		{
			var currentOrder = await GetCurrentOrderTypeAsync();

			if (currentOrder == ServicesOrderEnum.MANUAL)
			{
				// Orders the services with the manual strategy, then passes the result to
				// ChangeOrderTypeAsync with MANUAL, which sets the manual flag and stores that
				// order.
				var reorderedServices = await (await ServicesOrderFactory.GetServicesOrderAsync(ServicesOrderEnum.MANUAL)).OrderServicesAsync(servicesToOrder);
				await ChangeOrderTypeAsync(currentOrder, reorderedServices);
			}
			else if (currentOrder == ServicesOrderEnum.NONE)
			{
				// Needed when the order is active from the config screen but the reorder is made without entering the services screen.
				// In that case the order type is not set to MANUAL.
				var configService = await GetConfigServiceAsync();
				await configService.SetHasManualOrderAsync(false);
				await SetCurrentOrderTypeAsync(ServicesOrderEnum.PACKAGENUMBER);
			}
		}

		/// <summary>
		/// Writing the type before ordering matters: GetOrderedServicesAsync reads the current type
		/// back, so it orders by orderType whenever a user is logged in.
		/// </summary>
		public static async Task ChangeOrderTypeAsync(ServicesOrderEnum orderType, System.Collections.Generic.IEnumerable<ServiceEntity> servicesToOrder)
		{
			await SetCurrentOrderTypeAsync(orderType);

			if (orderType == ServicesOrderEnum.MANUAL)
			{
				var configService = await GetConfigServiceAsync();
				await configService.SetHasManualOrderAsync(true);
			}

			if (servicesToOrder == null)
			{
				return;
			}

			var service = await GetConfigServiceAsync();

			// When the configuration reports no manual order, the services are first ordered by
			// the current type and then stored through the manual strategy, even if orderType is
			// not MANUAL.
			var mustUpdateServicesManualOrder = !service.GetHasManualOrder();
			if (mustUpdateServicesManualOrder)
			{
				servicesToOrder = await GetOrderedServicesAsync(servicesToOrder);
			}

			if (orderType == ServicesOrderEnum.MANUAL || mustUpdateServicesManualOrder)
			{
				await (await ServicesOrderFactory.GetServicesOrderAsync(ServicesOrderEnum.MANUAL)).UpdateServicesOrderAsync(servicesToOrder);
			}
		}

		public static async Task<System.Collections.Generic.IEnumerable<ServiceEntity>> GetOrderedServicesAsync(System.Collections.Generic.IEnumerable<ServiceEntity> servicesToOrder)
		{
			return await (await ServicesOrderFactory.GetServicesOrderAsync(await GetCurrentOrderTypeAsync())).OrderServicesAsync(servicesToOrder);
		}

		public static async Task<System.Collections.Generic.IEnumerable<GroupItem<IServicePresentation>>> GetGroupedServicesAsync(System.Collections.Generic.IEnumerable<ServiceEntity> servicesToOrder, Func<ServiceEntity, Task<IServicePresentation>> servicesTransformFunc, AssignIncidentGroupInfo incidentGroupInfo)
		{
			return await(await ServicesOrderFactory.GetServicesOrderAsync(await GetCurrentOrderTypeAsync())).GroupAndOrderServicesAsync(servicesToOrder, servicesTransformFunc, incidentGroupInfo);
		}

		#endregion Tasks

		#region Other methods

		/// <summary>
		/// The stored value is an int kept per username and is cast straight to the enum.
		/// </summary>
		public static async Task<ServicesOrderEnum> GetCurrentOrderTypeAsync()
		{
			if (!LoggedUser.UserLoggedIn)
			{
				return ServicesOrderEnum.NONE;
			}

			var configService = await GetConfigServiceAsync();

			return (ServicesOrderEnum)configService.GetServicesOrder(LoggedUser.User.Username);
		}

		public static async Task SetCurrentOrderTypeAsync(ServicesOrderEnum value)
		{
			if (!LoggedUser.UserLoggedIn)
			{
				return;
			}

			var configService = await GetConfigServiceAsync();

			await configService.SetServicesOrderAsync(LoggedUser.User.Username, (int) value);
		}

		private static Task<IConfigurationService> GetConfigServiceAsync()
		{
			return ConfigurationServiceLoader.GetConfigurationServiceAsync();
		}

		#endregion Other methods
	}
}
