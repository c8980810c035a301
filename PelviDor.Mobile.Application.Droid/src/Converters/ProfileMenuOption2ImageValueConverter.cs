/*
 * Picks the image of a profile menu entry and returns it as an integer. Services-list entries look
 * up their ImageId by name among the drawables of the application package at run time. Every other
 * entry has its Parameter text parsed into ProfileParameterEnum, and a switch returns a fixed
 * integer literal, or 0. The Android globals used for the lookup are resolved once in the
 * constructor and kept for the converter's lifetime. Exceptions inside the switch are logged and
 * answered with 0.
 */
using System;
using System.Globalization;

using MvvmCross;
using MvvmCross.Converters;
using MvvmCross.Platforms.Android;
using MvvmCross.UI;

using JalvaNex.Libraries.Utilities.Extensions;

using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions;
using PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions.Items;
using PelviDor.Mobile.Libraries.Logging;

namespace PelviDor.Mobile.Application.Droid.Converters
{
    public class ProfileMenuOption2ImageValueConverter : MvxValueConverter<ProfileMenuOptionBase, int>
    {
        #region Attributes
        /// <summary>
        /// Set once by the constructor and read by every Convert call for the application context
        /// and the package name.
        /// </summary>
        private readonly IMvxAndroidGlobals _androidGlobals;
        #endregion

        #region Constructors
        /// <summary>
        /// The service is looked up when the converter is constructed, so the container must be
        /// able to supply it at that moment rather than only at the first conversion.
        /// </summary>
        public ProfileMenuOption2ImageValueConverter()
        {
            _androidGlobals = Mvx.IoCProvider.Resolve<IMvxAndroidGlobals>();
        }
        #endregion

