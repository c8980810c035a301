/*
 * Lists the place picker's states: loading, success, error and no data.
 */
namespace PelviDor.Mobile.Application.Droid.Controls.Views.ALVIVOPlacePicker.AuxiliaryClasses
{
    public enum PlacePickerStatusEnum { LOADING, SUCCESS, ERROR, NO_DATA }
}
