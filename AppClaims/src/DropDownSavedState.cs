using System;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace App.Claims
{
    // <summary>
    // Class containing the drop down's saved state
    // </summary>
    [Register("ExpandableSavedState")]
    public class DropDownSavedState : View.BaseSavedState
    {
        /// <summary>
        /// Gets or sets the selected position.
        /// </summary>
        /// <value>The selected position.</value>
        public int SelectedPosition { get; set; }

        /// <summary>
        /// Gets or sets the expand speed.
        /// </summary>
        /// <value>The expand speed.</value>
        private float ExpandSpeed { get; set; }

        // <summary>
        // Initializes a new instance of the <see cref="DropDownSavedState"/> class.
        // </summary>
        // <param name="superState">Super state.</param>
        public DropDownSavedState(IParcelable superState) : base(superState)
        {
        }

        // <summary>
        // Restores the state from a parcel.
        // </summary>
        // <param name="parcel">Parcel.</param>
        private DropDownSavedState(Parcel parcel) : base(parcel)
        {
            // Reads must match the write order in WriteToParcel exactly: position as an int, then
            // the speed as a float. Swapping them or adding a field on one side only misreads
            // every value after it.
            this.SelectedPosition = parcel.ReadInt();
            this.ExpandSpeed = parcel.ReadFloat();
        }

        // <summary>
        // Initializes a new instance of the <see cref="DropDownSavedState"/> class.
        // </summary>
        // <param name="handle">Handle.</param>
        // <param name="transfer">Transfer.</param>
        public DropDownSavedState(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        // <summary>
        // Writes the selected position and the expand speed to the parcel.
        // </summary>
        // <param name="out">Out.</param>
        // <param name="flags">Flags.</param>
        public override void WriteToParcel(Parcel @out, [GeneratedEnum] ParcelableWriteFlags flags)
        {
            // The base state goes first so the constructor taking a parcel can let the base class
            // consume its part before this class reads its own two fields.
            base.WriteToParcel(@out, flags);
            @out.WriteInt(this.SelectedPosition);
            @out.WriteFloat(this.ExpandSpeed);
        }

        // <summary>
        // Creates the state from a parcel.
        // </summary>
        // <param name="parcel">Parcel.</param>
        public static DropDownSavedState CreateFromParcel(Parcel parcel)
        {
            // Callers that rebuild state from a parcel go through here. The private constructor is
            // the only path that reads SelectedPosition back.
            return new DropDownSavedState(parcel);
        }

        // <summary>
        // Creates an array of states.
        // </summary>
        // <param name="size">Size.</param>
        public static DropDownSavedState[] NewArray(int size)
        {
            // Returns an array of nulls of the requested length. The elements are filled in by the
            // parcel machinery, not here.
            return new DropDownSavedState[size];
        }
    }
}
