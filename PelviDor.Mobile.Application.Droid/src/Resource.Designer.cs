#pragma warning disable 1591

namespace PelviDor.Mobile.Application.Droid {
	
	
	/// <summary>
	/// Clase de recurso de la aplicación. Acceso mediante la propiedad Resource.
	/// </summary>
	public partial class Resource {

		public partial class Id {
			
			public const int acceptanceTerms = 2131230809;

			public const int AcceptanceTermsLayout = 2131230721;

			public const int AcceptanceTermsViewPager = 2131230722;

			public const int acceptance_layout = 2131230810;

			public const int action0 = 2131230811;

			public const int actions = 2131230830;

			public const int action_bar = 2131230812;

			public const int action_bar_activity_content = 2131230813;

			public const int action_bar_container = 2131230814;

			public const int action_bar_root = 2131230815;

			public const int action_bar_spinner = 2131230816;

			public const int action_bar_subtitle = 2131230817;

			public const int action_bar_title = 2131230818;

			public const int action_container = 2131230819;

			public const int action_context_bar = 2131230820;

			public const int action_divider = 2131230821;

			public const int action_image = 2131230822;

			public const int action_menu_divider = 2131230823;

			public const int action_menu_presenter = 2131230824;

			public const int action_mode_bar = 2131230825;

			public const int action_mode_bar_stub = 2131230826;

			public const int action_mode_close_button = 2131230827;

			public const int action_search = 2131230828;

			public const int action_text = 2131230829;

			public const int activity_chooser_view_content = 2131230831;

			public const int add = 2131230832;

			public const int addDeliveries = 2131230833;

			public const int addPickings = 2131230834;

			public const int aditionalInfoListRecyclerView = 2131230835;

			public const int adjust_height = 2131230836;

			public const int adjust_width = 2131230837;

			public const int afterPhotoInstructions = 2131230838;

			public const int afterReturnsInstructions = 2131230839;

			public const int alertTitle = 2131230840;

			public const int all = 2131230841;

			public const int ALT = 2131230720;

			public const int always = 2131230842;

			public const int amount = 2131230843;

			public const int anomalies = 2131230844;

			public const int appBarLayout = 2131230845;

			public const int appbar_layout = 2131230846;

			public const int async = 2131230847;

			public const int auto = 2131230848;

			public const int autoCompleteDivider = 2131230849;

			public const int barcode = 2131230850;

			public const int barcodeFrame = 2131230851;

			public const int barcodes = 2131230853;

			public const int barcodeToAssign = 2131230852;

			public const int barrier = 2131230854;

			public const int baseview_linearlayout = 2131230855;

			public const int beforePhotoInstructions = 2131230856;

			public const int beforeTotalsInstructions1 = 2131230857;

			public const int beginning = 2131230858;

			public const int bindableLinearLayoutBeforeDocInstructions = 2131230859;

			public const int bindableStreetViewPanoramaView = 2131230860;

			public const int blocking = 2131230861;

			public const int bottom = 2131230862;

			public const int bottomLayout = 2131230863;

			public const int browser_actions_header_text = 2131230864;

			public const int browser_actions_menu_items = 2131230867;

			public const int browser_actions_menu_item_icon = 2131230865;

			public const int browser_actions_menu_item_text = 2131230866;

			public const int browser_actions_menu_view = 2131230868;

			public const int btnAll = 2131230869;

			public const int btnCancel = 2131230870;

			public const int btnMyLocation = 2131230871;

			public const int btnOk = 2131230872;

			public const int bultosLabel = 2131230873;

			public const int buttonPanel = 2131230874;

			public const int cancel_action = 2131230875;

			public const int cardSearch = 2131230876;

			public const int cardSearchTextView = 2131230877;

			public const int center = 2131230878;

			public const int center_horizontal = 2131230879;

			public const int center_vertical = 2131230880;

			public const int chains = 2131230881;

			public const int checkbox = 2131230884;

			public const int checkboxAcceptance = 2131230885;

			public const int checkboxdescription = 2131230890;

			public const int checkBoxFrequentMenus = 2131230882;

			public const int checkboxOptional = 2131230886;

			public const int checkboxpersistlocalstore = 2131230891;

			public const int checkboxRefuseOffers = 2131230887;

			public const int checkboxVehicleEntryTimeEnabled = 2131230888;

			public const int checkboxVolumesdepositedInfo = 2131230889;

			public const int checkUpdateTxt = 2131230883;

			public const int chronometer = 2131230892;

			public const int clickChangeTxt = 2131230893;

			public const int clip_horizontal = 2131230894;

			public const int clip_vertical = 2131230895;

