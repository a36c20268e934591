/*
 * Activity base that raises BeforeTouch before each touch dispatch and BeforeKeyDown before key
 * presses, editor actions and text edits in the content's text views. Text views are hooked once,
 * when the content view is set, by walking the view tree. While resumed, a global layout listener
 * on the content root compares the visible window frame with the root height to track whether the
 * soft keyboard is open.
 */
using System;
using Android.Content.Res;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

namespace App.Claims
{
    public class KeyboardAwareActivity2 : LifecycleActivity, 
        TextView.IOnEditorActionListener, ITextWatcher, IInputInterceptor
    {
        private View rootView;
        /// <summary>
        /// True while the estimated keyboard height exceeds 15% of the root view height; updated
        /// only from ListenerKeyboardVisibility.
        /// </summary>
        private bool keyPadOpen = false;

        public event EventHandler<MotionEvent> BeforeTouch;
        public event EventHandler BeforeKeyDown;

        protected KeyboardAwareActivity2()
        {
        }

        protected KeyboardAwareActivity2(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Returns null rather than throwing when Resources is not available.
        /// </summary>
        public override AssetManager Assets => Resources?.Assets;

        protected override void OnResume()
        {
            base.OnResume();
            rootView = Window.DecorView.FindViewById(Android.Resource.Id.Content);
            // The listener is attached on every resume and removed in OnPause, so it is registered
            // once at a time.
            rootView.ViewTreeObserver.GlobalLayout += ListenerKeyboardVisibility;
        }
        
        protected override void OnPause()
        {
            try
            {
                rootView.ViewTreeObserver.GlobalLayout -= ListenerKeyboardVisibility;
            }
            catch (ObjectDisposedException)
            {
                //Nothing to do
            }

            base.OnPause();
        }

        public override void SetContentView(int layoutResID)
        {
            base.SetContentView(layoutResID);
            // The inflated layout is the first child of the platform content frame, so that child
            // is where the walk starts.
            RecursiveConfigureEventListeners(FindViewById<ViewGroup>(Android.Resource.Id.Content).GetChildAt(0));
        }
        
        public override void SetContentView(View view)
        {
            base.SetContentView(view);
            RecursiveConfigureEventListeners(view);
        }

        public override bool DispatchTouchEvent(MotionEvent e)
        {
            BeforeTouch?.Invoke(this, e);
            return base.DispatchTouchEvent(e);
        }

        public override bool DispatchKeyEvent(KeyEvent e)
        {
            // Only the Down action counts, so each key press raises BeforeKeyDown once and not
            // again on release.
            if (e.Action == KeyEventActions.Down) OnKeyPressed();
            return base.DispatchKeyEvent(e);
        }

        public bool OnEditorAction(TextView v, [GeneratedEnum] ImeAction actionId, KeyEvent e)
        {
            OnKeyPressed();
            // Returning false leaves the editor action to the default handling.
            return false;
        }

        public void AfterTextChanged(IEditable s)
        {
        }

        public void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
        {
            // Text about to change is treated as a key press, which also covers input that arrives
            // through the soft keyboard.
            OnKeyPressed();
        }

        public void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
        {
        }

        protected override void OnDestroy()
        {
            if (rootView != null)
            {
                rootView.Dispose();
                rootView = null;
            }

            base.OnDestroy();
        }
        
        /// <summary>
        /// Views added after SetContentView are not hooked. A TextView (which includes EditText)
        /// gets both listeners; a ViewGroup is walked child by child.
        /// </summary>
        private void RecursiveConfigureEventListeners(View topView)
        {
            if (topView == null) return;

            if (topView is TextView topTextView)
            {
                topTextView.SetOnEditorActionListener(this);
                topTextView.AddTextChangedListener(this);
                return;
            }

            if (topView is ViewGroup topViewGroup)
            {
                for (var position = 0; position < topViewGroup.ChildCount; position++)
                {
                    var child = topViewGroup.GetChildAt(position);
                    RecursiveConfigureEventListeners(child);
                }
            }
        }

        private void OnKeyPressed()
        {
            BeforeKeyDown?.Invoke(this, System.EventArgs.Empty);
        }
        
        /// <summary>
        /// The space below the visible frame is taken as the keyboard. Example: root height 2000
        /// and frame bottom 1200 give 800, above the 300 threshold, so the keyboard counts as open.
        /// </summary>
        private void ListenerKeyboardVisibility(object sender, EventArgs e)
        {
            if (rootView == null) return;
            
            try
            {
                Android.Graphics.Rect r = new Android.Graphics.Rect();

                rootView.GetWindowVisibleDisplayFrame(r);

                var screenHeight = rootView.RootView.Height;
                var keyboardHeight = screenHeight - r.Bottom;

                if (keyboardHeight > screenHeight * 0.15)
                {
                    if (!keyPadOpen)
                        keyPadOpen = true;
                }
                else
                {
                    if (keyPadOpen != false)
                        keyPadOpen = false;
                }
            }
            catch (ObjectDisposedException)
            {
                //Nothing to do
            }
        }
    }
}
