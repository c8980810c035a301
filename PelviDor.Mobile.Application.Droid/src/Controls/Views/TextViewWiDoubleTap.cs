/*
 * A text view that sends every touch to a gesture detector and acts only on double taps. A double
 * tap finds the fragment for the top back stack entry of the current HostView activity and asks it
 * to copy the view's text to the clipboard. A "customer" tag makes a SolveDirectionsView copy it
 * as customer info instead of an address. Other fragments or activities do nothing.
 */
using Android.Content;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Java.Interop;
using MvvmCross;
using MvvmCross.Platforms.Android;
using PelviDor.Mobile.Application.Droid.Views;
using PelviDor.Mobile.Application.Droid.Views.Maps;
using Android.Support.V4.App;

namespace PelviDor.Mobile.Application.Droid.Controls.Views
{
    public class TextViewWiDoubleTap : AppCompatTextView, View.IOnTouchListener
    {
        private long previousClickTime = -1;
        private float x1 = -100;
        private float y1 = -100;
        private const string CUSTOMER_TAG = "customer";

        /*! <summary>
         * varible para que detectar los toques
         * </summary>*/
        private GestureDetector _gestureDetector;
        /*! <summary> 
         * hacer instancia de la clase textViewDoubleTapListener que extiende de la clase GestureDetector que  
         * es la responsable para detectar el evento de double tap 
         * </summary>*/
        private TextViewDoubleTapListener _textViewDoubleTapListener;

        public TextViewWiDoubleTap(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            SetOnTouchListener(this);
            _textViewDoubleTapListener = new TextViewDoubleTapListener();
            // The tag is read only here, so changing it after construction does not switch the
            // mode.
            if (Tag != null && !string.IsNullOrEmpty(Tag.ToString()))
            {
                _textViewDoubleTapListener.IsCustomerInfoContext = Tag.ToString() == CUSTOMER_TAG;
            }
            _gestureDetector = new GestureDetector(_textViewDoubleTapListener);
        }

        public bool OnTouch(View v, MotionEvent e)
        {
            // Copied on every touch, so the double tap always acts on the text currently shown.
            _textViewDoubleTapListener.Text = Text;
            _gestureDetector.OnTouchEvent(e);

            // Returning true consumes every touch, so the view's own touch and click handling
            // never runs.
            return true;
        }
    }

    public class TextViewDoubleTapListener : GestureDetector.SimpleOnGestureListener
    {
        public string Text { get; set; }
        /// <summary>
        /// Set once by the owning view from its tag; false means addresses are copied.
        /// </summary>
        public bool IsCustomerInfoContext = false;

        public override bool OnDoubleTap(MotionEvent e)
        {
            var activity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>()?.Activity;

            if (activity != null)
            {
                var vista = activity as HostView;

                if (vista != null && vista.SupportFragmentManager.BackStackEntryCount > 0)
                {
                    // The last entry's name is used as the fragment tag, so this works only when
                    // fragments are added with a tag equal to their back stack name.
                    var backEntry = vista.SupportFragmentManager.GetBackStackEntryAt(vista.SupportFragmentManager.BackStackEntryCount - 1);
                    Fragment routeFragmentByTag = vista.SupportFragmentManager.FindFragmentByTag(backEntry.Name);

                    if (routeFragmentByTag is ServicesDetailView)
                    {
                        ((ServicesDetailView)routeFragmentByTag).SendAddressToClipboard(Text);
                    }
                    else if (routeFragmentByTag is SolveDirectionsView)
                    {
                        // Only SolveDirectionsView distinguishes customer info; ServicesDetailView
                        // always copies as an address.
                        if (IsCustomerInfoContext)
                        {
                            ((SolveDirectionsView)routeFragmentByTag).SendCustomerInfoToClipboard(Text);
                        }
                        else
                        {
                            ((SolveDirectionsView)routeFragmentByTag).SendAddressToClipboard(Text);
                        }
                    }
                }
            }

            // Returns false whether or not anything was copied.
            return false;
        }
    }
}
