/*
 * Supplies a placeholder menu view model that turns down every change of text source language, and
 * a class whose Include methods reference events, properties and constructors of Android widgets,
 * binding interfaces and the console. With Preserve set on all of its own members, the linker
 * keeps that class's methods, and through their bodies it also keeps each member those bodies
 * name. No handler here is meant to be read as app behaviour; each line exists so that a member is
 * referenced.
 */
using System;
using Android.Widget;
using Android.App;
using System.ComponentModel;
using System.Collections.Specialized;
using MvvmCross.IoC;
using Android.Content.Res;
using System.Windows.Input;
using Android.Text;
using Android.Support.Design.Widget;
using Android.Views;
using Android.Runtime;
using Android.Graphics.Drawables;
using Android.Support.V7.App;
using Android.Util;
using JalvaNex.Libraries.Core.ViewModels.SimpleMenu;

namespace PelviDor.Mobile.Application.Droid
{
    public class DummyViewModel : SimpleMenuViewModel
	{
		/// <summary>
		/// Returning false for any newLanguage reports that the text source language was not
		/// changed.
		/// </summary>
		protected override bool ChangeTextSourceLanguage(string newLanguage)
		{
			return false;
		}
	}

	/// <summary>
	/// This class is used to avoid linking issues. Add all linked assemblies in the
	/// Include method.
	/// </summary>
	[Preserve(AllMembers = true)]
	public class LinkerPleaseInclude
	{
		public void Include(Button button)
		{
			// Subscribing to Click and both reading and writing Text references the event and the
			// property's getter and setter, while appending an empty string leaves the text equal
			// to what it was.
			button.Click += (s, e) => { button.Text = button.Text + ""; };
		}

		public void Include(CheckBox checkBox)
		{
			checkBox.CheckedChange += delegate (object sender, CompoundButton.CheckedChangeEventArgs args)
			{
				checkBox.Checked = !checkBox.Checked;
			};
		}

		public void Include(Switch @switch)
		{
			@switch.CheckedChange += delegate (object sender, CompoundButton.CheckedChangeEventArgs args)
			{
				@switch.Checked = !@switch.Checked;
			};

			// TextOn and TextOff are each read and then written, so both accessors of each
			// property are kept.
			@switch.TextOn = @switch.TextOn + "";
			@switch.TextOff = @switch.TextOff + "";
		}

		public void Include(View view)
		{
			view.Click += (s, e) => { view.ContentDescription = view.ContentDescription + ""; };
			view.LongClick += (s, e) => { view.ContentDescription = view.ContentDescription + ""; };
		}

		public void Include(TextView text)
		{
			text.AfterTextChanged += delegate (object sender, Android.Text.AfterTextChangedEventArgs args)
			{
				text.Text = text.Text + "";
			};

			text.TextChanged += delegate (object sender, TextChangedEventArgs args)
			{
				text.Text = text.Text + "";
			};

			text.Hint = text.Hint + "";

			// Assigning Typeface to itself references its getter and setter without changing the
			// typeface.
			text.Typeface = text.Typeface;
		}

		public void Include(CheckedTextView text)
		{
			text.TextChanged += delegate (object sender, TextChangedEventArgs args)
			{
				text.Text = text.Text + "";
			};

			text.Hint = text.Hint + "";
		}

		public void Include(CompoundButton cb)
		{
			cb.CheckedChange += delegate (object sender, CompoundButton.CheckedChangeEventArgs args)
			{
				cb.Checked = !cb.Checked;
			};
		}

		public void Include(SeekBar sb)
		{
			sb.ProgressChanged += delegate (object sender, SeekBar.ProgressChangedEventArgs args)
			{
				sb.Progress = sb.Progress + 1;
			};
		}

		public void Include(Activity act)
		{
			act.Title = act.Title + "";
		}

		public void Include(INotifyCollectionChanged changed)
		{
			changed.CollectionChanged += delegate (object s, NotifyCollectionChangedEventArgs e)
			{
				// Reading all five properties of the event arguments references each of them; the
				// formatted string is then dropped.
				var test = string.Format("{0}{1}{2}{3}{4}", e.Action, e.NewItems, e.NewStartingIndex, e.OldItems, e.OldStartingIndex);
			};
		}

		public void Include(ICommand command)
		{
			// This references CanExecuteChanged, CanExecute and Execute together.
			command.CanExecuteChanged += (s, e) => { if (command.CanExecute(null)) command.Execute(null); };
		}

		public void Include(MvxPropertyInjector injector)
		{
			// Overwriting the parameter references the MvxPropertyInjector constructor.
			injector = new MvxPropertyInjector();
		}

		public void Include(INotifyPropertyChanged changed)
		{
			changed.PropertyChanged += delegate (object sender, PropertyChangedEventArgs e)
			{
				var propertyName = e.PropertyName;
			};
		}

		public void Include(EditText editText)
		{
			editText.Error = editText.Error + "";
		}

		public void Include(TableRow row)
		{
			row.Visibility = row.Visibility;
		}

		public void Include(ScrollView scrollview)
		{
			scrollview.Visibility = scrollview.Visibility;
		}

		public void Include(ConsoleColor color)
		{
			Console.Write("");
			Console.WriteLine("");

			// Reading ForegroundColor into the parameter references its getter, and the six
			// assignments below reference its setter along with those six enum values.
			color = Console.ForegroundColor;

			Console.ForegroundColor = ConsoleColor.Red;
			Console.ForegroundColor = ConsoleColor.Yellow;
			Console.ForegroundColor = ConsoleColor.Magenta;
			Console.ForegroundColor = ConsoleColor.White;
			Console.ForegroundColor = ConsoleColor.Gray;
			Console.ForegroundColor = ConsoleColor.DarkGray;
		}

		public void Include(TextInputLayout inputLayout)
		{
			inputLayout.Hint = inputLayout.Hint;
		}
	}
}
