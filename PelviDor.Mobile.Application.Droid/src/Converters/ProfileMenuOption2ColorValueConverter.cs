/*
 * Picks the colour of a profile menu entry. Entries of the services-list kind take their colour
 * from the hex string in their service list definition and return an Android colour directly.
 * Every other entry has its Parameter text parsed into ProfileParameterEnum, and a switch chooses
 * red for the logout group, green for EXIT and black for everything else. Those switch colours
 * pass through the IMvxNativeColor service, and an exception inside the switch is logged and
 * answered with black.
 */
using System;
using System.Drawing;
using System.Globalization;

using MvvmCross;
using MvvmCross.Converters;
using MvvmCross.UI;

using JalvaNex.Libraries.Utilities.Extensions;

using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions;
using PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions.Items;
using PelviDor.Mobile.Libraries.Logging;

namespace PelviDor.Mobile.Application.Droid.Converters
{
    public class ProfileMenuOption2ColorValueConverter : MvxValueConverter<ProfileMenuOptionBase, object>
    {
        #region Methods
        protected override object Convert(ProfileMenuOptionBase value, Type targetType, object parameter, CultureInfo culture)
        {
            // The service is resolved up front because both the switch and its catch block need
            // it; the services-list branch does not use it.
            IMvxNativeColor nativeColorFactory = Mvx.IoCProvider.Resolve<IMvxNativeColor>();
            // The as-cast gives null for any other subclass, which sends the entry down the enum
            // path.
            ProfileServicesListMenuOption serviceMenuOption = value as ProfileServicesListMenuOption;
            // A null or whitespace DrawerCounterColor falls back to "#000000", and any other
            // string goes to ParseColor as it is. This branch lies outside the try block, so an
            // exception from ParseColor reaches the caller, and its result is an Android Color
            // value rather than whatever ToNative produces.
            if (serviceMenuOption != null)
                return Android.Graphics.Color.ParseColor(String.IsNullOrWhiteSpace(serviceMenuOption.ServiceListDefinition.DrawerCounterColor) ? "#000000" : serviceMenuOption.ServiceListDefinition.DrawerCounterColor);
            else
            {
                // Parsing happens before the try, so a failure inside Parse2Enum is not caught by
                // the handler below. What it yields for text that names no member depends on that
                // extension.
                ProfileParameterEnum parameter2Enum = value.Parameter.Parse2Enum<ProfileParameterEnum>();
                // The try covers only the switch and its ToNative calls. An exception raised
                // there, such as one from the native colour service, is logged and turned into
                // black.
                try
                {
                    // Only two groups get a colour of their own. Each group ends in a return, so
                    // the order of the cases does not change any result.
                    switch (parameter2Enum)
                    {
                        // All five logout variants share red, so another parameter has to be
                        // stacked onto these labels to be shown red.
                        case ProfileParameterEnum.LOGOUT:
                        case ProfileParameterEnum.LOGOUT_OPERARY:
                        case ProfileParameterEnum.LOGOUT_ALL_OPERARY:
                        case ProfileParameterEnum.LOGOUT_OPERARY_PARTIAL:
                        case ProfileParameterEnum.LOGOUT_OPERARY_SERVICES:
                            return nativeColorFactory.ToNative(Color.Red);
                        case ProfileParameterEnum.EXIT:
                            return nativeColorFactory.ToNative(Color.Green);
                        // This long run of labels falls through to default, so it changes no
                        // result. A member listed here ends up black, and so does one not listed
                        // at all, such as ROUTEMANUALLY. To give a label another colour, move it
                        // above the red or green return.
                        case ProfileParameterEnum.CLEAR_LOGIN_MEMORY:
                        case ProfileParameterEnum.CLEAR_MEMORY_FILE:
                        case ProfileParameterEnum.CERROR:
                        case ProfileParameterEnum.CLEAR_MANIFEST_CONFIGURATION_MEMORY:
                        case ProfileParameterEnum.DAEMONROUTES:
                        case ProfileParameterEnum.DELIVERYSIGNATURE:
                        case ProfileParameterEnum.FINISHED_DELIVERIES:
                        case ProfileParameterEnum.FORCEREFRESHPARAMETERS:
                        case ProfileParameterEnum.FREE:
                        case ProfileParameterEnum.GET_EMMA_SERVICES:
                        case ProfileParameterEnum.GETINFOCUSTOMERAUTH:
                        case ProfileParameterEnum.GETMRWBYTELEPHONE:
                        case ProfileParameterEnum.INIT_OPERARY:
                        case ProfileParameterEnum.INIT_OPERARY_COMPLETE:
                        case ProfileParameterEnum.INIT_OPERARY_VEHICULE:
                        case ProfileParameterEnum.KILLAIDCAPTUREPROCESS:
                        case ProfileParameterEnum.KILLBARCODEREADERPROCESS:
                        case ProfileParameterEnum.KILLEXIT:
                        case ProfileParameterEnum.MODEMAND:
                        case ProfileParameterEnum.MODEMWAN:
                        case ProfileParameterEnum.NUMERAR:
                        case ProfileParameterEnum.OCRCERTIFICATION:
                        case ProfileParameterEnum.OCUPAL:
                        case ProfileParameterEnum.PENDENT:
                        case ProfileParameterEnum.PENREC:
                        case ProfileParameterEnum.RDANACIONAL:
                        case ProfileParameterEnum.REBARDES:
                        case ProfileParameterEnum.RECOGROUTINGS:
                        case ProfileParameterEnum.REDISTRIBUTE:
                        case ProfileParameterEnum.RETQRDELIV:
                        case ProfileParameterEnum.RETQRZONING:
                        case ProfileParameterEnum.RETURN_MEM_SERVICES:
                        case ProfileParameterEnum.RETURN_SERVICE:
                        case ProfileParameterEnum.RETURN_SERVICES_IN_MEMORY:
                        case ProfileParameterEnum.RETURNTOWING:
                        case ProfileParameterEnum.REVISION:
                        case ProfileParameterEnum.ROADWAYBILL:
                        case ProfileParameterEnum.ROUTE_STOP:
                        case ProfileParameterEnum.RUN_MANIFEST_CONTROL_CAPTURE_MODE:
                        case ProfileParameterEnum.SAVE_SERVICES_MEMORY:
                        case ProfileParameterEnum.SCANCDPP:
                        case ProfileParameterEnum.SCRAPING:
                        case ProfileParameterEnum.SELECTVEHICULE:
                        case ProfileParameterEnum.SENDINFOPRINTER:
                        case ProfileParameterEnum.SERVQUERY:
                        case ProfileParameterEnum.SETAPN:
                        case ProfileParameterEnum.SHOWTIMEOUT:
                        case ProfileParameterEnum.SORT_SERVICES_IN_MEMORY:
                        case ProfileParameterEnum.SWITCH_CDPP_SCANNING:
                        case ProfileParameterEnum.SWITCH_DAEMON_ROUTES_MO_SECURITY:
                        case ProfileParameterEnum.TELECPP:
                        case ProfileParameterEnum.TESTGPS:
                        case ProfileParameterEnum.TIMEOUTQUIT:
                        case ProfileParameterEnum.TRACKTIME:
                        case ProfileParameterEnum.TROUBLE:
                        case ProfileParameterEnum.UPDATEIMPORTER:
                        case ProfileParameterEnum.VBITACORA:
                        case ProfileParameterEnum.VDATATERMINALS:
                        case ProfileParameterEnum.VDEV:
                        case ProfileParameterEnum.VDEVR:
                        case ProfileParameterEnum.VMENSAJ:
                        case ProfileParameterEnum.SEARCH_OPERARY_ALL:
                        case ProfileParameterEnum.SEARCH_OPERARY_PARTIAL:
                        case ProfileParameterEnum.SEARCH_OPERARY_SERVICES:
                        case ProfileParameterEnum.SEARCH_CATALONIA:
                        case ProfileParameterEnum.SEARCH_OPERARY_ALL_OPEN:
                        case ProfileParameterEnum.PRINT_PDA_INFO:
                        case ProfileParameterEnum.RETURN_TO:
                        case ProfileParameterEnum.VPARAMETROS:
                        case ProfileParameterEnum.APPVERSION:
                        case ProfileParameterEnum.CLEAR_SCANNING_STATISTICS:
                        case ProfileParameterEnum.SMSAUTHORIZATION:
                        case ProfileParameterEnum.PRINT_CONFIGURATION_SECTIOR_REPORT:
                        case ProfileParameterEnum.CANCEL_MANIFEST:
                        case ProfileParameterEnum.CONFIRM_RETURN_SERVICES:
                        case ProfileParameterEnum.CONFIRM_RETURN_SERVICES_PARTIALLY:
                        case ProfileParameterEnum.SEARCH_ALVIVO_LOSSES:
                        case ProfileParameterEnum.DEBUG:
                        case ProfileParameterEnum.REREAD_ERROR_SERVICES:
                        case ProfileParameterEnum.MANUAL:
                        case ProfileParameterEnum.REPORTING:
                        case ProfileParameterEnum.RETRY_MANIFEST_SCANNING_EXCHANGE:
                        case ProfileParameterEnum.REBOOT:
                        case ProfileParameterEnum.FORCEREFRESHDATABASE:
                        case ProfileParameterEnum.SWITCH_ASSIGNMENT_CODES_SHOUD_SCAN:
                        // Default shares the black return with the listed labels, so any
                        // ProfileParameterEnum member named in no case is also black.
                        default:
                            return nativeColorFactory.ToNative(Color.Black);
                    }
                }
                catch (Exception ex) { LoggingManager.Instance.ErrorAsync(ex);
                    // The exception is passed to LoggingManager before black is returned.
                    // ErrorAsync is called without await, so the conversion does not wait for the
                    // log.
                    return nativeColorFactory.ToNative(Color.Black);
                }
            }
        }
        #endregion
    }
}
