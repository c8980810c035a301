/*
 * Contract for objects that clear their data for a named context when asked.
 */
using System.Threading.Tasks;

namespace JalvaNex.Libraries.Utilities.DataCleaner
{
    public interface ICleanable
    {
        Task CleanDataAsync(string context);
    }
}
