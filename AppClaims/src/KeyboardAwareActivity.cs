/*
 * Raises BeforeTouch ahead of every touch dispatch, and BeforeKeyDown for each key-down event and
 * for each text change or editor action in the TextViews of its content tree, so other code can
 * react just before user input is applied. Both SetContentView overloads walk the newly set view
 * tree and register the activity itself as text watcher and editor-action listener on each
 * TextView found. Between OnResume and OnPause a global-layout handler compares the visible window
 * frame with the root view height and records in a private flag whether the soft keyboard covers
 * more than 15% of the screen. ReleaseAndroidReferences disposes the cached content view that this
 * handler reads.
 */
using System;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Java.Interop;
using Object = Java.Lang.Object;

namespace App.Claims
{
    /// <summary>
    /// Base activity
    /// </summary>
    public abstract class KeyboardAwareActivity : LifetimeScopedActivity, TextView.IOnEditorActionListener, ITextWatcher, IInputInterceptor
    {
        /// <summary>
        /// The content
        /// </summary>
        private View content;

        /// <summary>
        /// if the keyboard is open
        /// </summary>
        private bool isKeyboardOpen;

        protected KeyboardAwareActivity()
        {
        }

        protected KeyboardAwareActivity(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        /// <summary>
        /// Event raised for before key down
        /// </summary>
        public event EventHandler BeforeKeyDown;

        /// <summary>
        /// Event raised for before touch
        /// </summary>
        public event EventHandler<MotionEvent> BeforeTouch;

        /// <summary>
        /// Called when [resume]
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            // The content frame is looked up again on every resume, so the handler added next is
            // attached to the view tree that is current at that point.
            content = Window.DecorView.FindViewById(Android.Resource.Id.Content);

            // Added here and removed in OnPause with the same delegate, so the keyboard check runs
            // only while the activity is in the foreground and is never subscribed twice across
            // resume cycles.
            content.ViewTreeObserver.GlobalLayout += DetectKeyboard;
        }

        /// <summary>
        /// Called when [pause]
        /// </summary>
        protected override void OnPause()
        {
            content.ViewTreeObserver.GlobalLayout -= DetectKeyboard;
            base.OnPause();
        }

        /// <inheritdoc/>
        public override void SetContentView(int layoutResID)
        {
            base.SetContentView(layoutResID);
            // A layout resource is inflated into the content frame, so child 0 of that frame is
            // the root of the inflated layout and is where the walk starts.
            var view = FindViewById<ViewGroup>(global::Android.Resource.Id.Content).GetChildAt(
              index: 0);
            this.PrepareSecurityViews(view);
        }

        /// <inheritdoc/>
        public override void SetContentView(View view)
        {
            base.SetContentView(view);
            this.PrepareSecurityViews(view);
        }

        /// <inheritdoc/>
        public override bool DispatchTouchEvent(MotionEvent e)
        {
            // Subscribers run synchronously before the hierarchy sees the event, so they are told
            // of every touch, including ones a child consumes later; the base result is returned
            // unchanged.
            if (BeforeTouch != null)
            {
                BeforeTouch(this, e);
            }

            return base.DispatchTouchEvent(e);
        }

        /// <summary>
        /// Dispatch keyboard event.
        /// </summary>
        /// <param name="e">Event.</param>
        /// <returns>Whether the key dispatch was handled.</returns>
        public override bool DispatchKeyEvent(KeyEvent e)
        {
            // Only down actions notify, so one press with its down and up events raises
            // BeforeKeyDown once, while a held key that repeats its down event raises it each
            // time.
            if (e.Action == KeyEventActions.Down)
            {
                this.OnBeforeKeyDown();
            }

            return base.DispatchKeyEvent(e);
        }

        /// <summary>
        /// Fires before the key is down.
        /// </summary>
        private void OnBeforeKeyDown()
        {
            if (this.BeforeKeyDown == null)
            {
                return;
            }

            this.BeforeKeyDown(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returning false leaves the action unconsumed, so the TextView still runs its default
        /// handling, such as moving focus or closing the keyboard.
        /// </summary>
        public bool OnEditorAction(TextView v, [GeneratedEnum] ImeAction actionId, KeyEvent e)
        {
            this.OnBeforeKeyDown();
            return false;
        }

        public void AfterTextChanged(IEditable s)
        {
        }

        /// <summary>
        /// Every edit raises BeforeKeyDown before the text changes, which covers soft-keyboard
        /// input that commits text without going through DispatchKeyEvent.
        /// </summary>
        public void BeforeTextChanged(Java.Lang.ICharSequence text, int start, int before, int after)
        {
            this.OnBeforeKeyDown();
        }

        public void OnTextChanged(Java.Lang.ICharSequence text, int start, int before, int after)
        {
        }

        protected override void ReleaseAndroidReferences()
        {
            // Clearing the field makes DetectKeyboard return early if a layout callback still
            // arrives after release.
            if (this.content != null)
            {
                this.content.Dispose();
                this.content = null;
            }

            base.ReleaseAndroidReferences();
        }

        /// <summary>
        /// Prepares the security views.
        /// </summary>
        /// <param name="view">The view.</param>
        private void PrepareSecurityViews(View view)
        {
            if (view == null)
            {
                return;
            }

            // A TextView is treated as a leaf: it gets both listeners and the walk stops there.
            if (view is TextView editText)
            {
                editText.AddTextChangedListener(watcher: this);
                editText.SetOnEditorActionListener(listener: this);
                return;
            }

            // Views that are neither TextView nor ViewGroup end the recursion.
            if (view is not ViewGroup viewGroup)
            {
                return;
            }

            // Depth-first over the children present now; views added to the tree later are not
            // hooked.
            for (var i = 0; i < viewGroup.ChildCount; i++)
            {
                var childView = viewGroup.GetChildAt(i);
                PrepareSecurityViews(childView);
            }
        }

        public void DetectKeyboard(object sender, EventArgs e)
        {
            if (this.content == null)
            {
                return;
            }

            // The rectangle receives the visible part of the window; when the keyboard is shown
            // its bottom is the keyboard's top edge.
            var r = new Rect();
            this.content.GetWindowVisibleDisplayFrame(r);
            var screenHeight = content.RootView.Height;

            // Example: root height 2000 and visible bottom 1400 give 600, above 2000 × 0.15 = 300,
            // so the keyboard counts as open; a bottom of 1950 gives 50, below 300, so a strip
            // such as a navigation bar is not counted.
            var keypadHeight = screenHeight - r.Bottom;

            if (keypadHeight > screenHeight * 0.15)
            {
                // The flag is only written when the state changes, so repeated layout passes in
                // the same state leave it untouched.
                if (!this.isKeyboardOpen)
                {
                    this.isKeyboardOpen = true;
                }
            }
            else
            {
                if (this.isKeyboardOpen)
                {
                    this.isKeyboardOpen = false;
                }
            }
        }
    }
}
