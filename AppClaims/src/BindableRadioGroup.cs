/*
 * A RadioGroup whose checked button is read and written through one property, with NoCheckedId
 * standing for no selection.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace App.Claims
{
    [Register("bravavel/mobile/mybupa/droid/controls/BindableRadioGroup")]
    public class BindableRadioGroup : RadioGroup
    {
        public const int NoCheckedId = 0;

        public BindableRadioGroup(Context context)
            : base(context)
        {
        }

        public BindableRadioGroup(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public BindableRadioGroup(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public int CheckedId
        {
            get => CheckedRadioButtonId;
            set
            {
                // Setting NoCheckedId clears the group, and any other value is passed to Check as
                // a button id. Reading returns the platform value, which is -1 when nothing is
                // checked.
                if (value == NoCheckedId)
                {
                    ClearCheck();
                }
                else
                {
                    Check(value);
                }
            }
        }
    }
}
