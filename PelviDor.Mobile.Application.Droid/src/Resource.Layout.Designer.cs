#pragma warning disable 1591

namespace PelviDor.Mobile.Application.Droid {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
    public partial class Resource {
        public partial class Id {
            
            static Id() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Id() {
            }
        }
        
        public partial class Integer {
            
            // aapt resource value: 0x7f090000
            public const int abc_config_activityDefaultDur = 2131296256;
            
            // aapt resource value: 0x7f090001
            public const int abc_config_activityShortDur = 2131296257;
            
            // aapt resource value: 0x7f090002
            public const int app_bar_elevation_anim_duration = 2131296258;
            
            // aapt resource value: 0x7f090003
            public const int autocomplete_search_bias_radius = 2131296259;
            
            // aapt resource value: 0x7f090004
            public const int bottom_sheet_slide_duration = 2131296260;
            
            // aapt resource value: 0x7f090005
            public const int cancel_button_image_alpha = 2131296261;
            
            // aapt resource value: 0x7f090006
            public const int config_tooltipAnimTime = 2131296262;
            
            // aapt resource value: 0x7f090007
            public const int default_zoom = 2131296263;
            
            // aapt resource value: 0x7f090008
            public const int design_snackbar_text_max_lines = 2131296264;
            
            // aapt resource value: 0x7f090009
            public const int design_tab_indicator_anim_duration_ms = 2131296265;
            
            // aapt resource value: 0x7f09000a
            public const int google_play_services_version = 2131296266;
            
            // aapt resource value: 0x7f09000b
            public const int hide_password_duration = 2131296267;
            
            // aapt resource value: 0x7f09000c
            public const int mr_controller_volume_group_list_animation_duration_ms = 2131296268;
            
            // aapt resource value: 0x7f09000d
            public const int mr_controller_volume_group_list_fade_in_duration_ms = 2131296269;
            
            // aapt resource value: 0x7f09000e
            public const int mr_controller_volume_group_list_fade_out_duration_ms = 2131296270;
            
            // aapt resource value: 0x7f09000f
            public const int mr_update_routes_delay_ms = 2131296271;
            
            // aapt resource value: 0x7f090010
            public const int mtrl_btn_anim_delay_ms = 2131296272;
            
            // aapt resource value: 0x7f090011
            public const int mtrl_btn_anim_duration_ms = 2131296273;
            
            // aapt resource value: 0x7f090012
            public const int mtrl_chip_anim_duration = 2131296274;
            
            // aapt resource value: 0x7f090013
            public const int mtrl_tab_indicator_anim_duration_ms = 2131296275;
            
            // aapt resource value: 0x7f090014
            public const int show_password_duration = 2131296276;
            
            // aapt resource value: 0x7f090015
            public const int status_bar_notification_info_maxnum = 2131296277;
            
            static Integer() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Integer() {
            }
        }
        
        public partial class Interpolator {
            
            // aapt resource value: 0x7f0a0000
            public const int mr_fast_out_slow_in = 2131361792;
            
            // aapt resource value: 0x7f0a0001
            public const int mr_linear_out_slow_in = 2131361793;
            
            // aapt resource value: 0x7f0a0002
            public const int mtrl_fast_out_linear_in = 2131361794;
            
            // aapt resource value: 0x7f0a0003
            public const int mtrl_fast_out_slow_in = 2131361795;
            
            // aapt resource value: 0x7f0a0004
            public const int mtrl_linear = 2131361796;
            
            // aapt resource value: 0x7f0a0005
            public const int mtrl_linear_out_slow_in = 2131361797;
            
            static Interpolator() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Interpolator() {
            }
        }
        
        public partial class Layout {
            
            // aapt resource value: 0x7f0b0000
            public const int abc_action_bar_title_item = 2131427328;
            
            // aapt resource value: 0x7f0b0001
            public const int abc_action_bar_up_container = 2131427329;
            
            // aapt resource value: 0x7f0b0002
            public const int abc_action_menu_item_layout = 2131427330;
            
            // aapt resource value: 0x7f0b0003
            public const int abc_action_menu_layout = 2131427331;
            
            // aapt resource value: 0x7f0b0004
            public const int abc_action_mode_bar = 2131427332;
            
            // aapt resource value: 0x7f0b0005
            public const int abc_action_mode_close_item_material = 2131427333;
            
            // aapt resource value: 0x7f0b0006
            public const int abc_activity_chooser_view = 2131427334;
            
            // aapt resource value: 0x7f0b0007
            public const int abc_activity_chooser_view_list_item = 2131427335;
            
            // aapt resource value: 0x7f0b0008
            public const int abc_alert_dialog_button_bar_material = 2131427336;
            
            // aapt resource value: 0x7f0b0009
            public const int abc_alert_dialog_material = 2131427337;
            
            // aapt resource value: 0x7f0b000a
            public const int abc_alert_dialog_title_material = 2131427338;
            
            // aapt resource value: 0x7f0b000b
            public const int abc_cascading_menu_item_layout = 2131427339;
            
            // aapt resource value: 0x7f0b000c
            public const int abc_dialog_title_material = 2131427340;
            
            // aapt resource value: 0x7f0b000d
            public const int abc_expanded_menu_layout = 2131427341;
            
            // aapt resource value: 0x7f0b000e
            public const int abc_list_menu_item_checkbox = 2131427342;
            
            // aapt resource value: 0x7f0b000f
            public const int abc_list_menu_item_icon = 2131427343;
            
            // aapt resource value: 0x7f0b0010
            public const int abc_list_menu_item_layout = 2131427344;
            
            // aapt resource value: 0x7f0b0011
            public const int abc_list_menu_item_radio = 2131427345;
            
            // aapt resource value: 0x7f0b0012
            public const int abc_popup_menu_header_item_layout = 2131427346;
            
            // aapt resource value: 0x7f0b0013
            public const int abc_popup_menu_item_layout = 2131427347;
            