        #region Methods
        protected override int Convert(ProfileMenuOptionBase value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any other subclass makes the cast yield null, which takes the enum branch.
            ProfileServicesListMenuOption serviceMenuOption = value as ProfileServicesListMenuOption;
            if (serviceMenuOption != null)
            {
                // The application context supplies both the Resources used for the lookup and the
                // package name that limits the search to this application's own drawables.
                var context = _androidGlobals.ApplicationContext;
                // GetIdentifier returns 0 when the package has no drawable of that name, so an
                // unknown ImageId gives the same 0 as the unmapped parameters below. This branch
                // is outside the try, so its exceptions reach the caller.
                return context.Resources.GetIdentifier(serviceMenuOption.ImageId, "drawable", context.PackageName);
            }
            else
            {
                // The parse also sits before the try. Text that matches no member relies on how
                // Parse2Enum handles it, and whatever member it yields goes to the switch.
                ProfileParameterEnum parameter2Enum = value.Parameter.Parse2Enum<ProfileParameterEnum>();
                try
                {
                    // Each case returns a literal integer written in this code instead of looking
                    // one up by name like the branch above. Many parameters share a literal:
                    // INIT_OPERARY, INIT_OPERARY_COMPLETE and KILLAIDCAPTUREPROCESS all return
                    // 2131165344, and RETURN_TO, DEBUG, RETURN_MEM_SERVICES, REVISION and
                    // SENDINFOPRINTER all return 2131165349.
                    switch (parameter2Enum)
                    {
                        case ProfileParameterEnum.RETURN_SERVICES_IN_MEMORY:
                            return 2131165383;
                        case ProfileParameterEnum.LOGOUT_OPERARY_PARTIAL:
                            return 2131165387;
                        case ProfileParameterEnum.ROUTEMANUALLY:
                            return 2131165386;
                        case ProfileParameterEnum.LOGOUT_OPERARY_SERVICES:
                            return 2131165503;
                        // Labels stacked on one return share its value. Elsewhere the same literal
                        // is repeated in separate cases instead, as with 2131165397 for
                        // FORCEREFRESHPARAMETERS, SORT_SERVICES_IN_MEMORY, GET_EMMA_SERVICES and
                        // MANUAL.
                        case ProfileParameterEnum.RETURN_TO:
                        case ProfileParameterEnum.DEBUG:
                            return 2131165349;
                        case ProfileParameterEnum.KILLAIDCAPTUREPROCESS:
                            return 2131165344;
                        case ProfileParameterEnum.KILLEXIT:
                            return 2131165345;
                        case ProfileParameterEnum.INIT_OPERARY:
                            return 2131165344;
                        case ProfileParameterEnum.RETURN_MEM_SERVICES:
                            return 2131165349;
                        case ProfileParameterEnum.LOGOUT_OPERARY:
                            return 2131165346;
                        case ProfileParameterEnum.REVISION:
                            return 2131165349;
                        case ProfileParameterEnum.SAVE_SERVICES_MEMORY:
                            return 2131165345;
                        case ProfileParameterEnum.CLEAR_MEMORY_FILE:
                            return 2131165366;
                        case ProfileParameterEnum.RUN_MANIFEST_CONTROL_CAPTURE_MODE:
                            return 2131165367;
                        case ProfileParameterEnum.RETQRZONING:
                        case ProfileParameterEnum.REREAD_ERROR_SERVICES:
                            return 2131165369;
                        case ProfileParameterEnum.LOGOUT:
                            return 2131165368;
                        case ProfileParameterEnum.ROADWAYBILL:
                            return 2131165366;
                        case ProfileParameterEnum.DAEMONROUTES:
                            return 2131165370;
                        case ProfileParameterEnum.DELIVERYSIGNATURE:
                            return 2131165372;
                        case ProfileParameterEnum.FINISHED_DELIVERIES:
                            return 2131165396;
                        case ProfileParameterEnum.FORCEREFRESHPARAMETERS:
                            return 2131165397;
                        case ProfileParameterEnum.SORT_SERVICES_IN_MEMORY:
                            return 2131165397;
                        case ProfileParameterEnum.FREE:
                            return 2131165399;
                        case ProfileParameterEnum.GET_EMMA_SERVICES:
                            return 2131165397;
                        case ProfileParameterEnum.GETINFOCUSTOMERAUTH:
                            return 2131165347;
                        case ProfileParameterEnum.GETMRWBYTELEPHONE:
                            return 2131165350;
                        case ProfileParameterEnum.INIT_OPERARY_COMPLETE:
                            return 2131165344;
                        case ProfileParameterEnum.INIT_OPERARY_VEHICULE:
                            return 2131165347;
                        case ProfileParameterEnum.REBARDES:
                            return 2131165404;
                        case ProfileParameterEnum.MODEMAND:
                        case ProfileParameterEnum.RETURN_SERVICE:
                            return 2131165394;
                        case ProfileParameterEnum.LOGOUT_ALL_OPERARY:
                            return 2131165393;
                        case ProfileParameterEnum.EXIT:
                            return 2131165361;
                        case ProfileParameterEnum.MODEMWAN:
                            return 2131165360;
                        case ProfileParameterEnum.OCRCERTIFICATION:
                            return 2131165389;
                        case ProfileParameterEnum.OCUPAL:
                            return 2131165351;
                        case ProfileParameterEnum.SCRAPING:
                            return 2131165384;
                        case ProfileParameterEnum.SELECTVEHICULE:
                            return 2131165369;
                        case ProfileParameterEnum.SENDINFOPRINTER:
                            return 2131165349;
                        case ProfileParameterEnum.SWITCH_DAEMON_ROUTES_MO_SECURITY:
                            return 2131165398;
                        case ProfileParameterEnum.TELECPP:
                            return 2131165402;
                        case ProfileParameterEnum.TESTGPS:
                            return 2131165395;
                        case ProfileParameterEnum.TIMEOUTQUIT:
                            return 2131165401;
                        case ProfileParameterEnum.VDATATERMINALS:
                            return 2131165345;
                        case ProfileParameterEnum.REJECT_WISH_OPERARY_CONFIRM_STOP:
                            return 2131165458;
                        case ProfileParameterEnum.VDEV:
                            return 2131165462;
                        case ProfileParameterEnum.SEARCH_OPERARY_ALL_OPEN:
                            return 2131165506;
                        case ProfileParameterEnum.VPARAMETROS:
                            return 2131165347;
                        case ProfileParameterEnum.APPVERSION:
                            return 2131165350;
                        case ProfileParameterEnum.CLEAR_SCANNING_STATISTICS:
                            return 2131165350;
                        case ProfileParameterEnum.SMSAUTHORIZATION:
                            return 2131165366;
                        case ProfileParameterEnum.PRINT_CONFIGURATION_SECTIOR_REPORT:
                            return 2131165370;
                        case ProfileParameterEnum.CANCEL_MANIFEST:
                            return 2131165372;
                        case ProfileParameterEnum.MANUAL:
                            return 2131165397;
                        case ProfileParameterEnum.SWITCH_ASSIGNMENT_CODES_SHOUD_SCAN:
                            return 2131165357;
                        // These parameters return 0, the same value default gives, so listing them
                        // changes nothing. They are treated exactly like members that have no case
                        // at all.
                        case ProfileParameterEnum.CERROR:
                        case ProfileParameterEnum.CLEAR_MANIFEST_CONFIGURATION_MEMORY:
                        case ProfileParameterEnum.KILLBARCODEREADERPROCESS:
                        case ProfileParameterEnum.NUMERAR:
                        case ProfileParameterEnum.PENDENT:
                        case ProfileParameterEnum.PENREC:
                        case ProfileParameterEnum.RDANACIONAL:
                        case ProfileParameterEnum.RECOGROUTINGS:
                        case ProfileParameterEnum.REDISTRIBUTE:
                        case ProfileParameterEnum.RETQRDELIV:
                        case ProfileParameterEnum.RETURNTOWING:
                        case ProfileParameterEnum.SELECTDELEGATION:
                        case ProfileParameterEnum.ROUTE_STOP:
                            return 0;
                        // CLEAR_LOGIN_MEMORY shares the default label, so it gives 0, and so does
                        // any member named in no case, such as TROUBLE or VMENSAJ.
                        case ProfileParameterEnum.CLEAR_LOGIN_MEMORY:
                        default:
                            return 0;
                    }
                }
                catch (Exception ex) { LoggingManager.Instance.ErrorAsync(ex);
                    // A failure inside the switch is logged through LoggingManager, with
                    // ErrorAsync called without await, and the binding gets 0.
                    return 0;
                }
            }
        }        
        #endregion
    }
}
