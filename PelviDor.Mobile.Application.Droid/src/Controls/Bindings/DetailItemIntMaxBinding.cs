/*
 * Binding target that pushes a view-model number into the maximum of a DetailItemInt; a null value
 * is skipped, so the previous maximum stays in place.
 */
using PelviDor.Mobile.Application.Droid.Controls.Views.DetailItems;
using MvvmCross.Platforms.Android.Binding.Target;
using System;

namespace PelviDor.Mobile.Application.Droid.Controls.Bindings
{
    public class DetailItemIntMaxBinding : MvxAndroidTargetBinding
    {
        public DetailItemIntMaxBinding(DetailItemInt detailItemInt) : base(detailItemInt)
        { }

        public override Type TargetType
        {
            get
            {
                return typeof(int);
            }
        }

        protected override void SetValueImpl(object target, object value)
        {
            DetailItemInt detailItemInt = target as DetailItemInt;
            if (detailItemInt == null) return;
            if (value != null)
            {
                // Convert.ToInt32 accepts any convertible value, rounding doubles to even (2.5
                // becomes 2) and throwing on values outside the int range.
                detailItemInt.MaxValue = Convert.ToInt32(value);
            }
        }
    }
}
