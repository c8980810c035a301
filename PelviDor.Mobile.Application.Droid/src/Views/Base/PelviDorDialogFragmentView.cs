/*
 * Base for MvvmCross dialog fragments that show an AlertDialog whose content is a bound layout
 * chosen from the concrete class name. OnCreateDialog first ensures the binding context, then
 * inflates the layout. It then hands the view to the subclass through LastChanceCreateDialog and
 * finally builds the dialog.
 */
using System;
using Std = System;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using PelviDor.Mobile.Application.ViewModels.Base;
using MvvmCross;
using MvvmCross.Localization;
using MvvmCross.Logging;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.ViewModels;
using Res = Android.Content.Res;
using JalvaNex.Libraries.Core.ViewModels;
using JalvaNex.Libraries.Core.Services.Messenger;
using JalvaNex.Libraries.Core.Messages.OneWay;
using JalvaNex.Libraries.Core.ViewModels.ContextualMenu;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Libraries.Core.Services;
using PelviDor.Mobile.Presentation.Logic.Common;

namespace PelviDor.Mobile.Application.Droid.Views.Base
{
	public abstract class PelviDorDialogFragmentView<TViewModel> : MvxDialogFragment
		where TViewModel : ViewModel
	{
		/// <summary>
		/// Set only by the view model constructor; when it is null, the host Activity is used as
		/// the dialog context.
		/// </summary>
		private readonly Context _context;
		
		#region Propierties
		protected TViewModel MyViewModel => this.ViewModel as TViewModel;

		#endregion


		protected PelviDorDialogFragmentView()
		{
		}

		public PelviDorDialogFragmentView(TViewModel viewModel, Context context)
		{
            this.ViewModel = viewModel;
            this._context = context;
		}

		public override Dialog OnCreateDialog(Bundle savedState)
		{
			this.EnsureBindingContextIsSet();

			var builder = new AlertDialog.Builder(this._context ?? this.Activity);
			var view = this.GetAndSetContentView();

			builder.SetView(view);

			// Called before Create so subclasses can wire controls on the inflated view while the
			// dialog is still being built.
			this.LastChanceCreateDialog(view);

			return builder.Create();
		}

		protected abstract void LastChanceCreateDialog(View view);

		protected virtual View GetAndSetContentView()
		{
			// Every occurrence of Fragment is removed from the type name, so a class named
			// ConfirmDialogFragment resolves the Fragment_ConfirmDialog field.
			string layoutName = $"Fragment_{this.GetType().Name.Replace("Fragment", string.Empty)}";
			FieldInfo layoutId = typeof(Resource.Layout).GetField(layoutName);
			if (layoutId == null)
			{
				throw new Res.Resources.NotFoundException(layoutName);
			}

			// The layout id is read by reflection from the generated Resource.Layout constants; a
			// missing field or a non-int value throws rather than yielding a view.
			var id = layoutId.GetRawConstantValue() as int?;
			if (!id.HasValue)
			{
				throw new System.NullReferenceException(string.Format("Id for resource '{0}' not found", layoutName));
			}

			var res = this.BindingInflate(id.Value, null);

			return res;
		}
	}
}
