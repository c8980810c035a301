/*
 * Resolves the view model type for an Android view type. A fixed set of fragment and host activity
 * types is answered with dedicated placeholder view model types before the MvvmCross name-based
 * lookup is consulted. A miss in that lookup is reported to App Center Analytics, but only while
 * analytics is enabled and only for views implementing IMvxFragmentView. The report runs as a task
 * that is not awaited, so resolution returns without waiting for it. Any exception raised inside
 * the report stays inside it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;
using PelviDor.Mobile.Application.Droid.ViewModels;
using PelviDor.Mobile.Application.Droid.Views.Configuration;
using PelviDor.Mobile.Application.Droid.Views.Main;
using PelviDor.Mobile.Application.Droid.Views.Maps;
using PelviDor.Mobile.Application.Droid.Views.OperationsHistory;
using PelviDor.Mobile.Application.Droid.Views.Photos;
using PelviDor.Mobile.Application.Droid.Views.Signature;
using JalvaNex.Libraries.Droid.Support.V4.Components.Adapters;
using JalvaNex.Libraries.Droid.Support.V7.Views;
using MvvmCross.Logging;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;

namespace PelviDor.Mobile.Application.Droid.Views.Base
{
    /// <summary>
    /// Replaces the default MvvmCross finder; the constructor only forwards both lookup services to
    /// the base class.
    /// </summary>
    public class ALVIVOViewModelTypeFinder : MvxViewModelViewTypeFinder
    {
        public ALVIVOViewModelTypeFinder(IMvxViewModelByNameLookup viewModelByNameLookup, IMvxNameMapping viewToViewModelNameMapping)
            : base(viewModelByNameLookup, viewToViewModelNameMapping)
        {
            
        }

        /// <summary>
        /// Each check compares types for exact equality, so a subclass of a listed view does not
        /// match here and falls through to the base lookup. For example, MapsSearchFragment yields
        /// MapsSearchFragmentNullViewModel without consulting the name mapping.
        /// </summary>
        public override Type FindTypeOrNull(Type candidateType)
        {
            if (candidateType == typeof(ViewPagerFragment))
            {
                return typeof(MvxNullViewModel);
            }

            if (candidateType == typeof(SatisfactionLevelFragment))
            {
                return typeof(SatisfactionLevelFragmentNullViewModel);  
            }

            if (candidateType == typeof(PhotoFreeCaptureViewPhotoListFragment))
            {
                return typeof(PhotoFreeCaptureFragmentNullViewModel);
            }

            if (candidateType == typeof(MainViewDragSortFragment))
            {
                return typeof(MainViewDragSortFragmentNullViewModel);
            }

            if (candidateType == typeof(MainViewServiceVisibleFieldsFragment))
            {
                return typeof(MainViewServiceVisibleFieldsFragmentNullViewModel);
            }

            if (candidateType == typeof(MainViewSearchFragment))
            {
                return typeof(MainViewSearchFragmentNullViewModel);
            }

            if (candidateType == typeof(MainViewFilteredFragment))
            {
                return typeof(MainViewfilteredFragmentNullViewModel);
            }

            if (candidateType == typeof(RoutesSearchFragment))
            {
                return typeof(RoutesSearchFragmentNullViewModel);
            }

            if (candidateType == typeof(OperationsHistorySelectOperationsFragment))
            {
                return typeof(OperationsHistorySelectOperationsFragmentNullViewModel);
            }

            if (candidateType == typeof(MapsSearchFragment))
            {
                return typeof(MapsSearchFragmentNullViewModel);
            }

            if (candidateType == typeof(ConfigurationBluetoothDevicesFragment))
            {
                return typeof(ConfigurationBluetoothServicesFragmentNullViewModel);
            }
            
            if (candidateType == typeof(ConfigurationFrequentMenusFragment))
            {
                return typeof(ConfigurationFrequentMenusFragmentNullViewModel);
            }

            if (candidateType == typeof(Controls.Adapters.Signature.SignatureViewPagerTypeFragment))
            {
                return typeof(SignatureViewPagerTypeFragmentNullViewModel);
            }

            // Only the generic host view closed over the v view model matches; other closed forms
            // of ALVIVOHostActivityView go to the base lookup.
            if (candidateType == typeof(ALVIVOHostActivityView<v>))
            {
                return typeof(ALVIVOHostActivityViewNullViewModel);                
            }

            // The base lookup returns null when no view model matches the view, and that null is
            // the only case that triggers the analytics report below.
            var result = base.FindTypeOrNull(candidateType);

            if(result == null)
            {
                // The returned task is discarded, so FindTypeOrNull returns null right away while
                // the report continues asynchronously.
                this.RegisterNullViewModelInAnalytics(candidateType);
            }

            return result;
        }

        private async Task RegisterNullViewModelInAnalytics(Type candidateType)
        {
            // Everything, including the enabled check, sits inside the try, so a reporting failure
            // never surfaces to the caller.
            try
            {
                // If it is not enabled then return
                if (!await Analytics.IsEnabledAsync())
                {
                    return;
                }

                // The viewmodel was not found, and is an IMvxFragmentView. Send data to App Center
                if (candidateType == null
                    || !typeof(IMvxFragmentView).IsAssignableFrom(candidateType))
                {
                    return;
                }

                // Only the short type name is sent, under the candidateType key of the
                // NullViewModel event.
                var properties = new Dictionary<string, string>
                {
                    { "candidateType", candidateType.Name }
                };

                Analytics.TrackEvent("NullViewModel", properties);                
            }
            catch (Exception)
            {
                // To avoid problems because of exeptions that can be throw outside Xamarin world.                
            }
        }
    }
}
