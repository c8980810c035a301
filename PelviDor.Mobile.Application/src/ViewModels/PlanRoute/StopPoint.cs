using System.Windows.Input;
using MvvmCross.Commands;
using PelviDor.Mobile.Application.Core.Models.PlanRoute;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Application.ViewModels.Maps;

namespace PelviDor.Mobile.Application.ViewModels.PlanRoute
{
    /// <summary>
    /// A stop of a planned route as its map marker: the map point with the stop's title, arrival
    /// time and route stop, and the command that opens the stop in Google Maps.
    /// </summary>
    public class StopPoint : Point
    {
        private readonly ICommand _parentShowGoogleMapsCommand;

        public string Id { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// The planned arrival, as "HH:mm".
        /// </summary>
        public string ArrivalTime { get; set; }

        public ConfirmationRouteStop ConfirmationRouteStop { get; set; }

        /// <summary>
        /// Hands this stop to the parent's command; null when the parent gave none.
        /// </summary>
        public ICommand ShowGoogleMapsCommand { get; }

        public StopPoint(PelviDorViewModel parent, ICommand streetViewCommand, ICommand showGoogleMapsCommand) : base(parent, streetViewCommand)
        {
            if (showGoogleMapsCommand == null)
            {
                return;
            }

            _parentShowGoogleMapsCommand = showGoogleMapsCommand;
            ShowGoogleMapsCommand = new MvxCommand(() => _parentShowGoogleMapsCommand.Execute(this));
        }
    }
}
