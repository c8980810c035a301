/*
 * Pairs a notifying Text with a ShowTermsCommand that is supplied by whoever builds the item.
 */
using PelviDor.Mobile.Application.Core.Services.NotificationsDetailItems.NotificationDetailItemTypes;
using System.Linq.Expressions;
using System.Windows.Input;

namespace PelviDor.Mobile.Application.Core.Services.NotificationsDetailItems
{
    public class NotificationDetailItemContractTerms: NotificationDetailItem
    {
        public string Text
        {
            get => _text; set
            {
                if (_text != value)
                {
                    _text = value;
                    RaisePropertyChanged<string>(() => Text);
                }
            }
        }

        /// <summary>
        /// Starts as an empty string, so Text reads "" rather than null before it is set, and
        /// assigning "" first raises nothing.
        /// </summary>
        private string _text = "";

        public ICommand ShowTermsCommand { get; set; }

    }
}
