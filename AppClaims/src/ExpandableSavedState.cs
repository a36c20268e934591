/*
 * Saved view state that writes a position and an expansion fraction into a parcel after the base
 * state, and restores them in the same order. The static CreateFromParcel and NewArray build
 * instances from a parcel and allocate arrays of them.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using System;

namespace App.Claims
{
    [Register("ExpandableSavedState")]
    public class ExpandableSavedState : View.BaseSavedState
    {
        private int savedPosition;
        private float expansionFraction;
        public ExpandableSavedState(IParcelable superState) : base(superState)
        {
        }

        private ExpandableSavedState(Parcel source) : base(source)
        {
            // Reads must follow the order used in WriteToParcel: the base state first, then the
            // int, then the float.
            this.SavedPosition = source.ReadInt();
            this.ExpansionFraction = source.ReadFloat();
        }

        public ExpandableSavedState(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public int SavedPosition
        {
            get { return this.savedPosition; }
            set
            {
                this.savedPosition = value;
            }
        }

        /// <summary>
        /// Set only by the parcel constructor, so a state built from a super state writes 0 here.
        /// </summary>
        private float ExpansionFraction
        {
            get { return this.expansionFraction; }
            set
            {
                this.expansionFraction = value;
            }
        }

        public override void WriteToParcel(Parcel dest, ParcelableWriteFlags flags)
        {
            base.WriteToParcel(dest, flags);
            dest.WriteInt(this.SavedPosition);
            dest.WriteFloat(this.ExpansionFraction);
        }

        public static ExpandableSavedState CreateFromParcel(Parcel source)
        {
            return new ExpandableSavedState(source);
        }

        public static ExpandableSavedState[] NewArray(int size)
        {
            return new ExpandableSavedState[size];
        }
    }
}
