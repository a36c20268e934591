/*
 * Button that closes the on-screen keyboard when clicked. Each constructor subscribes the click
 * handler and Dispose unsubscribes it. The handler reaches the input method service through the
 * activity that the view's Context refers to.
 */
using System;
using Android.App;
using Android.Content;
using Android.Util;
using Android.Views.InputMethods;
using AndroidX.AppCompat.Widget;

namespace App.Claims
{
    [Android.Runtime.Register("bravavel/mobile/mybupa/droid/controls/HideKeyboardButton")]
    public class HideKeyboardButton : AppCompatButton
    {
        public HideKeyboardButton(Context context) : base(context)
        {
            this.Initialize();
        }

        public HideKeyboardButton(Context context, IAttributeSet attributes) : base(context, attributes)
        {
            this.Initialize();
        }

        public HideKeyboardButton(Context context, IAttributeSet attributes, int defStyleAttrs)
            : base(context, attributes, defStyleAttrs)
        {
            this.Initialize();
        }

        public HideKeyboardButton(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            this.Initialize();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Click -= HideKeyboardButtonClick;
            }

            base.Dispose(disposing);
        }

        private void Initialize()
        {
            Click += HideKeyboardButtonClick;
        }

        private void HideKeyboardButtonClick(object sender, EventArgs args)
        {
            // If the view's context is not an Activity itself, for example a wrapping context, the
            // click does nothing.
            if (!(Context is Activity activity))
                return;

            HideKeyboard(activity);
        }

        private static void HideKeyboard(Activity activity)
        {
            var inputManager = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);
            // The keyboard is hidden using the focused view's window token; with no focused view,
            // nothing is done.
            if (activity.CurrentFocus != null)
                inputManager.HideSoftInputFromWindow(activity.CurrentFocus.WindowToken, 0);
        }
    }
}
