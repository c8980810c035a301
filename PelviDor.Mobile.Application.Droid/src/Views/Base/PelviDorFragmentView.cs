/*
 * Base for hosted MvvmCross fragments that inflate a layout chosen from the class name and build
 * an options menu from the view model's contextual commands. The view model comes either from the
 * constructor or from a parent fragment implementing IFragmentHost, looked up by FragmentId on
 * create and again on resume. Menu items are rebuilt on each prepare pass, and each item id is
 * mapped to a command id so a selected item can be turned back into a command. A
 * NotificationUpdateSimpleMenuMessage invalidates the activity menu so the next rebuild picks up
 * changed commands.
 */
using Res = Android.Content.Res;
using System.Collections.Generic;
using System.Reflection;
using Android.App;
using Android.OS;
using Android.Views;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Presentation.Logic.Common;
using MvvmCross;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Localization;
using MvvmCross.Logging;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using JalvaNex.Libraries.Core.Messages.OneWay;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using JalvaNex.Libraries.Core.ViewModels.ContextualMenu;
using JalvaNex.Libraries.Droid.Support.V7.Views;
using JalvaNex.Libraries.Utilities.Extensions;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Application.Droid.Views.Base
{
    public abstract class PelviDorFragmentView<TViewModel> : AppCompatFragmentBase
         where TViewModel : PelviDorViewModel
    {
        private IMvxLanguageBinder _textSource;
        /// <summary>
        /// Resolved from the IoC container on first access and cached for later calls.
        /// </summary>
        protected IMvxLanguageBinder TextSource => this._textSource ?? (this._textSource = Mvx.IoCProvider.Resolve<IMvxLanguageBinder>());

        /// <summary>
        /// Hides the base member and yields null when the current view model is not a TViewModel.
        /// </summary>
        protected new TViewModel TypedViewModel => ViewModel as TViewModel;

        /// <summary>
        /// Maps each menu item id to the Id of its option. It is replaced on every rebuild, so ids
        /// from an earlier menu no longer resolve.
        /// </summary>
        private Dictionary<int, string> _contextOptionsMappings = new Dictionary<int, string>();

        /// <summary>
        /// Key passed to the parent host to select this fragment's view model.
        /// </summary>
        protected abstract int FragmentId { get; }

        public PelviDorFragmentView()        
        {
        }

        public PelviDorFragmentView(TViewModel viewModel)            
        {
            this.ViewModel = viewModel;
        }

        #region Lifecycle

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {            
            this.HasOptionsMenu = true;

            // The base call runs for its side effects only; its returned view is discarded in
            // favour of the bound layout below.
            base.OnCreateView(inflater, container, savedInstanceState);

            return this.GetAndSetContentView();
        }
        
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);

            this.InitializeMenuItems(menu);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            // Runs before base.OnCreate, so the base sees a view model already assigned whenever
            // the parent host can supply one.
            this.EnsureSetupInitialized();

            this.HasOptionsMenu = true;

            this.EnsureViewModelIsLoaded();

            base.OnCreate(savedInstanceState);
        }

        public override void OnResume()
        {
            base.OnResume();

            // Checked again on resume, so a fragment that still has no view model gets another
            // chance at its parent host.
            this.EnsureViewModelIsLoaded();
        }

        /// <summary>
        /// Loads the viewmodel from the parent fragment host when it is not set yet
        /// </summary>
        /// <param name="forceReload">Force the reset of the viewmodel</param>
        public void EnsureViewModelIsLoaded(bool forceReload = false)
		{
			if (this.ViewModel == null || forceReload)
			{
                // Without an IFragmentHost parent nothing changes, so even a forced reload keeps
                // the current view model.
                if (this.ParentFragment is IFragmentHost fragment)
				{
					this.ViewModel = fragment.GetFragmentViewModel(FragmentId);
				}
			}
		}

        #endregion

        #region Events

        protected override void SubscribeMessageEvents() 
        {
            base.SubscribeMessageEvents();

            this.SubscribeEvent<NotificationUpdateSimpleMenuMessage>(OnNotificationUpdateMenuMessageAsync);
        }

        #endregion

        protected virtual View GetAndSetContentView()
        {
            // For example, a class named RoutesSearchFragment looks up the Fragment_RoutesSearch
            // field of Resource.Layout.
            string layoutName = $"Fragment_{this.GetType().Name.Replace("Fragment", string.Empty)}";
                    FieldInfo layoutId = typeof(Resource.Layout).GetField(layoutName);
            if (layoutId == null)
            {
                throw new Res.Resources.NotFoundException(layoutName);
            }

            var id = layoutId.GetRawConstantValue() as int?;
            if (!id.HasValue)
            {
                throw new System.NullReferenceException(string.Format("Id for resource '{0}' not found", layoutName));
            }

            var res = this.BindingInflate(id.Value, null);

            return res;
        }

        protected void Trace(string message, string traceTag)
        {
            // Only the message is logged, through a delegate the logger evaluates at trace level;
            // traceTag is not passed on.
            PelviDorDroidLog.Instance.Log(MvvmCross.Logging.MvxLogLevel.Trace, () => message, null);
        }

        private Task OnNotificationUpdateMenuMessageAsync(NotificationUpdateSimpleMenuMessage arg)
        {
            if (this.Activity != null)
            {
                // Invalidating makes Android call OnPrepareOptionsMenu again, which rebuilds the
                // items from the current commands.
                this.Activity.InvalidateOptionsMenu();
            }

            return Task.FromResult(true);
        }

        protected virtual void InitializeMenuItems(IMenu menu)
        {
            this.UpdateVariableMenuOptions(menu);
        }

        /// <summary>
        /// Update context menu options
        /// </summary>
        /// <param name="menu"></param>
        protected virtual void UpdateVariableMenuOptions(IMenu menu)
        {
            // Without a view model, the menu keeps whatever items it already has.
            if (this.TypedViewModel == null
                || menu == null)
            {
                return;
            }
            
            menu.Clear();

            _contextOptionsMappings = new Dictionary<int, string>();

            // The view model is read as a ContextualMenuViewModel to reach its commands; numbering
            // starts at item id 0 and group 0.
            AddContextOptions(menu, (this.TypedViewModel as ContextualMenuViewModel).AvailableContextCommands, this._contextOptionsMappings, 0, 0);            
        }
        
        /// <summary>
        /// Adds the available options to the received menu
        /// </summary>
        /// <param name="menu">Menu where the new elements will be added</param>
        /// <param name="contextCommands">Elements to be added</param>
        /// <param name="mappings">Save the mapping between the options and the IDs to lock</param>
        /// <param name="startingMenuId">Starting Menu ID</param>
        /// <param name="startingGroupId">Starting group ID</param>
        private void AddContextOptions(IMenu menu, IList<IOption> contextCommands, IDictionary<int, string> mappings, int startingMenuId, int startingGroupId)
        {
            if (contextCommands == null)
            {
                return;
            }

            // Holds the next item id, starting at startingMenuId and advanced only for active
            // options. For three options whose second is inactive, the items get ids 0 and 1, and
            // mappings becomes {0: first Id, 1: third Id}.
            var groupId = startingMenuId;

            // The foreach casts each IOption to OptionExtended, so every entry must be of that
            // type or the loop throws InvalidCastException.
            foreach (OptionExtended o in contextCommands)
            {
                if (o.IsActive)
                {
                    if (o.VisibleIfPossible)
                    {
                        // Options marked visible go into startingGroupId and may appear as toolbar
                        // actions with a drawable icon.
                        menu.Add(startingGroupId, groupId, 1, o.Text)
                            .SetShowAsActionFlags(ShowAsAction.IfRoom)
                            .SetIcon(GetContextOptionResourceId(o.ImageId))
                            .SetEnabled(o.IsEnabled);
                    }
                    else
                    {
                        // The rest go into the next group and always stay in the overflow menu;
                        // with the default start of 0, that is group 1.
                        menu.Add(startingGroupId + 1, groupId, 1, o.Text)
                            .SetShowAsActionFlags(ShowAsAction.Never)
                            .SetEnabled(o.IsEnabled);
                    }

                    mappings.Add(groupId, o.Id);

                    groupId++;
                }
            }
        }

        public override void OnPrepareOptionsMenu(IMenu menu)
        {
            if (menu == null)
            {
                return;
            }

            // Group 1 holds the previous pass's overflow items when numbering starts at 0.
            // UpdateVariableMenuOptions then clears and refills the menu when a view model is
            // present.
            menu.RemoveGroup(1);
            this.UpdateVariableMenuOptions(menu);

            base.OnPrepareOptionsMenu(menu);
        }

        public override bool OnContextItemSelected(IMenuItem item)
        {
            return base.OnContextItemSelected(item);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Home runs the view model's HomeCommand; any other id is handled only if it appears
            // in the current mapping.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                this.TypedViewModel.HomeCommand.Execute(null);
            }
            else if (!_contextOptionsMappings.IsNullOrEmpty())
            {
                if (_contextOptionsMappings.ContainsKey(item.ItemId))
                {
                    this.ExecuteContextOptionCommand(item, (this.TypedViewModel as ContextualMenuViewModel).AvailableContextCommands, _contextOptionsMappings);
                }
            }

            // Returns true for every item, so the selection counts as handled even when no command
            // matched.
            return true;
        }

        private void ExecuteContextOptionCommand(IMenuItem menuItem, IList<IOption> contextOptions, IDictionary<int, string> mappings)
        {
            string contextCommandId = mappings[menuItem.ItemId];

            // The option is looked up again by Id in the current command list, and it runs only if
            // ProcessOptionCommand accepts that Id.
            var contextOption = contextOptions.SafeFirstOrDefault(o => o.Id == contextCommandId);

            if (contextOption != null 
                && (this.TypedViewModel as ContextualMenuViewModel).ProcessOptionCommand.CanExecute(contextOption.Id))
            {
                (this.TypedViewModel as ContextualMenuViewModel).ProcessOptionCommand.Execute(contextOption.Id);
            }
        }

        protected virtual int GetContextOptionResourceId(string imageId)
        {
            // Returns 0 without an activity; Android's GetIdentifier also returns 0 when no
            // drawable has that name.
            return this.Activity != null ? this.Resources.GetIdentifier(imageId, "drawable", this.Activity.ApplicationContext.PackageName) : 0;
        }
    }
}