            // aapt resource value: 0x7f0b0014
            public const int abc_screen_content_include = 2131427348;
            
            // aapt resource value: 0x7f0b0015
            public const int abc_screen_simple = 2131427349;
            
            // aapt resource value: 0x7f0b0016
            public const int abc_screen_simple_overlay_action_mode = 2131427350;
            
            // aapt resource value: 0x7f0b0017
            public const int abc_screen_toolbar = 2131427351;
            
            // aapt resource value: 0x7f0b0018
            public const int abc_search_dropdown_item_icons_2line = 2131427352;
            
            // aapt resource value: 0x7f0b0019
            public const int abc_search_view = 2131427353;
            
            // aapt resource value: 0x7f0b001a
            public const int abc_select_dialog_material = 2131427354;
            
            // aapt resource value: 0x7f0b001b
            public const int abc_tooltip = 2131427355;
            
            // aapt resource value: 0x7f0b001c
            public const int Activity_ALVIVOPlacePicker = 2131427356;
            
            // aapt resource value: 0x7f0b001d
            public const int AppBarLayout = 2131427357;
            
            // aapt resource value: 0x7f0b001e
            public const int AutoCompleteTextViewOptions = 2131427358;
            
            // aapt resource value: 0x7f0b001f
            public const int BarcodeView = 2131427359;
            
            // aapt resource value: 0x7f0b0020
            public const int BaseView = 2131427360;
            
            // aapt resource value: 0x7f0b0021
            public const int BottomSheet_ConfirmRouteView = 2131427361;
            
            // aapt resource value: 0x7f0b0022
            public const int browser_actions_context_menu_page = 2131427362;
            
            // aapt resource value: 0x7f0b0023
            public const int browser_actions_context_menu_row = 2131427363;
            
            // aapt resource value: 0x7f0b0024
            public const int design_bottom_navigation_item = 2131427364;
            
            // aapt resource value: 0x7f0b0025
            public const int design_bottom_sheet_dialog = 2131427365;
            
            // aapt resource value: 0x7f0b0026
            public const int design_layout_snackbar = 2131427366;
            
            // aapt resource value: 0x7f0b0027
            public const int design_layout_snackbar_include = 2131427367;
            
            // aapt resource value: 0x7f0b0028
            public const int design_layout_tab_icon = 2131427368;
            
            // aapt resource value: 0x7f0b0029
            public const int design_layout_tab_text = 2131427369;
            
            // aapt resource value: 0x7f0b002a
            public const int design_menu_item_action_area = 2131427370;
            
            // aapt resource value: 0x7f0b002b
            public const int design_navigation_item = 2131427371;
            
            // aapt resource value: 0x7f0b002c
            public const int design_navigation_item_header = 2131427372;
            
            // aapt resource value: 0x7f0b002d
            public const int design_navigation_item_separator = 2131427373;
            
            // aapt resource value: 0x7f0b002e
            public const int design_navigation_item_subheader = 2131427374;
            
            // aapt resource value: 0x7f0b002f
            public const int design_navigation_menu = 2131427375;
            
            // aapt resource value: 0x7f0b0030
            public const int design_navigation_menu_item = 2131427376;
            
            // aapt resource value: 0x7f0b0031
            public const int design_text_input_password_icon = 2131427377;
            
            // aapt resource value: 0x7f0b0032
            public const int DetailItem_BarcodeList = 2131427378;
            
            // aapt resource value: 0x7f0b0033
            public const int DetailItem_Bool = 2131427379;
            
            // aapt resource value: 0x7f0b0034
            public const int DetailItem_Datetime = 2131427380;
            
            // aapt resource value: 0x7f0b0035
            public const int DetailItem_Int = 2131427381;
            
            // aapt resource value: 0x7f0b0036
            public const int DetailItem_List = 2131427382;
            
            // aapt resource value: 0x7f0b0037
            public const int DetailItem_MultiSelectList = 2131427383;
            
            // aapt resource value: 0x7f0b0038
            public const int DetailItem_PhotoList = 2131427384;
            
            // aapt resource value: 0x7f0b0039
            public const int DetailItem_PointList = 2131427385;
            
            // aapt resource value: 0x7f0b003a
            public const int DetailItem_Proof = 2131427386;
            
            // aapt resource value: 0x7f0b003b
            public const int DetailItem_Text = 2131427387;
            
            // aapt resource value: 0x7f0b003c
            public const int DetailItem_VolumesReceived = 2131427388;
            
            // aapt resource value: 0x7f0b003d
            public const int Dialog_Common_TitleMultiline = 2131427389;
            
            // aapt resource value: 0x7f0b003e
            public const int Dialog_ProgressBarView = 2131427390;
            
            // aapt resource value: 0x7f0b003f
            public const int Drawer_BaseView = 2131427391;
            
            // aapt resource value: 0x7f0b0040
            public const int Drawer_NavigationView_GlobalCommands = 2131427392;
            
            // aapt resource value: 0x7f0b0041
            public const int Drawer_NavigationView_Options = 2131427393;
            
            // aapt resource value: 0x7f0b0042
            public const int Fragment_AboutView = 2131427394;
            
            // aapt resource value: 0x7f0b0043
            public const int Fragment_AcceptanceTermsView = 2131427395;
            
            // aapt resource value: 0x7f0b0044
            public const int Fragment_AddVehicleEntryView = 2131427396;
            
            // aapt resource value: 0x7f0b0045
            public const int Fragment_AffectedVolumesView = 2131427397;
            
            // aapt resource value: 0x7f0b0046
            public const int Fragment_AnomalyBarcodeListView = 2131427398;
            
            // aapt resource value: 0x7f0b0047
            public const int Fragment_AnomalySelectionView = 2131427399;
            
            // aapt resource value: 0x7f0b0048
            public const int Fragment_AnomalyView = 2131427400;
            
            // aapt resource value: 0x7f0b0049
            public const int Fragment_AskFranchise = 2131427401;
            
