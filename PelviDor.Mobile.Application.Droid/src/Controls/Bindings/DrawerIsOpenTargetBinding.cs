/*
 * Keeps a DrawerLayout's open state and a boolean view-model property in step. Setting true opens
 * the drawer at the start edge, and anything else closes all drawers. The DrawerOpened and
 * DrawerClosed events, hooked in the constructor, send true or false back as the new value.
 */
using Android.Support.V4.Widget;
using MvvmCross;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Logging;
using MvvmCross.Platforms.Android.Binding.Target;
using System;

namespace PelviDor.Mobile.Application.Droid.Controls.Bindings
{
	public class DrawerIsOpenTargetBinding: MvxAndroidTargetBinding
	{
		private DrawerLayout _drawerLayout;

		public DrawerIsOpenTargetBinding(DrawerLayout drawerLayout) : base(drawerLayout)
		{
			_drawerLayout = drawerLayout;
			// Events are hooked at construction, so user swipes report state from the moment the
			// binding exists.
			_drawerLayout.DrawerClosed += _drawerLayout_DrawerClosed;
			_drawerLayout.DrawerOpened += _drawerLayout_DrawerOpened;
		}

		public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;

		private void _drawerLayout_DrawerOpened(object sender, DrawerLayout.DrawerOpenedEventArgs e)
        {
			FireValueChanged(true);
        }

		private void _drawerLayout_DrawerClosed(object sender, DrawerLayout.DrawerClosedEventArgs e)
		{
			FireValueChanged(false);
		}

        protected override void SetValueImpl(object target, object value)
		{
			var drawerLayout = target as DrawerLayout;
			if (drawerLayout == null)
			{
				MvxBindingLog.Instance.Warn(
					"The target passed to SetValueImpl of DrawerIsOpenTargetBinding isn't a 'DrawerLayout'. The target is {0}.",
					target?.GetType()?.Name
				);
				return;
			}

			// A null value counts as closed, so resetting the property to null shuts the drawer.
			if (value != null && (bool)value)
			{
				drawerLayout.OpenDrawer((int)Android.Views.GravityFlags.Start);
            }
            else
            {
                drawerLayout.CloseDrawers();
            }
        }
		public override Type TargetType => typeof(bool);

        /// <summary>
        /// Removes both handlers added in the constructor, so the layout no longer references this
        /// binding.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
			if (disposing && _drawerLayout != null)
			{
				_drawerLayout.DrawerClosed -= _drawerLayout_DrawerClosed;
				_drawerLayout.DrawerOpened -= _drawerLayout_DrawerOpened;
			}
            base.Dispose(disposing);
        }
    }
}
