/*
 * Chooses the layout for each signature-type page in an MvvmCross-bound view pager. Each page
 * source is matched on its capture type to a layout resource. The base fragment then builds and
 * binds the view from that id, so any template id the caller passes is replaced here.
 */
using Android.Views;
using PelviDor.Mobile.Application.ViewModels.Signatures;
using PelviDor.Mobile.Business.Entities.Operation;
using JalvaNex.Libraries.Droid.Support.V4.Components.Adapters;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace PelviDor.Mobile.Application.Droid.Controls.Adapters.Signature
{
    public class SignatureViewPagerTypeFragment : ViewPagerFragment
    {
        public SignatureViewPagerTypeFragment()
        {
        }

        /// <summary>
        /// Passes the binding context, the default item template and the page source straight to
        /// the base fragment.
        /// </summary>
        public SignatureViewPagerTypeFragment(IMvxAndroidBindingContext bindingContext, int itemTemplateId, object source)
            : base(bindingContext, itemTemplateId, source)
        {
        }

        /// <summary>
        /// The layout follows the signature capture type. A template id of 0 is handed to the base
        /// class for sources that are not signature types, for LEGEND and for unknown types.
        /// </summary>
        protected override View GetBindableView(object source, int templateId)
        {
            if (!(source is SignatureTypeViewModel signatureType))
            {
                return base.GetBindableView(source, 0);
            }

            // The capture type sits two levels down: the view model's SignatureType, then that
            // object's SignatureType enum.
            switch (signatureType.SignatureType.SignatureType)
            {
                case SignatureCaptureTypeEnum.LEGEND:
                    templateId = 0;
                    break;
                // The three single-label types and HAMMER_SIGNATURE share the file layout, while
                // COMPLETE and Citibox each get their own.
                case SignatureCaptureTypeEnum.SINGLE_LABEL_ASSOCIATION:
                case SignatureCaptureTypeEnum.SINGLE_LABEL_EQUAL:
                case SignatureCaptureTypeEnum.SINGLE_LABEL_VOLUME:
                    templateId = Resource.Layout.signatureviewpagerfragment_file;
                    break;
                case SignatureCaptureTypeEnum.HAMMER_SIGNATURE:
                    templateId = Resource.Layout.signatureviewpagerfragment_file;
                    break;
                case SignatureCaptureTypeEnum.COMPLETE:
                    templateId = Resource.Layout.signatureviewpagerfragment_image;
                    break;
                case SignatureCaptureTypeEnum.Citibox:
                    templateId = Resource.Layout.ViewPagerItem_SignatureTypeCitiboxViewTemplate;
                    break;
                default:
                    templateId = 0;
                    break;
            }
            // Every branch above reassigns templateId, so the caller's value never reaches the
            // base for signature types.
            return base.GetBindableView(source, templateId);
        }
    }
}
