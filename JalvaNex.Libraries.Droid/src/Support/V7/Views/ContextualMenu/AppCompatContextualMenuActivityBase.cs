// JalvaNex.Libraries.Droid, written for this project from its callers: the base of the activities
// whose options menu shows their view model's context options, with an optional navigation drawer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using JalvaNex.Libraries.Core.Messages.OneWay;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using JalvaNex.Libraries.Core.ViewModels.ContextualMenu;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.ViewModels;

namespace JalvaNex.Libraries.Droid.Support.V7.Views.ContextualMenu
{
    public abstract class AppCompatContextualMenuActivityBase<TViewModel> : AppCompatActivityBase<TViewModel>
        where TViewModel : class, IMvxViewModel
    {
        /// <summary>Menu item id to the view model and option id of the menu shown.</summary>
        private readonly Dictionary<int, (ContextualMenuViewModel ViewModel, string OptionId)> _menuOptions = new Dictionary<int, (ContextualMenuViewModel, string)>();
        private MvxActionBarDrawerToggle _drawerToggle;

        protected AppCompatContextualMenuActivityBase()
        {
        }

        protected AppCompatContextualMenuActivityBase(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>The layout with the drawer, the toolbar and the content frame the page goes into (0: the page alone).</summary>
        public virtual int DrawerBaseLayoutResourceId => 0;

        protected ContextualMenuViewModel ContextualMenuViewModel => ViewModel as ContextualMenuViewModel;

        /// <summary>
        /// The view models whose options the menu shows: the activity's own, and the hosted screen's
        /// when that screen hands its menu on to the host.
        /// </summary>
        protected virtual IEnumerable<ContextualMenuViewModel> MenuViewModels
        {
            get
            {
                if (ContextualMenuViewModel != null)
                {
                    yield return ContextualMenuViewModel;
                }
            }
        }

        #region Layout

        protected override void GetAndSetBaseView()
        {
            if (DrawerBaseLayoutResourceId == 0)
            {
                base.GetAndSetBaseView();
                InitializeDrawerToggle();
                return;
            }

            var baseView = this.BindingInflate(DrawerBaseLayoutResourceId, null);
            var contentId = Resources.GetIdentifier("content_frame", "id", PackageName);
            var content = contentId == 0 ? null : baseView.FindViewById<ViewGroup>(contentId);
            var pageId = GetBasePageNameResourceId();
            if (content != null && pageId != 0)
            {
                this.BindingInflate(pageId, content, true);
            }

            SetContentView(baseView);
            InitializeBaseToolbar();
            InitializeDrawerToggle();
        }

        /// <summary>The home button of the toolbar opens and closes the layout's drawer, when it has one.</summary>
        private void InitializeDrawerToggle()
        {
            var drawerId = Resources.GetIdentifier("drawer_layout", "id", PackageName);
            var drawer = drawerId == 0 ? null : FindViewById<DrawerLayout>(drawerId);
            if (drawer != null && Toolbar != null)
            {
                _drawerToggle = GetActionBarDrawerToggle(drawer, Toolbar);
                drawer.AddDrawerListener(_drawerToggle);
                SupportActionBar?.SetDisplayHomeAsUpEnabled(true);
                SupportActionBar?.SetHomeButtonEnabled(true);
                _drawerToggle.SyncState();
            }
        }

        protected virtual MvxActionBarDrawerToggle GetActionBarDrawerToggle(DrawerLayout drawer, Android.Support.V7.Widget.Toolbar toolbar)
        {
            return new MvxActionBarDrawerToggle(this, drawer, toolbar, 0, 0);
        }

        #endregion

        #region Menu

        protected override void SubscribeMessageEvents()
        {
            base.SubscribeMessageEvents();
            SubscribeEvent<NotificationUpdateSimpleMenuMessage>(OnUpdateMenuAsync);
        }

        private Task OnUpdateMenuAsync(NotificationUpdateSimpleMenuMessage message)
        {
            RunOnUiThread(InvalidateOptionsMenu);
            return Task.CompletedTask;
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            BuildMenu(menu);
            return true;
        }

        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            menu.Clear();
            BuildMenu(menu);
            return base.OnPrepareOptionsMenu(menu);
        }

        private void BuildMenu(IMenu menu)
        {
            // The menu may be built again from any thread that tells the activity to.
            lock (_menuOptions)
            {
                BuildMenuItems(menu);
            }
        }

        private void BuildMenuItems(IMenu menu)
        {
            _menuOptions.Clear();
            foreach (var viewModel in MenuViewModels)
            {
                // The menu shows the options as they are now (what they depend on may have changed
                // since they were last updated).
                viewModel.UpdateAvailableContextCommands();
                var options = viewModel.AvailableContextCommands;
                if (options == null)
                {
                    continue;
                }

                foreach (var option in options.Where(o => o.IsActive))
                {
                    var menuItemId = GetContextOptionId(option);
                    while (_menuOptions.ContainsKey(menuItemId) && _menuOptions[menuItemId].OptionId != option.Id)
                    {
                        menuItemId += MenuOptionsMax;
                    }

                    if (_menuOptions.ContainsKey(menuItemId))
                    {
                        continue;
                    }

                    _menuOptions[menuItemId] = (viewModel, option.Id);
                    AddMenuItem(menu, menuItemId, option);
                }
            }
        }

        /// <summary>Adds the menu item of an option (its text, its icon, enabled as the option is).</summary>
        protected virtual void AddMenuItem(IMenu menu, int menuItemId, IOption option)
        {
            var item = menu.Add(0, menuItemId, 0, option.Text);
            item.SetEnabled(option.IsEnabled);
            var iconId = GetResourceIdFromImageId(option.ImageId);
            if (iconId != 0)
            {
                item.SetIcon(iconId);
            }

            item.SetShowAsAction(option.VisibleIfPossible ? ShowAsAction.IfRoom : ShowAsAction.Never);
        }

        /// <summary>The menu item id of an option (its position among its view model's options, from Menu.First).</summary>
        protected virtual int GetContextOptionId(IOption option)
        {
            var options = MenuViewModels.Select(v => v.AvailableContextCommands).FirstOrDefault(o => o != null && o.Contains(option));
            var index = options == null ? -1 : options.IndexOf(option);
            return MenuFirst + Math.Max(index, 0);
        }

        private const int MenuFirst = 1;

        /// <summary>Ids of two view models' options that would be the same are kept apart by this much.</summary>
        private const int MenuOptionsMax = 100000;

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (_drawerToggle != null && item.ItemId == Android.Resource.Id.Home && _drawerToggle.OnOptionsItemSelected(item))
            {
                return true;
            }

            (ContextualMenuViewModel ViewModel, string OptionId) option;
            bool found;
            lock (_menuOptions)
            {
                found = _menuOptions.TryGetValue(item.ItemId, out option);
            }

            if (found)
            {
                var command = option.ViewModel.ProcessOptionCommand;
                if (command != null && command.CanExecute(option.OptionId))
                {
                    command.Execute(option.OptionId);
                }

                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        #endregion
    }
}
