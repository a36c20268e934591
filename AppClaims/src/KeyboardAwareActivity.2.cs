/*
 * Keeps an activity's content from being covered by the soft keyboard and hides the keyboard when
 * the activity stops. Each SetContentView overload caches the first child of the content frame.
 * OnResume attaches global-layout handlers and OnPause detaches them. On each decor layout pass,
 * the cached view's bottom padding is set to the screen height minus the visible frame bottom.
 * ReleaseAndroidReferences disposes and clears both cached view wrappers.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Autofac;
using System;

namespace App.Claims
{
    public abstract class KeyboardAwareActivity : KeyboardAwareActivity2
    {
        /// <summary>
        /// Lazy, so the container is only queried the first time Value is read, not while the
        /// activity is being constructed.
        /// </summary>
        private readonly Lazy<IExtendedDialogService> dialogService;
        
        /// <summary>
        /// First child of the content frame; it receives the bottom padding and is refreshed after
        /// every SetContentView call.
        /// </summary>
        private  global::Android.Views.View contentView;
        
        private  bool isKeyboardVisible = false;
        
        private global::Android.Views.View rootLayoutView;
        
        private readonly bool addKeyboardOffsetHack = true;

        protected KeyboardAwareActivity()
        {
            dialogService = new(() => ContainerSetup.Container.Resolve<IExtendedDialogService>());
        }

        /// <summary>
        /// Subclasses can override this to false, which stops OnResume and OnPause from attaching
        /// or detaching either layout handler.
        /// </summary>
        protected virtual bool AddKeyboardOffsetHack => addKeyboardOffsetHack;

        /// <summary>
        /// Constructor used when the runtime wraps an existing Java object; it sets up the same
        /// lazy resolution as the default constructor.
        /// </summary>
        protected KeyboardAwareActivity(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            dialogService = new(() => ContainerSetup.Container.Resolve<IExtendedDialogService>());
        }

        public override void SetContentView(int layoutResId)
        {
            base.SetContentView(layoutResId);
            // The child only exists after the base call has inflated or attached the layout, so
            // caching must come second.
            CacheContentView();
        }
        public override void SetContentView(global::Android.Views.View view)
        {
            base.SetContentView(view);
            CacheContentView();
        }
        public override void SetContentView(global::Android.Views.View view, global::Android.Views.ViewGroup.LayoutParams layoutParams)
        {
            base.SetContentView(view, layoutParams);
            CacheContentView();
        }
        protected override void ReleaseAndroidReferences()
        {
            // Disposing releases the managed wrapper's Java reference, and nulling the field makes
            // OnDecorGlobalLayout return early afterwards.
            if (contentView != null)
            {
                contentView.Dispose();
                contentView = null;
            }
            if (rootLayoutView != null)
            {
                rootLayoutView.Dispose();
                rootLayoutView = null;
            }
            base.ReleaseAndroidReferences();
        }
        protected override void OnResume()
        {
            if (AddKeyboardOffsetHack)
            {
                // Subscribing here and removing in OnPause keeps exactly one subscription per
                // resumed period, so a handler is not attached twice.
                SubscribeDecorLayout();
                global::Android.Views.View b = Window?.DecorView.FindViewById(global::Android.Resource.Id.Content);
                if (b?.ViewTreeObserver != null)
                {
                    b.ViewTreeObserver.GlobalLayout += OnContentGlobalLayout;
                }
            }
            base.OnResume();
        }
        protected override void OnPause()
        {
            base.OnPause();
            if (AddKeyboardOffsetHack)
            {
                UnsubscribeDecorLayout();
                global::Android.Views.View b = Window?.DecorView.FindViewById(global::Android.Resource.Id.Content);
                if (b?.ViewTreeObserver != null)
                {
                    b.ViewTreeObserver.GlobalLayout -= OnContentGlobalLayout;
                }
            }
        }

        protected override void OnStop()
        {
            // Runs before the base call, while the window token of the focused view is still
            // valid.
            HideKeyboard();
            base.OnStop();
        }

        private void CacheContentView()
        {
            ViewGroup b = FindViewById<ViewGroup>(global::Android.Resource.Id.Content);
            // GetChildAt(0) yields the root of the layout that was set; a missing content frame
            // leaves the field null.
            contentView = b?.GetChildAt(0);
        }

        private void SubscribeDecorLayout()
        {
            if (Window?.DecorView.ViewTreeObserver != null)
            {
                Window.DecorView.ViewTreeObserver.GlobalLayout += OnDecorGlobalLayout;
            }
        }

        private void UnsubscribeDecorLayout()
        {
            if (Window?.DecorView.ViewTreeObserver != null)
            {
                Window.DecorView.ViewTreeObserver.GlobalLayout -= OnDecorGlobalLayout;
            }
        }

        /// <summary>
        /// Method used to handle padding for keyboard offsets
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        private void OnDecorGlobalLayout(object sender, EventArgs e)
        {
            // Without a cached view there is nothing to pad, so layout passes before
            // SetContentView are ignored.
            if (contentView == null)
            {
                return;
            }

            Rect b = new();
            Window?.DecorView.GetWindowVisibleDisplayFrame(b);
            Resources r = (Window?.DecorView.Context ?? global::Android.App.Application.Context).Resources;
            int? t = r?.DisplayMetrics?.HeightPixels;
            // Example: HeightPixels 1920 and a visible bottom of 1200 give 720, above 150, so
            // bottom padding becomes 720. If t is null the difference is null, the comparison is
            // false, and padding is reset to 0.
            if (t - b.Bottom > 150)
            {
                // Skips SetPadding when the value already matches, so a layout pass that changes
                // nothing does not set it again.
                if (contentView.PaddingBottom != t - b.Bottom)
                {
                    // t is non-null here because the comparison above succeeded, so
                    // GetValueOrDefault returns the real height.
                    contentView.SetPadding(0, 0, 0, t.GetValueOrDefault() - b.Bottom);
                }
                if (!isKeyboardVisible)
                {
                    isKeyboardVisible = true;
                }
            }
            else
            {
                if (contentView.PaddingBottom != 0)
                {
                    contentView.SetPadding(0, 0, 0, 0);
                }
                if (isKeyboardVisible)
                {
                    isKeyboardVisible = false;
                }
            }
        }
        private void OnContentGlobalLayout(object sender, EventArgs e)
        {
            if (rootLayoutView == null)
            {
                return;
            }
            Rect b = new();
            rootLayoutView?.GetWindowVisibleDisplayFrame(b);

            int? rootViewHeight = rootLayoutView?.RootView?.Height;
            // The threshold scales with the root height: with a height of 2000 and a bottom of
            // 1500, the difference of 500 exceeds 300, so the keyboard is treated as visible.
            if (rootViewHeight - b.Bottom > rootViewHeight * 0.15)
            {
                // keyboard is in view
                if (!isKeyboardVisible)
                {
                    isKeyboardVisible = true;
                }
            }
            else
            {
                if (isKeyboardVisible)
                {
                    // keyboard is excluded from view
                    isKeyboardVisible = false;
                }
            }
        }
        private void HideKeyboard()
        {
            var viewFocus = CurrentFocus;
            // Falls back to a new unattached view so that a window token can still be read when
            // nothing has focus.
            viewFocus ??= new global::Android.Views.View(this);
            // JavaCast is needed because GetSystemService returns a generic Java object; the
            // method stops if no input method service is returned.
            var b = GetSystemService(Context.InputMethodService)?.JavaCast<InputMethodManager>();
            if (b == null)
            {
                return;
            }

            const HideSoftInputFlags flags = HideSoftInputFlags.None;
            b.HideSoftInputFromWindow(viewFocus.WindowToken, flags);
        }

    }
}
