/*
 * Radio group that lets the checked button be read and set through one SelectedButtonId property,
 * with 0 meaning no selection.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace App.Claims
{
    [Register("bravavel/mobile/mybupa/droid/controls/BindableRadioGroup")]
    public class SelectionRadioGroup : RadioGroup
    {
        public const int NoSelectionId = 0;
        public SelectionRadioGroup(Context context) : base(context)
        {
        }
        public SelectionRadioGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
        public SelectionRadioGroup(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public int SelectedButtonId
        {
            get
            {
                return this.CheckedRadioButtonId;
            }
            set
            {
                // Zero, the NoSelectionId value, clears the group instead of checking a button.
                // The getter returns the base's checked id, which Android reports as -1, not 0,
                // when nothing is checked.
                if (value == 0)
                {
                    this.ClearCheck();
                } else {
                    this.Check(value);
                }
            }
        }
    }
}
