/*
 * Wraps a single navigation parameters object, which is null until assigned.
 */
using PelviDor.Mobile.Application.ViewModels.Main;

namespace PelviDor.Mobile.Application.Core.Models.ViewModelParameters
{
    public class MainParameters
    {
        public MainViewModelNavigationParameters NavigationParameters { get; set; }
    }
}
