/*
 * Extends the amounts presentation with a link back to its valorization view model and with a
 * separate IAmountsPresentation. The flags of that separate presentation decide whether the user
 * must be told to read all volumes.
 */
using PelviDor.Mobile.Presentation.Logic.Views.Amounts;

namespace PelviDor.Mobile.Application.ViewModels.Valorization
{
    /////////////////////////////////////////////////////////////////////////////////////////////////
    /// <summary>    Amount model. </summary>
    /////////////////////////////////////////////////////////////////////////////////////////////////
    public class AmountModel : AmountsPresentation
    {
        #region Private Members

        private readonly ValorizationViewModel _parent;
        private readonly IAmountsPresentation _presentation;

        #endregion // Private Members

        #region Public Properties

        public ValorizationViewModel Parent => _parent;

        public IAmountsPresentation Presentation => _presentation;

        #endregion // Public Properties

        #region Contructors

        /// <summary>
        /// Neither argument is checked here; a null presentation is handled by
        /// MustShowMessageToReadAllVolumes.
        /// </summary>
        public AmountModel(ValorizationViewModel parent, IAmountsPresentation presentation)
        {
            _parent = parent;
            _presentation = presentation;
        }

        #endregion Contructors

        #region Methods

        public bool MustShowMessageToReadAllVolumes()
        {
            // The check reads the wrapped presentation, not the state inherited from
            // AmountsPresentation; with none wrapped the answer is false.
            if (Presentation is null)
                return false;

            // True only when the presentation shows an error and also has
            // ServiceWithoutAllVolumesReadNotAllowed set.
            return (Presentation.ShowError && Presentation.ServiceWithoutAllVolumesReadNotAllowed);
        }

        #endregion Methods
    }
}
