/*
 * Two contracts: an object that loads itself asynchronously, and a factory that yields such an
 * object after loading it.
 */
using System.Threading.Tasks;

namespace PelviDor.Mobile.Libraries.Interfaces.Common
{
    public interface IAsyncLoadable
    {
        Task LoadAsync();
    }

    public interface IAsyncLoadableFactory<T> where T : IAsyncLoadable
    {
        Task<T> LoadAndGetInstanceAsync();
    }
}