			public const int collapseActionView = 2131230896;

			public const int collapsingToolbarLayout = 2131230897;

			public const int companyTxt = 2131230898;

			public const int configurationsRecylcerView = 2131230899;

			public const int container = 2131230900;

			public const int container_header = 2131230901;

			public const int container_info = 2131230902;

			public const int content = 2131230903;

			public const int contentFrame = 2131230904;

			public const int contentPanel = 2131230905;

			public const int coordinator = 2131230906;

			public const int CTRL = 2131230723;

			public const int custom = 2131230907;

			public const int customPanel = 2131230908;

			public const int dark = 2131230909;

			public const int datedivider = 2131230910;

			public const int decor_content_parent = 2131230911;

			public const int default_activity_button = 2131230912;

			public const int description = 2131230913;

			public const int design_bottom_sheet = 2131230914;

			public const int design_menu_item_action_area = 2131230915;

			public const int design_menu_item_action_area_stub = 2131230916;

			public const int design_menu_item_text = 2131230917;

			public const int design_navigation_view = 2131230918;

			public const int destinatarioLabel = 2131230919;

			public const int destinationLabel = 2131230920;

			public const int destinationValue = 2131230921;

			public const int detailItemBarcodeList = 2131230922;

			public const int detailItemMultiSelectList = 2131230923;

			public const int detailItemPendingText = 2131230924;

			public const int detailItemPhotoList = 2131230925;

			public const int detailItemText = 2131230926;

			public const int dialogTitle = 2131230927;

			public const int dimensions = 2131230928;

			public const int direct = 2131230929;

			public const int directionEditText = 2131230930;

			public const int disableHome = 2131230931;

			public const int displayNameTxt = 2131230932;

			public const int divider = 2131230933;

			public const int dniLabel = 2131230934;

			public const int docValue = 2131230935;

			public const int doubleTapButton = 2131230936;

			public const int doubleTapButtonCustomer = 2131230937;

			public const int drag_handle = 2131230938;

			public const int Drawer_BaseView_Bottom_Toolbar = 2131230724;

			public const int Drawer_BaseView_OptionsFloatingActionButton = 2131230725;

			public const int Drawer_BaseView_OptionsFloatingActionMenu = 2131230726;

			public const int drawer_contentframelayout = 2131230939;

			public const int drawer_context_options = 2131230940;

			public const int drawer_coordinatorlayout = 2131230941;

			public const int drawer_coordinatorlayoutBottomSheet = 2131230942;

			public const int drawer_global_commands = 2131230943;

			public const int drawer_layout = 2131230944;

			public const int drawer_navigationview_container = 2131230948;

			public const int drawer_navigationView_globalComands = 2131230945;

			public const int drawer_navigationView_options = 2131230946;

			public const int drawer_navigation_options = 2131230947;

			public const int driverInfo = 2131230949;

			public const int editTextBody = 2131230950;

			public const int editTextCountryCode = 2131230951;

			public const int editTextError = 2131230952;

			public const int editTextLockCode = 2131230953;

			public const int editTextNotes = 2131230954;

			public const int edit_query = 2131230955;

			public const int emisorLabel = 2131230956;

			public const int end = 2131230957;

			public const int end_padder = 2131230958;

			public const int enterAlways = 2131230959;

			public const int enterAlwaysCollapsed = 2131230960;

			public const int error = 2131230961;

			public const int ExecutionDocumentPreviewsViewPager = 2131230727;

			public const int exitUntilCollapsed = 2131230962;

			public const int expand_activities_button = 2131230963;

			public const int expanded_menu = 2131230964;

			public const int fieldsList = 2131230965;

			public const int filesFragmentViewPager = 2131230966;

			public const int fill = 2131230967;

			public const int fill_horizontal = 2131230968;

			public const int fill_vertical = 2131230969;

			public const int filled = 2131230970;

			public const int filterByPlatEditText = 2131230971;

			public const int filterByRouteEditText = 2131230972;

			public const int filterFieldValue = 2131230973;

			public const int filterPhone = 2131230974;

			public const int filterServiceNumberValue = 2131230975;

			public const int filterServiceNumberValueInputLayout = 2131230976;

			public const int filterServiceValue = 2131230977;

			public const int filterVehicleEditTExt = 2131230978;

			public const int filters = 2131230979;

			public const int @fixed = 2131230980;

			public const int focus_thief = 2131230981;

			public const int footer = 2131230982;

			public const int forever = 2131230983;

			public const int frameMap = 2131230984;

			public const int Franchise = 2131230729;

			public const int FreeCapturedPhotoListViewPager = 2131230730;

			public const int frequentOptionsLayout = 2131230985;

