/*
 * Bindable state for entering a fiscal ID: whether to ask for one, the ID text, and whether an ID
 * existed before. Each setter raises its change event only when the value actually differs. Clear
 * resets all three so the same instance can be reused.
 */
using JalvaNex.Libraries.Core.Models;

namespace PelviDor.Mobile.Presentation.Logic.Views.Amounts
{
    public class FiscalIdPresentation : Model, IFiscalIdPresentation
    {
        #region Fields

        private bool _askID;
        private string _fiscalID;
        private bool _hadPreviousID;

	    #endregion

        #region Properties

        public bool AskID
        {
            get { return _askID; }
            set
            {
                if (_askID != value)
                {
                    _askID = value;
                    RaisePropertyChanged(() => AskID);
                }
            }
        }

        public string FiscalID
        {
            get { return _fiscalID; }
            set
            {
                if (_fiscalID != value)
                {
                    _fiscalID = value;
                    RaisePropertyChanged(() => FiscalID);
                }
            }
        }

		public bool HadPreviousID
        {
            get { return _hadPreviousID; }
            set
            {
                if (_hadPreviousID != value)
                {
                    _hadPreviousID = value;
                    RaisePropertyChanged(() => HadPreviousID);
                }
            }
        }

        #endregion

        /// <summary>
        /// FiscalID is reset to an empty string rather than null, so bound text fields read ""
        /// afterwards. A field that is already at its reset value raises no event.
        /// </summary>
        public void Clear()
        {
			AskID = false;
			FiscalID = string.Empty;
	        HadPreviousID = false;
        }
    }
}
