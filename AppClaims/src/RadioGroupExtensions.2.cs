/*
 * Gets or sets the checked button of a RadioGroup by its text. Children that are not
 * AppCompatRadioButton are skipped.
 */
using AndroidX.AppCompat.Widget;
using Android.Widget;

namespace App.Claims
{
    public static class RadioGroupExtensions
    {
        public static string GetCheckedText(this RadioGroup radioGroup)
        {
            // Returns the text of the first checked button found in child order, or null when none
            // is checked.
            for (var i = 0; i < radioGroup.ChildCount; i++)
            {
                if (!(radioGroup.GetChildAt(i) is AppCompatRadioButton rb))
                    continue;

                if (rb.Checked)
                    return rb.Text;
            }

            return null;
        }

        public static void SetCheckedByText(this RadioGroup radioGroup, string value)
        {
            for (var i = 0; i < radioGroup.ChildCount; i++)
            {
                if (!(radioGroup.GetChildAt(i) is AppCompatRadioButton rb))
                    continue;

                // The match is ordinal and ignores case, so "yes" checks a button labelled "Yes".
                // Only the first match is checked, and no match leaves the selection unchanged.
                if (string.Equals(value, rb.Text, System.StringComparison.OrdinalIgnoreCase))
                {
                    rb.Checked = true;
                    return;
                }
            }
        }
    }
}