			public const int FUNCTION = 2131230728;

			public const int gdContent = 2131230986;

			public const int gdMarginEnd = 2131230987;

			public const int gdMarginStart = 2131230988;

			public const int generalInfo = 2131230989;

			public const int ghost_view = 2131230990;

			public const int glide_custom_view_target_tag = 2131230991;

			public const int gone = 2131230992;

			public const int group_divider = 2131230993;

			public const int headerDivider = 2131230994;

			public const int headerShowPersistInLocalStore = 2131230995;

			public const int home = 2131230996;

			public const int homeAsUp = 2131230997;

			public const int hybrid = 2131230998;

			public const int icon = 2131230999;

			public const int icon_group = 2131231000;

			public const int icon_only = 2131231001;

			public const int ifRoom = 2131231002;

			public const int image = 2131231003;

			public const int imageButtonAllowLateDeliveries = 2131231004;

			public const int imageButtonDoNotAllowUnsolvedDirections = 2131231005;

			public const int imageButtonStartingPosition = 2131231006;

			public const int imageClickDrawer = 2131231007;

			public const int imageView = 2131231008;

			public const int imageViewExpand = 2131231009;

			public const int imageViewMultiSelection = 2131231010;

			public const int imageViewService = 2131231011;

			public const int imageViewSingleSelection = 2131231012;

			public const int image_error = 2131231013;

			public const int image_errorOpenDialogBoxLock = 2131231014;

			public const int image_errorStartingPosition = 2131231015;

			public const int imgbtnStreetView = 2131231016;

			public const int includeVehicleManagementDetails = 2131231017;

			public const int incorrectCorporateImage = 2131231018;

			public const int indeterminateBar = 2131231019;

			public const int info = 2131231020;

			public const int infoFranchiseAndUser = 2131231021;

			public const int infoLayout = 2131231022;

			public const int infoLayoutGeneral = 2131231023;

			public const int infoMercTime = 2131231024;

			public const int infoPhoneAndLicensePale = 2131231025;

			public const int infoVehicleAndService = 2131231026;

			public const int InitLogo_Layout = 2131230731;

			public const int InputLayoutValue = 2131230732;

			public const int invisible = 2131231027;

			public const int italic = 2131231028;

			public const int Items = 2131230733;

			public const int item_touch_helper_previous_elevation = 2131231029;

			public const int ivMarkerSelect = 2131231030;

			public const int ivPlaceMap = 2131231031;

			public const int ivPlacePhoto = 2131231032;

			public const int ivPlaceType = 2131231033;

			public const int labeled = 2131231034;

			public const int largeLabel = 2131231035;

			public const int layout1 = 2131231036;

			public const int layout2 = 2131231037;

			public const int layoutAfterSignatureInstructions = 2131231038;

			public const int layoutBottomSheet = 2131231039;

			public const int layoutConfGroupHeaderTitle = 2131231040;

			public const int layoutConfirmPackage = 2131231041;

			public const int layoutControls = 2131231042;

			public const int layoutDescription = 2131231043;

			public const int layoutDetailItemList = 2131231044;

			public const int layoutDetailItemListSec = 2131231045;

			public const int layoutDetailItemText = 2131231046;

			public const int layoutDetailItemVolumesReceived = 2131231047;

			public const int layoutDoubleTapAditionalInfo = 2131231048;

			public const int layoutDoubleTapAditionalInfoCustomer = 2131231049;

			public const int layoutHeaderInfo = 2131231050;

			public const int layoutInstructions = 2131231051;

			public const int layoutLateDeliveries = 2131231052;

			public const int layoutLine = 2131231053;

			public const int layoutMaps = 2131231054;

			public const int layoutNotificationDetailItemText = 2131231055;

			public const int layoutOpenDialogBoxLock = 2131231056;

			public const int layoutPackageNotFit = 2131231057;

			public const int layoutPackageWrong = 2131231058;

			public const int layoutPlannedRouteIconFirst = 2131231059;

			public const int layoutPlatformDescription = 2131231060;

			public const int layoutRoot = 2131231061;

			public const int layoutSecurityCode = 2131231062;

			public const int layoutService1 = 2131231063;

			public const int layoutServices = 2131231064;

			public const int layoutServicesGroup = 2131231065;

			public const int layoutServicesGroupAdditionalInfo = 2131231066;

			public const int layoutServicesGroupHeader = 2131231067;

			public const int layoutServicesGroupHeaderCounter = 2131231068;

			public const int layoutServicesGroupHeaderIcon = 2131231069;

			public const int layoutServicesGroupHeaderTitle = 2131231070;

