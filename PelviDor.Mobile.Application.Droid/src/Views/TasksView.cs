/*
 * A fragment for the task list, hosted in the host view model's content area, whose view pager
 * pages use the task details layout. Back presses run the view model's back command only when the
 * command can execute, and defer to the base handler when there is no view model.
 */
using Android.App;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.Design.Widget;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using PelviDor.Mobile.Application.Droid.Views.Base;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using JalvaNex.Libraries.Core.ViewModels;
using JalvaNex.Libraries.Droid.Mappings;
using JalvaNex.Libraries.Droid.Messages;

namespace PelviDor.Mobile.Application.Droid.Views
{    
    [MvxFragmentPresentation(typeof(HostViewModel), Resource.Id.entrance_host_content, addToBackStack: true)]
    [Android.Runtime.Register("pelvidor.mobile.application.droid.views.TasksView")]
    public class TasksView : PelviDorHostedFragmentView<TasksViewModel>
    {
        /// <summary>
        /// Both flags are overridden to true, the same pair that MessagesView sets.
        /// </summary>
        public override bool AnimateToolbar => true;
        public override bool AlwaysReplaceFragment => true;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);         
            SetChildFragmentManagerInViewPagerAdapter(view, Resource.Id.task_details_view_pager, Resource.Layout.fragment_tasks_details);
            return view;
        }

        public override void OnResume()
        {
            base.OnResume(); 
        }

        /// <summary>
        /// With a view model, back is always reported as handled, even when the command cannot
        /// execute; without one, the base handler decides.
        /// </summary>
        protected override bool OnBackPressed()
        {
            if (TypedViewModel != null)
            {
                if (TypedViewModel.BackCommand.CanExecute(null))
                {
                    TypedViewModel.BackCommand.Execute(null);
                }
            }
            else
            {
                return base.OnBackPressed();
            }
            return true;
        }
    }
}
