/*
 * Collects the presentation layer's shared identifiers into one static class: menu item ids, image
 * resource names, prebuilt OptionBase menu options, colours, three lookup tables from codes to
 * image names, and a group of result, action, endpoint and reason strings. Data moves one way
 * inside it. The const id and image strings feed the OptionBase objects, and the image strings
 * feed the dictionaries that turn a service code, an assignment key or an operation number into an
 * image name. The const members are fixed at compile time, while each static readonly field and
 * dictionary is built once, when a non-const member of the class is first used. Every screen and
 * handler reads the same shared values, so a changed value changes every use at once.
 */
using System.Collections.Generic;
using PelviDor.Mobile.Business.Entities;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Libraries.Utilities;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model;
using Color = System.Drawing.Color;

namespace PelviDor.Mobile.Presentation.Logic.Common
{
    /// <summary>
    /// Being static, the class has no instances, and each field is shared by every caller. The
    /// runtime runs the field initializers in the order they are written. If one throws, for
    /// example on a duplicate dictionary key or a failing GetResourceKey call, the runtime wraps
    /// the error in TypeInitializationException, and every later use of the non-const members fails
    /// the same way. Const members escape this because callers carry their values compiled in.
    /// </summary>
    public static class Constants
    {              
        #region MVVMCross

        /// <summary>
        /// Being const, this text is copied into each calling assembly at compile time, so a caller
        /// built against an earlier value keeps that value until it is rebuilt. Anything that
        /// stores or looks up an entry under this key has to use exactly this text, because a key
        /// differing in any character names a different entry.
        /// </summary>
        public const string VIEWMODELREQUESTSAVEKEY = "__mvxViewModelRequest";

        #endregion

        #region Dialogs

        /// <summary>
        /// Kept as a const so every use embeds the same literal. Unlike the MENUITEMID_ constants
        /// that follow, its value is not its own constant name.
        /// </summary>
        public const string ComboBoxesDefaultId = "hitValue";
        /// <summary>
        /// Handlers that branch on a menu id compare these string values, and most values repeat
        /// the constant's own name. When two options are built on the same id, only their text keys
        /// tell them apart. An id must therefore stay distinct among the options one menu shows if
        /// its handler is to react to each one differently.
        /// </summary>
        public const string MENUITEMID_ACCEPTALL = "MENUITEMID_ACCEPTALL";
        public const string MENUITEMID_ADDINCIDENT = "MENUITEMID_ADDINCIDENT";
        public const string MENUITEMID_ADD_EXTRA_FRANCHISE_ROUTE = "MENUITEMID_ADD_EXTRA_FRANCHISE_ROUTE";
        public const string MENUITEMID_ADD_EXTRA_PLATFORM_ROUTE = "MENUITEMID_ADD_EXTR_PLATFORM_ROUTE";
        public const string MENUITEMID_ADD_FRANCHISE_VEHICLE = "MENUITEMID_ADD_FRANCHISE_VEHICLE";
        public const string MENUITEMID_ADDPHOTOS = "MENUITEMID_ADDPHOTOS";
        public const string MENUITEMID_ADDTASK = "MENUITEMID_ADDTASK";
        public const string MENUITEMID_ADVANCE = "MENUITEMID_ADVANCE";
        public const string MENUITEMID_BARCODE = "MENUITEMID_BARCODE";
        public const string MENUITEMID_BARCODEREADTYPE = "MENUITEMID_BARCODEREADTYPE";
        public const string MENUITEMID_CANCEL = "MENUITEMID_CANCEL";
        public const string MENUITEMID_CANCELPAYMENT = "MENUITEMID_CANCELPAYMENT";
        public const string MENUITEMID_CLEAN = "MENUITEMID_CLEAN";
        public const string MENUITEMID_CLEAR = "MENUITEMID_CLEAR";
        public const string MENUITEMID_CONFIRM = "MENUITEMID_CONFIRM";
        public const string MENUITEMID_CONFIRMPAYMENT = "MENUITEMID_CONFIRMPAYMENT";
        public const string MENUITEMID_CONFIGURATION = "MENUITEMID_CONFIGURATION";
        public const string MENUITEMID_CONFIMRALLASSIGNMENTS = "MENUITEMID_CONFIMRALLASSIGNMENTS";
        public const string MENUITEMID_DELETEALL = "MENUITEMID_DELETEALL";
        public const string MENUITEMID_DELETELASTSTOP = "MENUITEMID_DELETELASTSTOP";
        public const string MENUITEMID_DELETEMANIFESTDELIVERIES = "MENUITEMID_DELETEMANIFESTDELIVERIES";
        public const string MENUITEMID_DELETEREADMESSAGES = "MENUITEMID_DELETEREADMESSAGES";
        /// <summary>
        /// Two options use this id: OPTIONBASE_DELETESELECTEDMESSAGES, with a messages text key,
        /// and OPTIONBASE_DELETESELECTED, with the general delete text. A handler that branches on
        /// the id alone runs the same branch for either one.
        /// </summary>
        public const string MENUITEMID_DELETESELECTED = "MENUITEMID_DELETESELECTED";
        public const string MENUITEMID_DELETESERVICE = "MENUITEMID_DELETESERVICE";
        public const string MENUITEMID_FRANCHISESELECTION = "MENUITEMID_FRANCHISESELECTION";
        public const string MENUITEMID_ENVELOPE = "MENUITEMID_ENVELOPE";
        /// <summary>
        /// Both OPTIONBASE_EXIT and OPTIONBASE_MENUITEMID_EXIT carry this id. In the same way,
        /// OPTIONBASE_LOGINWITHFULLSYNC and OPTIONBASE_MENUITEMID_LOGINWITHFULLSYNC share
        /// MENUITEMID_LOGINWITHFULLSYNC.
        /// </summary>
        public const string MENUITEMID_EXIT = "MENUITEMID_EXIT";
        public const string MENUITEMID_FILEUPLOAD = "MENUITEMID_FILEUPLOAD";
        public const string MENUITEMID_FORCESYNC = "MENUITEMID_FORCESYNC";
        public const string MENUITEMID_LOGINWITHFULLSYNC = "MENUITEMID_LOGINWITHFULLSYNC";

        // Text keys of the login menu items, as their OPTIONBASE_* definitions below name them.
        public const string LABEL_MENUITEM_COMMON_CONFIGURATION = "Label_MenuItem_Common_Configuration";
        public const string LABEL_MENUITEM_COMMON_EXIT = "Label_MenuItem_Common_Exit";
        public const string LABEL_MENUITEM_COMMON_FILEUPLOAD = "Label_MenuItem_Common_FileUpload";
        public const string LABEL_MENUITEM_LOGIN_LOGINWITHFULLSYNC = "Label_MenuItem_Login_LoginWithFullSync";

