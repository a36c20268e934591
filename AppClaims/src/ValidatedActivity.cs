/*
 * Scrolls a form's scroll container to a field and focuses it when the bound ValidatableModel
 * raises ValidationChanged, and on request once the field has a layout. The subscription lives
 * only between OnResume and OnPause. Each event is handed to the subclass's abstract
 * OnFieldValidated, and the subclass's isFirstError result is written back into the event args.
 * RequestFocusWhenLaidOut either scrolls at once or parks the view in `layout` until its first
 * layout change. Scrolling then takes one of two routes: an unfocused field gets focus and a
 * computed smooth scroll, while an already focused field that is off screen asks its parent chain
 * to bring it into view.
 */
using System;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.View;
using AndroidX.Core.Widget;
using Google.Android.Material.TextField;

namespace App.Claims
{
    /// <summary>
    /// ViewModel is cast to ValidatableModel&lt;T&gt; on resume and pause, which the constraint on
    /// T allows.
    /// </summary>
    public abstract class ValidatedActivity<T> : ViewModelActivity<T> where T : ValidatableModel<T>
    {
        /// <summary>
        /// Guards `layout` so that registering a pending view and consuming it in OnLayoutChanged
        /// cannot interleave.
        /// </summary>
        private readonly object KeyboardLock = new object();
        private View scrollView;
        /// <summary>
        /// The view waiting for its first layout, with OnLayoutChanged attached; null when nothing
        /// is pending.
        /// </summary>
        private View layout;

        public ValidatedActivity()
        {
        }

        public ValidatedActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        #region Properties

        /// <summary>
        /// Looked up once and cached; null when the layout has no view with the scrollview id, and
        /// then ScrollFieldIntoView does nothing.
        /// </summary>
        public View ContentView => scrollView ?? (scrollView = FindViewById(Resource.Id.scrollview));

        #endregion

        #region Abstract Methods

        /// <summary>
        /// Called once per ValidationChanged event; whatever value the implementation leaves in
        /// isFirstError is copied back into the event's IsSelected.
        /// </summary>
        protected abstract void OnFieldValidated(string memberName, string label, bool isAnnounceable, ref bool isFirstError);

        #endregion

        #region Override Methods

        protected override void OnDestroy()
        {
            // Only drops the cached reference; the wrapper is disposed in
            // ReleaseAndroidReferences.
            scrollView = null;
            base.OnDestroy();
        }

        protected override void OnResume()
        {
            base.OnResume();

            var model = (ValidatableModel<T>)ViewModel;
            if (model != null)
            {
                // Subscribed on every resume and removed on every pause, so a handler is never
                // attached twice across resume cycles.
                model.ValidationChanged += OnFieldValidated;
            }
        }

        protected override void OnPause()
        {
            var model = (ValidatableModel<T>)ViewModel;
            if (model != null)
            {
                model.ValidationChanged -= OnFieldValidated;
            }

            base.OnPause();
        }

