/*
 * Lets an activity observe every key press, text edit, editor action and screen touch before
 * normal handling runs. Setting the content view walks the new view tree and registers the
 * activity as text watcher and editor action listener on each TextView, so edits and IME actions
 * raise BeforeKeyDown, just as key-down events from DispatchKeyEvent do. DispatchTouchEvent raises
 * BeforeTouch. Between OnResume and OnPause, a global layout listener on the content view compares
 * the visible window frame with the root height to track soft keyboard visibility.
 */
using System;
using System.Threading;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;

namespace App.Claims
{
    /// <summary>
    /// Base <see cref="AppCompatActivity"/> with additional functionality such as keyboard, key and touch handling.
    /// </summary>
    public abstract class KeyboardAwareActivity2 : TrackedActivity, TextView.IOnEditorActionListener, Android.Text.ITextWatcher, IKeyAndTouchNotifier
    {
        /// <summary>
        /// Root content view used to detect the keyboard.
        /// </summary>
        private Android.Views.View activityRoot;

        /// <summary>
        /// Keyboard state.
        /// </summary>
        private bool keyboardIsVisible;

        /// <summary>
        /// Event handles raised before a key press or text change is processed.
        /// </summary>
        private EventHandler beforeKeyDown;

        /// <summary>
        /// Event handles when the touch of the screen is about to be process.
        /// </summary>
        private EventHandler<MotionEvent> beforeTouch;

        protected KeyboardAwareActivity2()
        {
        }

