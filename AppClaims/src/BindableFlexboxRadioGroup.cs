/*
 * Radio group on a flexbox layout that adds a CheckedIndex property, mapping reads and writes onto
 * the base group's checked id.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace App.Claims
{
    [Register("bravavel/mobile/mybupa/droid/controls/BindableFlexboxRadioGroup")]
    public class BindableFlexboxRadioGroup : FlexboxRadioGroup
    {
        
        public BindableFlexboxRadioGroup(Context context) : base(context)
        {
        }
        public BindableFlexboxRadioGroup(Context context, IAttributeSet attrs) : base(context,  attrs)
        {
        }
        public BindableFlexboxRadioGroup(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
        public BindableFlexboxRadioGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        /// <summary>
        /// Despite its name, the value is passed straight through: get returns CheckedId and set
        /// calls Check, so callers must use the same ids those members use.
        /// </summary>
        public int CheckedIndex
        {
            get
            {
                return this.CheckedId;
            }
            set
            {
                this.Check(value);
            }
        }
    }
}
