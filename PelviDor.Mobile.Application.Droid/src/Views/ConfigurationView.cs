/*
 * Shows the configuration screen as a back-stacked fragment in the simple host activity, and opens
 * its sub-screens as dialog fragments when the view model asks for them by message. The
 * frequent-menus and Bluetooth-devices messages each load their options into the shared view model
 * and then show a new dialog bound to it. A model-changed message reloads the expandable list. The
 * inflated root view is kept in a field so OnResume, OnDestroyView and the message handlers can
 * find child views later. Taps on the page title are counted on the view model while the view
 * exists.
 */
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Droid.Controls.Views;
using PelviDor.Mobile.Application.Droid.ViewModels;
using PelviDor.Mobile.Application.Droid.Views.Base;
using PelviDor.Mobile.Application.Droid.Views.Configuration;
using PelviDor.Mobile.Application.ViewModels;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using System;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Application.Droid.Views
{
    /// <summary>
    /// Presented in the activity hosting SimpleHostViewModel and added to the back stack.
    /// </summary>
    [MvxFragmentPresentation(
          typeof(SimpleHostViewModel),
          addToBackStack: true)]
    [Register("pelvidor.mobile.application.droid.views.ConfigurationView")]
    public class ConfigurationView : PelviDorHostedFragmentView<ConfigurationViewModel>
    {
        #region Fields

        ConfigurationFrequentMenusFragment _configurationFrequentMenusFragment;
        ConfigurationBluetoothDevicesFragment _configurationBluetoothDevicesFragment;
        /// <summary>
        /// Root view from OnCreateView, read by the later child-view lookups.
        /// </summary>
        View _view;
        #endregion

        #region Methods

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            _view = base.OnCreateView(inflater, container, savedInstanceState);

            return _view;
        }
         
        protected override void SubscribeMessageEvents()
        {
            base.SubscribeMessageEvents();
            SubscribeEvent<NotificationShowConfigurationFrequentMenusMessage>(OnNotificationShowConfigurationFrequentMenusMessage);
            SubscribeEvent<NotificationShowConfigurationBluetoothDevicesMessage>(OnNotificationShowConfigurationBluetoothDevicesMessage);
            SubscribeEvent<NotificationConfigurationModelChangedMessage>(OnNotificationConfigurationModelChangedMessage);
        }

        public override void OnResume()
        {
            base.OnResume();
            var test = _view.FindViewById<TextView>(Resource.Id.adgv_textview_pageTitle);
            if (test != null)
            {
                // Removing before adding keeps exactly one handler after repeated resumes, so each
                // tap adds one to CountClick rather than one per resume.
                test.Click -= PageTitle_Click;
                test.Click += PageTitle_Click;
            }
        }

        private void PageTitle_Click(object sender, EventArgs e)
        {
            TypedViewModel.CountClick++;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            var test = _view?.FindViewById<TextView>(Resource.Id.adgv_textview_pageTitle);
            if (test != null)
            {
                // Detaches the handler when the view goes away, so taps on the old title view no
                // longer reach this fragment.
                test.Click -= PageTitle_Click;
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The up button in the action bar closes the view model; base handling still runs
            // afterwards.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                this.TypedViewModel.CloseViewModel();
            }
            return base.OnOptionsItemSelected(item);
        }

        private Task OnNotificationShowConfigurationFrequentMenusMessage(NotificationShowConfigurationFrequentMenusMessage msg)
        {
            // Options are loaded before the dialog is created, so it is bound to a view model that
            // already holds them.
            this.TypedViewModel.LoadFrequentMenuOptions();
            _configurationFrequentMenusFragment = new ConfigurationFrequentMenusFragment(this.Context);
            _configurationFrequentMenusFragment.ViewModel = this.TypedViewModel;
            _configurationFrequentMenusFragment.Show(ChildFragmentManager, "FrequentMenus");
            return Task.FromResult(true);

        }

        private Task OnNotificationShowConfigurationBluetoothDevicesMessage(NotificationShowConfigurationBluetoothDevicesMessage msg)
        {
            this.TypedViewModel.LoadBluetoothDevicesOptions();
            _configurationBluetoothDevicesFragment = new ConfigurationBluetoothDevicesFragment(this.Context);
            _configurationBluetoothDevicesFragment.ViewModel = this.TypedViewModel;
            // Unlike the frequent-menus dialog, this one is shown through the activity's fragment
            // manager rather than this fragment's child manager.
            _configurationBluetoothDevicesFragment.Show(Activity.FragmentManager, "BluetoothDevices");
            return Task.FromResult(true);
        }

        private Task OnNotificationConfigurationModelChangedMessage(NotificationConfigurationModelChangedMessage msg)
        {
            ConfigurationsExpandableRecyclerView configurationsRecyclerView = _view?.FindViewById<ConfigurationsExpandableRecyclerView>(Resource.Id.configuration_recyclerView);
            // Nothing is reloaded when the view or the list is not there, for example before
            // OnCreateView.
            if(configurationsRecyclerView != null)
            {
                configurationsRecyclerView.ReloadList();
            }
            return Task.FromResult(true);
        }

        #endregion
    }
}
