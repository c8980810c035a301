/*
 * The signer data a signature screen edits. It covers a chosen signer type from an observable list
 * and a chosen id type from its own list. The name and the signer id each carry a validity flag
 * and an error message. Further flags say which fields may be edited or shown.
 */
using System.Collections.ObjectModel;
using PelviDor.Mobile.Presentation.Logic.Views.Signature.SignerIdTypes;

namespace PelviDor.Mobile.Presentation.Logic.Views.Signature {
    public interface ISignerPresentation {
        bool AllowSignerTypeChange { get; }
        ObservableCollection<SignerTypePresentation> SignerTypes { get; }
        SignerTypePresentation SelectedSignerType { get; }
        string SignerTypeErrorMessage { get; }
        bool AllowNameEdit { get; }
        /// <summary>
        /// MaxNameSize is settable while Name is read-only here, so the name itself changes through
        /// the implementing class.
        /// </summary>
        int MaxNameSize { get; set; }
        bool IsNameValid { get; }
        string Name { get; }
        string NameErrorMessage { get; }
        string SignerId { get; set; }
        bool IsSignerIdValid { get; }
        bool AllowIdEdit { get; set; }
        bool ShowIdEdit { get; set; }
        string SignerIdErrorMessage { get; }
        ObservableCollection<SignerIdTypeBaseClass> SignerIdTypes { get; set; }
        SignerIdTypeBaseClass SelectedSignerIdType { get; set; }
    }
}
