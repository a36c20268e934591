/*
 * Tracks a Material bottom sheet's state and raises ShownChanged with a boolean when the sheet
 * moves between expanded and the dragging, collapsed or hidden states. OnStateChanged maps each
 * new state to a flag through the IsSheetDraggable setter, and that setter raises the event only
 * when the flag actually flips. Handlers are added and removed with a compare-and-swap loop so
 * that concurrent subscriptions cannot overwrite each other.
 */
using Google.Android.Material.BottomSheet;
using System;
using Android.Views;

namespace App.Claims
{
    internal sealed class BottomSheetStateListener : BottomSheetBehavior.BottomSheetCallback
    {
        /// <summary>
        /// Starts true, so a first collapsed, hidden or dragging state raises nothing, and the
        /// first expanded state raises false.
        /// </summary>
        private bool isSheetDraggable = true;
        private EventHandler<bool> sheetStateChanged;
        public BottomSheetStateListener()
        {
        }

        public BottomSheetStateListener(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public event EventHandler<bool> ShownChanged
        {
            add
            {   EventHandler<bool> prevHandler;
                EventHandler<bool> newHandler;
                EventHandler<bool> h = sheetStateChanged;
                do
                {
                    prevHandler = h;
                    newHandler = (EventHandler<bool>)System.Delegate.Combine(prevHandler, value);
                    // If another thread replaced the delegate since it was read, CompareExchange
                    // returns that newer value, and the loop combines again against it.
                    h = System.Threading.Interlocked.CompareExchange(ref sheetStateChanged, newHandler, prevHandler);
                }
                while (h != prevHandler);
            }

            remove
            {   EventHandler<bool> prevHandler;
                EventHandler<bool> newHandler;
                EventHandler<bool> h = sheetStateChanged;
                do
                {
                    prevHandler = h;
                    newHandler = (EventHandler<bool>)System.Delegate.Remove(prevHandler, value);
                    h = System.Threading.Interlocked.CompareExchange(ref sheetStateChanged, newHandler, prevHandler);
                }
                while (h != prevHandler);
            }
        }

        private bool IsSheetDraggable
        {
            get => this.isSheetDraggable;
            set
            {
                if (this.isSheetDraggable == value)
                {
                    return;
                }

                this.isSheetDraggable = value;
                this.OnSheetStateChanged(this.isSheetDraggable);
            }
        }

        private void OnSheetStateChanged(bool isSheetDraggable)
        {
            // Copied to a local so a concurrent unsubscribe cannot null the field between the null
            // check and the call.
            var handler = this.sheetStateChanged;
            handler?.Invoke(this, isSheetDraggable);
        }
        public override void OnSlide(View bottomSheet, float slideOffset)
        {
        }

        public override void OnStateChanged(View bottomSheet, int newState)
        {
            switch (newState)
            {
                case BottomSheetBehavior.StateExpanded:
                    this.IsSheetDraggable = false;
                    break;
                case BottomSheetBehavior.StateDragging or BottomSheetBehavior.StateCollapsed
                    or BottomSheetBehavior.StateHidden:
                    this.IsSheetDraggable = true;
                    break;
                // Settling and any other state leave the flag and the subscribers untouched.
                default:
                    break;
            }
        }
    }
}