        // Notification channel the screens publish in when they name none.
        public const string NOTIFICATIONCHANNEL_DEFAULT = "DEFAULT";
        /// <summary>
        /// The menu ids resume here after the label and channel constants. Their position inside
        /// the class has no effect, because const values need no initialization order.
        /// </summary>
        public const string MENUITEMID_LOGOFF = "MENUITEMID_LOGOFF";
        public const string MENUITEMID_MANUALORDERSERVICES = "MENUITEMID_MANUALORDERSERVICES";
        public const string MENUITEMID_MARKSERVICESALLREAD = "MENUITEMID_MARKSERVICESALLREAD";
        public const string MENUITEMID_MAPPLANROUTE = "MENUITEMID_MAPPLANROUTE";
        public const string MENUITEMID_REQUESTPAYMENT = "MENUITEMID_REQUESTPAYMENT";
        public const string MENUITEMID_ORDERSERVICES = "MENUITEMID_ORDERSERVICES";
        public const string MENUITEMID_PLANROUTE = "MENUITEMID_PLANROUTE";
        public const string MENUITEMID_SERVICES_TYPES = "MENUITEMID_SERVICES_TYPES";
        /// <summary>
        /// Its value is MENUITEMID_PHOTOS, shorter than the constant's name, and
        /// MENUITEMID_SHOW_OPERATION_SIGNATURES likewise holds MENUITEMID_SIGNATURES. Any
        /// comparison has to go through the constant or its value, not through text written from
        /// the constant's name.
        /// </summary>
        public const string MENUITEMID_SHOW_OPERATION_PHOTOS = "MENUITEMID_PHOTOS";
        public const string MENUITEMID_READALLMESSAGES = "MENUITEMID_READALLMESSAGES";
        public const string MENUITEMID_REFRESH = "MENUITEMID_REFRESH";
        public const string MENUITEMID_REMOVESERVICE = "MENUITEMID_REMOVESERVICE";
        public const string MENUITEMID_REOPENDELIVERIES = "MENUITEMID_REOPENDELIVERIES";
        public const string MENUITEMID_REORDERSTOPS = "MENUITEMID_REORDERSTOPS";
        public const string MENUITEMID_REVIEWINPLATFORM = "MENUITEMID_REVIEWINPLATFORM";
        public const string MENUITEMID_ROTATE_SIGNATURE = "MENUITEMID_ROTATE_SIGNATURE";
        public const string MENUITEMID_SEARCH = "MENUITEMID_SEARCH";
        public const string MENUITEMID_SEEALL = "MENUITEMID_SEEALL";
        public const string MENUITEMID_SELECTALLFILES = "MENUITEMID_SELECTALLFILES";
        public const string MENUITEMID_SELECTOPERATIONS = "MENUITEMID_SELECTOPERATIONS";
        public const string MENUITEMID_SELECTFROMMAP = "MENUITEMID_SELECTFROMMAP";
        public const string MENUITEMID_SELECTIONTYPE = "MENUITEMID_SELECTIONTYPE";
        public const string MENUITEMID_SHARE = "MENUITEMID_SHARE";
        public const string MENUITEMID_SHOWADDRESS = "MENUITEMID_SHOWADDRESS";
        public const string MENUITEMID_SHOWFIELDS = "MENUITEMID_SHOWFIELDS";
        public const string MENUITEMID_SHOWMAPS = "MENUITEMID_SHOWMAPS";
        public const string MENUITEMID_SHOWONLYAMOUNTS = "MENUITEMID_SHOWONLYAMOUNTS";
        public const string MENUITEMID_SHOW_OPERATION_SIGNATURES = "MENUITEMID_SIGNATURES";
        public const string MENUITEMID_SOLVEDIRECTION = "MENUITEMID_SOLVEDIRECTION";
        public const string MENUITEMID_CORRECTGEOLOCATEDDIRECTION = "MENUITEMID_CORRECTGEOLOCATEDDIRECTION";
        public const string MENUITEMID_TAKEPHOTO = "MENUITEMID_TAKEPHOTO";
        public const string MENUITEMID_UNSELECTALLFILES = "MENUITEMID_UNSELECTALLFILES";
        public const string MENUITEMID_UPDATEUSERS = "MENUITEMID_UPDATEUSERS";
        public const string MENUITEMID_USUALEXPRESSIONS = "MENUITEMID_USUALEXPRESSIONS";
        public const string MENUITEMID_VIEWSERVICESLIST = "MENUITEMID_VIEWSERVICESLIST";
        public const string MENUITEMID_VIEWSERVICES = "MENUITEMID_VIEWSERVICES";
        public const string MENUITEMID_VIEWUSERS = "MENUITEMID_VIEWUSERS";
        /// <summary>
        /// The option built on this id takes its text key from ServiceAssignmentTypeEnum instead of
        /// a literal. The reopen and review-in-platform options are built the same way.
        /// </summary>
        public const string MENUITEMID_WITHOLDINPLATFORM = "MENUITEMID_WITHOLDINPLATFORM";

        #endregion

        #region Images

        /// <summary>
        /// Image resource names, written without a path or file extension. The CONTEXTOPTION names
        /// are passed as the optional third OptionBase argument further down, and one name can
        /// serve several options. For example, ic_action_cancel backs both OPTIONBASE_CANCEL and
        /// OPTIONBASE_CANCELPAYMENT.
        /// </summary>
        public const string IMAGEID_CONTEXTOPTION_ACCEPT = "ic_action_accept";
        public const string IMAGEID_CONTEXTOPTION_ADDTASK = "ic_action_task_add";
        public const string IMAGEID_CONTEXTOPTION_ADVANCE = "ic_action_forward";
        public const string IMAGEID_CONTEXTOPTION_CANCEL = "ic_action_cancel";
        public const string IMAGEID_CONTEXTOPTION_DELETE = "ic_action_delete";
        public const string IMAGEID_CONTEXTOPTION_LOGOUT = "ic_action_logout";
        public const string IMAGEID_CONTEXTOPTION_PHOTO = "ic_action_photo";
        public const string IMAGEID_CONTEXTOPTION_REFRESH = "ic_action_refresh";
        /// <summary>
        /// Of the resync names, OPTIONBASE_FORCESYNC takes the check variant, while
        /// OPTIONBASE_CONFIRMPAYMENT and OPTIONBASE_REFRESH both take this plain one. Changing this
        /// value changes the image of both of those options at once.
        /// </summary>
        public const string IMAGEID_CONTEXTOPTION_RESYNC = "ic_action_resync";
        public const string IMAGEID_CONTEXTOPTION_RESYNCDOWN = "ic_action_resync_down";
        public const string IMAGEID_CONTEXTOPTION_RESYNCCHECK = "ic_action_resync_check";
        public const string IMAGEID_CONTEXTOPTION_RESYNCERROR = "ic_action_resync_oops";
        public const string IMAGEID_CONTEXTOPTION_RESYNCUP = "ic_action_resync_up";
        public const string IMAGEID_CONTEXTOPTION_ROTATESCREEN = "ic_action_rotate_screen";
        public const string IMAGEID_CONTEXTOPTION_SCAN = "ic_action_scan";
        public const string IMAGEID_CONTEXTOPTION_SEARCH = "ic_action_search";
        public const string IMAGEID_CONTEXTOPTION_SELECTFROMMAP = "ic_action_pick_location";
        public const string IMAGEID_CONTEXTOPTION_UPLOAD = "ic_action_upload";

        /// <summary>
        /// List-row image names. These are the values the three lookup dictionaries at the end hand
        /// back, so renaming one of these strings changes the image for every code, key and
        /// operation number that maps to it. ic_list_delivery_oops, for example, is returned for
        /// operations 0 and 18 and for the IMAGEID_DELIVERY_INCIDENT key.
        /// </summary>
        public const string IMAGEID_LISTITEM_AUX_INFO = "ic_list_detail";
        public const string IMAGEID_LISTITEM_DELIVERYADD = "ic_list_delivery_add";
        public const string IMAGEID_LISTITEM_DELIVERYCALL = "ic_list_delivery_call";
        public const string IMAGEID_LISTITEM_DELIVERYCHECK = "ic_list_delivery_check";
        public const string IMAGEID_LISTITEM_DELIVERYCLOCK = "ic_list_delivery_clock";
        public const string IMAGEID_LISTITEM_DELIVERYDOUBLECHECK = "ic_list_delivery_double_check";
        public const string IMAGEID_LISTITEM_DELIVERYERROR = "ic_list_delivery_oops";
        public const string IMAGEID_LISTITEM_DELIVERYLATE = "ic_list_delivery_late";
        public const string IMAGEID_LISTITEM_DELIVERYONE = "ic_list_delivery_one";
        public const string IMAGEID_LISTITEM_DELIVERYTWO = "ic_list_delivery_two";
        public const string IMAGEID_LISTITEM_DELIVERYREMOVE = "ic_list_delivery_remove";
        public const string IMAGEID_LISTITEM_DELIVERYRIGHT = "ic_list_delivery_right";
        /// <summary>
        /// Returned for operations 14, 41 and 95 and for the IMAGEID_DELIVERY_UNKNOWN and
        /// IMAGEID_ASSIGNMENT_DELIVERY_UNKNOWN keys, so all of them change together if this value
        /// changes.
        /// </summary>
        public const string IMAGEID_LISTITEM_DELIVERYWHAT = "ic_list_delivery_what"; 
        public const string IMAGEID_LISTITEM_ERROR = "ic_list_error";
        public const string IMAGEID_LISTITEM_INFO = "ic_list_info";
        public const string IMAGEID_LISTITEM_MESSAGEADD = "ic_list_message_add";
        public const string IMAGEID_LISTITEM_MESSAGELEFT = "ic_list_message_left";
        public const string IMAGEID_LISTITEM_MESSAGEREMOVE = "ic_list_message_remove";
        public const string IMAGEID_LISTITEM_MESSAGERIGHT = "ic_list_message_right";
        public const string IMAGEID_LISTITEM_PICKINGADD = "ic_list_picking_add";
        public const string IMAGEID_LISTITEM_PICKINGCALL = "ic_list_picking_call";
        public const string IMAGEID_LISTITEM_PICKINGCHECK = "ic_list_picking_check";
        public const string IMAGEID_LISTITEM_PICKINGCLOCK = "ic_list_picking_clock";
        public const string IMAGEID_LISTITEM_PICKINGDOUBLECHECK = "ic_list_picking_double_check";
        public const string IMAGEID_LISTITEM_PICKINGERROR = "ic_list_picking_oops";
        public const string IMAGEID_LISTITEM_PICKINGLATE = "ic_list_picking_late";
        /// <summary>
        /// Returned for operations 32, 56, 60, 69 and 81, for IMAGEID_PICKING_REGULAR, and for the
        /// assignment picking and documented-picking keys.
        /// </summary>
        public const string IMAGEID_LISTITEM_PICKINGLEFT = "ic_list_picking_left";
        public const string IMAGEID_LISTITEM_PICKINGONE = "ic_list_picking_one";
        public const string IMAGEID_LISTITEM_PICKINGREMOVE = "ic_list_picking_remove";
        public const string IMAGEID_LISTITEM_PICKINGTWO = "ic_list_picking_two";
        public const string IMAGEID_LISTITEM_PICKINGWHAT = "ic_list_picking_what";
        public const string IMAGEID_LISTITEM_SERVICECHECK = "ic_list_service_check";
        public const string IMAGEID_LISTITEM_SERVICEWHAT = "ic_list_service_what";

