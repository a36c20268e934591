/*
 * Scrolls a fragment's ScrollView or NestedScrollView to a form field and focuses it in response
 * to the ValidatableModel's ValidationChanged events, and on request once the field is laid out.
 * Handlers are attached in OnResume and detached in OnPause, and each event's flag passes through
 * the abstract OnFieldValidated and back into the args. A field that is not yet laid out is held
 * in `layout` until OnLayoutChanged consumes it, and ReleaseAndroidReferences also cancels that
 * pending wait. Both scroll containers are looked up by the same id, and a ScrollView takes
 * precedence when both are present.
 */
using System;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.Widget;
using Google.Android.Material.TextField;

namespace App.Claims
{
    /// <summary>
    /// T is both the bound view model and the ValidatableModel&lt;T&gt; that ViewModel is cast to
    /// on resume and pause.
    /// </summary>
    public abstract class ValidationScrollFragment<T> : BindableActivity<T> where T : ValidatableModel<T>
    {
        /// <summary>
        /// Static, so one lock is shared by every instance of the same closed generic type; it
        /// guards each instance's `layout` field.
        /// </summary>
        private static readonly object KeyboardLock = new object();
        private ScrollView scrollView;
        private NestedScrollView nestedScrollView;
        /// <summary>
        /// The view waiting for its first layout with OnLayoutChanged attached, or null.
        /// </summary>
        private View layout;

        protected ValidationScrollFragment()
        {
        }

        protected ValidationScrollFragment(T viewModel) : base(viewModel)
        {
        }

        public ValidationScrollFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        #region Properties

        /// <summary>
        /// Both properties query the same id and cast with `as`, so at most one is non-null for a
        /// given container type; each result is cached after a successful lookup.
        /// </summary>
        public ScrollView ScrollView => scrollView ?? (scrollView = View.FindViewById(Resource.Id.scrollview) as ScrollView);

        public NestedScrollView NestedScroll => nestedScrollView ?? (nestedScrollView = View.FindViewById(Resource.Id.scrollview) as NestedScrollView);

        #endregion

        #region Abstract Methods

        protected abstract void OnFieldValidated(string memberName, string label, bool isAnnounceable, ref bool isFirstError);

        #endregion

        #region Override Methods

        public override void OnDestroyView()
        {
            // Drops the cached lookups when the view hierarchy goes away, so a recreated view is
            // queried fresh.
            scrollView = null;
            nestedScrollView = null;
            base.OnDestroyView();
        }

        protected override void ReleaseAndroidReferences()
        {
            // Cancels a pending deferred scroll so OnLayoutChanged is not left attached to the
            // released view.
            lock (KeyboardLock)
            {
                if (layout != null)
                {
                    layout.LayoutChange -= OnLayoutChanged;
                    layout = null;
                }
            }
            
            if (scrollView != null)
            {
                // Disposes the managed wrappers and clears the caches so later property reads
                // query the view again.
                scrollView.Dispose();
                scrollView = null;
            }

            if (nestedScrollView != null)
            {
                nestedScrollView.Dispose();
                nestedScrollView = null;
            }

            base.ReleaseAndroidReferences();
        }

        public override void OnResume()
        {
            base.OnResume();

            var model = (ValidatableModel<T>)ViewModel;
            if (model != null)
            {
                // Attached per resume and removed per pause, which keeps exactly one subscription
                // while the fragment is resumed.
                model.ValidationChanged += OnFieldValidated;
            }
        }

