using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Google.Android.Material.TextField;

namespace App.Claims
{
    // Custom Input Control to return Baseline at EditText
    [Register("bravavel/mobile/mybupa/droid/controls/dropdownspinner/BaseLineTextInputLayout")]
    public class BaselineTextInputLayout : TextInputLayout
    {
        // <summary>
        // Initializes a new instance of the <see cref="BaselineTextInputLayout"/> class.
        // </summary>
        // <param name="handle">Handle.</param>
        // <param name="transfer">Transfer.</param>
        public BaselineTextInputLayout(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        // <summary>
        // Initializes a new instance of the <see cref="BaselineTextInputLayout"/> class.
        // </summary>
        // <param name="context">Context.</param>
        public BaselineTextInputLayout(Context context) : base(context)
        {
        }

        // <summary>
        // Initializes a new instance of the <see cref="BaselineTextInputLayout"/> class.
        // </summary>
        // <param name="context">Context.</param>
        // <param name="attrs">Attrs.</param>
        public BaselineTextInputLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        // <summary>
        // Initializes a new instance of the <see cref="BaselineTextInputLayout"/> class.
        // </summary>
        // <param name="context">Context.</param>
        // <param name="attrs">Attrs.</param>
        // <param name="defStyleAttr">Def style attr.</param>
        public BaselineTextInputLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        // <summary>
        // Gets the baseline of the edit text, offset by its top padding and top margin
        // </summary>
        // <value>The baseline.</value>
        public override int Baseline => this.EditText.Baseline + this.EditText.PaddingTop + (int)ViewMarginExtensions.GetTopMargin(this.EditText);
    }
}
