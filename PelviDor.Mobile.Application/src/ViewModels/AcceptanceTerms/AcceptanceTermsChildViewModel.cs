/*
 * Holds the acceptance terms for one language as a child page of AcceptanceTermsViewModel. The
 * language string doubles as the page title, and the signature type and notes are read from the
 * shared signature presentation in PresentationContainer.
 */
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Views.Signature;

namespace PelviDor.Mobile.Application.ViewModels.AcceptanceTerms
{
    public class AcceptanceTermsChildViewModel : PelviDorChildViewModel<AcceptanceTermsViewModel>
    {
        #region PROPERTIES

        /// <summary>
        /// The title is the language string given to the constructor.
        /// </summary>
        public override string PageTitle => Language;
        public string Language { get; set; }
        public string Terms { get; set; }

        /// <summary>
        /// This property and Notes read the shared signature presentation on every access. They
        /// reflect whatever PresentationContainer holds at that moment, not a value captured at
        /// construction.
        /// </summary>
        public SignatureTypeBaseClass SignatureType => TypedPresentation.CurrentPresentation;

        protected ServiceSignaturesPresentation TypedPresentation => Presentation as ServiceSignaturesPresentation;

        protected PresentationBase Presentation => PresentationContainer.Signature;

        protected ServiceSignaturesPresentation TypedPresentationTemp => PresentationContainer.Signature;

        public string Notes => TypedPresentationTemp.Notes;

        #endregion

        #region CONSTRUCTOR

        public AcceptanceTermsChildViewModel(AcceptanceTermsViewModel parent, string language, string terms) : base(parent)
        {
            Language = language;
            Terms = terms;
        }

        #endregion
    }
}