            // aapt resource value: 0x7f0b004a
            public const int Fragment_BoxLock = 2131427402;
            
            // aapt resource value: 0x7f0b004b
            public const int Fragment_CitiboxBoxProblem = 2131427403;
            
            // aapt resource value: 0x7f0b004c
            public const int Fragment_CitiboxTechnicalSupport = 2131427404;
            
            // aapt resource value: 0x7f0b004d
            public const int Fragment_ConfigurationBluetoothDevices = 2131427405;
            
            // aapt resource value: 0x7f0b004e
            public const int Fragment_ConfigurationFrequentMenu = 2131427406;
            
            // aapt resource value: 0x7f0b004f
            public const int Fragment_ConfigurationView = 2131427407;
            
            // aapt resource value: 0x7f0b0050
            public const int Fragment_ConfirmRouteView = 2131427408;
            
            // aapt resource value: 0x7f0b0051
            public const int Fragment_CorrectDirectionsView = 2131427409;
            
            // aapt resource value: 0x7f0b0052
            public const int Fragment_DetailItemListOptions = 2131427410;
            
            // aapt resource value: 0x7f0b0053
            public const int fragment_dialog_place_confirm = 2131427411;
            
            // aapt resource value: 0x7f0b0054
            public const int Fragment_ExecutionDocumentPreviewsView = 2131427412;
            
            // aapt resource value: 0x7f0b0055
            public const int Fragment_ExecutionImagesPreviewsView = 2131427413;
            
            // aapt resource value: 0x7f0b0056
            public const int Fragment_ExecutionSignaturesPreviewsView = 2131427414;
            
            // aapt resource value: 0x7f0b0057
            public const int Fragment_ExtraRouteFranchiseView = 2131427415;
            
            // aapt resource value: 0x7f0b0058
            public const int Fragment_ExtraRoutePlatformView = 2131427416;
            
            // aapt resource value: 0x7f0b0059
            public const int Fragment_ExtraRouteProviderView = 2131427417;
            
            // aapt resource value: 0x7f0b005a
            public const int Fragment_ExtraRouteServiceView = 2131427418;
            
            // aapt resource value: 0x7f0b005b
            public const int Fragment_FileUploadView = 2131427419;
            
            // aapt resource value: 0x7f0b005c
            public const int Fragment_G3NotificationsView = 2131427420;
            
            // aapt resource value: 0x7f0b005d
            public const int Fragment_LoginView = 2131427421;
            
            // aapt resource value: 0x7f0b005e
            public const int Fragment_MainView = 2131427422;
            
            // aapt resource value: 0x7f0b005f
            public const int Fragment_MainViewDragSort = 2131427423;
            
            // aapt resource value: 0x7f0b0060
            public const int Fragment_MainViewFiltered = 2131427424;
            
            // aapt resource value: 0x7f0b0061
            public const int Fragment_MainViewSearch = 2131427425;
            
            // aapt resource value: 0x7f0b0062
            public const int Fragment_MainViewServiceVisibleFields = 2131427426;
            
            // aapt resource value: 0x7f0b0063
            public const int Fragment_ManifestDeliveriesView = 2131427427;
            
            // aapt resource value: 0x7f0b0064
            public const int Fragment_ManifestPhotoPreviewView = 2131427428;
            
            // aapt resource value: 0x7f0b0065
            public const int Fragment_MapsView = 2131427429;
            
            // aapt resource value: 0x7f0b0066
            public const int Fragment_MapsViewSearch = 2131427430;
            
            // aapt resource value: 0x7f0b0067
            public const int Fragment_MessagesView = 2131427431;
            
            // aapt resource value: 0x7f0b0068
            public const int Fragment_MultiSelectListView = 2131427432;
            
            // aapt resource value: 0x7f0b0069
            public const int Fragment_NotificationPhotoPreviewView = 2131427433;
            
            // aapt resource value: 0x7f0b006a
            public const int Fragment_OpenCitiboxBoxView = 2131427434;
            
            // aapt resource value: 0x7f0b006b
            public const int Fragment_OperationDetailView = 2131427435;
            
            // aapt resource value: 0x7f0b006c
            public const int Fragment_OperationsHistorySelectOperations = 2131427436;
            
            // aapt resource value: 0x7f0b006d
            public const int Fragment_OperationsHistoryView = 2131427437;
            
            // aapt resource value: 0x7f0b006e
            public const int Fragment_PaymentView = 2131427438;
            
            // aapt resource value: 0x7f0b006f
            public const int Fragment_PhotoFreeCaptureView = 2131427439;
            
            // aapt resource value: 0x7f0b0070
            public const int Fragment_PhotoFreeCaptureViewPhotoList = 2131427440;
            
            // aapt resource value: 0x7f0b0071
            public const int Fragment_PhotoSequencialCaptureView = 2131427441;
            
            // aapt resource value: 0x7f0b0072
            public const int Fragment_PlannedRouteMapView = 2131427442;
            
            // aapt resource value: 0x7f0b0073
            public const int Fragment_PlanRouteSelectServicesView = 2131427443;
            
            // aapt resource value: 0x7f0b0074
            public const int Fragment_PlanRouteView = 2131427444;
            
            // aapt resource value: 0x7f0b0075
            public const int Fragment_PostCheckListView = 2131427445;
            
            // aapt resource value: 0x7f0b0076
            public const int Fragment_PreCheckListView = 2131427446;
            
            // aapt resource value: 0x7f0b0077
            public const int Fragment_ReorderPlannedRouteView = 2131427447;
            
            // aapt resource value: 0x7f0b0078
            public const int Fragment_ReturnPickingsView = 2131427448;
            
            // aapt resource value: 0x7f0b0079
            public const int Fragment_RouteFranchiseDetailsEntryView = 2131427449;
            
            // aapt resource value: 0x7f0b007a
            public const int Fragment_RouteFranchiseDetailsExitView = 2131427450;
            