			public const int layoutServicesGroupHeaderTitleWoOpac = 2131231071;

			public const int layoutServicesGroupHeaderVertical = 2131231072;

			public const int layoutServicesGroupTimeLimitInfo = 2131231073;

			public const int layoutServicesGroupUnreadInfo = 2131231074;

			public const int layoutServicesGroupUnreadInfoTxtView = 2131231075;

			public const int layoutServicesInfo = 2131231076;

			public const int layoutSignInfoText = 2131231077;

			public const int layoutSnackBar = 2131231078;

			public const int layoutSpinner = 2131231079;

			public const int layoutStartingPosition = 2131231080;

			public const int layoutTimeLimite = 2131231081;

			public const int layoutTitle = 2131231082;

			public const int layoutUnsolveDirections = 2131231083;

			public const int layoutValorization = 2131231084;

			public const int layoutVehicles = 2131231085;

			public const int layoutVersion = 2131231086;

			public const int layoutView = 2131231087;

			public const int layoutViewPagerRoot = 2131231088;

			public const int left = 2131231089;

			public const int licensePalteEditText = 2131231090;

			public const int licensePlate = 2131231091;

			public const int light = 2131231092;

			public const int line1 = 2131231093;

			public const int line3 = 2131231094;

			public const int linearLayout1 = 2131231095;

			public const int linearLayout2 = 2131231096;

			public const int linearLayoutAfterDniInstructions = 2131231097;

			public const int linearLayoutInfoService = 2131231098;

			public const int linearLayoutTable = 2131231099;

			public const int listMode = 2131231100;

			public const int list_item = 2131231101;

			public const int llPlaceImages = 2131231102;

			public const int LoginTableLayout = 2131230734;

			public const int maintainWidth = 2131231103;

			public const int MainViewDragSortList = 2131230781;

			public const int MainViewFilteredFragment = 2131230782;

			public const int MainViewFrameLayout = 2131230783;

			public const int manifestDeliveriesLayout = 2131231104;

			public const int map = 2131231105;

			public const int mapContainer = 2131231106;

			public const int mapPointsViewPager = 2131231107;

			public const int marker = 2131231108;

			public const int masked = 2131231109;

			public const int media_actions = 2131231110;

			public const int MENUITEMID_ACCEPTALL = 2131230735;

			public const int MENUITEMID_ADDINCIDENT = 2131230736;

			public const int MENUITEMID_ADDPHOTOS = 2131230737;

			public const int MENUITEMID_ADDTASK = 2131230738;

			public const int MENUITEMID_ADVANCE = 2131230739;

			public const int MENUITEMID_BARCODE = 2131230740;

			public const int MENUITEMID_BARCODEREADTYPE = 2131230741;

			public const int MENUITEMID_CANCEL = 2131230742;

			public const int MENUITEMID_CANCELPAYMENT = 2131230743;

			public const int MENUITEMID_CLEAN = 2131230744;

			public const int MENUITEMID_CONFIGURATION = 2131230745;

			public const int MENUITEMID_CONFIMRALLASSIGNMENTS = 2131230746;

			public const int MENUITEMID_CONFIRM = 2131230747;

			public const int MENUITEMID_CONFIRMPAYMENT = 2131230748;

			public const int MENUITEMID_DELETEALL = 2131230749;

			public const int MENUITEMID_DELETEREADMESSAGES = 2131230750;

			public const int MENUITEMID_DELETESELECTED = 2131230751;

			public const int MENUITEMID_DELETESERVICE = 2131230752;

			public const int MENUITEMID_ENVELOPE = 2131230753;

			public const int MENUITEMID_EXIT = 2131230754;

			public const int MENUITEMID_FORCESYNC = 2131230755;

			public const int MENUITEMID_FRANCHISESELECTION = 2131230756;

			public const int MENUITEMID_LOGINWITHFULLSYNC = 2131230757;

			public const int MENUITEMID_LOGOFF = 2131230758;

			public const int MENUITEMID_MANUALORDERSERVICES = 2131230759;

			public const int MENUITEMID_MARKSERVICESALLREAD = 2131230760;

			public const int MENUITEMID_ORDERSERVICES = 2131230761;

			public const int MENUITEMID_READALLMESSAGES = 2131230762;

			public const int MENUITEMID_REFRESH = 2131230763;

			public const int MENUITEMID_REMOVESERVICE = 2131230764;

			public const int MENUITEMID_REOPENDELIVERIES = 2131230765;

			public const int MENUITEMID_REQUESTPAYMENT = 2131230766;

			public const int MENUITEMID_REVIEWINPLATFORM = 2131230767;

			public const int MENUITEMID_ROTATE_SIGNATURE = 2131230768;

