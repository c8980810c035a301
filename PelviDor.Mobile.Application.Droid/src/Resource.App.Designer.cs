// Resource ids of the resources under Resources/ that the other three Resource designer files
// (taken from another build) do not hold. Existing ids keep their values; each new one follows
// on after the last id of its type, and types the designers lack get their own type byte.
// Regenerated from Resources/ by /work/notes/business-genres.py.
namespace PelviDor.Mobile.Application.Droid
{
    public partial class Resource
    {
        public partial class Boolean
        {
            public const int setLocationOnMarkerClick = 2130968576; // 0x7f040000
        }
        public partial class Color
        {
            public const int MarkerIconColor = 2131034112; // 0x7f050000
        }
        public partial class Drawable
        {
            public const int PelviDor = 2131165184; // 0x7f070000
            public const int alert_icon = 2131165185; // 0x7f070001
            public const int ic_Checked = 2131165186; // 0x7f070002
            public const int ic_ServiceType_Delivery = 2131165187; // 0x7f070003
            public const int ic_ServiceType_Done = 2131165188; // 0x7f070004
            public const int ic_ServiceType_Material = 2131165189; // 0x7f070005
            public const int ic_ServiceType_Recollection = 2131165190; // 0x7f070006
            public const int ic_average = 2131165191; // 0x7f070007
            public const int ic_checkbox = 2131165192; // 0x7f070008
            public const int ic_checkbox_checked = 2131165193; // 0x7f070009
            public const int ic_down_unselected = 2131165194; // 0x7f07000a
            public const int ic_good = 2131165195; // 0x7f07000b
            public const int ic_location_pin = 2131165196; // 0x7f07000c
            public const int ic_menu_general_expand_arrow = 2131165197; // 0x7f07000d
            public const int ic_menu_general_shrink_arrow = 2131165198; // 0x7f07000e
            public const int ic_menu_w2 = 2131165199; // 0x7f07000f
            public const int ic_not_specified = 2131165200; // 0x7f070010
            public const int ic_places = 2131165201; // 0x7f070011
            public const int ic_places_generic = 2131165202; // 0x7f070012
            public const int ic_poor = 2131165203; // 0x7f070013
            public const int ic_tab_inbox = 2131165204; // 0x7f070014
            public const int ic_tab_maps = 2131165205; // 0x7f070015
            public const int ic_tab_menu_distribution = 2131165206; // 0x7f070016
            public const int ic_tab_menu_general = 2131165207; // 0x7f070017
            public const int ic_tab_menu_navigation = 2131165208; // 0x7f070018
            public const int ic_tab_menu_parameters = 2131165209; // 0x7f070019
            public const int ic_tab_menu_tts = 2131165210; // 0x7f07001a
            public const int ic_tab_telemetry = 2131165211; // 0x7f07001b
            public const int ic_up_unselected = 2131165212; // 0x7f07001c
            public const int icon = 2131165213; // 0x7f07001d
            public const int mail = 2131165214; // 0x7f07001e
            public const int new_message = 2131165215; // 0x7f07001f
            public const int no_photos_found = 2131165216; // 0x7f070020
            public const int notify_android = 2131165217; // 0x7f070021
            public const int w_icon_adv = 2131165218; // 0x7f070022
        }
        public partial class Id
        {
            public const int ArrowImageView = 2131231446; // 0x7f0802d6
            public const int ButtonChangeOrder = 2131231447; // 0x7f0802d7
            public const int ButtonOperationsHistorySelectOperationsCancel = 2131231448; // 0x7f0802d8
            public const int ButtonOperationsHistorySelectOperationsConfirm = 2131231449; // 0x7f0802d9
            public const int ButtonReorderAddresses = 2131231450; // 0x7f0802da
            public const int ContentFrame = 2131231451; // 0x7f0802db
            public const int ETScanNumber = 2131231452; // 0x7f0802dc
            public const int EditTextError = 2131231453; // 0x7f0802dd
            public const int FLHostFragmentsContainer = 2131231454; // 0x7f0802de
            public const int FilterCode = 2131231455; // 0x7f0802df
            public const int FilterDescription = 2131231456; // 0x7f0802e0
            public const int FilterResponsible = 2131231457; // 0x7f0802e1
            public const int FilterService = 2131231458; // 0x7f0802e2
            public const int FilterText = 2131231459; // 0x7f0802e3
            public const int Home = 2131231460; // 0x7f0802e4
            public const int HostContent = 2131231461; // 0x7f0802e5
            public const int HostPanelContent = 2131231462; // 0x7f0802e6
            public const int IMGAboutImage = 2131231463; // 0x7f0802e7
            public const int LeagueSelector = 2131231464; // 0x7f0802e8
            public const int RVDeliveryList = 2131231465; // 0x7f0802e9
            public const int Recycler = 2131231466; // 0x7f0802ea
            public const int RecyclerItemContainer = 2131231467; // 0x7f0802eb
            public const int SelfAssignContent = 2131231468; // 0x7f0802ec
            public const int SpinnerValue = 2131231469; // 0x7f0802ed
            public const int TVCheckForUpdatesLabel = 2131231470; // 0x7f0802ee
            public const int TVDateFilter = 2131231471; // 0x7f0802ef
            public const int TabbarLayout = 2131231472; // 0x7f0802f0
            public const int TextView_ItemList_Item = 2131231473; // 0x7f0802f1
            public const int VPPageContainer = 2131231474; // 0x7f0802f2
            public const int ViewPagerOperationsHistory = 2131231475; // 0x7f0802f3
            public const int action_back = 2131231476; // 0x7f0802f4
            public const int activity_main_place_picker_recycler_view = 2131231477; // 0x7f0802f5
            public const int adgv_fragment_container = 2131231478; // 0x7f0802f6
            public const int adgv_textview_pageTitle = 2131231479; // 0x7f0802f7
            public const int app_bar = 2131231480; // 0x7f0802f8
            public const int app_bar_layout = 2131231481; // 0x7f0802f9
            public const int appbar = 2131231482; // 0x7f0802fa
            public const int bottomSheetLayout = 2131231483; // 0x7f0802fb
            public const int btSelectVisible = 2131231484; // 0x7f0802fc
            public const int btnAcceptFilter = 2131231485; // 0x7f0802fd
            public const int buttonCancel = 2131231486; // 0x7f0802fe
            public const int configuration_recyclerView = 2131231487; // 0x7f0802ff
            public const int content_frame = 2131231488; // 0x7f080300
            public const int coordinatorLayout = 2131231489; // 0x7f080301
            public const int coordinatorLayout_main = 2131231490; // 0x7f080302
            public const int cvContainer = 2131231491; // 0x7f080303
            public const int dateEdit = 2131231492; // 0x7f080304
            public const int dialog_Maps_Search_Filter_ButtonReset = 2131231493; // 0x7f080305
            public const int dialog_Maps_Search_Filter_LabelAddress = 2131231494; // 0x7f080306
            public const int dialog_Maps_Search_Filter_LabelType = 2131231495; // 0x7f080307
            public const int entrance_host_content = 2131231496; // 0x7f080308
            public const int externalViewPager = 2131231497; // 0x7f080309
            public const int fragment_hosted_host = 2131231498; // 0x7f08030a
            public const int fragment_place_photo_imageview = 2131231499; // 0x7f08030b
            public const int fragment_place_photo_map_imageview = 2131231500; // 0x7f08030c
            public const int hostLayout = 2131231501; // 0x7f08030d
            public const int itemViewDivader = 2131231502; // 0x7f08030e
            public const int item_text_text = 2131231503; // 0x7f08030f
            public const int label_1 = 2131231504; // 0x7f080310
            public const int label_busy_indicator_title = 2131231505; // 0x7f080311
            public const int listContent = 2131231506; // 0x7f080312
            public const int loginViewPassword = 2131231507; // 0x7f080313
            public const int manifestContent = 2131231508; // 0x7f080314
            public const int mapDirections = 2131231509; // 0x7f080315
            public const int mapFragment = 2131231510; // 0x7f080316
            public const int mapView = 2131231511; // 0x7f080317
            public const int maps_view_container = 2131231512; // 0x7f080318
            public const int messagesViewMainContent = 2131231513; // 0x7f080319
            public const int messages_drawer_layout = 2131231514; // 0x7f08031a
            public const int messages_view_pager = 2131231515; // 0x7f08031b
            public const int multiAutoCompleteTextviewLoginNiss = 2131231516; // 0x7f08031c
            public const int myViewPager = 2131231517; // 0x7f08031d
            public const int nav_container = 2131231518; // 0x7f08031e
            public const int new_task_message_body_value_text_view = 2131231519; // 0x7f08031f
            public const int new_task_select_date_value_text_view = 2131231520; // 0x7f080320
            public const int new_task_select_time_value_text_view = 2131231521; // 0x7f080321
            public const int new_task_select_user_value_text_view = 2131231522; // 0x7f080322
            public const int optionsExpandableRecyclerView = 2131231523; // 0x7f080323
            public const int pager = 2131231524; // 0x7f080324
            public const int pagerOperations = 2131231525; // 0x7f080325
            public const int pagerPhotos = 2131231526; // 0x7f080326
            public const int pbPlaces = 2131231527; // 0x7f080327
            public const int place_address_text_view = 2131231528; // 0x7f080328
            public const int place_icon_image_view = 2131231529; // 0x7f080329
            public const int place_name_text_view = 2131231530; // 0x7f08032a
            public const int progress = 2131231531; // 0x7f08032b
            public const int progressView = 2131231532; // 0x7f08032c
            public const int progress_bar = 2131231533; // 0x7f08032d
            public const int progress_text = 2131231534; // 0x7f08032e
            public const int relativeLayoutContainer = 2131231535; // 0x7f08032f
            public const int resolve_directions_place = 2131231536; // 0x7f080330
            public const int routesViewPager = 2131231537; // 0x7f080331
            public const int servicesDetailViewPager = 2131231538; // 0x7f080332
            public const int servicesExpandableRecyclerView = 2131231539; // 0x7f080333
            public const int servicesGridDialog = 2131231540; // 0x7f080334
            public const int signature_pad = 2131231541; // 0x7f080335
            public const int statsViewPager = 2131231542; // 0x7f080336
            public const int streetview_panorama = 2131231543; // 0x7f080337
            public const int tab_view_pager = 2131231544; // 0x7f080338
            public const int task_change_state_comments_value_text_view = 2131231545; // 0x7f080339
            public const int task_change_state_select_user_value_text_view = 2131231546; // 0x7f08033a
            public const int task_details_view_pager = 2131231547; // 0x7f08033b
            public const int text_view_task_description = 2131231548; // 0x7f08033c
            public const int timeEdit = 2131231549; // 0x7f08033d
            public const int txtAlternatively = 2131231550; // 0x7f08033e
            public const int txtCustomProgress = 2131231551; // 0x7f08033f
            public const int txtSearch = 2131231552; // 0x7f080340
            public const int txtViewChoose = 2131231553; // 0x7f080341
            public const int updateLocation = 2131231554; // 0x7f080342
            public const int viewPagerMap = 2131231555; // 0x7f080343
            public const int view_acceptance_terms_vp_contents = 2131231556; // 0x7f080344
            public const int view_execution_signature_preview_vp_contents = 2131231557; // 0x7f080345
            public const int viewpager_files = 2131231558; // 0x7f080346
        }
        public partial class Integer
        {
            public const int SearchRadius = 2131296278; // 0x7f090016
        }
        public partial class Layout
        {
            public const int ALVIVOPlacePickerLayout = 2131427679; // 0x7f0b015f
            public const int CitiboxTecSupport = 2131427680; // 0x7f0b0160
            public const int DetailItemBarcode = 2131427681; // 0x7f0b0161
            public const int DetailItemBoolean = 2131427682; // 0x7f0b0162
            public const int DetailItemCoordinates = 2131427683; // 0x7f0b0163
            public const int DetailItemDateTime = 2131427684; // 0x7f0b0164
            public const int DetailItemHyperlink = 2131427685; // 0x7f0b0165
            public const int DetailItemInt = 2131427686; // 0x7f0b0166
            public const int DetailItemList = 2131427687; // 0x7f0b0167
            public const int DetailItemString = 2131427688; // 0x7f0b0168
            public const int DialogSelectServicesServicegrouptypesFragment = 2131427689; // 0x7f0b0169
            public const int DialogTitle = 2131427690; // 0x7f0b016a
            public const int FragmentDoNothing = 2131427691; // 0x7f0b016b
            public const int InitializationView = 2131427692; // 0x7f0b016c
            public const int OperationsHistorySelectOperationsFragment = 2131427693; // 0x7f0b016d
            public const int OperationsHistoryTabsView = 2131427694; // 0x7f0b016e
            public const int SplashScreeLayout = 2131427695; // 0x7f0b016f
            public const int activity_host = 2131427696; // 0x7f0b0170
            public const int alvivo_mobile_application_droid_views_maps_mapsview_mapinnerpage = 2131427697; // 0x7f0b0171
            public const int card_configuration_bluetooth_devices = 2131427698; // 0x7f0b0172
            public const int card_configuration_disabled = 2131427699; // 0x7f0b0173
            public const int card_configuration_numeric_duration = 2131427700; // 0x7f0b0174
            public const int card_configuration_numeric_short = 2131427701; // 0x7f0b0175
            public const int card_configuration_numeric_start_time = 2131427702; // 0x7f0b0176
            public const int card_configuration_value_barcode_timeout = 2131427703; // 0x7f0b0177
            public const int card_configuration_value_boolean = 2131427704; // 0x7f0b0178
            public const int card_configuration_value_datetime = 2131427705; // 0x7f0b0179
            public const int card_configuration_value_frequentmenyus = 2131427706; // 0x7f0b017a
            public const int card_configuration_value_list = 2131427707; // 0x7f0b017b
            public const int card_configuration_value_numeric = 2131427708; // 0x7f0b017c
            public const int card_configuration_value_text_alphanumeric = 2131427709; // 0x7f0b017d
            public const int card_configuration_value_text_double = 2131427710; // 0x7f0b017e
            public const int card_configuration_value_text_numeric = 2131427711; // 0x7f0b017f
            public const int card_configuration_vehicles_time = 2131427712; // 0x7f0b0180
            public const int card_configuration_vehicles_time_between_stops = 2131427713; // 0x7f0b0181
            public const int card_detail_item_barcode_list = 2131427714; // 0x7f0b0182
            public const int card_detail_item_bool = 2131427715; // 0x7f0b0183
            public const int card_detail_item_date = 2131427716; // 0x7f0b0184
            public const int card_detail_item_int = 2131427717; // 0x7f0b0185
            public const int card_detail_item_list = 2131427718; // 0x7f0b0186
            public const int card_detail_item_multiselectlist = 2131427719; // 0x7f0b0187
            public const int card_detail_item_photo_list = 2131427720; // 0x7f0b0188
            public const int card_detail_item_pointlist = 2131427721; // 0x7f0b0189
            public const int card_detail_item_proof = 2131427722; // 0x7f0b018a
            public const int card_detail_item_string_text = 2131427723; // 0x7f0b018b
            public const int card_detail_item_volumes_received = 2131427724; // 0x7f0b018c
            public const int card_payment_mymoid = 2131427725; // 0x7f0b018d
            public const int card_payment_typeless = 2131427726; // 0x7f0b018e
            public const int card_search_field_filter_date = 2131427727; // 0x7f0b018f
            public const int card_search_field_filter_text = 2131427728; // 0x7f0b0190
            public const int custom_progress_box_problem = 2131427729; // 0x7f0b0191
            public const int custom_progress_dialog = 2131427730; // 0x7f0b0192
            public const int custom_progress_lock_box = 2131427731; // 0x7f0b0193
            public const int dialog_maps_filter_services = 2131427732; // 0x7f0b0194
            public const int fragment_messages_details = 2131427733; // 0x7f0b0195
            public const int fragment_place_confirm_dialog = 2131427734; // 0x7f0b0196
            public const int fragment_tasks_details = 2131427735; // 0x7f0b0197
            public const int item_service_detail = 2131427736; // 0x7f0b0198
            public const int item_service_detail_volume = 2131427737; // 0x7f0b0199
            public const int itemtemplate_default_parent = 2131427738; // 0x7f0b019a
            public const int listitem_button_popup_item = 2131427739; // 0x7f0b019b
            public const int number_picker_dialog = 2131427740; // 0x7f0b019c
            public const int page_acceptance_terms_content = 2131427741; // 0x7f0b019d
            public const int page_execution_signature_preview_content = 2131427742; // 0x7f0b019e
            public const int page_external_conditions = 2131427743; // 0x7f0b019f
            public const int pagerTabStrip = 2131427744; // 0x7f0b01a0
            public const int place_list_item = 2131427745; // 0x7f0b01a1
            public const int progress_dialog = 2131427746; // 0x7f0b01a2
            public const int progressbar_dialog = 2131427747; // 0x7f0b01a3
            public const int resolve_directions_inner_page = 2131427748; // 0x7f0b01a4
            public const int row_notification_detail_item_bool = 2131427749; // 0x7f0b01a5
            public const int row_notification_detail_item_captureimage = 2131427750; // 0x7f0b01a6
            public const int row_notification_detail_item_contractterms = 2131427751; // 0x7f0b01a7
            public const int row_notification_detail_item_list = 2131427752; // 0x7f0b01a8
            public const int row_notification_detail_item_signaturepad = 2131427753; // 0x7f0b01a9
            public const int row_notification_detail_item_text = 2131427754; // 0x7f0b01aa
            public const int servicesDetailViewPageIndicator = 2131427755; // 0x7f0b01ab
            public const int signature_item = 2131427756; // 0x7f0b01ac
            public const int signatureviewpagerfragment_file = 2131427757; // 0x7f0b01ad
            public const int signatureviewpagerfragment_image = 2131427758; // 0x7f0b01ae
            public const int statsViewPagerPageIndicator = 2131427759; // 0x7f0b01af
            public const int viewFilterVisible = 2131427760; // 0x7f0b01b0
            public const int viewRouteFilterVisible = 2131427761; // 0x7f0b01b1
            public const int viewRouteFilterVisibleFieldsList = 2131427762; // 0x7f0b01b2
            public const int viewServicesFilterVisibleFieldsList = 2131427763; // 0x7f0b01b3
            public const int view_fileupload_page = 2131427764; // 0x7f0b01b4
            public const int view_operation_detail_page = 2131427765; // 0x7f0b01b5
            public const int view_photo_free_capture = 2131427766; // 0x7f0b01b6
            public const int view_photo_sequencial_capture = 2131427767; // 0x7f0b01b7
        }
        public partial class Menu
        {
            public const int ALVIVOPlacePickerMenu = 2131492866; // 0x7f0c0002
        }
        public partial class Raw
        {
            public const int mapstyle_night = 2131558409; // 0x7f0d0009
        }
        public partial class String
        {
            public const int LoginView_VersionSDK = 2131623936; // 0x7f0e0000
            public const int noLocationFoundError = 2131623937; // 0x7f0e0001
            public const int placeDetailsError = 2131623938; // 0x7f0e0002
            public const int previews = 2131623939; // 0x7f0e0003
            public const int retryLocation = 2131623940; // 0x7f0e0004
        }
        public partial class Style
        {
            public const int AppThemeDarkActionBar = 2131689472; // 0x7f0f0000
            public const int MyTheme = 2131689473; // 0x7f0f0001
            public const int Theme_Splash = 2131689474; // 0x7f0f0002
            public const int ConfirmRoutePlace_TextDateCommit = 2131689475; // 0x7f0f0003
            public const int _normalSpanPrimaryDark = 2131689476; // 0x7f0f0004
        }
    }
}