        /// <summary>
        /// Service-detail images, looked up by service code in ServicesImageMapping. Several
        /// constants hold the same value, so distinct codes share one image: URGENT, URGENTTODAY1
        /// and URGENTTODAY2 are all ic_list_suh, so codes 2, 21 and 22 show the same picture. To
        /// give one code its own image, change only that constant's value; its twins keep theirs.
        /// </summary>
        public const string IMAGEID_SERVICEDETAIL_LISTITEM_DEFAULT = "ic_list_sm";
        public const string IMAGEID_SERVICEDETAIL_LISTITEM_DIRECTPLAZA = "ic_list_si";
        public const string IMAGEID_SERVICEDETAIL_LISTITEM_URGENT = "ic_list_suh";
        public const string IMAGEID_SERVICEDETAIL_LISTITEM_URGENTTODAY1 = "ic_list_suh";
        public const string IMAGEID_SERVICEDETAIL_LISTITEM_URGENTTODAY2 = "ic_list_suh";
        public const string IMAGEID_SERVICEDETAIL_LISTITEM_URGENTHALFPAST8 = "ic_list_su830";
        public const string IMAGEID_SERVICEDETAIL_LISTITEM_URGENT10 = "ic_list_su10";
        public const string IMAGEID_SERVICEDETAIL_LISTITEM_URGENT19ECONOMIC48H = "ic_list_su19";
        public const string IMAGEID_SERVICEDETAIL_LISTITEM_URGENT12 = "ic_list_su12";
        /// <summary>
        /// The three express constants share ic_list_se, so codes 5, 6 and 7 show the same image.
        /// </summary>
        public const string IMAGEID_SERVICEDETAIL_LISTITEM_EXPRESSDOC = "ic_list_se";
        public const string IMAGEID_SERVICEDETAIL_LISTITEM_EXPRESS2KG = "ic_list_se";
        public const string IMAGEID_SERVICEDETAIL_LISTITEM_EXPRESS3KG = "ic_list_se";

        /// <summary>
        /// BAG14 and BAG14AN both hold ic_list_sb14, and the two BAGTODAY constants both hold
        /// ic_list_sbh. Codes a and an therefore look alike, and so do a1 and a2. URGENT14 here
        /// shares ic_list_su14 with URGENT14EXPEDITION.
        /// </summary>
        public const string IMAGEID_SERVICEDETAIL_LISTITEM_BAG19 = "ic_list_sb19";
        public const string IMAGEID_SERVICEDETAIL_LISTITEM_URGENT14 = "ic_list_su14";
        public const string IMAGEID_SERVICEDETAIL_LISTITEM_BAG14 = "ic_list_sb14";
        public const string IMAGEID_SERVICEDETAIL_LISTITEM_BAGTODAY1 = "ic_list_sbh";
        public const string IMAGEID_SERVICEDETAIL_LISTITEM_BAGTODAY2 = "ic_list_sbh";
        public const string IMAGEID_SERVICEDETAIL_LISTITEM_BAG14AN = "ic_list_sb14";
        public const string IMAGEID_SERVICEDETAIL_LISTITEM_DOCUMENT14 = "ic_list_sd14";
        /// <summary>
        /// The four ECOMMERCE families (STRT, BSNS, PRO and the PLYR group further down) follow one
        /// pattern. The base constant and its last variant hold ic_list_sec, and both SAMEDAY
        /// variants hold ic_list_secsd. So c, cn, d, dn, e, en, g and gn all look alike, as do the
        /// eight codes c1 through g2.
        /// </summary>
        public const string IMAGEID_SERVICEDETAIL_LISTITEM_ECOMMERCESTRT = "ic_list_sec";
        public const string IMAGEID_SERVICEDETAIL_LISTITEM_ECOMMERCESTRTSAMEDAY = "ic_list_secsd";
        public const string IMAGEID_SERVICEDETAIL_LISTITEM_ECOMMERCESTRTSAMEDAY2 = "ic_list_secsd";
        public const string IMAGEID_SERVICEDETAIL_LISTITEM_ECOMMERCESTRTCN = "ic_list_sec"; 
        public const string IMAGEID_SERVICEDETAIL_LISTITEM_ECOMMERCEBSNS = "ic_list_sec";
        public const string IMAGEID_SERVICEDETAIL_LISTITEM_ECOMMERCEBSNSSAMEDAY = "ic_list_secsd";
        public const string IMAGEID_SERVICEDETAIL_LISTITEM_ECOMMERCEBSNSSAMEDAY2 = "ic_list_secsd";
        public const string IMAGEID_SERVICEDETAIL_LISTITEM_ECOMMERCEBSNSDN = "ic_list_sec"; 
        public const string IMAGEID_SERVICEDETAIL_LISTITEM_ECOMMERCEPRO = "ic_list_sec";
        public const string IMAGEID_SERVICEDETAIL_LISTITEM_ECOMMERCEPROSAMEDAY = "ic_list_secsd";
        public const string IMAGEID_SERVICEDETAIL_LISTITEM_ECOMMERCEPROSAMEDAY2 = "ic_list_secsd";
        public const string IMAGEID_SERVICEDETAIL_LISTITEM_ECOMMERCEPROEN = "ic_list_sec"; 
        /// <summary>
        /// Shares ic_list_sum with MARITIMEMADEIRA and MARITIMEPORTOSANTO further down, so codes f,
        /// n and o all resolve to the same image.
        /// </summary>
        public const string IMAGEID_SERVICEDETAIL_LISTITEM_URGENTMADEIRA = "ic_list_sum";

        public const string IMAGEID_SERVICEDETAIL_LISTITEM_ECOMMERCEPLYR = "ic_list_sec";
        public const string IMAGEID_SERVICEDETAIL_LISTITEM_ECOMMERCEPLYRSAMEDAY = "ic_list_secsd";
        public const string IMAGEID_SERVICEDETAIL_LISTITEM_ECOMMERCEPLYRSAMEDAY2 = "ic_list_secsd";
        public const string IMAGEID_SERVICEDETAIL_LISTITEM_ECOMMERCEPLYRGN = "ic_list_sec";

        public const string IMAGEID_SERVICEDETAIL_LISTITEM_URGENT22 = "ic_list_su22";
        /// <summary>
        /// MARITIMEACORES and URGENTACORES both hold ic_list_sua, so codes m and z match.
        /// URGPORTOSANTO has its own ic_list_sups and is reached only through code s.
        /// </summary>
        public const string IMAGEID_SERVICEDETAIL_LISTITEM_MARITIMEACORES = "ic_list_sua";
        public const string IMAGEID_SERVICEDETAIL_LISTITEM_MARITIMEBALEARES = "ic_list_smb";
        public const string IMAGEID_SERVICEDETAIL_LISTITEM_MARITIMEMADEIRA = "ic_list_sum";
        public const string IMAGEID_SERVICEDETAIL_LISTITEM_MARITIMEPORTOSANTO = "ic_list_sum";
        public const string IMAGEID_SERVICEDETAIL_LISTITEM_URGENT14EXPEDITION = "ic_list_su14";
        public const string IMAGEID_SERVICEDETAIL_LISTITEM_MARITIMECANARIAS = "ic_list_smc";
        public const string IMAGEID_SERVICEDETAIL_LISTITEM_URGPORTOSANTO = "ic_list_sups";

        /// <summary>
        /// Each EXPEDITION constant repeats the value of its plain counterpart. The codes wa, wn,
        /// x, y, j and p therefore show the same images as 2a, 2n, 3, 4, 9 and 2 respectively, for
        /// example ic_list_su830 for both wa and 2a.
        /// </summary>
        public const string IMAGEID_SERVICEDETAIL_LISTITEM_URGENTHALFPAST8EXPEDITION = "ic_list_su830";
        public const string IMAGEID_SERVICEDETAIL_LISTITEM_URGENTHOYEXPEDICION = "ic_list_suh";
        public const string IMAGEID_SERVICEDETAIL_LISTITEM_URGENT10EXPEDITION = "ic_list_su10";
        public const string IMAGEID_SERVICEDETAIL_LISTITEM_URGENT19EXPEDITION = "ic_list_su19";
        public const string IMAGEID_SERVICEDETAIL_LISTITEM_URGENT12EXPEDITION = "ic_list_su12";
        public const string IMAGEID_SERVICEDETAIL_LISTITEM_URGENTACORES = "ic_list_sua";