            // aapt resource value: 0x7f0b007b
            public const int Fragment_RoutePlatformDetailsEntryView = 2131427451;
            
            // aapt resource value: 0x7f0b007c
            public const int Fragment_RoutePlatformDetailsExitView = 2131427452;
            
            // aapt resource value: 0x7f0b007d
            public const int Fragment_RoutesSearch = 2131427453;
            
            // aapt resource value: 0x7f0b007e
            public const int Fragment_RoutesView = 2131427454;
            
            // aapt resource value: 0x7f0b007f
            public const int Fragment_RoutesVisibleFields = 2131427455;
            
            // aapt resource value: 0x7f0b0080
            public const int Fragment_SatisfactionLevel = 2131427456;
            
            // aapt resource value: 0x7f0b0081
            public const int Fragment_SelfAssignView = 2131427457;
            
            // aapt resource value: 0x7f0b0082
            public const int Fragment_ServicesConfirmationView = 2131427458;
            
            // aapt resource value: 0x7f0b0083
            public const int Fragment_ServicesDetailView = 2131427459;
            
            // aapt resource value: 0x7f0b0084
            public const int Fragment_ServicesGroupTypes = 2131427460;
            
            // aapt resource value: 0x7f0b0085
            public const int Fragment_SignatureCaptureView = 2131427461;
            
            // aapt resource value: 0x7f0b0086
            public const int Fragment_SignatureView = 2131427462;
            
            // aapt resource value: 0x7f0b0087
            public const int Fragment_SolveDirectionsView = 2131427463;
            
            // aapt resource value: 0x7f0b0088
            public const int Fragment_SpinnerWiError = 2131427464;
            
            // aapt resource value: 0x7f0b0089
            public const int Fragment_StatisticsView = 2131427465;
            
            // aapt resource value: 0x7f0b008a
            public const int Fragment_StreetView = 2131427466;
            
            // aapt resource value: 0x7f0b008b
            public const int Fragment_TaskChangeStateView = 2131427467;
            
            // aapt resource value: 0x7f0b008c
            public const int Fragment_TaskNewView = 2131427468;
            
            // aapt resource value: 0x7f0b008d
            public const int Fragment_TasksView = 2131427469;
            
            // aapt resource value: 0x7f0b008e
            public const int Fragment_UpdateDialog = 2131427470;
            
            // aapt resource value: 0x7f0b008f
            public const int Fragment_ValorizationView = 2131427471;
            
            // aapt resource value: 0x7f0b0090
            public const int Fragment_VolumesReceivedView = 2131427472;
            
            // aapt resource value: 0x7f0b0091
            public const int item_place = 2131427473;
            
            // aapt resource value: 0x7f0b0092
            public const int Layout_BaseDirections = 2131427474;
            
            // aapt resource value: 0x7f0b0093
            public const int Layout_RouteDetails = 2131427475;
            
            // aapt resource value: 0x7f0b0094
            public const int LinearLayoutItem_ConfirmationViewTemplate = 2131427476;
            
            // aapt resource value: 0x7f0b0095
            public const int ListItem_AditionalInfoList = 2131427477;
            
            // aapt resource value: 0x7f0b0096
            public const int ListItem_AffectedVolumeListTemplate = 2131427478;
            
            // aapt resource value: 0x7f0b0097
            public const int ListItem_AnomalyBarcodeListTemplate = 2131427479;
            
            // aapt resource value: 0x7f0b0098
            public const int ListItem_AssignAnomaly = 2131427480;
            
            // aapt resource value: 0x7f0b0099
            public const int ListItem_ConfigurarionFrequentMenuItem = 2131427481;
            
            // aapt resource value: 0x7f0b009a
            public const int ListItem_ConfigurationAlphaNumericTemplate = 2131427482;
            
            // aapt resource value: 0x7f0b009b
            public const int ListItem_ConfigurationBarcodeTimeoutTemplate = 2131427483;
            
            // aapt resource value: 0x7f0b009c
            public const int ListItem_ConfigurationBluetoothDevicesItem = 2131427484;
            
            // aapt resource value: 0x7f0b009d
            public const int ListItem_ConfigurationBooleanTemplate = 2131427485;
            
            // aapt resource value: 0x7f0b009e
            public const int ListItem_ConfigurationDatetimeTemplate = 2131427486;
            
            // aapt resource value: 0x7f0b009f
            public const int ListItem_ConfigurationListBluetoothDevices = 2131427487;
            
            // aapt resource value: 0x7f0b00a0
            public const int ListItem_ConfigurationListDisabled = 2131427488;
            
            // aapt resource value: 0x7f0b00a1
            public const int ListItem_ConfigurationListFrequentMenus = 2131427489;
            
            // aapt resource value: 0x7f0b00a2
            public const int ListItem_ConfigurationListTemplate = 2131427490;
            
            // aapt resource value: 0x7f0b00a3
            public const int ListItem_ConfigurationNumericBarcodeDelayTemplate = 2131427491;
            
            // aapt resource value: 0x7f0b00a4
            public const int ListItem_ConfigurationNumericPlannedRouteStartTime = 2131427492;
            
            // aapt resource value: 0x7f0b00a5
            public const int ListItem_ConfigurationNumericPlannedRouteTimeByParcel = 2131427493;
            
            // aapt resource value: 0x7f0b00a6
            public const int ListItem_ConfigurationNumericPlannedRouteTimeByRouteStop = 2131427494;
            
            // aapt resource value: 0x7f0b00a7
            public const int ListItem_ConfigurationNumericRoutePlanningSpeedFactor = 2131427495;
            
            // aapt resource value: 0x7f0b00a8
            public const int ListItem_ConfigurationNumericTemplate = 2131427496;
            
            // aapt resource value: 0x7f0b00a9
            public const int ListItem_ConfigurationsGroupTemplate = 2131427497;
            