			public const int MENUITEMID_SEARCH = 2131230769;

			public const int MENUITEMID_SELECTALLFILES = 2131230770;

			public const int MENUITEMID_SHARE = 2131230771;

			public const int MENUITEMID_SHOWFIELDS = 2131230772;

			public const int MENUITEMID_SHOW_OPERATION_PHOTOS = 2131230773;

			public const int MENUITEMID_SHOW_OPERATION_SIGNATURES = 2131230774;

			public const int MENUITEMID_TAKEPHOTO = 2131230775;

			public const int MENUITEMID_UNSELECTALLFILES = 2131230776;

			public const int MENUITEMID_USUALEXPRESSIONS = 2131230777;

			public const int MENUITEMID_VIEWSERVICESLIST = 2131230778;

			public const int MENUITEMID_WITHOLDINPLATFORM = 2131230779;

			public const int menuOptionsExpandableRecyclerView = 2131231111;

			public const int message = 2131231112;

			public const int MessagesViewPager = 2131230784;

			public const int META = 2131230780;

			public const int middle = 2131231113;

			public const int mini = 2131231114;

			public const int MobileNumber = 2131230785;

			public const int mr_art = 2131231115;

			public const int mr_cast_checkbox = 2131231116;

			public const int mr_cast_close_button = 2131231117;

			public const int mr_cast_group_icon = 2131231118;

			public const int mr_cast_group_name = 2131231119;

			public const int mr_cast_list = 2131231120;

			public const int mr_cast_meta = 2131231121;

			public const int mr_cast_meta_art = 2131231122;

			public const int mr_cast_meta_subtitle = 2131231123;

			public const int mr_cast_meta_title = 2131231124;

			public const int mr_cast_route_icon = 2131231125;

			public const int mr_cast_route_name = 2131231126;

			public const int mr_cast_stop_button = 2131231127;

			public const int mr_cast_volume_layout = 2131231128;

			public const int mr_cast_volume_slider = 2131231129;

			public const int mr_chooser_list = 2131231130;

			public const int mr_chooser_route_desc = 2131231131;

			public const int mr_chooser_route_icon = 2131231132;

			public const int mr_chooser_route_name = 2131231133;

			public const int mr_chooser_title = 2131231134;

			public const int mr_close = 2131231135;

			public const int mr_control_divider = 2131231136;

			public const int mr_control_playback_ctrl = 2131231137;

			public const int mr_control_subtitle = 2131231138;

			public const int mr_control_title = 2131231139;

			public const int mr_control_title_container = 2131231140;

			public const int mr_custom_control = 2131231141;

			public const int mr_default_control = 2131231142;

			public const int mr_dialog_area = 2131231143;

			public const int mr_dialog_header_name = 2131231144;

			public const int mr_expandable_area = 2131231145;

			public const int mr_group_expand_collapse = 2131231146;

			public const int mr_group_volume_route_name = 2131231147;

			public const int mr_group_volume_slider = 2131231148;

			public const int mr_media_main_control = 2131231149;

			public const int mr_name = 2131231150;

			public const int mr_picker_close_button = 2131231151;

			public const int mr_picker_list = 2131231152;

			public const int mr_picker_route_icon = 2131231153;

			public const int mr_picker_route_name = 2131231154;

			public const int mr_playback_control = 2131231155;

			public const int mr_title_bar = 2131231156;

			public const int mr_volume_control = 2131231157;

			public const int mr_volume_group_list = 2131231158;

			public const int mr_volume_item_icon = 2131231159;

			public const int mr_volume_slider = 2131231160;

			public const int mtrl_child_content_container = 2131231161;

			public const int mtrl_internal_children_alpha_tag = 2131231162;

			public const int multiAutoCompleteTextViewLayout = 2131231163;

			public const int multiAutoCompleteTextViewLayoutemail = 2131231165;

			public const int multiAutoCompleteTextViewLayoutReason = 2131231164;

			public const int multiply = 2131231166;

			public const int MvvmCrossTagId = 2131230786;

			public const int MvxBindingTagUnique = 2131230787;

			public const int navigation_header_container = 2131231167;

			public const int nearbyPlacesTitle = 2131231168;

			public const int never = 2131231169;

			public const int newrelay = 2131231170;

			public const int newrelayEditText = 2131231171;

			public const int nonDocumentedLayout = 2131231172;

			public const int none = 2131231173;

			public const int normal = 2131231174;

			public const int NormalAdapter = 2131230788;

			public const int notes = 2131231175;

			public const int notificationDetailItemText = 2131231176;

			public const int notification_background = 2131231177;