        /// <summary>
        /// Both constants here hold ic_list_scc, and codes l and l1 map to them, so the two codes
        /// look alike.
        /// </summary>
        public const string IMAGEID_SERVICEDETAIL_LISTITEM_CONSOLIDATEDCANARIAS = "ic_list_scc";
        public const string IMAGEID_SERVICEDETAIL_LISTITEM_AMAZON48HOURS = "ic_list_scc";
        /// <summary>
        /// The general list-row names continue here. Their values are returned by the operation and
        /// assignment tables below.
        /// </summary>
        public const string IMAGEID_LISTITEM_SERVICEINFO = "ic_list_service_info";
        public const string IMAGEID_LISTITEM_SERVICEREMOVE = "ic_list_service_remove";
        public const string IMAGEID_LISTITEM_TASKADD = "ic_list_task_add";
        public const string IMAGEID_LISTITEM_TASKCHECK = "ic_list_task_check";
        public const string IMAGEID_LISTITEM_TASKLATE = "ic_list_task_late";
        public const string IMAGEID_LISTITEM_TASKLEFT = "ic_list_task_left";
        public const string IMAGEID_LISTITEM_TASKREMOVE = "ic_list_task_remove";
        public const string IMAGEID_LISTITEM_TRANSITCHECK = "ic_list_transit_check";
        public const string IMAGEID_LISTITEM_TRANSITDOUBLECHECK = "ic_list_transit_double_check";
        public const string IMAGEID_LISTITEM_TRANSITERROR = "ic_list_transit_oops";
        public const string IMAGEID_LISTITEM_TRANSITONE = "ic_list_transit_one";
        public const string IMAGEID_LISTITEM_TRANSITTWO = "ic_list_transit_two";
        public const string IMAGEID_LISTITEM_TRANSITADD = "ic_list_transit_add";
        /// <summary>
        /// Its value starts with ic_action_ even though the constant sits among the list-row names.
        /// Lookups use the value, so the resource loaded is whatever bears that exact name.
        /// Operations 77 and 79 and the IMAGEID_ASSIGNMENT_UNLOADVEHICLE key return it.
        /// </summary>
        public const string IMAGEID_LISTITEM_TRANSITSUBTRACT = "ic_action_transit_subtract";

        /// <summary>
        /// Three location images: a plain one and two coloured variants. By name, the variants pair
        /// delivery with green and picking with blue.
        /// </summary>
        public const string IMAGEID_SERVICE_LOCATION = "ic_notif_location";
        public const string IMAGEID_SERVICE_LOCATION_DELIVERY = "ic_notif_location_green";
        public const string IMAGEID_SERVICE_LOCATION_PICKING = "ic_notif_location_blue";

		/// <summary>
		/// Returned by OperationsImageMapping for operations 88 and 92.
		/// </summary>
		public const string IMAGEID_LIST_DIRECTIONS_GREY = "ic_list_directions_grey";

		public const string IMAGEID_PROMOTEDACTION_PLUS = "ic_action_plus";

		#endregion

		#region OptionBase

		/// <summary>
		/// Each option is created once, during type initialization, from a menu id, a text key and,
		/// for some, a context image name. The same object is then handed to every screen that
		/// reads the field, so anything that changes an option object affects all those screens.
		/// </summary>
		public static readonly OptionBase OPTIONBASE_ADDINCIDENT = new OptionBase(MENUITEMID_ADDINCIDENT, "ServiceDetailsView_MsgBoxOptions_AddIncident");
        public static readonly OptionBase OPTIONBASE_ACCEPTALL = new OptionBase(MENUITEMID_ACCEPTALL, "MessageListView_MsgBoxOptions_AcceptAll");
        public static readonly OptionBase OPTIONBASE_ADD_EXTRA_FRANCHISE_ROUTE = new OptionBase(MENUITEMID_ADD_EXTRA_FRANCHISE_ROUTE, "Common_AddExtraFranchiseRoute");
        public static readonly OptionBase OPTIONBASE_ADD_EXTRA_PLATFORM_ROUTE = new OptionBase(MENUITEMID_ADD_EXTRA_PLATFORM_ROUTE, "Common_AddExtraPlatformRoute");
        public static readonly OptionBase OPTIONBASE_ADDFRANCHISEVEHICLE = new OptionBase(MENUITEMID_ADD_FRANCHISE_VEHICLE, "Label_item_AddFranchiseVehicleEntry");
        public static readonly OptionBase OPTIONBASE_ADDPHOTOS = new OptionBase(MENUITEMID_ADDPHOTOS, "Common_AddPhotos");
        /// <summary>
        /// OPTIONBASE_ADDTASK is the first option here given an image. Options built with two
        /// arguments rely on whatever OptionBase does when no image name is passed.
        /// </summary>
        public static readonly OptionBase OPTIONBASE_ADDTASK = new OptionBase(MENUITEMID_ADDTASK, "Label_item_Add_Task", IMAGEID_CONTEXTOPTION_ADDTASK);
        public static readonly OptionBase OPTIONBASE_ADVANCE = new OptionBase(MENUITEMID_ADVANCE, "Common_Continue", IMAGEID_CONTEXTOPTION_ADVANCE);
        public static readonly OptionBase OPTIONBASE_BARCODE = new OptionBase(MENUITEMID_BARCODE, "Label_Button_BarcodeReader", IMAGEID_CONTEXTOPTION_SCAN);
        public static readonly OptionBase OPTIONBASE_BARCODEREADTYPE = new OptionBase(MENUITEMID_BARCODEREADTYPE, "Label_MenuItem_Main_Services_BarcodeNormal");
        public static readonly OptionBase OPTIONBASE_CANCEL = new OptionBase(MENUITEMID_CANCEL, "Label_Button_Cancel", IMAGEID_CONTEXTOPTION_CANCEL);
        public static readonly OptionBase OPTIONBASE_CANCELPAYMENT = new OptionBase(MENUITEMID_CANCELPAYMENT, "Label_Button_CancelPayment", IMAGEID_CONTEXTOPTION_CANCEL);
        /// <summary>
        /// The text key names a photo delete and the image is the delete icon, under
        /// MENUITEMID_CLEAN. That id is separate from MENUITEMID_CLEAR, so the two are handled as
        /// different choices.
        /// </summary>
        public static readonly OptionBase OPTIONBASE_CLEAN = new OptionBase(MENUITEMID_CLEAN, "Label_Button_DeletePhoto", IMAGEID_CONTEXTOPTION_DELETE);
        /// <summary>
        /// This literal equals the value of LABEL_MENUITEM_COMMON_CONFIGURATION but is written out
        /// instead of using that constant, so changing one leaves the other as it was.
        /// OPTIONBASE_EXIT, OPTIONBASE_FILEUPLOAD and OPTIONBASE_LOGINWITHFULLSYNC follow the same
        /// pattern with their matching LABEL_ constants.
        /// </summary>
        public static readonly OptionBase OPTIONBASE_CONFIGURATION = new OptionBase(MENUITEMID_CONFIGURATION, "Label_MenuItem_Common_Configuration");
        public static readonly OptionBase OPTIONBASE_CONFIRM = new OptionBase(MENUITEMID_CONFIRM, "Label_Button_Accept", IMAGEID_CONTEXTOPTION_ACCEPT);
        public static readonly OptionBase OPTIONBASE_CONFIRMPAYMENT = new OptionBase(MENUITEMID_CONFIRMPAYMENT, "Label_Button_ConfirmPayment", IMAGEID_CONTEXTOPTION_RESYNC);
        public static readonly OptionBase OPTIONBASE_CONFIRMALLASSIGNMENTS = new OptionBase(MENUITEMID_CONFIMRALLASSIGNMENTS, "Common_ConfirmAll");
        public static readonly OptionBase OPTIONBASE_DELETEALL = new OptionBase(MENUITEMID_DELETEALL, "Common_DeleteAll");
        public static readonly OptionBase OPTIONBASE_DELETEMANIFESTDELIVERIES = new OptionBase(MENUITEMID_DELETEMANIFESTDELIVERIES, "Label_MenuItem_DeleteManifestDelivery");
        public static readonly OptionBase OPTIONBASE_DELETELASTSTOP = new OptionBase(MENUITEMID_DELETELASTSTOP, "Label_Item_DeleteLastStop");
        public static readonly OptionBase OPTIONBASE_DELETEREADMESSAGES = new OptionBase(MENUITEMID_DELETEREADMESSAGES, "Label_MenuItem_Relays_Messages_DeleteRead");
        /// <summary>
        /// Of this pair, only the text key differs. Code that must know which of the two was chosen
        /// has to look at the option object or its text, not at the id.
        /// </summary>
        public static readonly OptionBase OPTIONBASE_DELETESELECTEDMESSAGES = new OptionBase(MENUITEMID_DELETESELECTED, "Label_MenuItem_Relays_Messages_DeleteSelected");
        public static readonly OptionBase OPTIONBASE_DELETESELECTED = new OptionBase(MENUITEMID_DELETESELECTED, "Common_Delete");
        /// <summary>
        /// Distinct from OPTIONBASE_REMOVESERVICE, which has its own id, MENUITEMID_REMOVESERVICE,
        /// and its own text key, so the two can be handled separately.
        /// </summary>
        public static readonly OptionBase OPTIONBASE_DELETESERVICE = new OptionBase(MENUITEMID_DELETESERVICE, "Label_MenuItem_Main_Services_Delete");
		
