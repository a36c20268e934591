/*
 * Subclasses ChoiceGroup and registers it under a fixed Java class name so Android can create it.
 * Its constructors only forward to the base class, and CheckedId maps onto the base CheckedItem
 * and Check members.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace App.Claims
{
    [Register("bravavel/mobile/mybupa/droid/controls/BindableFlexboxRadioGroup")]
    public partial class OptionRadioGroup : ChoiceGroup
    {
        public OptionRadioGroup(Context context)
            : base(context)
        {
        }

        public OptionRadioGroup(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        /// <summary>
        /// The Xamarin runtime uses this constructor to wrap an existing Java instance of the
        /// registered class.
        /// </summary>
        public OptionRadioGroup(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public OptionRadioGroup(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        /// <summary>
        /// Has no storage of its own, so its value always follows the base group's selection.
        /// </summary>
        public int CheckedId
        {
            get => CheckedItem;
            set => Check(value);
        }
    }
}
