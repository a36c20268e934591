/*
 * Turns ViewPager2 page selections into a weakly held .NET event, so subscribers to PageChanged
 * are not kept alive by the callback; the selected position is the event argument.
 */
using System;
using Android.Runtime;
using AndroidX.ViewPager2.Widget;
using WeakEvent;

namespace App.Claims
{
    public class PageChangedCallback : ViewPager2.OnPageChangeCallback
    {
        public PageChangedCallback()
        {
        }

        public PageChangedCallback(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference,
            transfer)
        {
        }

        private readonly WeakEventSource<int> pageChangedEventSource = new WeakEventSource<int>();

        public event EventHandler<int> PageChanged
        {
            add => pageChangedEventSource.Subscribe(value);
            remove => pageChangedEventSource.Unsubscribe(value);
        }

        public override void OnPageSelected(int position)
        {
            // Raised on each selection, passing the new zero-based position to every live
            // subscriber.
            pageChangedEventSource.Raise(this, position);
        }
    }
}