        /// <summary>
        /// The Xamarin.Android runtime uses this constructor to wrap an existing Java instance; the
        /// handle and ownership go straight to the base class.
        /// </summary>
        protected KeyboardAwareActivity2(nint javaReference, Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <inheritdoc/>
        protected override void OnResume()
        {
            base.OnResume();

            this.activityRoot = this.Window.DecorView.FindViewById(Android.Resource.Id.Content);

            // Paired with the removal in OnPause; without it, each resume would add another
            // subscription and OnGlobalLayout would run several times per layout pass.
            this.activityRoot.ViewTreeObserver.GlobalLayout += this.OnGlobalLayout;
        }

        /// <inheritdoc/>
        protected override void OnPause()
        {
            this.activityRoot.ViewTreeObserver.GlobalLayout -= this.OnGlobalLayout;

            base.OnPause();
        }

        /// <summary>
        /// Raised before a key press or text change is processed.
        /// </summary>
        public event EventHandler BeforeKeyDown
        {
            add
            {
                EventHandler prevHandler = null;
                EventHandler newHandler = null;
                EventHandler handler;

                // Lock-free add: the combined delegate is swapped in only if the field still holds
                // the value it was built from; if another thread changed it in between,
                // CompareExchange returns that newer value and the loop rebuilds from it.
                do
                {
                    handler = this.beforeKeyDown;
                    prevHandler = handler;
                    newHandler = (EventHandler)Delegate.Combine(prevHandler, value);

                    handler = Interlocked.CompareExchange(ref this.beforeKeyDown, newHandler, prevHandler);
                }
                while (handler != prevHandler);
            }

            remove
            {
                EventHandler prevHandler, newHandler;
                EventHandler thisHandler = this.beforeKeyDown;

                // Same compare-and-swap retry as add; Delegate.Remove drops the last matching
                // occurrence, and if value isn't subscribed the list comes back unchanged and the
                // loop still ends.
                do
                {
                    prevHandler = thisHandler;
                    newHandler = (EventHandler)Delegate.Remove(prevHandler, value);
                    thisHandler = Interlocked.CompareExchange<EventHandler>(ref this.beforeKeyDown, newHandler, prevHandler);
                }
                while ((object)thisHandler != (object)prevHandler);
            }
        }

        /// <summary>
        /// Event handles when the touch of the screen is about to be process.
        /// </summary>
        public event EventHandler<MotionEvent> BeforeTouch
        {
            add
            {
                EventHandler<MotionEvent> prevHandler = null;
                EventHandler<MotionEvent> newHandler = null;
                EventHandler<MotionEvent> handler;

                do
                {
                    handler = this.beforeTouch;
                    prevHandler = handler;
                    newHandler =
                        (EventHandler<MotionEvent>)
                        Delegate.Combine(prevHandler, value);

                    handler = Interlocked.CompareExchange(ref this.beforeTouch, newHandler, prevHandler);
                }
                while (handler != prevHandler);
            }

            remove
            {
                EventHandler<MotionEvent> prevHandler, newHandler;
                EventHandler<MotionEvent> thisHandler = this.beforeTouch;

                do
                {
                    prevHandler = thisHandler;
                    newHandler = (EventHandler<MotionEvent>)Delegate.Remove(prevHandler, value);
                    thisHandler = Interlocked.CompareExchange(ref this.beforeTouch, newHandler, prevHandler);
                }
                while ((object)thisHandler != (object)prevHandler);
            }
        }

        /// <inheritdoc/>
        public override void SetContentView(int layoutResID)
        {
            var rootView = default(Android.Views.View);

            base.SetContentView(layoutResID);

            // The first child of the system content frame is the root of the inflated layout; if
            // there is none, rootView stays null and HookUpControlEvents returns without hooking
            // anything.
            if (this.FindViewById<Android.Views.ViewGroup>(Android.Resource.Id.Content) is var parentView &&
                parentView.GetChildAt(0) is var firstChild &&
                firstChild is not null)
            {
                rootView = firstChild;
            }

            this.HookUpControlEvents(rootView);
        }

        /// <inheritdoc/>
        public override void SetContentView(Android.Views.View view)
        {
            base.SetContentView(view);

            this.HookUpControlEvents(view);
        }

        /// <inheritdoc/>
        public bool OnEditorAction(TextView v, [Android.Runtime.GeneratedEnum] Android.Views.InputMethods.ImeAction actionId, KeyEvent e)
        {
            this.FireBeforeKeyDownEvent();

            // Returning false leaves the action unconsumed, so the text view's default IME
            // handling still runs after BeforeKeyDown.
            return false;
        }

        /// <inheritdoc/>
        public void AfterTextChanged(Android.Text.IEditable s)
        {
        }

        /// <inheritdoc/>
        public void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
        {
            // Raised before the edit is applied, so handlers see the text as it was.
            this.FireBeforeKeyDownEvent();
        }

        /// <inheritdoc/>
        public void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
        {
        }

        /// <inheritdoc/>
        public override bool DispatchTouchEvent(MotionEvent ev)
        {
            // Raised for every touch before any child view sees it; handlers can't change how the
            // touch is dispatched.
            this.beforeTouch?.Invoke(this, ev);

            return base.DispatchTouchEvent(ev);
        }

        /// <inheritdoc/>
        public override bool DispatchKeyEvent(KeyEvent e)
        {
            // Only the down action fires, so one press and release raises BeforeKeyDown once,
            // while each repeated down event from a held key fires again.
            if (e.Action == KeyEventActions.Down)
            {
                this.FireBeforeKeyDownEvent();
            }

            return base.DispatchKeyEvent(e);
        }

        /// <inheritdoc/>
        protected override void ReleaseAndroidReferences()
        {
            if (this.activityRoot != null)
            {
                // Disposes only the managed wrapper; clearing the field makes OnGlobalLayout
                // return early afterwards.
                this.activityRoot.Dispose();
                this.activityRoot = null;
            }

            base.ReleaseAndroidReferences();
        }

        /// <summary>
        /// Depth-first walk: each TextView gets the activity as text watcher and editor action
        /// listener, group children are visited in index order, and other views are ignored. Views
        /// added after this call aren't reached.
        /// </summary>
        private void HookUpControlEvents(Android.Views.View rootView)
        {
            if (rootView is null)
            {
                return;
            }

            if (rootView is TextView rootTextFieldView)
            {
                rootTextFieldView.AddTextChangedListener(this);
                rootTextFieldView.SetOnEditorActionListener(this);

                return;
            }

            if (rootView is ViewGroup viewGroup)
            {
                for (int i = 0; i < viewGroup.ChildCount; ++i)
                {
                    Android.Views.View child = viewGroup.GetChildAt(i);

                    this.HookUpControlEvents(child);
                }
            }
        }

        private void FireBeforeKeyDownEvent()
        {
            if (this.beforeKeyDown is null)
            {
                return;
            }

            this.beforeKeyDown(this, EventArgs.Empty);
        }

        /// <summary>
        /// Tracks whether the soft keyboard is visible when the layout changes.
        /// </summary>
        public void OnGlobalLayout(object sender, EventArgs e)
        {
            if (this.activityRoot is null)
            {
                return;
            }

            Android.Graphics.Rect r = new Android.Graphics.Rect();

            // Fills r with the part of the window not covered by system UI such as the soft
            // keyboard.
            this.activityRoot.GetWindowVisibleDisplayFrame(r);
            int heightMax = this.activityRoot.RootView.Height;
            // The keyboard counts as visible when more than 15% of the root height lies below the
            // visible frame. Example: with a height of 2000, r.Bottom 1300 gives 700 > 300, so
            // visible; r.Bottom 1900 gives 100, so hidden.
            if (heightMax - r.Bottom > heightMax * 0.15)
            {
                if (!this.keyboardIsVisible)
                {
                    this.keyboardIsVisible = true;
                }
            }
            else
            {
                if (this.keyboardIsVisible)
                {
                    this.keyboardIsVisible = false;
                }
            }
        }
    }
}