            // aapt resource value: 0x7f0b00aa
            public const int ListItem_ConfigurationVehiclesStopTime = 2131427498;
            
            // aapt resource value: 0x7f0b00ab
            public const int ListItem_ConfigurationVehiclesTimeBetweenStops = 2131427499;
            
            // aapt resource value: 0x7f0b00ac
            public const int ListItem_ConfirmRouteStops = 2131427500;
            
            // aapt resource value: 0x7f0b00ad
            public const int ListItem_DetailItemListItemTemplate = 2131427501;
            
            // aapt resource value: 0x7f0b00ae
            public const int ListItem_DetailItemMultiSelectList = 2131427502;
            
            // aapt resource value: 0x7f0b00af
            public const int ListItem_DetailItemPointListItemTemplate = 2131427503;
            
            // aapt resource value: 0x7f0b00b0
            public const int ListItem_DetailItemPointListTemplate = 2131427504;
            
            // aapt resource value: 0x7f0b00b1
            public const int ListItem_DragSortMainViewServiceTemplate = 2131427505;
            
            // aapt resource value: 0x7f0b00b2
            public const int ListItem_DrawerGlobalCommand = 2131427506;
            
            // aapt resource value: 0x7f0b00b3
            public const int ListItem_DrawerOption = 2131427507;
            
            // aapt resource value: 0x7f0b00b4
            public const int ListItem_DrawerTrackedOption = 2131427508;
            
            // aapt resource value: 0x7f0b00b5
            public const int ListItem_ExtraRoutesMerchandiseSpinnerItemTemplate = 2131427509;
            
            // aapt resource value: 0x7f0b00b6
            public const int ListItem_ExtraRoutesMerchandiseSpinnerTemplate = 2131427510;
            
            // aapt resource value: 0x7f0b00b7
            public const int ListItem_ExtraRoutesNewPlatforms = 2131427511;
            
            // aapt resource value: 0x7f0b00b8
            public const int ListItem_ExtraRoutesProviderSpinnerItemServiceTypes = 2131427512;
            
            // aapt resource value: 0x7f0b00b9
            public const int ListItem_ExtraRoutesProviderSpinnerItemVehicles = 2131427513;
            
            // aapt resource value: 0x7f0b00ba
            public const int ListItem_ExtraRoutesProviderSpinnerServiceTypes = 2131427514;
            
            // aapt resource value: 0x7f0b00bb
            public const int ListItem_ExtraRoutesProviderSpinnerVehicles = 2131427515;
            
            // aapt resource value: 0x7f0b00bc
            public const int ListItem_ExtraRoutesSpinnerItemPlatforms = 2131427516;
            
            // aapt resource value: 0x7f0b00bd
            public const int ListItem_ExtraRoutesSpinnerPlatforms = 2131427517;
            
            // aapt resource value: 0x7f0b00be
            public const int ListItem_ExtraRoutesSpinnerPlatformsDropDown = 2131427518;
            
            // aapt resource value: 0x7f0b00bf
            public const int ListItem_ExtraRoutesVehicleTypesSpinnerItemTemplate = 2131427519;
            
            // aapt resource value: 0x7f0b00c0
            public const int ListItem_ExtraRoutesVehicleTypesSpinnerTemplate = 2131427520;
            
            // aapt resource value: 0x7f0b00c1
            public const int ListItem_FileUploadTypeViewTemplate = 2131427521;
            
            // aapt resource value: 0x7f0b00c2
            public const int ListItem_FrequentMenuOptionsTemplate = 2131427522;
            
            // aapt resource value: 0x7f0b00c3
            public const int ListItem_ListPickerTemplate = 2131427523;
            
            // aapt resource value: 0x7f0b00c4
            public const int ListItem_LoadVehicleRouteItemTemplate = 2131427524;
            
            // aapt resource value: 0x7f0b00c5
            public const int ListItem_LoadVehicleRouteTemplate = 2131427525;
            
            // aapt resource value: 0x7f0b00c6
            public const int ListItem_MainSearchTypeDate = 2131427526;
            
            // aapt resource value: 0x7f0b00c7
            public const int ListItem_MainSearchTypeText = 2131427527;
            
            // aapt resource value: 0x7f0b00c8
            public const int ListItem_MainViewSearchVariableFieldFilters = 2131427528;
            
            // aapt resource value: 0x7f0b00c9
            public const int ListItem_ManifestDelivery = 2131427529;
            
            // aapt resource value: 0x7f0b00ca
            public const int ListItem_ManifestUser = 2131427530;
            
            // aapt resource value: 0x7f0b00cb
            public const int ListItem_ManifestUserDropDown = 2131427531;
            
            // aapt resource value: 0x7f0b00cc
            public const int ListItem_MenuOptionsChildsTemplate = 2131427532;
            
            // aapt resource value: 0x7f0b00cd
            public const int ListItem_MenuOptionsGroupTemplate = 2131427533;
            
            // aapt resource value: 0x7f0b00ce
            public const int ListItem_NotificationDetailItemListItemTemplate = 2131427534;
            
            // aapt resource value: 0x7f0b00cf
            public const int ListItem_NotificationDetailItemListTemplate = 2131427535;
            
            // aapt resource value: 0x7f0b00d0
            public const int ListItem_OperationsHistorySelectedOperations = 2131427536;
            
            // aapt resource value: 0x7f0b00d1
            public const int ListItem_OperationTypeGroupTemplate = 2131427537;
            
            // aapt resource value: 0x7f0b00d2
            public const int ListItem_OperationTypeTemplate = 2131427538;
            
            // aapt resource value: 0x7f0b00d3
            public const int ListItem_PaymentTypeMymoidViewTemplate = 2131427539;
            
            // aapt resource value: 0x7f0b00d4
            public const int ListItem_PaymentTypeRegularViewTemplate = 2131427540;
            
            // aapt resource value: 0x7f0b00d5
            public const int ListItem_PlanRouteSelectServiceTemplate = 2131427541;
            
