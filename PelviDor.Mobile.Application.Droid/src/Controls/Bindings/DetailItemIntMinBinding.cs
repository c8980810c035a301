/*
 * Binding target that writes a bound number into the minimum of a DetailItemInt, the counterpart
 * of the maximum binding; null values are skipped so the current minimum stays.
 */
using PelviDor.Mobile.Application.Droid.Controls.Views.DetailItems;
using MvvmCross.Platforms.Android.Binding.Target;
using System;

namespace PelviDor.Mobile.Application.Droid.Controls.Bindings
{
    public class DetailItemIntMinBinding : MvxAndroidTargetBinding 
        {
            public DetailItemIntMinBinding(DetailItemInt detailItemInt) : base(detailItemInt)
            { }

            public override Type TargetType 
            {
                get
                {
                    return typeof(int);
                }
            }

            protected override void SetValueImpl( object target, object value )
            {
                DetailItemInt detailItemInt = target as DetailItemInt;
                // A target that is not a DetailItemInt is ignored without error.
                if (detailItemInt == null) return;
                if (value != null)
                {
                    // Strings such as "7" convert as well as numbers; text that is not a number
                    // makes Convert.ToInt32 throw a FormatException.
                    detailItemInt.MinValue = Convert.ToInt32(value);
                }
            }
        }
}
