/*
 * Holds one shared MvvmCross logger, resolved from the IoC container when the class is first used.
 */
using MvvmCross.Logging;

namespace PelviDor.Mobile.Resources.Remote.Portable
{
	internal static class PelviDorResourcesBaseLog
	{
		internal static IMvxLog Instance { get; } =
			MvvmCross.Mvx.IoCProvider.Resolve<IMvxLogProvider>().GetLogFor("PelviDorPresentationLogic");
	}
}