            // aapt resource value: 0x7f0b00d6
            public const int ListItem_PreCheckListItemTemplate = 2131427542;
            
            // aapt resource value: 0x7f0b00d7
            public const int ListItem_RelaysGroupTemplate = 2131427543;
            
            // aapt resource value: 0x7f0b00d8
            public const int ListItem_RelaysTemplate = 2131427544;
            
            // aapt resource value: 0x7f0b00d9
            public const int ListItem_ReorderRouteStops = 2131427545;
            
            // aapt resource value: 0x7f0b00da
            public const int ListItem_ReturnPickingGroupTemplate = 2131427546;
            
            // aapt resource value: 0x7f0b00db
            public const int ListItem_ReturnPickingsTemplate = 2131427547;
            
            // aapt resource value: 0x7f0b00dc
            public const int ListItem_RouteDetailConditions = 2131427548;
            
            // aapt resource value: 0x7f0b00dd
            public const int ListItem_Routes = 2131427549;
            
            // aapt resource value: 0x7f0b00de
            public const int ListItem_RoutesGroupTemplate = 2131427550;
            
            // aapt resource value: 0x7f0b00df
            public const int ListItem_RoutesVisibleFields = 2131427551;
            
            // aapt resource value: 0x7f0b00e0
            public const int ListItem_SatisfactionLevelsTemplate = 2131427552;
            
            // aapt resource value: 0x7f0b00e1
            public const int ListItem_SelectableAssignIncidentsTemplate = 2131427553;
            
            // aapt resource value: 0x7f0b00e2
            public const int ListItem_SelectableMainViewServiceGroupTemplate = 2131427554;
            
            // aapt resource value: 0x7f0b00e3
            public const int ListItem_SelectableMainViewServiceTemplate = 2131427555;
            
            // aapt resource value: 0x7f0b00e4
            public const int ListItem_SelectableTaskTemplate = 2131427556;
            
            // aapt resource value: 0x7f0b00e5
            public const int ListItem_SelfAssignAssignmentTemplate = 2131427557;
            
            // aapt resource value: 0x7f0b00e6
            public const int ListItem_ServiceDetailGroupTemplate = 2131427558;
            
            // aapt resource value: 0x7f0b00e7
            public const int ListItem_ServiceDetailTemplate = 2131427559;
            
            // aapt resource value: 0x7f0b00e8
            public const int ListItem_ServiceDetailVolumeViewTemplate = 2131427560;
            
            // aapt resource value: 0x7f0b00e9
            public const int ListItem_ServicesGroupTypes = 2131427561;
            
            // aapt resource value: 0x7f0b00ea
            public const int ListItem_ServicesVisibleFields = 2131427562;
            
            // aapt resource value: 0x7f0b00eb
            public const int ListItem_SpinnerNewRelayRecipients = 2131427563;
            
            // aapt resource value: 0x7f0b00ec
            public const int ListItem_StatisticTypeTemplate = 2131427564;
            
            // aapt resource value: 0x7f0b00ed
            public const int ListItem_ToolbarOption = 2131427565;
            
            // aapt resource value: 0x7f0b00ee
            public const int ListItem_ValorizationAmountViewTemplate = 2131427566;
            
            // aapt resource value: 0x7f0b00ef
            public const int ListItem_ValorizationPreCheckListItemTemplate = 2131427567;
            
            // aapt resource value: 0x7f0b00f0
            public const int ListItem_VolumesReceived = 2131427568;
            
            // aapt resource value: 0x7f0b00f1
            public const int ListItem_VolumesReceivedGroup = 2131427569;
            
            // aapt resource value: 0x7f0b00f2
            public const int valledexFxFLoatingButton = 2131427570;
            
            // aapt resource value: 0x7f0b00f3
            public const int Marker = 2131427571;
            
            // aapt resource value: 0x7f0b00f4
            public const int MarkerPlannedRoute = 2131427572;
            
            // aapt resource value: 0x7f0b00f5
            public const int MenuOptions = 2131427573;
            
            // aapt resource value: 0x7f0b00f6
            public const int mr_cast_dialog = 2131427574;
            
            // aapt resource value: 0x7f0b00f7
            public const int mr_cast_group_item = 2131427575;
            
            // aapt resource value: 0x7f0b00f8
            public const int mr_cast_group_volume_item = 2131427576;
            
            // aapt resource value: 0x7f0b00f9
            public const int mr_cast_media_metadata = 2131427577;
            
            // aapt resource value: 0x7f0b00fa
            public const int mr_cast_route_item = 2131427578;
            
            // aapt resource value: 0x7f0b00fb
            public const int mr_chooser_dialog = 2131427579;
            
            // aapt resource value: 0x7f0b00fc
            public const int mr_chooser_list_item = 2131427580;
            
            // aapt resource value: 0x7f0b00fd
            public const int mr_controller_material_dialog_b = 2131427581;
            
            // aapt resource value: 0x7f0b00fe
            public const int mr_controller_volume_item = 2131427582;
            
            // aapt resource value: 0x7f0b00ff
            public const int mr_dialog_header_item = 2131427583;
            
            // aapt resource value: 0x7f0b0100
            public const int mr_picker_dialog = 2131427584;
            
            // aapt resource value: 0x7f0b0101
            public const int mr_picker_route_item = 2131427585;
            
            // aapt resource value: 0x7f0b0102
            public const int mr_playback_control = 2131427586;
            
            // aapt resource value: 0x7f0b0103
            public const int mr_volume_control = 2131427587;
            
            // aapt resource value: 0x7f0b0104
            public const int mtrl_layout_snackbar = 2131427588;
            
            // aapt resource value: 0x7f0b0105
            public const int mtrl_layout_snackbar_include = 2131427589;
            
            // aapt resource value: 0x7f0b0106
            public const int MultiAutoCompleteTextViewLayout = 2131427590;
            
            // aapt resource value: 0x7f0b0107
            public const int notification_action = 2131427591;
            