		public static readonly OptionBase OPTIONBASE_ENVELOPE = new OptionBase(MENUITEMID_ENVELOPE, "ServiceDetailsView_MsgBoxOptions_AddEnvelopeNumber");
        public static readonly OptionBase OPTIONBASE_EXIT = new OptionBase(MENUITEMID_EXIT, "Label_MenuItem_Common_Exit");
        public static readonly OptionBase OPTIONBASE_FRANCHISESELECTION = new OptionBase(MENUITEMID_FRANCHISESELECTION, "ServiceAssignmentView_MsgBoxOptions_SelectFranchise");
        public static readonly OptionBase OPTIONBASE_FILEUPLOAD = new OptionBase(MENUITEMID_FILEUPLOAD, "Label_MenuItem_Common_FileUpload");
        public static readonly OptionBase OPTIONBASE_FORCESYNC = new OptionBase(MENUITEMID_FORCESYNC, "Common_Sync", IMAGEID_CONTEXTOPTION_RESYNCCHECK);
        public static readonly OptionBase OPTIONBASE_LOGINWITHFULLSYNC = new OptionBase(MENUITEMID_LOGINWITHFULLSYNC, "Label_MenuItem_Login_LoginWithFullSync");
        public static readonly OptionBase OPTIONBASE_LOGOFF = new OptionBase(MENUITEMID_LOGOFF, "MainView_MsgBoxMainMenu_Logoff", IMAGEID_CONTEXTOPTION_LOGOUT);
        public static readonly OptionBase OPTIONBASE_MAPPLANROUTE = new OptionBase(MENUITEMID_MAPPLANROUTE, "Label_MenuItem_Main_Services_MapPlanRoute");
        public static readonly OptionBase OPTIONBASE_MARKSERVICESALLREAD = new OptionBase(MENUITEMID_MARKSERVICESALLREAD, "Label_MenuItem_Main_Services_ReadAll");
        public static readonly OptionBase OPTIONBASE_MANUALORDERSERVICES = new OptionBase(MENUITEMID_MANUALORDERSERVICES, "Label_MenuItem_Main_Services_OrderManual");
        /// <summary>
        /// This field and the next repeat the id and text key of OPTIONBASE_EXIT and
        /// OPTIONBASE_LOGINWITHFULLSYNC. Each new call makes a separate object, so a comparison by
        /// reference sees them as different even though they carry the same values.
        /// </summary>
        public static readonly OptionBase OPTIONBASE_MENUITEMID_EXIT = new OptionBase(MENUITEMID_EXIT, "Label_MenuItem_Common_Exit");
        public static readonly OptionBase OPTIONBASE_MENUITEMID_LOGINWITHFULLSYNC = new OptionBase(MENUITEMID_LOGINWITHFULLSYNC, "Label_MenuItem_Login_LoginWithFullSync");
        public static readonly OptionBase OPTIONBASE_ORDERSERVICES = new OptionBase(MENUITEMID_ORDERSERVICES, "Label_MenuItem_Main_Services_OrderServices");
        public static readonly OptionBase OPTIONBASE_PLANROUTE = new OptionBase(MENUITEMID_PLANROUTE, "Label_MenuItem_Main_Services_PlanRoute");
        public static readonly OptionBase OPTIONBASE_READALLMESSAGES = new OptionBase(MENUITEMID_READALLMESSAGES, "MessageListView_MsgBoxOptions_ReadAll");
        public static readonly OptionBase OPTIONBASE_REFRESH = new OptionBase(MENUITEMID_REFRESH, "Common_Refresh", IMAGEID_CONTEXTOPTION_RESYNC);
        public static readonly OptionBase OPTIONBASE_REMOVESERVICE = new OptionBase(MENUITEMID_REMOVESERVICE, "ServiceDetailsView_MsgBoxOptions_Remove");
        /// <summary>
        /// The text key is computed during type initialization by the GetResourceKey extension on
        /// the enum value, so it follows whatever key that call returns for ReopenedDeliveries. If
        /// the call throws, the whole class fails to initialize. OPTIONBASE_REVIEWINPLATFORM and
        /// OPTIONBASE_WITHOLDINPLATFORM are built the same way.
        /// </summary>
        public static readonly OptionBase OPTIONBASE_REOPENDELIVERIES = new OptionBase(MENUITEMID_REOPENDELIVERIES, ServiceAssignmentTypeEnum.ReopenedDeliveries.GetResourceKey());
        public static readonly OptionBase OPTIONBASE_REORDERSTOPS = new OptionBase(MENUITEMID_REORDERSTOPS, "Label_MenuItem_Main_Services_ReorderStops");
        /// <summary>
        /// Reuses the accept image that OPTIONBASE_CONFIRM shows. OPTIONBASE_CONFIRMPAYMENT uses
        /// the resync image and OPTIONBASE_CANCELPAYMENT the cancel image, so the three payment
        /// options look different.
        /// </summary>
        public static readonly OptionBase OPTIONBASE_REQUESTPAYMENT = new OptionBase(MENUITEMID_REQUESTPAYMENT, "Label_Button_RequestPayment", IMAGEID_CONTEXTOPTION_ACCEPT);
        public static readonly OptionBase OPTIONBASE_REVIEWINPLATFORM = new OptionBase(MENUITEMID_REVIEWINPLATFORM, ServiceAssignmentTypeEnum.ReviewInPlatform.GetResourceKey());
        public static readonly OptionBase OPTIONBASE_ROTATE_SIGNATURE = new OptionBase(MENUITEMID_ROTATE_SIGNATURE, "SignatureCaptureView_MsgBoxSignatureOptions_RotateScreen", IMAGEID_CONTEXTOPTION_ROTATESCREEN);

