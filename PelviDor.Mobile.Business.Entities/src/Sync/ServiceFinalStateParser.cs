#region Usings
using PelviDor.Mobile.Libraries.Utilities.Sync;
#endregion

namespace PelviDor.Mobile.Business.Entities.Sync
{
    /// <summary>
    /// The final state stays a text code (e.g. "00", "49", "16"); only the padding the server
    /// sends around it is removed, so comparisons with the codes hold.
    /// </summary>
    public class ServiceFinalStateParser : ISyncTypeConverter
    {
        public ServiceFinalStateParser()
        {
        }

        public object Parse(object value)
        {
            return value?.ToString().Trim();
        }
    }
}
