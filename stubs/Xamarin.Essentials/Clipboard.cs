// Stand-in for Xamarin.Essentials written for this project: a clipboard kept in memory.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Clipboard
    {
        private static readonly object _lock = new object();

        private static string _text;

        public static Task SetTextAsync(string text)
        {
            lock (_lock)
            {
                _text = text;
            }

            return Task.CompletedTask;
        }
    }
}
