/*
 * Shared helper, reached through the static Instance, that resizes views and slides them
 * vertically, recording in HiddenToolbar whether the last call hid or showed a control.
 * HideControl and ShowControl undo each other when given the same height, and they end by
 * requesting a new layout so size changes take effect.
 */
using Android.Animation;
using Android.Views;
using Android.Views.Animations;

namespace PelviDor.Mobile.Application.Droid.Controls.Utilities
{
    public class ManagerScreenHelper
    {
        public static readonly ManagerScreenHelper Instance = new ManagerScreenHelper();

        /// <summary>
        /// Set by every hide and show call whatever their flags; it records the last call and is
        /// not read from the view.
        /// </summary>
        public bool HiddenToolbar { get; set; }

        public void ResizeContainer(View view)
        {
            // Changes the existing LayoutParams object in place; RequestLayout is what makes the
            // new size apply.
            ViewGroup.LayoutParams lp = view.LayoutParameters;
            lp.Height = ViewGroup.LayoutParams.MatchParent;
            lp.Width = ViewGroup.LayoutParams.MatchParent;

            view.RequestLayout();
        }

        public void ResizeContainer(View view, int newHeight)
        {
            view.LayoutParameters.Height = newHeight;
            view.RequestLayout();
        }

        public void ResizeContainer(View view, int newHeight, int newWidth)
        {
            ViewGroup.LayoutParams lp = view.LayoutParameters;
            lp.Height = newHeight;
            lp.Width = newWidth;

            view.RequestLayout();
        }

        public void HideControl(View view, int heightHide, bool hide, bool resize)
        {
            if (hide)
            {
                view.Animate()
                    .TranslationY(-heightHide)
                    .SetInterpolator(new AccelerateInterpolator(2));
            }

            if (resize)
            {
                // Grows the view by the hidden amount: a measured 500 plus 56 gives 556.
                int newHeight = view.MeasuredHeight + heightHide;
                ResizeContainer(view, newHeight);
            }

            HiddenToolbar = true;
            view.RequestLayout();
        }

        public void ShowControl(View view, int heightShow, bool hide, bool resize)
        {
            if (resize)
            {
                // Reverses HideControl: with the same height, 556 minus 56 restores 500.
                int newHeight = view.MeasuredHeight - heightShow;
                ResizeContainer(view, newHeight);
            }

            if (hide)
            {
                view.Animate()
                    .TranslationY(0)
                    .SetInterpolator(new AccelerateInterpolator(1));
            }

            HiddenToolbar = false;
            view.RequestLayout();
        }

        public void HideControlAnimation(View view, int heightHide)
        {
            // Unlike HideControl this moves the view down for a positive heightHide, and starts
            // the animation explicitly.
            view.Animate()
                    .TranslationY(heightHide)
                    .SetInterpolator(new AccelerateInterpolator(2)).Start(); ;

            HiddenToolbar = true;
        }

        public void ShowShowControlAnimation(View view, int heightShow)
        {
            view.Animate()
                .TranslationY(-heightShow)
                .SetInterpolator(new AccelerateInterpolator(2)).Start();

            HiddenToolbar = false;
        }

        /// <summary>
        /// Returns the view to its laid-out position (translation 0).
        /// </summary>
        public void ShowShowControlAnimation(View view)
        {
            ShowShowControlAnimation(view, 0);
        }
    }
}