        public static readonly OptionBase OPTIONBASE_SEARCH = new OptionBase(MENUITEMID_SEARCH, "Label_Button_Search", IMAGEID_CONTEXTOPTION_SEARCH);
        public static readonly OptionBase OPTIONBASE_SEEALL = new OptionBase(MENUITEMID_SEEALL, "Label_MenuItem_Common_SeeAll");
        public static readonly OptionBase OPTIONBASE_SELECTALLFILES = new OptionBase(MENUITEMID_SELECTALLFILES, "Label_MenuItem_Common_SelectAll");
        public static readonly OptionBase OPTIONBASE_SELECTFROMMAP = new OptionBase(MENUITEMID_SELECTFROMMAP, "Label_Item_PickMapLocation", IMAGEID_CONTEXTOPTION_SELECTFROMMAP);
        public static readonly OptionBase OPTIONBASE_SELECTOPERATIONS = new OptionBase(MENUITEMID_SELECTOPERATIONS, "Label_MenuItem_Common_SELECTOPERATIONS");
        public static readonly OptionBase OPTIONBASE_SHARE = new OptionBase(MENUITEMID_SHARE, "Label_Button_SendToServer", IMAGEID_CONTEXTOPTION_UPLOAD);
        public static readonly OptionBase OPTIONBASE_SHOWADDRESS = new OptionBase(MENUITEMID_SHOWADDRESS, "Label_MenuItem_MapsShowDirection");
        public static readonly OptionBase OPTIONBASE_SHOWFIELDS = new OptionBase(MENUITEMID_SHOWFIELDS, "Label_MenuItem_Main_Services_ShowFields");
        public static readonly OptionBase OPTIONBASE_SHOWMAPS = new OptionBase(MENUITEMID_SHOWMAPS, "Label_Item_ShowMaps");
        public static readonly OptionBase OPTIONBASE_SHOW_OPERATION_PHOTOS = new OptionBase(MENUITEMID_SHOW_OPERATION_PHOTOS, "Label_MenuItem_Common_Photos");
        public static readonly OptionBase OPTIONBASE_SHOW_ONLY_AMOUNTS = new OptionBase(MENUITEMID_SHOWONLYAMOUNTS, "Label_MenuItem_Common_SeeOnlyAmounts");
        public static readonly OptionBase OPTIONBASE_SHOW_OPERATION_SIGNATURES = new OptionBase(MENUITEMID_SHOW_OPERATION_SIGNATURES, "Label_MenuItem_Common_Signatures");
        public static readonly OptionBase OPTIONBASE_SOLVEDIRECTION = new OptionBase(MENUITEMID_SOLVEDIRECTION, "Label_Item_SolveDirections");
        public static readonly OptionBase OPTIONBASE_CORRECTGELOCATEDDIRECTION = new OptionBase(MENUITEMID_CORRECTGEOLOCATEDDIRECTION, "Label_item_CorrectGeolocatedAdresses");
        public static readonly OptionBase OPTIONBASE_SERVICES_TYPES = new OptionBase(MENUITEMID_SERVICES_TYPES, "Label_PlanRoutesSelectServices_GroupServices");
        public static readonly OptionBase OPTIONBASE_TAKEPHOTO = new OptionBase(MENUITEMID_TAKEPHOTO, "Label_Button_TakePhoto", IMAGEID_CONTEXTOPTION_PHOTO);
        public static readonly OptionBase OPTIONBASE_UNSELECTALLFILES = new OptionBase(MENUITEMID_UNSELECTALLFILES, "Label_MenuItem_Common_UnselectAll");
        public static readonly OptionBase OPTIONBASE_UPDATEUSERS = new OptionBase(MENUITEMID_UPDATEUSERS, "Label_MenuItem_MapsUpdateUsers");
        public static readonly OptionBase OPTIONBASE_USUALEXPRESSIONS = new OptionBase(MENUITEMID_USUALEXPRESSIONS, "Common_UsualExpressions");
        /// <summary>
        /// OPTIONBASE_VIEWSERVICESLIST and OPTIONBASE_VIEWSERVICES have separate ids and separate
        /// text keys, so a handler reacts to each on its own branch.
        /// </summary>
        public static readonly OptionBase OPTIONBASE_VIEWSERVICESLIST = new OptionBase(MENUITEMID_VIEWSERVICESLIST, "ServiceDetailsView_MsgBox_ViewDeliveriesList");
        public static readonly OptionBase OPTIONBASE_VIEWSERVICES = new OptionBase(MENUITEMID_VIEWSERVICES, "Label_MenuItem_Maps_SeeServices");
        public static readonly OptionBase OPTIONBASE_VIEWUSERS = new OptionBase(MENUITEMID_VIEWUSERS, "Label_MenuItem_Maps_ShowOtherUsers");
        public static readonly OptionBase OPTIONBASE_WITHOLDINPLATFORM= new OptionBase(MENUITEMID_WITHOLDINPLATFORM, ServiceAssignmentTypeEnum.WithHoldInPlatform.GetResourceKey());

        #endregion

        #region Colors

        /// <summary>
        /// Color.FromArgb with three components sets alpha to 255, so every colour here is fully
        /// opaque. Each component must lie in 0 to 255, or FromArgb throws during type
        /// initialization. COLOR_BLUE_SERVICES and COLOR_BLUE_TASKS hold the same value, 33, 150,
        /// 243, but are separate fields, so changing one leaves the other unchanged.
        /// </summary>
        public static readonly Color COLOR_BLUE_SERVICES = Color.FromArgb(33, 150, 243);
        /// <summary>
        /// Each component of a DETAILS colour is higher than in its matching SERVICES colour: 187,
        /// 222, 251 against 33, 150, 243 for blue, and 200, 230, 201 against 76, 175, 8 for green.
        /// </summary>
        public static readonly Color COLOR_BLUE_SERVICES_DETAILS = Color.FromArgb(187, 222, 251);
        public static readonly Color COLOR_BLUE_TASKS = Color.FromArgb(33, 150, 243);
        public static readonly Color COLOR_GREEN_SERVICES = Color.FromArgb(76, 175, 8);
        public static readonly Color COLOR_GREEN_SERVICES_DETAILS = Color.FromArgb(200, 230, 201);

        #endregion

        #region Service Images

        /// <summary>
        /// One dictionary holds both status keys, such as IMAGEID_DELIVERY_LATE, and short service
        /// codes. The two COMPLETED entries map to literal names, not to IMAGEID constants. The
        /// initializer calls Add for each pair, so a repeated key, including a
        /// ServiceCodeDefaultValue equal to another key, throws at type initialization. Keys use
        /// the default case-sensitive comparer. Example: code 2a returns ic_list_su830. A missing
        /// code such as q throws KeyNotFoundException through the indexer, while TryGetValue
        /// returns false.
        /// </summary>
        public static Dictionary<string, string> ServicesImageMapping = new Dictionary<string, string>
        {
            {"IMAGEID_DELIVERY_REGULAR", IMAGEID_LISTITEM_DELIVERYRIGHT},
            {"IMAGEID_DELIVERY_UNKNOWN", IMAGEID_LISTITEM_DELIVERYWHAT},
            {"IMAGEID_DELIVERY_INCIDENT", IMAGEID_LISTITEM_DELIVERYERROR},
            {"IMAGEID_DELIVERY_LATE", IMAGEID_LISTITEM_DELIVERYLATE},
            {"IMAGEID_DELIVERY_COMPLETED", "EntregaFinalizada"},
            {"IMAGEID_PICKING_REGULAR", IMAGEID_LISTITEM_PICKINGLEFT},
            {"IMAGEID_PICKING_UNKNOWN", IMAGEID_LISTITEM_PICKINGWHAT},
            {"IMAGEID_PICKING_INCIDENT", IMAGEID_LISTITEM_PICKINGERROR},
            {"IMAGEID_PICKING_LATE", IMAGEID_LISTITEM_PICKINGLATE},
            {"IMAGEID_PICKING_COMPLETED", "RecogidaFinalizada"},
            {PelviDor.Mobile.Business.Logic.Operation.ServiceLogicBaseClass.ServiceCodeDefaultValue, IMAGEID_SERVICEDETAIL_LISTITEM_DEFAULT},
            {"IMAGEID_AUX_INFO", IMAGEID_LISTITEM_AUX_INFO},
            {"1", IMAGEID_SERVICEDETAIL_LISTITEM_DIRECTPLAZA},
            {"2", IMAGEID_SERVICEDETAIL_LISTITEM_URGENT},
            {"21", IMAGEID_SERVICEDETAIL_LISTITEM_URGENTTODAY1},
            {"22", IMAGEID_SERVICEDETAIL_LISTITEM_URGENTTODAY2},
            {"2a", IMAGEID_SERVICEDETAIL_LISTITEM_URGENTHALFPAST8},
            {"2n", IMAGEID_SERVICEDETAIL_LISTITEM_URGENT10},
            {"3", IMAGEID_SERVICEDETAIL_LISTITEM_URGENT19ECONOMIC48H},
            {"4", IMAGEID_SERVICEDETAIL_LISTITEM_URGENT12},
            {"5", IMAGEID_SERVICEDETAIL_LISTITEM_EXPRESSDOC},
            {"6", IMAGEID_SERVICEDETAIL_LISTITEM_EXPRESS2KG},
            {"7", IMAGEID_SERVICEDETAIL_LISTITEM_EXPRESS3KG},
            {"8", IMAGEID_SERVICEDETAIL_LISTITEM_BAG19},
            {"9", IMAGEID_SERVICEDETAIL_LISTITEM_URGENT14},
            {"a", IMAGEID_SERVICEDETAIL_LISTITEM_BAG14},
            {"a1", IMAGEID_SERVICEDETAIL_LISTITEM_BAGTODAY1},
            {"a2", IMAGEID_SERVICEDETAIL_LISTITEM_BAGTODAY2},
            {"an", IMAGEID_SERVICEDETAIL_LISTITEM_BAG14AN},
            {"b", IMAGEID_SERVICEDETAIL_LISTITEM_DOCUMENT14},
            {"c", IMAGEID_SERVICEDETAIL_LISTITEM_ECOMMERCESTRT},
            {"c1", IMAGEID_SERVICEDETAIL_LISTITEM_ECOMMERCESTRTSAMEDAY},
            {"c2", IMAGEID_SERVICEDETAIL_LISTITEM_ECOMMERCESTRTSAMEDAY2},
            {"cn", IMAGEID_SERVICEDETAIL_LISTITEM_ECOMMERCESTRTCN},
            {"d", IMAGEID_SERVICEDETAIL_LISTITEM_ECOMMERCEBSNS},
            {"d1", IMAGEID_SERVICEDETAIL_LISTITEM_ECOMMERCEBSNSSAMEDAY},
            {"d2", IMAGEID_SERVICEDETAIL_LISTITEM_ECOMMERCEBSNSSAMEDAY2},
            {"dn", IMAGEID_SERVICEDETAIL_LISTITEM_ECOMMERCEBSNSDN},
            {"e", IMAGEID_SERVICEDETAIL_LISTITEM_ECOMMERCEPRO},
            {"e1", IMAGEID_SERVICEDETAIL_LISTITEM_ECOMMERCEPROSAMEDAY},
            {"e2", IMAGEID_SERVICEDETAIL_LISTITEM_ECOMMERCEPROSAMEDAY2},
            {"en", IMAGEID_SERVICEDETAIL_LISTITEM_ECOMMERCEPROEN},
            {"f", IMAGEID_SERVICEDETAIL_LISTITEM_URGENTMADEIRA},
            {"g", IMAGEID_SERVICEDETAIL_LISTITEM_ECOMMERCEPLYR},
            {"g1", IMAGEID_SERVICEDETAIL_LISTITEM_ECOMMERCEPLYRSAMEDAY},
            {"g2", IMAGEID_SERVICEDETAIL_LISTITEM_ECOMMERCEPLYRSAMEDAY2},
            {"gn", IMAGEID_SERVICEDETAIL_LISTITEM_ECOMMERCEPLYRGN},            
            {"h", IMAGEID_SERVICEDETAIL_LISTITEM_URGENT22},
            {"i", IMAGEID_SERVICEDETAIL_LISTITEM_MARITIMEBALEARES},
            {"j", IMAGEID_SERVICEDETAIL_LISTITEM_URGENT14EXPEDITION},
            {"m", IMAGEID_SERVICEDETAIL_LISTITEM_MARITIMEACORES},
            {"n", IMAGEID_SERVICEDETAIL_LISTITEM_MARITIMEMADEIRA},
            {"o", IMAGEID_SERVICEDETAIL_LISTITEM_MARITIMEPORTOSANTO},
            {"p", IMAGEID_SERVICEDETAIL_LISTITEM_URGENTHOYEXPEDICION},
            {"k", IMAGEID_SERVICEDETAIL_LISTITEM_MARITIMECANARIAS},
            {"s", IMAGEID_SERVICEDETAIL_LISTITEM_URGPORTOSANTO},
            {"wa", IMAGEID_SERVICEDETAIL_LISTITEM_URGENTHALFPAST8EXPEDITION},
            {"wn", IMAGEID_SERVICEDETAIL_LISTITEM_URGENT10EXPEDITION},
            {"x", IMAGEID_SERVICEDETAIL_LISTITEM_URGENT19EXPEDITION},
            {"y", IMAGEID_SERVICEDETAIL_LISTITEM_URGENT12EXPEDITION},
            {"z", IMAGEID_SERVICEDETAIL_LISTITEM_URGENTACORES},
            {"l", IMAGEID_SERVICEDETAIL_LISTITEM_CONSOLIDATEDCANARIAS},
            {"l1", IMAGEID_SERVICEDETAIL_LISTITEM_AMAZON48HOURS}
        };

