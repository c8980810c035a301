/*
 * Lets the user pick an anomaly to assign to one or more services, for either a delivery or a
 * picking. Prepare stores the navigation context, and Initialize then builds the title, the
 * subtitle and the list of choices. The choices are the allowed anomaly codes from the profile
 * parameters, each matched to a state. Tapping an anomaly runs AnomalyClickCommand, which passes
 * the stored context plus the chosen anomaly to AnomalyViewModel.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using PelviDor.Mobile.Application.Core.Models.Anomalies;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Business.Entities.Sync.Anomalies;
using PelviDor.Mobile.Libraries.Interfaces.Anomalies;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.ViewModels.Base;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using MvvmCross;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Application.Core.ViewModels.Anomalies
{
    public class AnomalySelectionViewModel : PelviDorViewModel, IExecutionViewModel, IMvxViewModel<AssignAnomalyParameters>
    {
        private readonly ICommand _anomalyClickCommand;

        /// <summary>
        /// Chooses between delivery and picking wording, selects which allowed anomaly list is
        /// loaded, and is passed on to the next screen.
        /// </summary>
        private bool _isDelivery;
        /// <summary>
        /// A '|'-separated list of service numbers; an empty string still splits into one element,
        /// so it counts as a single service.
        /// </summary>
        private string _servicesNumbers = "";
        private string _serviceNumber = "";
        private int _countVolumes;

        private string _pageTitle;
        public string PageTitle
        {
            get => _pageTitle;
            set
            {
                if(_pageTitle != value)
                {
                    _pageTitle = value;
                    RaisePropertyChanged(() => PageTitle);
                }
            }
        }

        private string _subTitle;
        public string SubTitle
        {
            get => _subTitle;
            set
            {
                if (_subTitle != value)
                {
                    _subTitle = value;
                    RaisePropertyChanged(() => SubTitle);
                }
            }
        }

        /// <summary>
        /// Starts as an empty collection so the view can bind before Initialize finishes;
        /// Initialize replaces it whole rather than adding items.
        /// </summary>
        private ObservableCollection<Anomaly> _anomalies = new ObservableCollection<Anomaly>();
        public ObservableCollection<Anomaly> Anomalies
        {
            get => _anomalies;
            set
            {
                if (_anomalies != value)
                {
                    _anomalies = value;
                    RaisePropertyChanged(() => Anomalies);
                }
            }
        }

        public ICommand AnomalyClickCommand
        {
            get => _anomalyClickCommand;
        }

        public AnomalySelectionViewModel(IServicesFacade servicesFacade) : base(servicesFacade)
        {
            _anomalyClickCommand = new MvxCommand<Anomaly>(OnAnomalyClick);
        }

        /// <summary>
        /// MvvmCross calls Prepare before Initialize, so these fields are already set when
        /// Initialize reads them.
        /// </summary>
        public void Prepare(AssignAnomalyParameters parameter)
        {
            _isDelivery = parameter.IsDelivery;
            _servicesNumbers = parameter.ServicesNumbers;
            _countVolumes = parameter.CountVolumes;
            _serviceNumber = parameter.ServiceNumber;
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            PageTitle = _isDelivery ?
                TextSource.GetText("Label_Item_AssignDeliveryAnomaly") : TextSource.GetText("Label_Item_AssignPickingAnomaly");
            // For example, "S1|S2|S3" splits into 3 parts, so the multi-service subtitle is used
            // with 3 and the volume count.
            int serviceCount = _servicesNumbers.Split('|')
                .ToList()
                .Count();
            if(serviceCount > 1)
            {
                SubTitle = string.Format(TextSource.GetText("Label_SubTitle_AssignAnomalyMultiService"), serviceCount, _countVolumes);
            }
            else
            {
                // The single-service subtitle shows _serviceNumber, not the joined list.
                SubTitle = string.Format(TextSource.GetText("Label_SubTitle_AssignAnomalySingleService"), _serviceNumber, _countVolumes);
            }

            // Both lookups must finish before the codes can be matched against states.
            IEnumerable<string> anomaliesCodes = await (await ProfileParametersFactory.LoadAndGetInstanceAsync()).GetAllowedAnomaliesAsync(_isDelivery);
            IEnumerable<States> states = await Mvx.IoCProvider.Resolve<IStatesList>().GetStatesAsync();

            if(anomaliesCodes != null)
            {
                List<Anomaly> anomalies = new List<Anomaly>();
                // Each code is matched to the first state whose G3Code equals it; codes with no
                // match are dropped, and a repeated code adds the same state again.
                foreach(var item in anomaliesCodes)
                {
                    if (states.Any(s => s.G3Code == item))
                    {
                        States state = states.First(s => s.G3Code == item);
                        if(state != null)
                        {
                            Anomaly anomaly = new Anomaly();
                            anomaly.Description = state.Name;
                            anomaly.State = state;
                            anomaly.Order = state.Order;
                            anomalies.Add(anomaly);
                        }
                    }
                }
                // Sorted by the state's Order; OrderBy is stable, so entries with equal Order keep
                // their code order. If the code list is null, the collection keeps its earlier
                // value.
                Anomalies = new ObservableCollection<Anomaly>(anomalies.OrderBy(s => s.Order));
            }
        }

        public void OnAnomalyClick(Anomaly anomaly)
        {
            // Passes the stored context unchanged and marks AnomalySelection as the origin, so the
            // next screen can tell how it was reached.
            AnomalyParameters param = new AnomalyParameters()
            {
                ServicesNumbers = _servicesNumbers,
                ServiceNumber = _serviceNumber,
                CountVolumes = _countVolumes,
                Anomaly = anomaly,
                AnomalyNavigationOrigin = AnomalyOrigin.AnomalySelection,
                IsDelivery = _isDelivery
            };

            NavigateAsync<AnomalyViewModel, AnomalyParameters>(param);
        }
    }
}
