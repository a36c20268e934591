/*
 * Creates one instance of each of several widget types against the given context and attaches an
 * empty handler to each one's change, selection or click event. Nothing is stored or returned, so
 * the widgets and handlers cannot be reached once the method returns.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Java.Util.Functions;

namespace App.Claims
{
	public static class ControlEventBinder
	{
		/// <summary>
		/// Each call constructs new widgets, so it needs a live Android context.
		/// </summary>
		public static void BindControlEvents(global::Android.Content.Context context)
		{
			global::Android.Widget.RadioGroup radioGroup = new global::Android.Widget.RadioGroup(context);
			radioGroup.CheckedChange += (object sender, global::Android.Widget.RadioGroup.CheckedChangeEventArgs e) =>
			{
			};
			FlexboxRadioGroup flexboxRadioGroup = new FlexboxRadioGroup(context);
			// FlexboxRadioGroup's CheckedChange uses the same RadioGroup.CheckedChangeEventArgs
			// type as the plain RadioGroup above.
			flexboxRadioGroup.CheckedChange += (object sender, global::Android.Widget.RadioGroup.CheckedChangeEventArgs e) =>
			{
			};
			global::Android.Widget.RadioButton radioButton = new global::Android.Widget.RadioButton(context);
			// RadioButton and CheckBox both raise CompoundButton.CheckedChangeEventArgs, not the
			// RadioGroup type.
			radioButton.CheckedChange += (object sender, global::Android.Widget.CompoundButton.CheckedChangeEventArgs e) =>
			{
			};
			global::Android.Widget.CheckBox checkBox = new global::Android.Widget.CheckBox(context);
			checkBox.CheckedChange += (object sender, global::Android.Widget.CompoundButton.CheckedChangeEventArgs e) =>
			{
			};
			global::AndroidX.AppCompat.Widget.AppCompatSpinner spinner = new global::AndroidX.AppCompat.Widget.AppCompatSpinner(context);
			spinner.ItemSelected += (object sender, global::Android.Widget.AdapterView.ItemSelectedEventArgs e) =>
			{
			};
			global::Android.Widget.AutoCompleteTextView autoCompleteTextView = new global::Android.Widget.AutoCompleteTextView(context);
			// AutoCompleteTextView reports a chosen suggestion through ItemClick with
			// AdapterView.ItemClickEventArgs, while the spinner uses ItemSelected.
			autoCompleteTextView.ItemClick += (object sender, global::Android.Widget.AdapterView.ItemClickEventArgs e) =>
			{
			};
			global::Android.Widget.EditText editText = new global::Android.Widget.EditText(context);
			editText.TextChanged += (object sender, global::Android.Text.TextChangedEventArgs e) =>
			{
			};
			DropDownSpinner2 dropDownSpinner = new DropDownSpinner2(context);
			// DropDownSpinner2 exposes its own SelectionChanged event with
			// SelectionChangedEventArgs rather than an AdapterView event.
			dropDownSpinner.SelectionChanged += (object sender, SelectionChangedEventArgs e) =>
			{
			};
		}
	}
}
