/*
 * Exposes one bindable string, Hello, which starts with a greeting and notifies bindings through
 * SetProperty when a different value is assigned.
 */
using MvvmCross.ViewModels;
namespace PelviDor.Mobile.Application.ViewModels
{
    public class FirstViewModel : MvxViewModel
    {
        private string _hello = "Hello MvvmCross";
        public string Hello
        {
            get
            {
                return _hello;
            }

            set
            {
                SetProperty(ref _hello, value, nameof(Hello));
            }
        }
    }
}
