namespace PelviDor.Mobile.Libraries.Interfaces.Device
{
	/// <summary>
	/// This interface exposes the methods of the device to manage the mobile data connection.
	/// </summary>
	public interface IDataConnectionManager {
		/// <summary>
		/// If <paramref name="on"/> is true turn on to the mobile/data radio; otherwise, turn off.
		/// </summary>
		/// <param name="on"> If true turn on to the mobile/data radio; otherwise, turn off.</param>
		void SwitchRadio(bool on);

		/// <summary>
		/// Reset the mobile date plan connection
		/// </summary>
		void Reset();
	}
}
