namespace PelviDor.Mobile.Libraries.Interfaces.Device {

	using JalvaNex.Plugins.Device.Core;
	using System;
	using System.Threading.Tasks;

	/// <summary>
	/// This interface exposes the user acoustic feedback when barcode read.
	/// </summary>
	public interface IBarcodeReadFeedback : IDisposable {
		/// <summary>
		/// The interface is IDisposable, so its owner must dispose it.
		/// </summary>
		Task FeedbackAsync(SoundTypeEnum soundType);
	}

}
