/*
 * Holds the body and recipient toggle of a message being composed, raising a change notification
 * only when a value actually changes. AddNewMessageAsync reads Body to reject empty input and
 * SendToMyFranchise to choose the recipient, while TrueValue and FalseValue give the localized
 * labels for the toggle's two states.
 */
using JalvaNex.Libraries.Core.Models;

namespace PelviDor.Mobile.Presentation.Logic.Views.Relays
{
    public class NewMessagePresentation : Model
    {
        #region Properties
        bool _sendToMyFranchise;
        public bool SendToMyFranchise
        {
            get => _sendToMyFranchise;
            set
            {
                if (_sendToMyFranchise != value)
                {
                    _sendToMyFranchise = value;
                    RaisePropertyChanged(() => SendToMyFranchise);
                }
            }
        }

        public string TrueValue => TextSource.GetText("Label_ToggleButton_MyFranchise");

        public string FalseValue => TextSource.GetText("Label_ToggleButton_All");

        string _body;
        public string Body
        {
            get => _body;
            set
            {
                if (_body != value)
                {
                    _body = value;
                    RaisePropertyChanged(() => Body);
                }
            }
        }
        #endregion
    }
}
