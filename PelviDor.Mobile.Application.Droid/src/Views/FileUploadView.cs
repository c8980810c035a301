/*
 * Hosts the file upload screen as a fragment inside the SimpleHostViewModel's view and adds it to
 * the back stack. After the base class inflates the view, a view pager is given the child fragment
 * manager so its pages use the upload page layout. The toolbar Home item asks the view model to
 * close. Upload error and upload complete notifications each show a long toast with localized text
 * from the view model's text source.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using PelviDor.Mobile.Application.Droid.ViewModels;
using PelviDor.Mobile.Application.Droid.Views.Base;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Business.Logic.Notifications;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Application.Droid.Views
{
    [MvxFragmentPresentation(typeof(SimpleHostViewModel), addToBackStack: true)]
    public class FileUploadView : PelviDorHostedFragmentView<FileUploadViewModel>
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View response = base.OnCreateView(inflater, container, savedInstanceState);

            // This works on the inflated root, so it must run after the base call. The pages are
            // nested fragments, which is why the child fragment manager is used.
            SetChildFragmentManagerInViewPagerAdapter(response, Resource.Id.viewpager_files, Resource.Layout.view_fileupload_page);

            return response;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:

                    TypedViewModel.Close();
                    break;
            }

            // The base handler still runs for every item, including Home after Close.
            return base.OnOptionsItemSelected(item);
        }

        protected override void SubscribeMessageEvents()
        {
            base.SubscribeMessageEvents();

            SubscribeEvent<NotificationFilesUploadErrorMessage>(OnFilesUploadErrorAsync);
            SubscribeEvent<NotificationFilesUploadCompleteMessage>(OnFilesUploadCompleteAsync);
        }

        private Task OnFilesUploadErrorAsync(NotificationFilesUploadErrorMessage obj)
        {
            this.ShowToast(TypedViewModel.TextSource.GetText("Message_Error_FileUploadManagement_ErrorUploadingFiles"), ToastLength.Long);
            // Returns an already completed task because the toast is shown synchronously.
            return Task.FromResult(true);
        }

        private Task OnFilesUploadCompleteAsync(NotificationFilesUploadCompleteMessage obj)
        {
            this.ShowToast(TypedViewModel.TextSource.GetText("Message_Success_FileUploadSuccessful"), ToastLength.Long);
            return Task.FromResult(true);
        }
    }
}
