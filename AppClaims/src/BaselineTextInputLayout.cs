/*
 * Text input layout whose reported baseline is measured from its inner edit text, so siblings
 * aligned by baseline line up with the typed text rather than with the layout's top.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Google.Android.Material.TextField;
using System;

namespace App.Claims
{
    [Register("bravavel/mobile/mybupa/droid/controls/dropdownspinner/BaseLineTextInputLayout")]
    public class BaselineTextInputLayout : TextInputLayout
    {
        public BaselineTextInputLayout(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public BaselineTextInputLayout(Context context)
            : base(context)
        {
        }

        public BaselineTextInputLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public BaselineTextInputLayout(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        public override int Baseline
        {
            get
            {
                // Sums the edit text's own baseline, its top padding and its top margin, e.g. 20 +
                // 8 + 4 = 32 px below the layout's top.
                return this.EditText.Baseline + this.EditText.PaddingTop + (int)ViewMarginExtensions.GetTopMargin(this.EditText);
            }
        }
    }
}