            // aapt resource value: 0x7f0b0108
            public const int notification_action_tombstone = 2131427592;
            
            // aapt resource value: 0x7f0b0109
            public const int notification_media_action = 2131427593;
            
            // aapt resource value: 0x7f0b010a
            public const int notification_media_cancel_action = 2131427594;
            
            // aapt resource value: 0x7f0b010b
            public const int notification_template_big_media = 2131427595;
            
            // aapt resource value: 0x7f0b010c
            public const int notification_template_big_media_custom = 2131427596;
            
            // aapt resource value: 0x7f0b010d
            public const int notification_template_big_media_narrow = 2131427597;
            
            // aapt resource value: 0x7f0b010e
            public const int notification_template_big_media_narrow_custom = 2131427598;
            
            // aapt resource value: 0x7f0b010f
            public const int notification_template_custom_big = 2131427599;
            
            // aapt resource value: 0x7f0b0110
            public const int notification_template_icon_group = 2131427600;
            
            // aapt resource value: 0x7f0b0111
            public const int notification_template_lines_media = 2131427601;
            
            // aapt resource value: 0x7f0b0112
            public const int notification_template_media = 2131427602;
            
            // aapt resource value: 0x7f0b0113
            public const int notification_template_media_custom = 2131427603;
            
            // aapt resource value: 0x7f0b0114
            public const int notification_template_part_chronometer = 2131427604;
            
            // aapt resource value: 0x7f0b0115
            public const int notification_template_part_time = 2131427605;
            
            // aapt resource value: 0x7f0b0116
            public const int NotificationDetailItem_Bool = 2131427606;
            
            // aapt resource value: 0x7f0b0117
            public const int NotificationDetailItem_CaptureImage = 2131427607;
            
            // aapt resource value: 0x7f0b0118
            public const int NotificationDetailItem_ContractTerms = 2131427608;
            
            // aapt resource value: 0x7f0b0119
            public const int NotificationDetailItem_List = 2131427609;
            
            // aapt resource value: 0x7f0b011a
            public const int NotificationDetailItem_SignaturePad = 2131427610;
            
            // aapt resource value: 0x7f0b011b
            public const int NotificationDetailItem_Text = 2131427611;
            
            // aapt resource value: 0x7f0b011c
            public const int NumberPickerLayout = 2131427612;
            
            // aapt resource value: 0x7f0b011d
            public const int Page_HostView = 2131427613;
            
            // aapt resource value: 0x7f0b011e
            public const int Page_InitializationView = 2131427614;
            
            // aapt resource value: 0x7f0b011f
            public const int Page_ListPickerView = 2131427615;
            
            // aapt resource value: 0x7f0b0120
            public const int Page_SimpleHostView = 2131427616;
            
            // aapt resource value: 0x7f0b0121
            public const int Page_SplashScreen = 2131427617;
            
            // aapt resource value: 0x7f0b0122
            public const int PageCommon_Titlebar = 2131427618;
            
            // aapt resource value: 0x7f0b0123
            public const int place_autocomplete_fragment = 2131427619;
            
            // aapt resource value: 0x7f0b0124
            public const int place_autocomplete_item_powered_by_google = 2131427620;
            
            // aapt resource value: 0x7f0b0125
            public const int place_autocomplete_item_prediction = 2131427621;
            
            // aapt resource value: 0x7f0b0126
            public const int place_autocomplete_progress = 2131427622;
            
            // aapt resource value: 0x7f0b0127
            public const int places_autocomplete_error_text = 2131427623;
            
            // aapt resource value: 0x7f0b0128
            public const int places_autocomplete_fragment = 2131427624;
            
            // aapt resource value: 0x7f0b0129
            public const int places_autocomplete_item_powered_by_google = 2131427625;
            
            // aapt resource value: 0x7f0b012a
            public const int places_autocomplete_item_prediction = 2131427626;
            
            // aapt resource value: 0x7f0b012b
            public const int places_autocomplete_main_fullscreen = 2131427627;
            
            // aapt resource value: 0x7f0b012c
            public const int places_autocomplete_main_overlay = 2131427628;
            
            // aapt resource value: 0x7f0b012d
            public const int places_autocomplete_progress = 2131427629;
            
            // aapt resource value: 0x7f0b012e
            public const int places_autocomplete_search_bar = 2131427630;
            
            // aapt resource value: 0x7f0b012f
            public const int PlanRouteProgressDialog = 2131427631;
            
            // aapt resource value: 0x7f0b0130
            public const int select_dialog_item_material = 2131427632;
            
            // aapt resource value: 0x7f0b0131
            public const int select_dialog_multichoice_material = 2131427633;
            
            // aapt resource value: 0x7f0b0132
            public const int select_dialog_singlechoice_material = 2131427634;
            
            // aapt resource value: 0x7f0b0133
            public const int Signature_DepositParcelProgressDialog = 2131427635;
            
            // aapt resource value: 0x7f0b0134
            public const int SpinnerDropDownItem_CaptureTypes = 2131427636;
            
            // aapt resource value: 0x7f0b0135
            public const int SpinnerDropDownItem_LanguageTemplate = 2131427637;
            
            // aapt resource value: 0x7f0b0136
            public const int SpinnerDropDownItem_PlanRouteServicesTypes = 2131427638;
            
            // aapt resource value: 0x7f0b0137
            public const int SpinnerDropDownItem_PointCornerDrowdownItem = 2131427639;
            
            // aapt resource value: 0x7f0b0138
            public const int SpinnerDropDownItem_PointCornerItemTemplate = 2131427640;
            
            // aapt resource value: 0x7f0b0139
            public const int SpinnerDropDownItem_ProviderTypes = 2131427641;
            
            // aapt resource value: 0x7f0b013a
            public const int SpinnerDropDownItem_ServicesOrderTemplate = 2131427642;
            