        #endregion

        #region Assignment Images

        /// <summary>
        /// Maps assignment keys to list-row image names, with several keys sharing one image.
        /// ARRIVALFROMPLATFORM, RECEIVEANDASSIGNDELIVERIES and DELIVERYTWO all return
        /// ic_list_delivery_two, and WITHHOLDINPLATFORM and MARKTRANSIT both return
        /// ic_list_transit_oops. Like the other two tables, the field is public, static and not
        /// readonly, and the dictionary is mutable, so a reassignment or an Add from any caller
        /// changes what every later lookup sees.
        /// </summary>
        public static Dictionary<string, string> AssignmentsImageMapping = new Dictionary<string, string>
        {
            {"IMAGEID_ASSIGNMENT_ARRIVALTOPLATFORM", IMAGEID_LISTITEM_PICKINGTWO},
            {"IMAGEID_ASSIGNMENT_ARRIVALFROMPLATFORM", IMAGEID_LISTITEM_DELIVERYTWO},
            {"IMAGEID_ASSIGNMENT_DEPARTURETOPLATFORM", IMAGEID_LISTITEM_PICKINGONE},
            {"IMAGEID_ASSIGNMENT_DELIVERY", IMAGEID_LISTITEM_DELIVERYRIGHT},
            {"IMAGEID_ASSIGNMENT_DELIVERY_UNKNOWN", IMAGEID_LISTITEM_DELIVERYWHAT},
            {"IMAGEID_ASSIGNMENT_PICKING", IMAGEID_LISTITEM_PICKINGLEFT},
            {"IMAGEID_ASSIGNMENT_PICKING_UNKNOWN", IMAGEID_LISTITEM_PICKINGWHAT},
            {"IMAGEID_ASSIGNMENT_PLATFORM", IMAGEID_LISTITEM_DELIVERYONE},
            {"IMAGEID_ASSIGNMENT_REVIEWINPLATFORM", IMAGEID_LISTITEM_TRANSITDOUBLECHECK},
            {"IMAGEID_ASSIGNMENT_WITHHOLDINPLATFORM", IMAGEID_LISTITEM_TRANSITERROR},
            {"IMAGEID_ASSIGNMENT_MARKSERVICES", IMAGEID_LISTITEM_SERVICECHECK},
            {"IMAGEID_ASSIGNMENT_MARKSERVICES_UNKNOWN", IMAGEID_LISTITEM_SERVICEWHAT},
            {"IMAGEID_ASSIGNMENT_LOADVEHICLE", IMAGEID_LISTITEM_TRANSITADD},
            {"IMAGEID_ASSIGNMENT_UNLOADVEHICLE", IMAGEID_LISTITEM_TRANSITSUBTRACT},
            {"IMAGEID_ASSIGNMENT_CONFIRM_PICKING_NO_DOCUMENTED", IMAGEID_LISTITEM_PICKINGWHAT},
            {"IMAGEID_ASSIGNMENT_CONFIRM_PICKING_DOCUMENTED", IMAGEID_LISTITEM_PICKINGLEFT},
            {"IMAGEID_ASSIGNMENT_PICKANDASSIGNDELIVERIES", IMAGEID_LISTITEM_DELIVERYONE},
            {"IMAGEID_ASSIGNMENT_RECEIVEANDASSIGNDELIVERIES", IMAGEID_LISTITEM_DELIVERYTWO},
            {"IMAGEID_ASSIGNMENT_REMOVEPICKINGINPOINTCORNER", IMAGEID_LISTITEM_PICKINGONE},
            {"IMAGEID_ASSIGNMENT_ARRIVALFROMPOINTCORNERORIGIN", IMAGEID_LISTITEM_PICKINGTWO},
            { "IMAGEID_ASSIGNMENT_DELIVERYTWO", IMAGEID_LISTITEM_DELIVERYTWO },
            { "IMAGEID_ASSIGNMENT_DELIVERYONE", IMAGEID_LISTITEM_DELIVERYONE },
            { "IMAGEID_ASSIGNMENT_MARKTRANSIT", IMAGEID_LISTITEM_TRANSITERROR }
        };

        #endregion

        #region Operations Images

