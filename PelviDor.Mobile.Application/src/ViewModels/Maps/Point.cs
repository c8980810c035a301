/*
 * Holds the bindable state of one map marker: its type, number, extra info texts, time label and
 * colour, service image, selection and user flags, and optional coordinates. Each notifying setter
 * returns early when the new value equals the stored one, so bindings refresh only on a real
 * change. When the constructor is given a street-view command, the marker wraps it in its own
 * command, which passes the marker itself to that parent command.
 */
using System.Drawing;
using System.Windows.Input;
using PelviDor.Mobile.Application.Core.Models.Maps;
using PelviDor.Mobile.Application.ViewModels.Base;
using MvvmCross.Commands;

namespace PelviDor.Mobile.Application.ViewModels.Maps
{
    public class Point : PelviDorChildViewModel<PelviDorViewModel>, IMapMark
    {
        #region Properties

        #region Input Properties

        /// <summary>
        /// Parent-supplied command that OnShowStreetView invokes. It is set only when the
        /// constructor receives a non-null command.
        /// </summary>
        private ICommand _parentShowStreetViewCommand;

        private PointTypeEnum _type;
        private string _number;
        private string _aditionalInfo;
        private string _aditionalInfoCustomer;
        private string _formattedTime;
        private Color _formattedTimeColor;
        private string _serviceImage;
        private bool _isSelected;
        private bool _isUserType;

        public PointTypeEnum Type
        {
            get => _type;
            set
            {
                // The pattern `is var a` always matches, so the guard is a plain equality test.
                // The string setters below compare by value the same way, so assigning an equal
                // string raises no PropertyChanged.
                if (_type is var a && a == value) return;
                _type = value;
                RaisePropertyChanged(() => Type);
            }
        }

        public string Number
        {
            get => _number;
            set
            {
                if (_number is var a && a == value) return;
                _number = value;
                RaisePropertyChanged(() => Number);
            }
        }

        public string AditionalInfo
        {
            get => _aditionalInfo;
            set
            {
                if (_aditionalInfo is var a && a == value) return;
                _aditionalInfo = value;
                RaisePropertyChanged(() => AditionalInfo);
            }
        }

        public string AditionalInfoCustomer
        {
            get => _aditionalInfoCustomer;
            set
            {
                if (_aditionalInfoCustomer is var a && a == value) return;
                _aditionalInfoCustomer = value;
                RaisePropertyChanged(() => AditionalInfoCustomer);
            }
        }

        public string FormattedTime
        {
            get => _formattedTime;
            set
            {
                if (_formattedTime is var a && a == value) return;
                _formattedTime = value;
                RaisePropertyChanged(() => FormattedTime);
            }
        }

        public Color FormattedTimeColor
        {
            get => _formattedTimeColor;
            set
            {
                if (_formattedTimeColor is var a && a == value) return;
                _formattedTimeColor = value;
                RaisePropertyChanged(() => FormattedTimeColor);
            }
        }

        public string ServiceImage
        {
            get => _serviceImage;
            set
            {
                if (_serviceImage is var a && a == value) return;
                _serviceImage = value;
                RaisePropertyChanged(() => ServiceImage);
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected == value) return;
                _isSelected = value;
                RaisePropertyChanged(() => IsSelected);
            }
        }

        public bool IsUserType
        {
            get => _isUserType;
            set
            {
                if (_isUserType == value) return;
                _isUserType = value;
                RaisePropertyChanged(() => IsUserType);
            }
        }

        /// <summary>
        /// Starts as an empty string, unlike the other text fields, which stay null until set.
        /// </summary>
        private string _numberFormatted = string.Empty;

        public string NumberFormatted
        {
            get => _numberFormatted;
            set
            {
                if (_numberFormatted is var a && a == value) return;
                _numberFormatted = value;
                RaisePropertyChanged(() => NumberFormatted);
            }
        }

        /// <summary>
        /// GpsIconName and ShowGpsIcon are auto-properties with no change notification, so a view
        /// bound to them sees the value present when it reads them and not later assignments.
        /// </summary>
        public string GpsIconName { get; set; }

        public bool ShowGpsIcon { get; set; }

        #endregion



        #region Coordinates

        /// <summary>
        /// Nullable so a marker can exist without a position. The lifted == treats two nulls as
        /// equal, so setting null over null raises nothing.
        /// </summary>
        private double? _latitud;
        public double? Latitud
        {
            get => _latitud;
            set
            {
                if (_latitud == value) return;
                _latitud = value;
                RaisePropertyChanged(() => Latitud);
            }
        }

        private double? _longitud;

        public double? Longitud
        {
            get => _longitud;
            set
            {
                if (_longitud == value) return;
                _longitud = value;
                RaisePropertyChanged(() => Longitud);
            }
        }

        #endregion



        #region Commands

        /// <summary>
        /// Stays null when no parent command was given, so a bound street-view control has no
        /// command to run for that marker.
        /// </summary>
        private readonly ICommand _streetViewCommand;
        /// <summary>
        /// Command to request the street view of the marker
        /// </summary>
        public ICommand StreetViewCommand => _streetViewCommand;

        #endregion

        #endregion

        /// <summary>
        /// With a null streetViewCommand the constructor returns right after the base call, leaving
        /// both command fields null.
        /// </summary>
        public Point(PelviDorViewModel parent, ICommand streetViewCommand = null) : base(parent)
        {
            if (streetViewCommand == null) 
                return;
            _parentShowStreetViewCommand = streetViewCommand;
            _streetViewCommand = new MvxCommand(OnShowStreetView);
        }

        private void OnShowStreetView()
        {
            // Passes this marker as the parameter, so the parent command receives the marker whose
            // street view was requested. This is reachable only when the constructor stored a
            // parent command.
            _parentShowStreetViewCommand.Execute(this);
        }
    }
}
