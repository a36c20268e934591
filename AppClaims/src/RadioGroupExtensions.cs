namespace App.Claims;

using System;
using AndroidX.AppCompat.Widget;
using Android.Widget;

public static class RadioGroupExtensions
{
    /// <summary>
    /// Gets the selected value from a RadioGroup.
    /// </summary>
    /// <param name="view">The RadioGroup being inspected for its selected value.</param>
    public static string GetCheckedText(this RadioGroup view)
    {
        // Only AppCompatRadioButton children are examined; other child types are skipped.
        for (int i = 0; i < view.ChildCount; i++)
        {
            AppCompatRadioButton? radioButton = view.GetChildAt(i) as AppCompatRadioButton;

            if (radioButton != null && radioButton.Checked)
            {
                // The first checked button wins, and null is returned when nothing is checked.
                return radioButton.Text;
            }
        }

        return null;
    }

    /// <summary>
    /// Sets the selection on the proper radio button within a RadioGroup
    /// </summary>
    /// <param name="view">The RadioGroup being set.</param>
    /// <param name="value">The setting being set on the RadioGroup.</param>
    public static void SelectByText(this RadioGroup view, string value)
    {
        for (int i = 0; i < view.ChildCount; i++)
        {
            AppCompatRadioButton? radioButton = view.GetChildAt(i) as AppCompatRadioButton;

            // The text match ignores case, the first matching button is checked, and a value with
            // no match changes nothing.
            if (radioButton != null && string.Equals(value, radioButton.Text, StringComparison.OrdinalIgnoreCase))
            {
                radioButton.Checked = true;
                return;
            }
        }
    }
}
