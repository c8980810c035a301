using PelviDor.Mobile.Presentation.Logic.Common;

namespace PelviDor.Mobile.Application.ViewModels.Base
{
    /// <summary>
    /// The identifiers of the contextual options, for code that names them through this type.
    /// </summary>
    public interface IMenuItemIdentifierConstants
    {
        const string MENUITEMID_BARCODE = Constants.MENUITEMID_BARCODE;

        const string MENUITEMID_CONFIRM = Constants.MENUITEMID_CONFIRM;
    }
}
