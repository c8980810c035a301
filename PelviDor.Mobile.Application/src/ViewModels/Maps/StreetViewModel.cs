/*
 * Holds a map position for the street-view screen as a single "latitude;longitude" text, built
 * from the navigation parameters and kept across state save and restore.
 */
using System.Threading.Tasks;
using PelviDor.Mobile.Application.Core.Extensions;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.ViewModels.Base;
using MvvmCross.ViewModels;

namespace PelviDor.Mobile.Application.ViewModels.Maps
{
    public class StreetViewModel : PelviDorViewModel, IExecutionViewModel, IMvxViewModel<StreetViewParameters>
    {
        private string _mapPointPosition;
        public string MapPointPosition
        {
            get => _mapPointPosition;
            set
            {
                if (_mapPointPosition == value) return;
                _mapPointPosition = value;
                RaisePropertyChanged(() => MapPointPosition);
            }
        }

        public StreetViewModel(IServicesFacade servicesFacade) : base(servicesFacade)
        {
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            // Start runs only after base initialization has completed.
            Start();
        }

        public void Prepare(StreetViewParameters parameter)
        {
            // For example, latitude 40.5 and longitude -3.7 give "40.5;-3.7", with each value
            // rendered by string interpolation's default formatting.
            MapPointPosition = $"{parameter.Latitud};{parameter.Longitud}";
        }

        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            bundle.Data.Add(nameof(MapPointPosition), MapPointPosition);

            base.SaveStateToBundle(bundle);
        }

        protected override void ReloadFromBundle(IMvxBundle state)
        {
            base.ReloadFromBundle(state);

            // Base state is restored first, and a missing key leaves an empty position text.
            MapPointPosition = state.GetValue(nameof(MapPointPosition), "");
        }
    }
}
