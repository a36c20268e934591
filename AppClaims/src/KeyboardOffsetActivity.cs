/*
 * Detects the soft keyboard from layout passes, pads the content so it sits above the keyboard,
 * and dismisses the current snackbar when the keyboard opens. The SetContentView overrides capture
 * the first child of the platform content frame. OnResume hooks global-layout listeners on the
 * decor view and the content frame, and OnPause removes them. Both listeners share the
 * keyboardOpen flag, so a snackbar is dismissed only when the keyboard goes from closed to open.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Google.Android.Material.Snackbar;
using Microsoft.Maui.ApplicationModel;
using Autofac;

namespace App.Claims
{
    /// <summary>
    /// This activity overrides OnResume and adds a listener for
    /// each time the layout changes. Any change in layout means the
    /// soft keyboard has opened or closed, in which case the content
    /// is padded and the Snackbar is dismissed.
    /// </summary>
    public abstract class KeyboardOffsetActivity : KeyboardAwareActivity
    {
        /// <summary>
        /// Resolved from the container on first use, not at construction.
        /// </summary>
        private readonly Lazy<IUserFeedbackService> userFeedbackService = new Lazy<IUserFeedbackService>(() => ContainerBootstrap.Container.Resolve<IUserFeedbackService>());

        private View contentChild;
        private bool keyboardOpen;
        private View layoutRootView;

        /// <summary>
        /// When false, OnResume and OnPause add and remove no listeners, so no padding or snackbar
        /// dismissal happens.
        /// </summary>
        protected virtual bool AddKeyboardOffsetHack { get; } = true;

        protected KeyboardOffsetActivity()
        {
        }

        protected KeyboardOffsetActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override void SetContentView(int layoutResId)
        {
            base.SetContentView(layoutResId);
            // Must run after the base call, since the content frame only gains its child once the
            // content view is set.
            CreateViewHierarchy();
        }

        public override void SetContentView(View view)
        {
            base.SetContentView(view);
            CreateViewHierarchy();
        }

        public override void SetContentView(View view, ViewGroup.LayoutParams @params)
        {
            base.SetContentView(view, @params);
            CreateViewHierarchy();
        }

        protected override void ReleaseAndroidReferences()
        {
            // Disposes the managed peers of the held views and nulls them. OnDecorLayout then
            // returns early until a content view is set again.
            if (contentChild != null)
            {
                contentChild.Dispose();
                contentChild = null;
            }

            if (layoutRootView != null)
            {
                layoutRootView.Dispose();
                layoutRootView = null;
            }

            base.ReleaseAndroidReferences();
        }

        protected override void OnResume()
        {
            // Listeners are added before the base resume and removed after the base pause. Each +=
            // is paired with a -= so repeated resume cycles do not stack handlers.
            if (AddKeyboardOffsetHack)
            {
                // Add the global layout listener to check if the keyboard has been opened
                AttachDecorLayoutListener();
                var contentView = Window?.DecorView.FindViewById(Android.Resource.Id.Content);

                if (contentView?.ViewTreeObserver != null)
                {
                    contentView.ViewTreeObserver.GlobalLayout += OnContentLayout;
                }
            }
           
            base.OnResume();
        }

        protected override void OnPause()
        {
            base.OnPause();

            if (AddKeyboardOffsetHack)
            {
                // Remove the global layout listener to check if the keyboard has been opened
                DetachDecorLayoutListener();
                var contentView = Window?.DecorView.FindViewById(Android.Resource.Id.Content);

                if (contentView?.ViewTreeObserver != null)
                {
                    contentView.ViewTreeObserver.GlobalLayout -= OnContentLayout;
                }
            }
        }

        protected override void OnStop()
        {
            HideKeyboard();
            base.OnStop();
        }

        /// <summary>
        /// This gets the frame layout view so we can adjust the padding
        /// later.
        /// </summary>
        private void CreateViewHierarchy()
        {
            var parent = FindViewById<ViewGroup>(Android.Resource.Id.Content);
            // Null when the content frame is missing or empty. OnDecorLayout does nothing while
            // this is null.
            contentChild = parent?.GetChildAt(0);
        }

        private void AttachDecorLayoutListener()
        {
            ViewTreeObserver viewTreeObserver = Window?.DecorView.ViewTreeObserver;
            if (viewTreeObserver != null)
            {
                Window.DecorView.ViewTreeObserver.GlobalLayout += OnDecorLayout;
            }
        }

        private void DetachDecorLayoutListener()
        {
            ViewTreeObserver viewTreeObserver = Window?.DecorView.ViewTreeObserver;
            if (viewTreeObserver != null)
            {
                Window.DecorView.ViewTreeObserver.GlobalLayout -= OnDecorLayout;
            }
        }

        private void OnDecorLayout(object sender, System.EventArgs eventArgs)
        {
            if (contentChild == null)
            {
                return;
            }

            var r = new Rect();
            var decorView = Window?.DecorView;
            decorView?.GetWindowVisibleDisplayFrame(r);
            var context = decorView?.Context ?? Android.App.Application.Context;
            var screenHeight = context.Resources?.DisplayMetrics?.HeightPixels;
            // Keyboard height is the screen height minus the bottom of the visible frame, e.g.
            // 2000 - 1200 = 800 pixels. If the display metrics are missing, the height defaults to
            // 0 and the result goes negative, which counts as closed.
            int keyboardHeight = screenHeight.GetValueOrDefault() - r.Bottom;

            // Gaps of 150 pixels or less are taken as closed, e.g. 2000 - 1950 = 50, so small gaps
            // leave the bottom padding at 0.
            if (keyboardHeight > 150)
            {
                // Padding is set only when it differs, since setting it requests another layout
                // pass that would fire this listener again.
                if (contentChild.PaddingBottom != keyboardHeight)
                {
                    contentChild.SetPadding(0, 0, 0, keyboardHeight);
                }

                // The dismiss happens once per opening. Later layout passes while the keyboard is
                // open only adjust the padding.
                if (keyboardOpen)
                {
                    return;
                }

                keyboardOpen = true;
                userFeedbackService.Value.DismissSnackBar();
                return;
            }

            // keyboard is closed
            if (contentChild.PaddingBottom != 0)
            {
                contentChild.SetPadding(0, 0, 0, 0);
            }

            // Set to false since the keyboard will be open if it opens after being closed
            if (keyboardOpen)
            {
                keyboardOpen = false;
            }
        }

        private void OnContentLayout(object sender, System.EventArgs eventArgs)
        {
            if (layoutRootView == null)
            {
                return;
            }

            var r = new Rect();
            layoutRootView?.GetWindowVisibleDisplayFrame(r);
            var screenHeight = layoutRootView?.RootView?.Height;
            int height = screenHeight.GetValueOrDefault();
            // Here the threshold is 15% of the root view height. For example, with 2000 pixels the
            // keyboard counts as open when the visible frame ends above 1700.
            if (height - r.Bottom > height * 0.15)
            {
                if (!keyboardOpen)
                {
                    keyboardOpen = true;
                    Autofac.ResolutionExtensions.Resolve<IUserFeedbackService>(ContainerBootstrap.Container).DismissSnackBar();
                }

                return;
            }

            if (keyboardOpen)
            {
                keyboardOpen = false;
            }
        }

        private void HideKeyboard()
        {
            // When nothing has focus, a new View is used so the call still has a view to take a
            // window token from.
            var currentFocusedView = CurrentFocus ?? new View(this);
            var inputMethodManager = this.GetSystemService(Context.InputMethodService).JavaCast<InputMethodManager>();
            if (inputMethodManager == null)
            {
                return;
            }

            inputMethodManager.HideSoftInputFromWindow(currentFocusedView.WindowToken, HideSoftInputFlags.None);
        }
    }
}