        /// <summary>
        /// Maps an operation number to a list-row image name. Keys 0 through 81 are all present;
        /// above that, only 83, 88, 91 to 95 and 98 to 102 are. So 82, 84 to 87, 89, 90, 96, 97 and
        /// any number past 102 have no entry, and the indexer throws KeyNotFoundException for them.
        /// Many numbers share an image: 26 to 29, 34, 36, 37, 40 and 58 all return ic_list_info,
        /// and 64 and 65 both return ic_list_delivery_clock.
        /// </summary>
        public static Dictionary<int, string> OperationsImageMapping = new Dictionary<int, string>
        {
            {0, IMAGEID_LISTITEM_DELIVERYERROR},
            {1, IMAGEID_LISTITEM_DELIVERYONE},
            {2, IMAGEID_LISTITEM_DELIVERYREMOVE},
            {3, IMAGEID_LISTITEM_TASKCHECK},
            {4, IMAGEID_LISTITEM_MESSAGELEFT},
            {5, IMAGEID_LISTITEM_MESSAGEADD},
            {6, IMAGEID_LISTITEM_MESSAGERIGHT},
            {7, IMAGEID_LISTITEM_PICKINGCALL},
            {8, IMAGEID_LISTITEM_DELIVERYCALL},
            {9, IMAGEID_LISTITEM_TASKLEFT},
            {10, IMAGEID_LISTITEM_TASKADD},
            {11, IMAGEID_LISTITEM_DELIVERYADD},
            {12, IMAGEID_LISTITEM_PICKINGADD},
            {13, IMAGEID_LISTITEM_SERVICEREMOVE},
            {14, IMAGEID_LISTITEM_DELIVERYWHAT},
            {15, IMAGEID_LISTITEM_DELIVERYREMOVE},
            {16, IMAGEID_LISTITEM_PICKINGWHAT},
            {17, IMAGEID_LISTITEM_PICKINGREMOVE},
            {18, IMAGEID_LISTITEM_DELIVERYERROR},
            {19, IMAGEID_LISTITEM_PICKINGERROR},
            {20, IMAGEID_LISTITEM_DELIVERYCHECK},
            {21, IMAGEID_LISTITEM_PICKINGCHECK},
            {22, IMAGEID_LISTITEM_TASKREMOVE},
            {23, IMAGEID_LISTITEM_PICKINGCHECK},
            {24, IMAGEID_LISTITEM_DELIVERYDOUBLECHECK},
            {25, IMAGEID_LISTITEM_PICKINGDOUBLECHECK},
            {26, IMAGEID_LISTITEM_INFO},
            {27, IMAGEID_LISTITEM_INFO},
            {28, IMAGEID_LISTITEM_INFO},
            {29, IMAGEID_LISTITEM_INFO},
            {30, IMAGEID_LISTITEM_ERROR},
            {31, IMAGEID_LISTITEM_DELIVERYRIGHT},
            {32, IMAGEID_LISTITEM_PICKINGLEFT},
            {33, IMAGEID_LISTITEM_PICKINGREMOVE},
            {34, IMAGEID_LISTITEM_INFO},
            {35, IMAGEID_LISTITEM_TASKADD},
            {36, IMAGEID_LISTITEM_INFO},
            {37, IMAGEID_LISTITEM_INFO},
            {38, IMAGEID_LISTITEM_ERROR},
            {39, IMAGEID_LISTITEM_ERROR},
            {40, IMAGEID_LISTITEM_INFO},
            {41, IMAGEID_LISTITEM_DELIVERYWHAT},
            {42, IMAGEID_LISTITEM_TRANSITCHECK},
            {43, IMAGEID_LISTITEM_TRANSITERROR},
            {44, IMAGEID_LISTITEM_TRANSITDOUBLECHECK},
            {45, IMAGEID_LISTITEM_DELIVERYADD},
            {46, IMAGEID_LISTITEM_DELIVERYADD},
            {47, IMAGEID_LISTITEM_SERVICEINFO},
            {48, IMAGEID_LISTITEM_SERVICEINFO},
            {49, IMAGEID_LISTITEM_TRANSITDOUBLECHECK},
            {50, IMAGEID_LISTITEM_PICKINGONE},
            {51, IMAGEID_LISTITEM_PICKINGTWO},
            {52, IMAGEID_LISTITEM_DELIVERYTWO},
            {53, IMAGEID_LISTITEM_MESSAGEREMOVE},
            {54, IMAGEID_LISTITEM_DELIVERYONE},
            {55, IMAGEID_LISTITEM_DELIVERYRIGHT},
            {56, IMAGEID_LISTITEM_PICKINGLEFT},
            {57, IMAGEID_LISTITEM_DELIVERYCHECK},
            {58, IMAGEID_LISTITEM_INFO},
            {59, IMAGEID_LISTITEM_DELIVERYRIGHT},
            {60, IMAGEID_LISTITEM_PICKINGLEFT},
            {61, IMAGEID_LISTITEM_TASKLEFT},
            {62, IMAGEID_LISTITEM_PICKINGCHECK},
            {63, IMAGEID_LISTITEM_DELIVERYCHECK},
            {64, IMAGEID_LISTITEM_DELIVERYCLOCK},
            {65, IMAGEID_LISTITEM_DELIVERYCLOCK},
            {66, IMAGEID_LISTITEM_PICKINGCLOCK},
            {67, IMAGEID_LISTITEM_SERVICECHECK},
            {68, IMAGEID_LISTITEM_DELIVERYRIGHT},
            {69, IMAGEID_LISTITEM_PICKINGLEFT},
            {70, IMAGEID_LISTITEM_DELIVERYCHECK},
            {71, IMAGEID_LISTITEM_PICKINGCHECK},
            {72, IMAGEID_LISTITEM_TRANSITDOUBLECHECK},
            {73, IMAGEID_LISTITEM_TRANSITONE},
            {74, IMAGEID_LISTITEM_TRANSITTWO},
            {75, IMAGEID_LISTITEM_TRANSITADD},
            {76, IMAGEID_LISTITEM_TRANSITADD},
            {77, IMAGEID_LISTITEM_TRANSITSUBTRACT},
            {78, IMAGEID_LISTITEM_TRANSITADD},
            {79, IMAGEID_LISTITEM_TRANSITSUBTRACT},
            {80, IMAGEID_LISTITEM_DELIVERYRIGHT},
            {81, IMAGEID_LISTITEM_PICKINGLEFT},
            {83, IMAGEID_LISTITEM_DELIVERYCHECK},
            {88, IMAGEID_LIST_DIRECTIONS_GREY},
            {91, IMAGEID_LISTITEM_SERVICEWHAT},
            {92, IMAGEID_LIST_DIRECTIONS_GREY},
            {93, IMAGEID_LISTITEM_PICKINGADD},
            {94, IMAGEID_LISTITEM_PICKINGWHAT},
            {95, IMAGEID_LISTITEM_DELIVERYWHAT},
            {98, IMAGEID_LISTITEM_PICKINGONE},
            {99, IMAGEID_LISTITEM_PICKINGTWO},
            {100, IMAGEID_LISTITEM_DELIVERYONE},
            {101, IMAGEID_LISTITEM_DELIVERYTWO},
            {102, IMAGEID_LISTITEM_DELIVERYTWO}
        };

        #endregion
  
        #region "Citibox Srvices"

        /// <summary>
        /// Unlike the const members above, these are static readonly, so callers read their values
        /// from this assembly at run time, and a change reaches them without a rebuild. The two
        /// result strings are lowercase words. Comparing with == or string.Equals without a
        /// comparer is ordinal and case-sensitive, so Finished would not match finished.
        /// </summary>
        public static readonly string CITIBOX_SERVICE_RESULT_SUCESS = "finished";
        public static readonly string CITIBOX_SERVICE_RESULT_ERROR = "error";
        /// <summary>
        /// The action values are natural-language phrases with spaces and an accented character, so
        /// a comparison against them matches only text with the same accents, spacing and case.
        /// </summary>
        public static readonly string CITIBOX_SERVICE_ACTION_ASK_MAILBOX = "Solicitando buzón";
        public static readonly string CITIBOX_SERVICE_ACTION_PACKAGE_DOES_NOT_FIT = "Paquete no cabe";
        public static readonly string CITIBOX_SERVICE_ACTION_DOOR_DIDNT_OPEN = "La puerta no se ha abierto";
        /// <summary>
        /// This field and CITIBOX_SERVICE_ACTION_OPEN_AGAIN hold identical text, so a comparison
        /// against either one matches the same input and cannot tell the two actions apart.
        /// </summary>
        public static readonly string CITIBOX_SERVICE_ACTION_DOOR_OPEN_AND_CLOSE = "Abrir buzón de nuevo";

		public static readonly string CITIBOX_SERVICE_ACTION_OPEN_AGAIN = "Abrir buzón de nuevo";
        public static readonly string CITIBOX_SERVICE_ACTION_OTHER_INCIDENT = "Otro incidente";
        /// <summary>
        /// The first two endpoint values are single capitalised words, while the three that follow
        /// are lowercase paths with one slash. None of them starts with a slash.
        /// </summary>
        public static readonly string CITIBOX_SERVICE_ENDPOINT_DELIVERIES = "Deliveries";
        public static readonly string CITIBOX_SERVICE_ENDPOINT_PICKINGS = "Pickings";

        /// <summary>
        /// Each retry path pairs a lowercase resource name with a retries segment. The retry pair
        /// mirrors the Deliveries and Pickings endpoints above, though with different case.
        /// </summary>
        public static readonly string CITIBOX_SERVICE_ENDPOINT_RETRY_PICKINGS = "pickings/retries";
        public static readonly string CITIBOX_SERVICE_ENDPOINT_RETRY_DELIVERIES = "deliveries/retries";
        /// <summary>
        /// Only deliveries have a cancel path among these values; no pickings counterpart is
        /// defined here.
        /// </summary>
        public static readonly string CITIBOX_SERVICE_ENDPOINT_CANCEL = "deliveries/cancel";

        /// <summary>
        /// The reason values are lowercase words joined by underscores, unlike the action phrases
        /// above. Each reason is a separate field, so supporting another reason means adding
        /// another field here.
        /// </summary>
        public static readonly string CITIBOX_SERVICE_REASON_BOX_SIZE = "box_size";
        public static readonly string CITIBOX_SERVICE_REASON_WRONG_CODE = "wrong_code";

        #endregion
    }
}
