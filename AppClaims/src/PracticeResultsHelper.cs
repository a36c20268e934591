/*
 * Turns bottom-sheet state reports into a single collapsed flag and raises ExpandedChanged only
 * when that flag flips. The handler argument is the collapsed flag, so it is true when the sheet
 * has closed and false when it has opened.
 */
using Android.Runtime;
using Android.Views;
using Google.Android.Material.BottomSheet;
using System;

namespace App.Claims
{
    internal sealed class PracticeResultsHelper : Google.Android.Material.BottomSheet.BottomSheetBehavior.BottomSheetCallback
    {
        /// <summary>
        /// Starts as collapsed, so Collapsed, Dragging or Hidden reports before any expansion raise
        /// nothing; the first event comes from the first StateExpanded.
        /// </summary>
        private bool isCollapsed = true;

        public PracticeResultsHelper()
        {
        }

        public PracticeResultsHelper(nint javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public event System.EventHandler<bool> ExpandedChanged;

        private bool IsCollapsed
        {
            get
            {
                return isCollapsed;
            }
            set
            {
                // Repeated reports of an equivalent state, e.g. Collapsed after Dragging, return
                // here and raise no duplicate event.
                if (isCollapsed == value)
                {
                    return;
                }
                isCollapsed = value;
                OnExpandedChanged(isCollapsed);
            }
        }

        private void OnExpandedChanged(bool value)
        {
            ExpandedChanged?.Invoke(this, value);
        }

        public override void OnSlide(global::Android.Views.View bottomSheet, float slideOffset)
        {
        }

        public override void OnStateChanged(global::Android.Views.View bottomSheet, int newState)
        {
            switch (newState)
            {
                case BottomSheetBehavior.StateExpanded:
                    IsCollapsed = false;
                    break;
                // Dragging counts as collapsed as soon as a drag starts, and states not listed
                // here leave the flag unchanged.
                case BottomSheetBehavior.StateDragging:
                case BottomSheetBehavior.StateCollapsed:
                case BottomSheetBehavior.StateHidden:
                    IsCollapsed = true;
                    break;
            }
        }
    }
}