            // aapt resource value: 0x7f0b013b
            public const int SpinnerDropDownItem_SignerInfo = 2131427643;
            
            // aapt resource value: 0x7f0b013c
            public const int SpinnerDropDownItem_SignerTypes = 2131427644;
            
            // aapt resource value: 0x7f0b013d
            public const int SpinnerDropDownItem_TaskStateTemplate = 2131427645;
            
            // aapt resource value: 0x7f0b013e
            public const int SpinnerItem_CaptureTypes = 2131427646;
            
            // aapt resource value: 0x7f0b013f
            public const int SpinnerItem_ConfigurationList = 2131427647;
            
            // aapt resource value: 0x7f0b0140
            public const int SpinnerItem_ConfigurationListFrequentMenus = 2131427648;
            
            // aapt resource value: 0x7f0b0141
            public const int SpinnerItem_LanguageTemplate = 2131427649;
            
            // aapt resource value: 0x7f0b0142
            public const int SpinnerItem_ProviderTypes = 2131427650;
            
            // aapt resource value: 0x7f0b0143
            public const int SpinnerItem_ServerChannels = 2131427651;
            
            // aapt resource value: 0x7f0b0144
            public const int SpinnerItem_ServicesOrderTemplate = 2131427652;
            
            // aapt resource value: 0x7f0b0145
            public const int SpinnerItem_TaskStateTemplate = 2131427653;
            
            // aapt resource value: 0x7f0b0146
            public const int SpinnerWiError = 2131427654;
            
            // aapt resource value: 0x7f0b0147
            public const int support_simple_spinner_dropdown_item = 2131427655;
            
            // aapt resource value: 0x7f0b0148
            public const int ToolbarLayout = 2131427656;
            
            // aapt resource value: 0x7f0b0149
            public const int tree_list_item_wrapper = 2131427657;
            
            // aapt resource value: 0x7f0b014a
            public const int ViewPagerItem_AcceptanceTermViewTemplate = 2131427658;
            
            // aapt resource value: 0x7f0b014b
            public const int ViewPagerItem_FileUploadTypeViewTemplate = 2131427659;
            
            // aapt resource value: 0x7f0b014c
            public const int ViewPagerItem_ImagePreviewViewTemplate = 2131427660;
            
            // aapt resource value: 0x7f0b014d
            public const int ViewPagerItem_MainViewFilteredList = 2131427661;
            
            // aapt resource value: 0x7f0b014e
            public const int ViewPagerItem_MapPoints = 2131427662;
            
            // aapt resource value: 0x7f0b014f
            public const int ViewPagerItem_OperationDetailViewTemplate = 2131427663;
            
            // aapt resource value: 0x7f0b0150
            public const int ViewPagerItem_OperationTypeViewTemplate = 2131427664;
            
            // aapt resource value: 0x7f0b0151
            public const int ViewPagerItem_PhotoCapturedViewTemplate = 2131427665;
            
            // aapt resource value: 0x7f0b0152
            public const int ViewPagerItem_PhotoCaptureViewTemplate = 2131427666;
            
            // aapt resource value: 0x7f0b0153
            public const int ViewPagerItem_PlannedRouteMap = 2131427667;
            
            // aapt resource value: 0x7f0b0154
            public const int ViewPagerItem_RelaySubsetViewTemplate = 2131427668;
            
            // aapt resource value: 0x7f0b0155
            public const int ViewPagerItem_Routes = 2131427669;
            
            // aapt resource value: 0x7f0b0156
            public const int ViewPagerItem_SelfAssignTypeViewTemplate = 2131427670;
            
            // aapt resource value: 0x7f0b0157
            public const int ViewPagerItem_ServiceDetailViewTemplate = 2131427671;
            
            // aapt resource value: 0x7f0b0158
            public const int ViewPagerItem_SignatureTypeCitiboxViewTemplate = 2131427672;
            
            // aapt resource value: 0x7f0b0159
            public const int ViewPagerItem_SignatureTypeViewTemplate = 2131427673;
            
            // aapt resource value: 0x7f0b015a
            public const int ViewPagerItem_SolveDirectionsMapPoints = 2131427674;
            
            // aapt resource value: 0x7f0b015b
            public const int ViewPagerItem_StatisticTypeViewTemplate = 2131427675;
            
            // aapt resource value: 0x7f0b015c
            public const int ViewPagerItem_TaskTypeViewTemplate = 2131427676;
            
            // aapt resource value: 0x7f0b015d
            public const int zxingscanneractivitylayout = 2131427677;
            
            // aapt resource value: 0x7f0b015e
            public const int zxingscannerfragmentlayout = 2131427678;
            
            static Layout() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Layout() {
            }
        }
        
        public partial class Menu {
            
            // aapt resource value: 0x7f0c0000
            public const int Menu_MainView = 2131492864;
            
            // aapt resource value: 0x7f0c0001
            public const int menu_place_picker = 2131492865;
            
            static Menu() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Menu() {
            }
        }
        
        public partial class Raw {
            
            // aapt resource value: 0x7f0d0000
            public const int AvisoAzul = 2131558400;
            
            // aapt resource value: 0x7f0d0001
            public const int AvisoEnvio = 2131558401;
            
            // aapt resource value: 0x7f0d0002
            public const int AvisoRojo = 2131558402;
            
            // aapt resource value: 0x7f0d0003
            public const int FourBeeps = 2131558403;
            
            // aapt resource value: 0x7f0d0004
            public const int Loudest = 2131558404;
            
            // aapt resource value: 0x7f0d0005
            public const int maps_night_style = 2131558405;
            
            // aapt resource value: 0x7f0d0006
            public const int OneBeep = 2131558406;
            
            // aapt resource value: 0x7f0d0007
            public const int places_keep = 2131558407;
            
            // aapt resource value: 0x7f0d0008
            public const int TwoBeeps = 2131558408;
            
            static Raw() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Raw() {
            }
        }
    }
}
#pragma warning restore 1591