			public const int notification_main_column = 2131231178;

			public const int notification_main_column_container = 2131231179;

			public const int numberPicker = 2131231180;

			public const int observation_icon = 2131231181;

			public const int observationsEditText = 2131231182;

			public const int OperationDetailViewPager = 2131230789;

			public const int OperationsHistoryViewPager = 2131230790;

			public const int operationsList = 2131231183;

			public const int options = 2131231184;

			public const int originLabel = 2131231185;

			public const int originValue = 2131231186;

			public const int outline = 2131231187;

			public const int packed = 2131231188;

			public const int pageExecutionDocumentPreviewsTitle = 2131231189;

			public const int pageSubTitle = 2131231190;

			public const int pageSubTitleDivider = 2131231191;

			public const int pageTitle = 2131231192;

			public const int pager_title_strip = 2131231193;

			public const int parallax = 2131231194;

			public const int parent = 2131231195;

			public const int parentPanel = 2131231196;

			public const int parent_matrix = 2131231197;

			public const int passordEditText = 2131231198;

			public const int paymentTypes = 2131231199;

			public const int pbLoading = 2131231200;

			public const int percent = 2131231201;

			public const int phoneEditText = 2131231202;

			public const int photoLayout = 2131231203;

			public const int photoPreview = 2131231204;

			public const int photo_layout = 2131231205;

			public const int pickerTextView = 2131231206;

			public const int pin = 2131231207;

			public const int place_autocomplete_clear_button = 2131231208;

			public const int place_autocomplete_powered_by_google = 2131231209;

			public const int place_autocomplete_prediction_primary_text = 2131231210;

			public const int place_autocomplete_prediction_secondary_text = 2131231211;

			public const int place_autocomplete_progress = 2131231212;

			public const int place_autocomplete_search_button = 2131231213;

			public const int place_autocomplete_search_input = 2131231214;

			public const int place_autocomplete_separator = 2131231215;

			public const int places_autocomplete_action_bar = 2131231216;

			public const int places_autocomplete_back_button = 2131231217;

			public const int places_autocomplete_clear_button = 2131231218;

			public const int places_autocomplete_edit_text = 2131231219;

			public const int places_autocomplete_error = 2131231220;

			public const int places_autocomplete_error_message = 2131231221;

			public const int places_autocomplete_error_progress = 2131231222;

			public const int places_autocomplete_list = 2131231223;

			public const int places_autocomplete_overlay_content = 2131231224;

			public const int places_autocomplete_overlay_root = 2131231225;

			public const int places_autocomplete_powered_by_google = 2131231226;

			public const int places_autocomplete_prediction_primary_text = 2131231227;

			public const int places_autocomplete_prediction_secondary_text = 2131231228;

			public const int places_autocomplete_progress = 2131231229;

			public const int places_autocomplete_search_button = 2131231230;

			public const int places_autocomplete_search_input = 2131231231;

			public const int places_autocomplete_separator = 2131231232;

			public const int places_autocomplete_try_again = 2131231233;

			public const int plannedRouteIconFirst = 2131231234;

			public const int pointsDivider = 2131231235;

			public const int pointsTxt = 2131231236;

			public const int portesCheckBox = 2131231237;

			public const int progressBar1 = 2131231238;

			public const int progressBarTextView = 2131231239;

			public const int progress_circular = 2131231240;

			public const int progress_horizontal = 2131231241;

			public const int providerCode = 2131231242;

			public const int providerCodeEditText = 2131231243;

			public const int publicationInfoTxt = 2131231244;

			public const int radio = 2131231245;

			public const int reason = 2131231246;

			public const int recogidaSelected = 2131231247;

			public const int recyclerViewDetailItems = 2131231248;

			public const int referenciaLabel = 2131231249;

			public const int releaseNotesTitleTxt = 2131231250;

			public const int releaseNotesValueTxt = 2131231251;

			public const int right = 2131231252;

			public const int right_icon = 2131231253;

			public const int right_side = 2131231254;

			public const int root = 2131231255;

			public const int routeCodeTextView = 2131231256;

			public const int RouteCodeTextView = 2131230791;

			public const int RouteDescriptionTextView = 2131230792;

			public const int routeDescriptionTextView = 2131231257;

			public const int rvNearbyPlaces = 2131231258;

			public const int satellite = 2131231259;

			public const int satisfactionLevels = 2131231260;

			public const int save_image_matrix = 2131231261;

			public const int save_non_transition_alpha = 2131231262;

			public const int save_scale_type = 2131231263;

			public const int screen = 2131231264;

			public const int scroll = 2131231265;

			public const int scrollIndicatorDown = 2131231266;

