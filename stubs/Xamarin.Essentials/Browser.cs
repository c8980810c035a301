// Stand-in for Xamarin.Essentials written for this project: no browser runs here, so opening a
// page writes its address to the trace output.
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Browser
    {
        public static Task OpenAsync(string uri)
        {
            var address = new Uri(uri);
            Trace.WriteLine($"Browser: open {address}");
            return Task.CompletedTask;
        }
    }
}
