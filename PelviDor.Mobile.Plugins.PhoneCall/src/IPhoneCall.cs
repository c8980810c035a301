using System.Threading.Tasks;

namespace PelviDor.Mobile.Plugins.PhoneCall
{
    /// <summary>
    /// Makes phone calls from the application.
    /// </summary>
    public interface IPhoneCall
    {
        /// <summary>
        /// Calls a number and waits for the call to end.
        /// </summary>
        /// <param name="phoneNumber">The number to call.</param>
        /// <returns>How long the call lasted, in seconds.</returns>
        Task<double> MakePhoneCallAsync(string phoneNumber);
    }
}