			public const int scrollIndicatorUp = 2131231267;

			public const int scrollView = 2131231268;

			public const int ScrollViewLayout = 2131230795;

			public const int scrollable = 2131231269;

			public const int search = 2131231270;

			public const int search_badge = 2131231271;

			public const int search_bar = 2131231272;

			public const int search_button = 2131231273;

			public const int search_close_btn = 2131231274;

			public const int search_edit_frame = 2131231275;

			public const int search_go_btn = 2131231276;

			public const int search_mag_icon = 2131231277;

			public const int search_plate = 2131231278;

			public const int search_src_text = 2131231279;

			public const int search_voice_btn = 2131231280;

			public const int seekBarBarcodeDelay = 2131231281;

			public const int select_dialog_listview = 2131231282;

			public const int selectableRecyclerViewDeliveries = 2131231283;

			public const int selectableVolumes = 2131231284;

			public const int selectableservices = 2131231285;

			public const int selected = 2131231286;

			public const int selectedServicesInfo = 2131231287;

			public const int selectedServicesVolumesInfo = 2131231288;

			public const int SelfAssignViewPager = 2131230796;

			public const int senderInfo = 2131231289;

			public const int SendersTotal = 2131230797;

			public const int SequencialCapturePhotoListViewPager = 2131230798;

			public const int serviceDetails = 2131231290;

			public const int serviceNumberLabel = 2131231291;

			public const int serviceNumberValue = 2131231292;

			public const int ServicesDetailViewPager = 2131230799;

			public const int servicesListChoiceMultiple = 2131231293;

			public const int servicesListChoiceSingle = 2131231294;

			public const int SHIFT = 2131230793;

			public const int shortVersionTxt = 2131231295;

			public const int shortcut = 2131231296;

			public const int showCustom = 2131231297;

			public const int showHome = 2131231298;

			public const int showTitle = 2131231299;

			public const int signatureBottom = 2131231300;

			public const int signatureHeader = 2131231301;

			public const int signatureImage = 2131231302;

			public const int signatureInfo = 2131231303;

			public const int signatureView = 2131231304;

			public const int signatureViewLayout = 2131231305;

			public const int SignatureViewViewPager = 2131230800;

			public const int smallLabel = 2131231306;

			public const int snackbar_action = 2131231307;

			public const int snackbar_text = 2131231308;

			public const int snap = 2131231309;

			public const int snapMargins = 2131231310;

			public const int spacer = 2131231311;

			public const int spinnerCaptureTypes = 2131231312;

			public const int spinnerDefaultEmptyOptions = 2131231313;

			public const int spinnerDefaultEmptyUsers = 2131231314;

			public const int spinnerPointCorners = 2131231315;

			public const int spinnerRouteCode = 2131231316;

			public const int spinnerSenders = 2131231317;

			public const int spinnerServiceTypes = 2131231318;

			public const int spinnerServicesTypes = 2131231319;

			public const int spinnerSignerIdTypes = 2131231320;

			public const int spinnerSignerTypes = 2131231321;

			public const int spinnerVehicleTypes = 2131231322;

			public const int split_action_bar = 2131231323;

			public const int spread = 2131231324;

			public const int spread_inside = 2131231325;

			public const int src_atop = 2131231326;

			public const int src_in = 2131231327;

			public const int src_over = 2131231328;

			public const int standard = 2131231329;

			public const int start = 2131231330;

			public const int StateAdapter = 2131230801;

			public const int StatisticsViewPager = 2131230802;

			public const int status_bar_latest_event_content = 2131231331;

			public const int stopsDivider = 2131231332;

			public const int stretch = 2131231333;

			public const int stringValue = 2131231334;

			public const int submenuarrow = 2131231335;

			public const int submit_area = 2131231336;

			public const int SubTitleDivider = 2131230803;

			public const int SYM = 2131230794;

			public const int tabMode = 2131231337;

			public const int tableButtons = 2131231338;

			public const int tableInfoService = 2131231339;

			public const int tablePersistInLocalStore = 2131231340;

			public const int tableRouteCodeLicensePlate = 2131231341;

			public const int tableVolumesdepositedInfo = 2131231342;

			public const int tag_transition_group = 2131231343;

			public const int tag_unhandled_key_event_manager = 2131231344;

			public const int tag_unhandled_key_listeners = 2131231345;

			public const int taskdetail = 2131231346;

			public const int taskstateoptions = 2131231347;

			public const int TasksViewPager = 2131230804;

			public const int terrain = 2131231348;

			public const int testView1Auto = 2131231349;

			public const int text = 2131231350;

			public const int text2 = 2131231351;

