/*
 * Sets a SeekBar's Max from a bound integer.
 */
using System;
using Android.Widget;
using MvvmCross.Platforms.Android.Binding.Target;

namespace PelviDor.Mobile.Application.Droid.Controls.Bindings
{
    public class SeekBarMaxLengthTargetBinding : MvxAndroidTargetBinding
    {
        public SeekBarMaxLengthTargetBinding(SeekBar seekBar) : base(seekBar)
        {
        }

        public override Type TargetType => typeof(int);

        protected override void SetValueImpl(object target, object value)
        {
            // Zero and negative values are skipped, so the bar keeps its previous maximum; for 10,
            // Max becomes 10.
            if ((int)value > 0)
            {
                var seekBar = target as SeekBar;
                // A target that isn't a SeekBar ends the call.
                if (seekBar == null)
                {
                    return;
                }

                if (value != null)
                {
                    seekBar.Max = (int)value;
                }
            }
        }
    }
}
