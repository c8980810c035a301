/*
 * Holds a fiscal id entry: whether to ask for it, the id itself, whether one existed before, and
 * Clear to reset the entry.
 */
namespace PelviDor.Mobile.Presentation.Logic.Views.Amounts {
    public interface IFiscalIdPresentation {
        bool AskID { get; set; }
        string FiscalID { get; set; }
        bool HadPreviousID { get; set; }
        void Clear();
    }
}
