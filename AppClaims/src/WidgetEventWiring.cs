/*
 * Creates one of each of several Android widgets from the given context and subscribes an empty
 * handler to one event on each; nothing is returned or stored.
 */
using Android.Content;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Android.Views;
using Android.Text;
using Android.Views.InputMethods;
using Android.Graphics;

namespace App.Claims {
public static class WidgetEventWiring {
    /// <summary>
    /// Each widget is held only in a local variable, so none outlives this method through this
    /// code.
    /// </summary>
    public static void BindEvents(Context context) {
        var radioGroup = new RadioGroup(context);
        // An anonymous method written without a parameter list converts to any delegate type
        // lacking out parameters, so this one form fits every event below.
        radioGroup.CheckedChange += delegate { };

        var choiceGroup = new ChoiceGroup(context);
        choiceGroup.CheckedChange += delegate { };

        var radioButton = new RadioButton(context);
        radioButton.CheckedChange += delegate { };

        var checkBox = new CheckBox(context);
        checkBox.CheckedChange += delegate { };



        var spinner = new AppCompatSpinner(context);
        spinner.ItemSelected += delegate { };

        var autoComplete = new AutoCompleteTextView(context);
        autoComplete.ItemClick += delegate { };


        var editText = new EditText(context);
        editText.TextChanged += delegate { };

        var dropDownSpinner = new DropDownSpinner2(context);
        dropDownSpinner.SelectionChanged += delegate { };
    }
}
}