			public const int textDate = 2131231352;

			public const int textFast = 2131231353;

			public const int textSlower = 2131231354;

			public const int textSpacerNoButtons = 2131231355;

			public const int textSpacerNoTitle = 2131231356;

			public const int textStart = 2131231357;

			public const int textTime = 2131231358;

			public const int textView = 2131231359;

			public const int textView7 = 2131231360;

			public const int textViewAssignmentTypeErrorMessage = 2131231361;

			public const int textViewClickDrawer = 2131231362;

			public const int textViewDescription = 2131231363;

			public const int textViewFormattedTime = 2131231364;

			public const int textViewLicensePlat = 2131231365;

			public const int textViewRoute = 2131231366;

			public const int textViewService = 2131231367;

			public const int textViewStartTime = 2131231368;

			public const int textViewText = 2131231369;

			public const int textViewTitle = 2131231370;

			public const int textViewUserLabel = 2131231371;

			public const int textViewVehicle = 2131231372;

			public const int textVoiewNumber = 2131231373;

			public const int textVolumesdepositedInfo = 2131231374;

			public const int textinput_counter = 2131231376;

			public const int textinput_error = 2131231377;

			public const int text_input_password_toggle = 2131231375;

			public const int textinput_helper_text = 2131231378;

			public const int time = 2131231379;

			public const int timeDivider = 2131231380;

			public const int title = 2131231381;

			public const int Title2 = 2131230805;

			public const int titleDivider = 2131231382;

			public const int titleDividerNoCustom = 2131231383;

			public const int title_template = 2131231384;

			public const int toolbar = 2131231385;

			public const int top = 2131231386;

			public const int topPanel = 2131231387;

			public const int totalAdiantLabel = 2131231388;

			public const int totalAdiantValue = 2131231389;

			public const int totalAmmountLabel = 2131231390;

			public const int totalAmmountValue = 2131231391;

			public const int totalPortesLabel = 2131231392;

			public const int totalPortesValue = 2131231393;

			public const int touch_outside = 2131231394;

			public const int transition_current_scene = 2131231395;

			public const int transition_layout_save = 2131231396;

			public const int transition_position = 2131231397;

			public const int transition_scene_layoutid_cache = 2131231398;

			public const int transition_transform = 2131231399;

			public const int tree_list_item_multi_selector = 2131231400;

			public const int treeview_list_item_frame = 2131231401;

			public const int treeview_list_item_image = 2131231402;

			public const int treeview_list_item_image_layout = 2131231403;

			public const int tvPlaceAddress = 2131231404;

			public const int tvPlaceName = 2131231405;

			public const int tvlocationselect = 2131231406;

			public const int txtBoxDescription = 2131231407;

			public const int txtBoxLockCode = 2131231408;

			public const int txtDimensions = 2131231409;

			public const int txtInfo = 2131231410;

			public const int txtInfoInit = 2131231411;

			public const int txtOpenBarcode = 2131231412;

			public const int txtOpenDialogBoxLock = 2131231413;

			public const int txtPhoneNumber = 2131231414;

			public const int txtQuestion = 2131231415;

			public const int txtSelectedValue = 2131231416;

			public const int txtShowFrequentMenu = 2131231417;

			public const int txtSum = 2131231418;

			public const int txtTitle = 2131231419;

			public const int txtVolumeDescription = 2131231421;

			public const int txtViewOptions = 2131231420;

			public const int uniform = 2131231422;

			public const int unlabeled = 2131231423;

			public const int up = 2131231424;

			public const int useLogo = 2131231425;

			public const int userEditText = 2131231426;

			public const int UserPointCorner = 2131230806;

			public const int valorization_dni = 2131231427;

			public const int vehicleBadCondition = 2131231428;

			public const int vehicleBrandEditText = 2131231429;

			public const int VehicleDEscriptionAndServiceTypeTextView = 2131230807;

			public const int vehiclesManagementViewPager = 2131231430;

			public const int versionInfoTxt = 2131231431;

			public const int viewTitle = 2131231432;

			public const int view_offset_helper = 2131231433;

			public const int visible = 2131231434;

			public const int volumeInfo = 2131231435;

			public const int volumeLabel = 2131231436;

			public const int volumes = 2131231439;

			public const int VolumesTotal = 2131230808;

			public const int volumeValue = 2131231437;

			public const int volume_item_container = 2131231438;

			public const int waitText = 2131231440;

			public const int waitTextTextView = 2131231441;

			public const int wide = 2131231442;

			public const int withText = 2131231443;

			public const int wrap = 2131231444;

			public const int wrap_content = 2131231445;
		}
	}
}
#pragma warning restore 1591