        public override void OnPause()
        {
            var model = (ValidatableModel<T>)ViewModel;
            if (model != null)
            {
                model.ValidationChanged -= OnFieldValidated;
            }

            base.OnPause();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Skips everything when scrolling happens on keyboard opening or is disabled; otherwise
        /// scrolls now if newLayout already has a layout, or defers to OnLayoutChanged.
        /// </summary>
        protected void RequestFocusWhenLaidOut(bool scrollOnKeyboardOpen, bool scrollFieldIntoView, View newLayout)
        {
            if (scrollOnKeyboardOpen || !scrollFieldIntoView)
            {
                return;
            }

            if (!AndroidX.Core.View.ViewCompat.IsLaidOut(newLayout))
            {
                lock (KeyboardLock)
                {
                    if (layout != null)
                    {
                        // A newer request replaces an older pending one, whose handler is
                        // detached.
                        layout.LayoutChange -= OnLayoutChanged;
                    }

                    layout = newLayout;

                    layout.LayoutChange += OnLayoutChanged;
                    layout.Invalidate();
                }
            }
            else
            {
                ScrollFieldIntoView(newLayout);
            }
        }

        private void OnFieldValidated(object sender, PromptEventArgs args)
        { 
            // isFirstError is seeded from IsSelected and copied back after the subclass handler
            // runs; Title, Message and IsCancelable map to memberName, label and isAnnounceable.
            bool isFirstError = args.IsSelected;
            OnFieldValidated(args.Title, args.Message, args.IsCancelable, ref isFirstError);
            args.IsSelected = isFirstError;
        }

        private void ScrollFieldIntoView(View focusedView)
        {
            // Without either scroll container there is nothing to scroll.
            if (ScrollView == null && NestedScroll == null)
            {
                return;
            }

            // A view without focus gets focused and scrolled to.
            if (!(focusedView.IsFocused || focusedView is TextInputLayout && focusedView.FindFocus() is TextInputEditText))
            {
                // Reached when the view lacks focus and is not a TextInputLayout holding a focused
                // TextInputEditText.
                DoTheSmoothScrollOfDeath(focusedView);
                return;
            }

            // Uses the enclosing TextInputLayout, when there is one, as the field to test for
            // visibility.
            var focussedView = FindFocusedView(focusedView);

            // Check if its visible and scroll to it if not.
            var rc = new Rect();
            if (ScrollView != null)
            {
                ScrollView.GetHitRect(rc);
            }
            else if (NestedScroll != null)
            {
                NestedScroll.GetHitRect(rc);
            }

            // True when any part of the field is visible, in which case the position is left as
            // is.
            if (focussedView.GetLocalVisibleRect(rc))
            {
                return;
            }

            var textInputLayout = focussedView.Parent as TextInputLayout;
            if (textInputLayout != null)
            {
                focussedView = textInputLayout;
            }

            // The focus request travels up the parents, so the scroll container can bring the
            // field on screen.
            focussedView.Parent.RequestChildFocus(focussedView, focussedView);
        }

        /// <summary>
        /// Focuses the field's EditText, then scrolls so the field's top, as an offset in the scroll
        /// content, is the scroll target, clamped at 0.
        /// </summary>
        private void DoTheSmoothScrollOfDeath(View focusedView)
        {
            FindFocusableSubview(focusedView);
            focusedView = FindFocusedView(focusedView);

            var location = new int[2];
            focusedView.GetLocationInWindow(location);
            // The cast gives both operands of ?? the common type View, so ScrollView is used first
            // and NestedScroll only when it is absent.
            View container = (View)ScrollView ?? NestedScroll;
            var containerLocation = new int[2];
            container?.GetLocationInWindow(containerLocation);
            // Window y becomes a content offset; e.g. field at 700, container at 100, scrolled
            // 250: 700 + 250 - 100 = 850.
            location[1] += (container?.ScrollY ?? 0) - containerLocation[1];
            
            if (ScrollView != null)
            {
                ScrollView.SmoothScrollTo(0, Math.Max(0, location[1]));
            }
            else if (NestedScroll != null)
            {
                NestedScroll.SmoothScrollTo(0, Math.Max(0, location[1]));
            }
        }

        /// <summary>
        /// Requests focus on the first EditText under a TextInputLayout, or on the view itself,
        /// when that view is focusable.
        /// </summary>
        private void FindFocusableSubview(View view)
        {
            var field = view as TextInputLayout;

            if (field != null)
            {
                view = FindSubView(field, typeof(EditText));
            }

            if (view.Focusable)
            {
                view.RequestFocus();
            }
        }

        /// <summary>
        /// Recursive depth-first search that returns the first matching descendant; when nothing
        /// matches, each level returns its own view, so the caller gets back the view it passed in.
        /// </summary>
        private View FindSubView(View view, Type condition)
        {
            var group = view as ViewGroup;
            if (group != null)
            {
                for (var i = 0; i < group.ChildCount; i++)
                {
                    // Find subview recursively
                    var child = group.GetChildAt(i);
                    var subView = FindSubView(child, condition);

                    // Bingo!
                    if (condition.IsAssignableFrom(subView.GetType()))
                    {
                        return subView;
                    }
                }
            }

            return view;
        }

        /// <summary>
        /// Returns the nearest TextInputLayout among the view and its ancestors, or the view itself
        /// when there is none or when it has no parent.
        /// </summary>
        private View FindFocusedView(View view)
        {
            var parent = view.Parent;

            if (parent == null)
            {
                return view;
            }
            else
            {
                if (view is TextInputLayout)
                {
                    return view;
                }

                // is parent is TextInputLayout
                if (parent is TextInputLayout)
                {
                    return (TextInputLayout)parent;
                }
                else
                {
                    // try again
                    var parentView = parent as View;
                    if (parentView != null)
                    {
                        parentView = FindFocusedView(parentView);
                        if (parentView is TextInputLayout)
                        {
                            view = parentView;
                        }
                    }

                    return view;
                }
            }
        }

        /// <summary>
        /// Runs at most once per pending view: the lock hands the view over and clears `layout`, so
        /// repeated layout events return early.
        /// </summary>
        private void OnLayoutChanged(object sender, View.LayoutChangeEventArgs e)
        {
            View view;
            lock (KeyboardLock)
            {
                if (layout == null)
                {
                    return;
                }

                view = layout;
                layout.LayoutChange -= OnLayoutChanged;
                layout = null;
            }

            if (view != null)
            {
                // Scrolling happens after the lock is released.
                ScrollFieldIntoView(view);
            }
        }

        #endregion
    }
}
