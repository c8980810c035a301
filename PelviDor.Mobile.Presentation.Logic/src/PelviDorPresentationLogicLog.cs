using MvvmCross;
using MvvmCross.Logging;

namespace PelviDor.Mobile.Presentation.Logic
{
	/// <summary>
	/// Log para el nivel Presentation.Logic
	/// </summary>
	internal static class PelviDorPresentationLogicLog
	{
		/// <summary>
		/// Obtiene la instancia del log
		/// </summary>
		internal static IMvxLog Instance { get; } =
			Mvx.IoCProvider.Resolve<IMvxLogProvider>().GetLogFor("PelviDorPresentationLogic");
	}
}
