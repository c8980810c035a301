/*
 * Base Android activity for the app's screens. It turns messenger notifications into dialogs,
 * toasts and navigation, and sends hardware scanner keys and trigger messages to the current view
 * model. It also manages a GPS-provider broadcast receiver, an optional bottom sheet, the
 * navigation drawer and the options menu. Order across the lifecycle matters: OnCreate builds the
 * receiver and filter, OnResume registers it and enables the scanners when the view model allows
 * barcode keys, and OnPause unregisters it and disables the scanners. When the view model is a
 * host, barcode keys, execution changes, back presses and menu options go to the hosted view model
 * or to the visible hosted fragment.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Telecom;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using FFImageLoading;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using JalvaNex.Libraries.Core.ViewModels;
using JalvaNex.Libraries.Core.ViewModels.ContextualMenu;
using JalvaNex.Libraries.Droid.Support.V7.Services.BarcodeOutputActivity;
using JalvaNex.Libraries.Droid.Support.V7.Views;
using JalvaNex.Libraries.Droid.Support.V7.Views.ContextualMenu;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Barcode.Messages.OneWay;
using JalvaNex.Plugins.Notification.Messages;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Question;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Result;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Droid.Controls.Utilities;
using PelviDor.Mobile.Application.Droid.Controls.Views;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Business.Logic.Notifications;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using MvvmCross;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using DialogCancelListenerEx = PelviDor.Mobile.Application.Droid.Controls.Utilities.DialogCancelListener;

namespace PelviDor.Mobile.Application.Droid.Views.Base
{
	/// <summary>
	/// Screens derive from this class and pick their view model type. The PelviDorViewModel
	/// constraint lets the base call commands such as GoToMainCommand and BarcodeTypeCommand
	/// directly.
	/// </summary>
	public abstract class PelviDorActivityView<TViewModel> : AppCompatContextualMenuActivityBase<TViewModel>, IFragmentActivityHost
		where TViewModel : PelviDorViewModel
	{
		/// <summary>
		/// Kept from GetActionBarDrawerToggle so OnDestroy can detach its opened/closed handlers
		/// and so the home button can be offered to it first.
		/// </summary>
		private MvxActionBarDrawerToggle _drawerToggle;		
		/// <summary>
		/// Starts false and changes only through UpdateToolbarAnimationOnFragmentChanged. The
		/// AnimateToolbar override reads it back.
		/// </summary>
		private bool _animateToolbar;

		#region GPS Check Control

		/// <summary>
		/// Created in OnCreate, then registered in OnResume and unregistered in OnPause, so it only
		/// listens while the screen is in front.
		/// </summary>
		private GPS.GPSCheckBroadcastReceiver _gpsCheckBroadcastReceiver;
		private IntentFilter _gpsCheckIntentfilter;
		/// <summary>
		/// Android broadcast action sent when location providers are switched on or off. The filter
		/// also requires the default category.
		/// </summary>
		protected const string GPSCheckIntentFilterActionName = "android.location.PROVIDERS_CHANGED";
		protected const string GPSCheckIntentFilterCategory = "android.intent.category.DEFAULT";
		/// <summary>
		/// Stops OnResume from registering the receiver a second time. OnPause resets it after
		/// unregistering.
		/// </summary>
		private bool isRegistered = false;        

		#endregion

		#region Fragment-In-Fragment Client Properties    
		/// <summary>
		/// When true, the activity supplies no options menu of its own and ignores item selections,
		/// leaving them to a child fragment.
		/// </summary>
		protected bool DelegateContextOptionsToChild { get; set; }
		#endregion

		#region BottomSheet fields

		private LinearLayout _bottomSheetLayout;
		/// <summary>
		/// Stays null until SetBottomSheetBehaviour has actually inflated a bottom sheet layout.
		/// </summary>
		private BottomSheetBehavior _bottomSheetBehavior;

		#endregion

		#region Barcode events keys definition
		/// <summary>
		/// Key meant to identify the type of barcode(Linear/Pdf417) read by the numerate
		/// </summary>
		protected Keycode BarcodeTypeKey => Keycode.F12;

		/// <summary>
		/// Keys meant to identify a barcode readed by the sleda/numerate
		/// </summary>
		protected List<Keycode> BarcodeReadKeys => new List<Keycode>()
		{
			Keycode.ButtonR1,
			Keycode.ButtonL1,
			Keycode.F11,
			Keycode.BrightnessDown,
			Keycode.BrightnessUp,
			Keycode.F9,
			Keycode.F10
        };
		#endregion

		#region CoordinatorLayout Toolbar Settings

		/// <summary>
		/// Returns the value last taken from a hosted fragment, not a fixed per-screen setting.
		/// </summary>
		protected override bool AnimateToolbar => _animateToolbar;

		public override bool SubscribeGenericMessages => true;

		public override bool SubscribeGenericQuestionMessages => true;

		public override bool SubscribeQuestionWithCustomAnswerMessages => true;

		public override bool SubscribeTerminateApplicationMessage => true;

		public override bool SubscribeBusyNotifications => true;

		/// <summary>
		/// Resolved from the IoC container on every access; it is not cached.
		/// </summary>
		protected ITextLanguageBinder TextSource => Mvx.IoCProvider.Resolve<ITextLanguageBinder>();

		protected new PelviDorViewModel MyViewModel => ViewModel;

		#endregion

		/// <summary>
		/// Calls base first, then adds the app-specific handlers. Subscriptions with two type
		/// arguments use handlers whose task carries a result object back.
		/// </summary>
		protected override void SubscribeMessageEvents()
		{
			base.SubscribeMessageEvents();

            SubscribeEvent<NotificationExecutionChangedMessage>(OnExecutionChanged);
			SubscribeEvent<NotificationCancelConfirmationMessage, NotificationResultWithParameters>(OnCancelConfirmationAsync);
			SubscribeEvent<NotificationUnableToSubmitMessage>(OnUnableToSubmitAsync);
			SubscribeEvent<NotificationQuestionWithCustomAnswerMessageEx, NotificationQuestionCustomAnswerResult>(OnNonBlockingQuestionAsync);
			SubscribeEvent<NotificationShowAdvanceOptionMessage>(OnNotificationShowAdvanceOptionMessage);
			SubscribeEvent<NotificationShowLocationSettingsMessage>(OnShowLocationSettingsAsync);
			SubscribeEvent<NotificationBarcodeTriggerPressedMessage>(OnBarcodeTriggerPressedAsync);
			SubscribeEvent<NotificationUpdateMessage, NotificationUpdateResultMessage>(OnUpdateAppAsync);
		}

		/// <summary>
		/// Opens the system location-source settings screen. A failure to start it is logged
		/// without waiting, and the handler still reports completion.
		/// </summary>
		private Task OnShowLocationSettingsAsync(NotificationShowLocationSettingsMessage obj)
		{
			try
			{
				Intent intent = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);
				StartActivity(intent);
			}
			catch (Exception e)
			{
				_ = LoggingManager.Instance.ErrorAsync(e);
			}

			return Task.FromResult(true);
		}

		protected override void OnCreate(Bundle bundle)
		{
			// The theme is set before base.OnCreate so it already applies to the views the base
			// inflates.
			SetTheme(Resource.Style.MyTheme);
			base.OnCreate(bundle);

			// If a receiver already exists with a live native handle, it and its filter are kept
			// rather than rebuilt.
			if (_gpsCheckBroadcastReceiver != null && _gpsCheckBroadcastReceiver.Handle != IntPtr.Zero)
				return;

			_gpsCheckIntentfilter = new IntentFilter(GPSCheckIntentFilterActionName);
			_gpsCheckIntentfilter.AddCategory(GPSCheckIntentFilterCategory);
            _gpsCheckBroadcastReceiver = new GPS.GPSCheckBroadcastReceiver();
        }

		/// <summary>
		/// Shows a bottom sheet whose layout is found by name; for example, viewName "Orders" looks
		/// up the layout resource bottomsheet_orders. GetIdentifier returns 0 when nothing matches.
		/// An empty name or a missing layout empties and hides the container instead.
		/// </summary>
		public void SetBottomSheetBehaviour(string viewName)
		{
			_bottomSheetLayout = FindViewById<LinearLayout>(Resource.Id.bottomSheetLayout);
			if (!String.IsNullOrEmpty(viewName))	
			{
				int resID = Resources.GetIdentifier("bottomsheet_" + viewName.ToLower(), "layout", ApplicationContext.PackageName);
				if (resID > 0)
				{
					var drawer = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
					var displayMetrics = new DisplayMetrics();
					WindowManager.DefaultDisplay.GetMetrics(displayMetrics);
					// Multiplying before dividing keeps integer precision. For example, a
					// 1920-pixel-tall display gives 1920*40/100 = 768 pixels.
					var heightPixels = displayMetrics.HeightPixels * 40 / 100;
					// The height is forced only on layouts that have a drawer; otherwise the
					// container keeps its layout height.
					if (drawer != null)
					{
						_bottomSheetLayout.LayoutParameters.Height = heightPixels;
					}

					// BindingInflate binds the sheet content to this activity's binding context
					// and attaches it inside the container.
					this.BindingInflate(resID, _bottomSheetLayout, true);
					_bottomSheetBehavior = BottomSheetBehavior.From(_bottomSheetLayout);
					// When collapsed, the sheet shows 230 pixels. The same value is restored when
					// the sheet is cleared.
					_bottomSheetBehavior.PeekHeight = 230;
					_bottomSheetBehavior.SetBottomSheetCallback(new BottonSheetCallback());
					_bottomSheetLayout.Visibility = ViewStates.Visible;
					return;
				}
			}
			// Sino se ha enviado nombre de bottom view o no existe la vista, aseguramos que no se muestra el bottomSheet
			if (_bottomSheetLayout != null)
			{
				// Children are removed from the last index down, so each removal doesn't shift the
				// indices still to be visited.
				for(var i = _bottomSheetLayout.ChildCount - 1; i >= 0; i--)
				{
					if (_bottomSheetLayout.GetChildAt(i) != null)
					{
						_bottomSheetLayout.RemoveView(_bottomSheetLayout.GetChildAt(i));
					}
				}
				if (_bottomSheetBehavior != null)
				{
					_bottomSheetBehavior.PeekHeight = 230;
				}
				
				_bottomSheetLayout.Visibility = ViewStates.Gone;
			}
		}

		/// <summary>
		/// Empties the bottom sheet container. It is hidden only if SetBottomSheetBehaviour had set
		/// up a behavior earlier.
		/// </summary>
		public void RemoveBottomSheetBehaviour()
		{
			_bottomSheetLayout = FindViewById<LinearLayout>(Resource.Id.bottomSheetLayout);
			if (_bottomSheetLayout != null)
			{
				for (var i = _bottomSheetLayout.ChildCount - 1; i >= 0; i--)
				{
					if (_bottomSheetLayout.GetChildAt(i) != null)
					{
						_bottomSheetLayout.RemoveView(_bottomSheetLayout.GetChildAt(i));
					}
				}
				if (_bottomSheetBehavior != null)
				{
					_bottomSheetBehavior.PeekHeight = 230;
					_bottomSheetLayout.Visibility = ViewStates.Gone;
				}
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			// Detaches the handlers added in GetActionBarDrawerToggle so the toggle stops calling
			// into this activity.
			if (_drawerToggle != null)
			{
				_drawerToggle.DrawerOpened -= DrawerToggle_DrawerOpened;
				_drawerToggle.DrawerClosed -= DrawerToggle_DrawerClosed;
			}
		}

		protected override void OnResume()
		{
			base.OnResume();

			//Si tenemos el menu de opciones expansible se activa el fixsize para que no se comporte como un ListView
			var optionsListView = FindViewById<MenuOptionsExpandableRecyclerView>(Resource.Id.optionsExpandableRecyclerView);
			if (optionsListView != null)
			{
				optionsListView.HasFixedSize = false;
				optionsListView.NestedScrollingEnabled = false;
				optionsListView.SetLayoutManager(new Controls.Utilities.WrappingLinearLayoutManager(this));
			}

			//Ponemos a escuchar el estado del GPS
			if (!isRegistered)
			{
				RegisterReceiver(_gpsCheckBroadcastReceiver, _gpsCheckIntentfilter);
				isRegistered = true;
			}

			//Los lectores que selecciona la configuración leen mientras la pantalla que toma códigos está delante
			if (MyViewModel != null && MyViewModel.AllowBarcodeReadKeys)
			{
				// The change is queued on ScannersSwitch rather than awaited. Resume is not held
				// up, and the enable runs after any disable queued by an earlier pause.
				ScannersSwitch.Change(reader => reader.EnableAllScannersAsync());
			}
		}

		protected override void OnPause()
		{
			// Unregisters whenever a receiver exists, pairing with the registration in OnResume.
			if (_gpsCheckBroadcastReceiver != null)
			{
				UnregisterReceiver(_gpsCheckBroadcastReceiver);
				isRegistered = false;
			}

			// Disables the scanners on every pause, even on screens that never enabled them. The
			// change is queued behind any pending one.
			ScannersSwitch.Change(reader => reader.DisableAllScannersAsync());

			base.OnPause();
		}

		protected override MvxActionBarDrawerToggle GetActionBarDrawerToggle(DrawerLayout drawer, Android.Support.V7.Widget.Toolbar toolbar)
		{
			MvxActionBarDrawerToggle result = base.GetActionBarDrawerToggle(drawer, toolbar);

			// Stores the toggle the base creates so its events can be hooked here and unhooked in
			// OnDestroy.
			_drawerToggle = result;

			//Agregamos eventos que sabran cuando se ha abierto o cerrado el menu de opciones y habilitaran el botón de home del toolbar como cerrar
			_drawerToggle.DrawerOpened += DrawerToggle_DrawerOpened;
			_drawerToggle.DrawerClosed += DrawerToggle_DrawerClosed;

			return result;
		}

		protected virtual int GetContentFrameResourceId()
		{
			return GetPageNameResourceId();
		}

		private int GetPageNameResourceId()
		{
			// Looks up a constant on the generated Resource.Layout class by naming convention; for
			// example, a screen class OrdersView needs a layout named Page_OrdersView.
			string resourceName = "Page_" + GetType().Name;
			FieldInfo rCnt = typeof(Resource.Layout).GetField(resourceName);
			// A missing field throws NotFoundException. A field whose constant is not an int
			// throws NullReferenceException.
			if (rCnt == null) throw new Android.Content.Res.Resources.NotFoundException(resourceName);

			var value = rCnt.GetRawConstantValue() as int?;
			if (!value.HasValue)
			{
				throw new NullReferenceException(string.Format("Id for resource '{0}' not found", resourceName));
			}

			return value.Value;
		}

		protected override FieldInfo GetPageViewFieldInfo(string pageName)
		{
			// Returns null when Resource.Layout has no field with that name.
			return typeof(Resource.Layout).GetField(pageName);
		}

		public void UpdateToolbarAnimationOnFragmentChanged(PelviDorHostedFragmentView hostedFragmentView)
		{
			// Acts only when the fragment's preference differs, so repeated fragment changes don't
			// rerun the toolbar animation setup.
			if (hostedFragmentView != null && hostedFragmentView.AnimateToolbar != AnimateToolbar)
			{
				_animateToolbar = hostedFragmentView.AnimateToolbar;
				SetToolbarAnimation(_animateToolbar);
			}
		}

		public ManagerScreenHelper ManagerScreen = ManagerScreenHelper.Instance;

		public void ShowFloatingActionButton()
		{
			// The flag is set even when no button exists yet, so it records the wanted state.
			FloatingButtonVisible = true;
			if (FloatingButton != null)
			{
				ManagerScreen.ShowShowControlAnimation(FloatingButton);
			}
		}

		public BindableFloatingActionButton FloatingButton;
		public void HideFloatingActionButton()
		{
			FloatingButtonVisible = false;
			if (FloatingButton != null)
			{
				// Passes the button height plus 15 as the hide distance; for example, a 56-pixel
				// button gives 71.
				ManagerScreen.HideControlAnimation(FloatingButton, FloatingButton.Height + 15);
			}			
		}

		/// <summary>
		/// Acts only when the host's hosted view model implements IExecutionViewModel; otherwise it
		/// returns an already completed task. In that case, the returned task covers the info
		/// message and the navigation after it, so the caller waits for both.
		/// </summary>
		protected virtual Task OnExecutionChanged(NotificationExecutionChangedMessage obj)
		{
            Task result = Task.FromResult(true);
			if (((TypedViewModel as HostViewModel)?.HostedViewModel is IExecutionViewModel viewModel))
			{
				return Task.Run(async () =>
				{
					try
					{
						if (obj != null)
						{
							// PaymentCanceled picks the text key. The message box is awaited
							// before acting, so the user sees it before any navigation.
							string message = obj.PaymentCanceled ?
								MyViewModel.TextSource.GetText("Message_Info_ExecutionChangedPaymentCanceled") :
								MyViewModel.TextSource.GetText("Message_Info_ExecutionChanged");
							await ShowMessageBoxAsync(message, NotificationSeverityEnum.Info);

							switch (obj.Action)
							{
								case ExecutionChangedActionEnum.GotoMain:
									{
										MyViewModel.GoToMainCommand.Execute(null);
										break;
									}
								case ExecutionChangedActionEnum.ReloadServices:
									{
										// Reloading passes the remaining service IDs and pick type
										// on to the view model.
										MyViewModel.ForceServicesDetailsNavigation(obj.RemainingServicesIds, obj.PickType);
										break;
									}
								case ExecutionChangedActionEnum.None:
								default:
									break;
							}
						}
					}
					catch (Exception e)
					{
						// Errors are logged inside the task so they don't fault it.
						await LoggingManager.Instance.ErrorAsync(e);
					}
				});
			}
            return result;
        }

		/// <summary>
		/// Asks a Yes/No question, falling back to the standard lose-changes text when the message
		/// is empty. The request's Parameters go back unchanged alongside the answer.
		/// </summary>
		protected virtual async Task<NotificationResultWithParameters> OnCancelConfirmationAsync(NotificationCancelConfirmationMessage arg)
		{
			string message;

			if (arg.Message.IsNullOrEmpty())
			{
				message = MyViewModel.TextSource.GetText("Message_Question_ConfirmLooseChanges");
			}
			else
			{
				message = arg.Message;
			}

			bool answer = await ShowGenericQuestionDialogAsync(
				MyViewModel.TextSource.GetText("Label_Dialog_Title_Warning"),
				message,
				MyViewModel.TextSource.GetText("Label_Button_Yes"),
				MyViewModel.TextSource.GetText("Label_Button_No"));

			return new NotificationResultWithParameters(answer ? NotificationTwoWayAnswersEnum.Yes : NotificationTwoWayAnswersEnum.No, arg.Parameters);
		}

		protected virtual Task OnCancelAsync(NotificationCancelMessage msg)
		{
			// Navigates to the main screen only when the message asks for it.
			if (msg.GotoMain)
			{
				MyViewModel.GoToMainCommand.Execute(null);
			}
			return Task.FromResult(true);
		}

		/// <summary>
		/// The screen on top handles the back key first; what it leaves goes on as usual.
		/// </summary>
		public override void OnBackPressed()
		{
			// Only the last visible fragment is asked, and only if it is a hosted fragment. When
			// PerformBackPressed returns true, the default back handling is skipped.
			if (SupportFragmentManager.Fragments.LastOrDefault(f => f.IsVisible) is PelviDorHostedFragmentView hostedFragmentView
				&& hostedFragmentView.PerformBackPressed())
			{
				return;
			}

			base.OnBackPressed();
		}

		protected virtual Task OnUnableToSubmitAsync(NotificationUnableToSubmitMessage obj)
		{
			// Shows the text as a long toast. A null message or empty text shows nothing.
			if (obj != null && !obj.Message.IsNullOrEmpty())
			{
				Toast.MakeText(this, obj.Message, ToastLength.Long).Show();
			}

			return Task.FromResult(true);
		}

		private Task OnNotificationShowAdvanceOptionMessage(NotificationShowAdvanceOptionMessage msg)
		{
			// Expands the app bar with animation if the layout has one, then shows the floating
			// button.
			var appBarLayout = FindViewById<AppBarLayout>(Resource.Id.appBarLayout);
			appBarLayout?.SetExpanded(true, true);
			ShowFloatingActionButton();
			return Task.FromResult(true);
		}

		private async Task<NotificationQuestionCustomAnswerResult> OnNonBlockingQuestionAsync(
			NotificationQuestionWithCustomAnswerMessageEx message)
		{
            // The dialog blocks its caller, so it runs on a thread-pool thread, which passes the
            // background-thread check, and is awaited.
            int result = await Task.Run(() =>
            {
                return ShowBlockingSimpleSelectionDialogEx(message.Question, message.PossibleAnswers);
            });			

			// An index outside the answer list, such as -1 on cancel, gives a null answer with the
			// raw index. For example, with answers A, B, C, an index of 1 returns B and 1.
			if (result < 0 || result >= message.PossibleAnswers.SafeCount())
			{
				return new NotificationQuestionCustomAnswerResult(null, result);
			}
			else
			{
				return new NotificationQuestionCustomAnswerResult(message.PossibleAnswers[result], result);
			}
		}

		public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
		{
			// RepeatCount 0 makes a held key start only one read. Repeat events fall through to
			// base handling.
			if (BarcodeReadKeys.Contains(keyCode) && e.RepeatCount == 0)
			{
				OnBarcodeKeyPressed();
				return true;
			}

			return base.OnKeyDown(keyCode, e);
		}

		public override bool OnKeyUp(Keycode keyCode, KeyEvent e)
		{
			// The type key acts only on release. Since F12 is not in BarcodeReadKeys, it never
			// starts a read.
			if (keyCode == BarcodeTypeKey)
			{
				OnBarcodeTypeChangeKeyPressed();
				return true;
			}

			if (BarcodeReadKeys.Contains(keyCode))
			{
				// Releasing a read key reports keyDown false, so a press and release call the view
				// model with true and then false.
				OnBarcodeKeyPressed(false);
				return true;
			}

			return base.OnKeyUp(keyCode, e);
		}

		protected virtual void OnBarcodeKeyPressed(bool keyDown = true)
		{
            PelviDorViewModel currentViewModel = MyViewModel;
            // A host forwards to its hosted view model; any other view model gets the call itself.
            if (MyViewModel is HostViewModel)
            {
                currentViewModel = ((HostViewModel)MyViewModel).HostedViewModel;
            }
            currentViewModel.OnBarcodeKeyPressed(keyDown);
        }
        
        private Task OnBarcodeTriggerPressedAsync(NotificationBarcodeTriggerPressedMessage arg)
        {
			// A trigger message is handled like a key press or release, depending on Pressed.
			OnBarcodeKeyPressed(arg.Pressed);
			return Task.FromResult(true);
		}

		private async Task<NotificationUpdateResultMessage> OnUpdateAppAsync(NotificationUpdateMessage arg)
		{
			return await this.OnUpdateApp(TextSource, arg);
		}

		protected virtual void OnBarcodeTypeChangeKeyPressed()
		{
			MyViewModel.BarcodeTypeCommand.Execute(null);
		}

		private void TraceTime(Stopwatch sw, string nameOfTimer, string traceTag)
		{
			// Stops the stopwatch before reading it and prefixes a non-empty tag. For example, 120
			// ms under the name Load logs "Load: 120".
			sw.Stop();

			if (!string.IsNullOrEmpty(traceTag))
			{
				traceTag = "[tracetime] " + traceTag;
			}

			this.Trace($"{nameOfTimer}: {sw.ElapsedMilliseconds}", traceTag);
		}

		protected void Trace(string message, string traceTag)
		{
			// Writes at Trace level, passing the message through a lambda.
			PelviDorDroidLog
				.Instance
				.Log(
				MvvmCross.Logging.MvxLogLevel.Trace,
				() => message
				);
		}

		/// <summary>
		/// Records whether the floating button should show. Show/HideFloatingActionButton set it
		/// whether or not the button exists.
		/// </summary>
		public bool FloatingButtonVisible = true;

		private void DrawerToggle_DrawerOpened(object sender, ActionBarDrawerEventArgs e)
		{
			OnDrawerOpen();
		}

		protected virtual void OnDrawerOpen()
		{
			// The menu-shown notice is not awaited, so opening the drawer isn't held up. The
			// toolbar shows the user info while the menu is open.
			_ = MyViewModel.OnMenuShownAsync();

			if (Toolbar != null)
			{
				Toolbar.Title = MyViewModel.UserInfo;
			}

			if (Toolbar != null)
			{
				// Hides the soft keyboard so it doesn't stay over the opened menu.
				InputMethodManager imm = (InputMethodManager)GetSystemService(InputMethodService);
				imm.HideSoftInputFromWindow(Toolbar.WindowToken, HideSoftInputFlags.None);
			}
		}

		private void DrawerToggle_DrawerClosed(object sender, ActionBarDrawerEventArgs e)
		{
			OnDrawerClose();
		}

		protected virtual void OnDrawerClose()
		{
			// Clearing the title undoes what OnDrawerOpen set.
			_ = MyViewModel.OnMenuHiddenAsync();

			if (Toolbar != null)
			{
				Toolbar.Title = "";
			}
		}

		#region Driver's main menu

		/// <summary>
		/// The menu shows the host's options and, when the hosted screen hands its menu on, the
		/// hosted view model's.
		/// </summary>
		protected override IEnumerable<ContextualMenuViewModel> MenuViewModels
		{
			get
			{
				// Base menus come first, so the hosted view model's options, when added, follow
				// them.
				foreach (var viewModel in base.MenuViewModels)
				{
					yield return viewModel;
				}

				// Added only when the host has a hosted view model and the last visible fragment
				// is a hosted fragment that sets HandsMenuToHost.
				if (MyViewModel is HostViewModel host && host.HostedViewModel != null
					&& SupportFragmentManager.Fragments.LastOrDefault(f => f.IsVisible) is PelviDorHostedFragmentView hosted && hosted.HandsMenuToHost)
				{
					yield return host.HostedViewModel;
				}
			}
		}

		/// <summary>
		/// The drawer closes when its view model hides the menu (an option of it was run).
		/// </summary>
		protected override void OnViewModelSet()
		{
			base.OnViewModelSet();

			if (MyViewModel != null)
			{
				MyViewModel.PropertyChanged += (sender, e) =>
				{
					// Reacts only to IsMenuOptionsVisible turning false. The drawer call is posted
					// to the UI thread because the property change may be raised on another
					// thread.
					if (e.PropertyName == nameof(MyViewModel.IsMenuOptionsVisible) && !MyViewModel.IsMenuOptionsVisible)
					{
						RunOnUiThread(() => FindViewById<DrawerLayout>(Resource.Id.drawer_layout)?.CloseDrawers());
					}
				};
			}
		}

		#endregion

		protected virtual int ShowBlockingSimpleSelectionDialogEx(string title, IList<string> options, int indexIfCancel = -1)
		{
			// Must run off the UI thread: this method waits on an event that the UI-thread dialog
			// sets, so waiting on the UI thread would keep the dialog from ever showing.
			if (!Thread.CurrentThread.IsBackground)
			{
				throw new UnauthorizedAccessException(
					"Method ShowSimpleSelectionDialogSync has to run in a background thread.");
			}

			// Refuses to show a dialog on an activity that is finishing.
			if (IsFinishing)
			{
				throw new UnauthorizedAccessException(
					"Method ShowSimpleSelectionDialogSync is being called in a view that is finishing (probably as allready been destroyed).");
			}

			AutoResetEvent resetEvent = new AutoResetEvent(false);
			// Keeps indexIfCancel unless an item is tapped, so a dismissal returns -1 by default.
			int selectedIndex = indexIfCancel;

			AlertDialog.Builder bss = CreateSimpleSelectionDialog(title);
            // Overrides the non-cancelable setting from CreateSimpleSelectionDialog, so back or an
            // outside tap can dismiss this dialog. Its cancel listener gets the same reset event.
            bss.SetCancelable(true);

            if (bss != null)
            {
                bss.SetItems(options.ToArray(), (sender, args) =>
                {
                    // Which is the zero-based position of the tapped item in options.
                    selectedIndex = args.Which;
                    resetEvent.Set();
                });

                bss.SetOnCancelListener(new DialogCancelListenerEx(resetEvent));

                RunOnUiThread(() =>
                {
                    // Show must run on the UI thread. This thread waits below until a selection or
                    // a cancel sets the event.
                    bss.Show();
                });

                resetEvent.WaitOne();

                bss?.Dispose();
                bss = null;
            }

			return selectedIndex;
		}

		protected override AlertDialog.Builder CreateSimpleSelectionDialog(string title)
		{
			var builder = base.CreateSimpleSelectionDialog(title);
			// Dialogs built here can't be dismissed by back or an outside tap, so the user has to
			// answer them.
			builder.SetCancelable(false);
			return builder;
		}

		protected override AlertDialog.Builder CreateGenericQuestionDialog(string title, string message)
		{
			var builder = base.CreateGenericQuestionDialog(title, message);
			builder.SetCancelable(false);
			return builder;
		}

		protected override AlertDialog.Builder CreateMessageBox(string message, NotificationSeverityEnum severity)
		{
			var builder = base.CreateMessageBox(message, severity);
			builder.SetCancelable(false);
			return builder;
		}

		/// <summary>
		/// Relate context options with menu context resources.
		/// </summary>
		private Dictionary<int, string> _menuContextOptionsMappings = new Dictionary<int, string>();
		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			// Returning false means the activity shows no options menu while a child handles
			// context options.
			if (DelegateContextOptionsToChild)
			{
				return false;
			}
			else
			{
				return base.OnCreateOptionsMenu(menu);
			}
		}

		public override bool OnPrepareOptionsMenu(IMenu menu)
		{
			if (DelegateContextOptionsToChild)
			{
				return false;
			}
			else
			{
				return base.OnPrepareOptionsMenu(menu);
			}
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			if (DelegateContextOptionsToChild)
			{
				return false;
			}
			else
			{
				if (item.ItemId == Android.Resource.Id.Home)
				{
					// With a drawer, the home button opens and closes the driver's main menu.
					if (_drawerToggle != null && _drawerToggle.OnOptionsItemSelected(item))
					{
						return true;
					}

					//Acción que se ejecuta al pulsar el botón HOME de la activity
					MyViewModel.HomeCommand.Execute(null);
					return true;
				}
				return base.OnOptionsItemSelected(item);
			}			
		}

		protected override void AddMenuItem(IMenu menu, int menuItemId, IOption option)
		{
			base.AddMenuItem(menu, menuItemId, option);

			// Only OptionExtended items with VisibleIfPossible false change: they move to the
			// overflow menu. Other items keep the base placement.
			var convertedOption = option as OptionExtended;
			if (convertedOption != null)
			{
				var menuItem = menu.FindItem(menuItemId);
				if (!convertedOption.VisibleIfPossible)
				{
                    menuItem.SetShowAsAction(ShowAsAction.Never);
				}
			}
		}

		protected override int GetResourceIdFromImageId(string imageId)
		{
			// Null gives 0, the same value GetIdentifier returns for an unknown name, meaning no
			// image.
			if (imageId == null)
				return 0;

			return Resources.GetIdentifier(imageId, "drawable", ApplicationContext.PackageName);
		}

		protected override int GetContextOptionId(IOption option)
		{
			// An option whose Id names an id resource uses that resource ID; otherwise the base
			// picks one.
			var optionResourceId = Resources.GetIdentifier(option.Id, "id", this.PackageName);
			if (optionResourceId == 0)
			{
				return base.GetContextOptionId(option);
			}
			else
			{
				return optionResourceId;
			}
		}
	}
	/// <summary>
	/// Enables and disables the scanners one change after another, in the order the screens pause
	/// and resume; a change that fails is logged.
	/// </summary>
	internal static class ScannersSwitch
	{
		/// <summary>
		/// The lock guards only the swap of _last, so two changes queued at once are chained one
		/// after the other rather than onto the same predecessor.
		/// </summary>
		private static readonly object _lock = new object();
		private static Task _last = Task.CompletedTask;

		public static void Change(Func<JalvaNex.Plugins.Barcode.IBarcodeReader, Task> change)
		{
			lock (_lock)
			{
				// ContinueWith runs whatever the previous task's outcome. The async lambda makes
				// it return a task of a task, and Unwrap makes _last finish only when the change
				// itself finishes, so the next change waits for it.
				_last = _last.ContinueWith(async previous =>
				{
					try
					{
						// The reader is resolved when the change runs, not when it is queued.
						await change(Mvx.IoCProvider.Resolve<JalvaNex.Plugins.Barcode.IBarcodeReader>());
					}
					catch (Exception e)
					{
						// Logging the error keeps the chained task from faulting.
						await LoggingManager.Instance.ErrorAsync(e);
					}
				}).Unwrap();
			}
		}
	}
}