        protected override void ReleaseAndroidReferences()
        {
            if (scrollView != null)
            {
                // Disposes the managed wrapper and clears the cache, so a later ContentView call
                // looks the view up again.
                scrollView.Dispose();
                scrollView = null;
            }

            base.ReleaseAndroidReferences();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Does nothing when scrolling is left to keyboard opening or is switched off; otherwise
        /// scrolls now if newLayout has been laid out, or after its next layout change.
        /// </summary>
        protected void RequestFocusWhenLaidOut(bool scrollOnKeyboardOpen, bool scrollFieldIntoView, View newLayout)
        {
            if (scrollOnKeyboardOpen || !scrollFieldIntoView)
            {
                return;
            }

            // Before layout the view has no position, so the scroll is deferred to
            // OnLayoutChanged.
            if (!AndroidX.Core.View.ViewCompat.IsLaidOut(newLayout))
            {
                lock (KeyboardLock)
                {
                    if (layout != null)
                    {
                        // Only the newest pending view is kept; an earlier one that never got laid
                        // out loses its handler and is not scrolled to.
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
            // The ref flag starts from the event's IsSelected and returns there, and Title,
            // Message and IsCancelable become memberName, label and isAnnounceable.
            bool isFirstError = args.IsSelected;
            OnFieldValidated(args.Title, args.Message, args.IsCancelable, ref isFirstError);
            args.IsSelected = isFirstError;
        }

        private void ScrollFieldIntoView(View focusedView)
        {
            if (ContentView == null)
            {
                return;
            }

            // A view without focus gets focused and scrolled to.
            if (!(focusedView.IsFocused || focusedView is TextInputLayout && focusedView.FindFocus() is TextInputEditText))
            {
                // Covers plain unfocused views and TextInputLayouts whose focused child is not a
                // TextInputEditText.
                DoTheSmoothScrollOfDeath(focusedView);
                return;
            }

            // Widens the target to the nearest enclosing TextInputLayout, if any, so the whole
            // field is checked and shown.
            var focussedView = FindFocusedView(focusedView);

            // Check if its visible and scroll to it if not.
            var rc = new Rect();
            ContentView.GetHitRect(rc);
            // GetLocalVisibleRect returns true when any part of the view is on screen, and then no
            // scroll is made.
            if (focussedView.GetLocalVisibleRect(rc))
            {
                return;
            }

            var textInputLayout = focussedView.Parent as TextInputLayout;
            if (textInputLayout != null)
            {
                focussedView = textInputLayout;
            }

            // ViewGroup.RequestChildFocus passes up the parent chain, which lets an enclosing
            // scroll container bring the field into view.
            focussedView.Parent.RequestChildFocus(focussedView, focussedView);
        }

        private void DoTheSmoothScrollOfDeath(View focusedView)
        {
            // Focuses the first EditText inside a TextInputLayout, or the view itself if it is
            // focusable, before the position is measured.
            FindFocusableSubview(focusedView);
            focusedView = FindFocusedView(focusedView);

            var location = new int[2];
            focusedView.GetLocationInWindow(location);

            var content = ContentView;
            // The window y becomes an offset in the scroll content: the distance below the
            // container's top plus what the container has already scrolled.
            var contentLocation = new int[2];
            content?.GetLocationInWindow(contentLocation);
            // Example: field at window y 900, container at window y 200, already scrolled 300: 900
            // + 300 - 200 = 1000.
            location[1] += (content?.ScrollY ?? 0) - contentLocation[1];
            var plainScroll = content as ScrollView;
            if (plainScroll != null)
            {
                // A field above the content's top would give a negative target, so it is clamped
                // to 0.
                plainScroll.SmoothScrollTo(0, Math.Max(0, location[1]));
                return;
            }

            // Any other container type is left unscrolled.
            if (!(content is NestedScrollView))
            {
                return;
            }

            var scroll = (NestedScrollView)content;
            scroll.SmoothScrollTo(0, Math.Max(0, location[1]));
        }

        /// <summary>
        /// Only requests focus; the view that receives it is not returned.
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
        /// Depth-first, in child order: returns the first descendant matching condition, checking
        /// each child's subtree before the child itself, or the given view when none matches.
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
                    if (condition.IsInstanceOfType(subView))
                    {
                        return subView;
                    }
                }
            }

            return view;
        }

        /// <summary>
        /// Climbs the parents to the nearest TextInputLayout, returning the view itself when it
        /// already is one or when no such ancestor exists; the climb stops at a parent that is not
        /// a View.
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
        /// One-shot: takes the pending view, detaches this handler and clears `layout` under the
        /// lock, so a second layout pass or a replaced view finds null and returns.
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
                // The scroll runs outside the lock, so view work does not hold it.
                ScrollFieldIntoView(view);
            }
        }

        #endregion
    }
}
