/*
 * Bindable model for one return picking row. It holds the return's service number, its associated
 * service number and two flags. Each setter stores the value and raises change notification only
 * when the value actually differs, so assigning the same value is silent. The two computed
 * properties have no backing field and are recomputed through ReturnPickingExtensions. They stay
 * in step only because the setters of their source properties also raise change for them.
 */
using JalvaNex.Libraries.Core.Models;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using JalvaNex.Plugins.Notification;
using MvvmCross;

namespace PelviDor.Mobile.Presentation.Logic.Views.ReturnPicking
{
    public class ReturnPickingPresentation : Model, IReturnPickingPresentation
    {
        private string _serviceNumber;
        private string _associatedServiceNumber;
        private bool _associatedServicePicked;
        private bool _selected;

        /// <summary>
        /// Returns the Return ServiceNumber. For example 01920160900582
        /// </summary>
        public string ServiceNumber
        {
            get
            {
                return _serviceNumber;
            }
            set
            {
                if (_serviceNumber != value)
                {
                    _serviceNumber = value;
                    RaisePropertyChanged(() => ServiceNumber);
                }
            }
        }

        /// <summary>
        /// Returns the original ServiceNumber. For example: 09042205112455
        /// </summary>
        public string AssociatedServiceNumber
        {
            get
            {
                return _associatedServiceNumber;
            }
            set
            {
                if (_associatedServiceNumber != value)
                {
                    _associatedServiceNumber = value;
                    RaisePropertyChanged(() => AssociatedServiceNumber);
                    // FormattedAssociatedServiceNumber is derived from this value, so bindings
                    // would keep showing a stale label without this second notification.
                    RaisePropertyChanged(() => FormattedAssociatedServiceNumber);
                }
            }
        }

        /// <summary>
        /// Returns if the original service has been picked.
        /// Associated service picked image changes (AssociatedServicePickedImage) according to this variable.
        /// </summary>
        public bool AssociatedServicePicked
        {
            get
            {
                return _associatedServicePicked;
            }
            set
            {
                if (_associatedServicePicked != value)
                {
                    _associatedServicePicked = value;
                    RaisePropertyChanged(() => AssociatedServicePicked);
                    // The image index is computed from this flag, so it is announced again here.
                    RaisePropertyChanged(() => AssociatedServicePickedImage);

                    // The notification service is resolved from the MvvmCross container on every
                    // change, and the message goes out on the "DEFAULT" channel. The returned task
                    // is not awaited, so the setter returns before delivery finishes.
                    Mvx.IoCProvider.Resolve<INotificationService>()
                        .PublishAsync(new NotificationPickedReturnServiceMessage(this), "DEFAULT");
                }
            }
        }

        /// <summary>
        /// Returns if the return pickings has been selected.
        /// </summary>
        public bool Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                if (_selected != value)
                {
                    _selected = value;
                    RaisePropertyChanged(() => Selected);
                }
            }
        }

        /// <summary>
        /// Gets the image representation related with the AssociatedServicePicked variable.
        /// </summary>
        public int AssociatedServicePickedImage => this.GetAssociatedServicePickedImage();

        /// <summary>
        /// Joins the localized title label, one space, and either the associated number or the
        /// prompt text. TextSource must be usable as ITextLanguageBinder here and as
        /// IMvxLanguageBinder inside the extension.
        /// </summary>
        public string FormattedAssociatedServiceNumber =>
            TextSource.GetText("Label_Item_AssignedServiceTitle_ReturnPickings") + " " +
            this.GetFormattedAssociatedServiceNumber(TextSource as ITextLanguageBinder);
    }
}
