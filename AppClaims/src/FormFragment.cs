/*
 * Keeps the focused or newly shown form field of a fragment visible inside its scroll container,
 * and forwards view-model validation results to subclasses. WatchLayoutChanges is the entry point:
 * a field that is already laid out is handled at once by RequestInputFocusWork, otherwise one
 * pending field is stored and handled from its next LayoutChange event. The fieldView slot is
 * shared between that subscription, the layout callback and ReleaseAndroidReferences, and every
 * change to it happens under a lock on the fragment. The validation handler is attached only
 * between OnResume and OnPause.
 */
using System;
using Android.Runtime;
using Android.Widget;
using AndroidX.Core.View;
using AndroidX.Core.Widget;
using Google.Android.Material.TextField;

namespace App.Claims
{
    /// <summary>
    /// Subclasses must supply a view model of type ValidatableModel, whose ValidationChanged event
    /// drives OnFieldValidated.
    /// </summary>
    public abstract class FormFragment<TViewModel> : BaseFragment<TViewModel> where TViewModel : ValidatableModel<TViewModel>
    {
        /// <summary>
        /// Cached lookups of the layout's container view; at most one of the two is non-null,
        /// depending on the type of that view.
        /// </summary>
        private ScrollView scrollView;

        private NestedScrollView nestedScrollView;

        /// <summary>
        /// The single field waiting for its first layout; a newer request replaces it and unhooks
        /// the older one.
        /// </summary>
        private Android.Views.View fieldView;

        /// <summary>
        /// Receives the group id, field id and validity of one field; result starts as the event's
        /// current selection state, and whatever the subclass leaves in it is written back to the
        /// event.
        /// </summary>
        protected abstract void OnFieldValidated(string groupId, string id, bool isValid, ref bool result);

        protected FormFragment()
        {
        }

        protected FormFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// The ??= caches only a successful cast, so a null result is looked up again on each
        /// access.
        /// </summary>
        private ScrollView ScrollContainer => scrollView ??= View.FindViewById(Resource.Id.container) as ScrollView;

        private NestedScrollView NestedScrollContainer => nestedScrollView ??= View.FindViewById(Resource.Id.container) as NestedScrollView;
        
        public override void OnDestroyView()
        {
            // The view hierarchy is rebuilt on the next OnCreateView, so the cached containers
            // must not outlive it.
            scrollView = null;
            nestedScrollView = null;
            base.OnDestroyView();
        }

        public override void OnResume()
        {
           base.OnResume();
            // Handlers are attached after the base resume and detached before the base pause, so
            // events arrive only while the fragment is resumed.
            OnResumeHandlers();
        }

        public override void OnPause()
        {
           OnPauseHandlers();
            base.OnPause();
        }

        protected override void ReleaseAndroidReferences()
        {
            // Unhooks the pending layout listener under the same lock that WatchLayoutChanges and
            // OnLayoutChanged use; an already disposed view is ignored.
            if (fieldView != null)
            {
                lock (this)
                {
                    try
                    {
                        fieldView.LayoutChange -= OnLayoutChanged;
                        fieldView = null;
                    }
                    catch (ObjectDisposedException)
                    {
                    }
                }
            }

            if (scrollView != null)
            {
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

        /// <summary>
        /// Nothing is done when the keyboard is requested or scrolling is not wanted. A field that
        /// has not been laid out yet has no usable position, so the work is deferred to its
        /// LayoutChange event, and Invalidate asks for the layout pass that raises it.
        /// </summary>
        protected void WatchLayoutChanges(bool showKeyboard, bool scrollIntoView, Android.Views.View field)
        {
            if (showKeyboard || !scrollIntoView)
            {
                return;
            }

            if (!ViewCompat.IsLaidOut(field))
            {
                lock (this)
                {
                    if (fieldView != null)
                    {
                        fieldView.LayoutChange -= OnLayoutChanged;
                    }
                    fieldView = field;

                    fieldView.LayoutChange += OnLayoutChanged;
                    fieldView.Invalidate();
                }   
                return;
            }

            RequestInputFocusWork(field);
        }

        private void OnResumeHandlers()
        {
            TViewModel viewModel = ViewModel;
            if (viewModel != null)
            {
                viewModel.ValidationChanged += OnFieldValidated;
            }
        }
        
        private void OnPauseHandlers()
        {
            TViewModel viewModel = ViewModel;
            if (viewModel != null)
            {
                viewModel.ValidationChanged -= OnFieldValidated;
            }
        }

        /// <summary>
        /// Maps the event fields onto the abstract callback: Title becomes the group id, Message
        /// the field id, IsCancelable the validity, and IsSelected is passed in and out as the
        /// result.
        /// </summary>
        private void OnFieldValidated(object sender, PromptEventArgs args)
        {
            bool valid = args.IsSelected;
            OnFieldValidated(args.Title, args.Message, args.IsCancelable, ref valid);
            args.IsSelected = valid;
        }

        /// <summary>
        /// A focused field that is at least partly visible is left alone; a focused field out of
        /// view asks its parent to bring it in. An unfocused field is focused and scrolled to.
        /// Example: field at window y 1500, container at y 200 and current ScrollY 300 scrolls to
        /// 1600.
        /// </summary>
        private void RequestInputFocusWork(Android.Views.View field)
        {
            if (ScrollContainer == null && NestedScrollContainer == null)
            {
                return;
            }

            // A TextInputLayout never holds focus itself, so it counts as focused when its inner
            // TextInputEditText does.
            var hasFocus = field.IsFocused || (field is TextInputLayout && field.FindFocus() is TextInputEditText);
            if (hasFocus)
            {
                field = GetParent(field);
                var visibleRect = new Android.Graphics.Rect();

                if (ScrollContainer != null)
                {
                    ScrollContainer.GetHitRect(visibleRect);
                }
                else
                {
                    NestedScrollContainer?.GetHitRect(visibleRect);
                }

                if (field.GetLocalVisibleRect(visibleRect))
                {
                    return;
                }

                // Focus is requested for the enclosing TextInputLayout so that its label and
                // helper text scroll in with the field.
                if (field.Parent is TextInputLayout parentLayout)
                {
                    field = parentLayout;
                }

                field.Parent.RequestChildFocus(field, field);
                return;
            }

            Show(field);
            field = GetParent(field);

            int[] location = new int[2];
            field.GetLocationInWindow(location);
            int[] containerLocation = new int[2];
            
            if (ScrollContainer != null)
            {
                // The y position within the scroll content is clamped at zero so the scroll is
                // never negative.
                ScrollContainer.GetLocationInWindow(containerLocation);
                ScrollContainer.SmoothScrollTo(0, Math.Max(0, location[1] - containerLocation[1] + ScrollContainer.ScrollY));
            }
            else
            {
                if (NestedScrollContainer == null)
                {
                    return;
                }

                NestedScrollContainer.GetLocationInWindow(containerLocation);
                NestedScrollContainer.SmoothScrollTo(0, Math.Max(0, location[1] - containerLocation[1] + NestedScrollContainer.ScrollY));
            }
        }

        /// <summary>
        /// For a TextInputLayout the focus goes to its first EditText descendant, or to the layout
        /// itself when it has none.
        /// </summary>
        private void Show(Android.Views.View field)
        {
            if (field is TextInputLayout layout)
            {
                field = GetFirstInputChild(layout, typeof(EditText));
            }

            if (!field.Focusable)
            {
                return;
            }

            field.RequestFocus();
        }

        /// <summary>
        /// Depth-first search that returns the first descendant matching type; a leaf returns
        /// itself, and a group with no match also returns itself, so the caller always gets a view.
        /// </summary>
        private Android.Views.View GetFirstInputChild(Android.Views.View view, Type type)
        {
            var group = view as Android.Views.ViewGroup;
            if (group == null)
            {
                return view;
            }

            for (var position = 0; position < group.ChildCount; position++)
            {
                var child = group.GetChildAt(position);
                var firstChild = GetFirstInputChild(child, type);
                if (type.IsInstanceOfType(firstChild))
                {
                    return firstChild;
                }
            }

            return view;
        }
        
        /// <summary>
        /// Returns the nearest enclosing TextInputLayout, or the view itself when there is none.
        /// Example: an EditText inside a FrameLayout inside a TextInputLayout recurses once on the
        /// FrameLayout, whose parent is the layout, so the layout is returned.
        /// </summary>
        private Android.Views.View GetParent(Android.Views.View view)
        {
            if (view.Parent == null)
            {
                return view;
            }

            if (view is TextInputLayout)
            {
                return view;
            }

            var layoutParent = view.Parent as TextInputLayout;
            if (layoutParent != null)
            {
                return layoutParent;
            }

            var viewGroup = view.Parent as Android.Views.View;
            if (viewGroup == null)
            {
                return view;
            }

            viewGroup = GetParent(viewGroup);
            if (viewGroup is TextInputLayout)
            {
                view = viewGroup;
            }

            return view;
        }

        /// <summary>
        /// The subscription is removed and cleared inside the lock so the field is handled once;
        /// the scroll work runs outside the lock.
        /// </summary>
        private void OnLayoutChanged(object sender, Android.Views.View.LayoutChangeEventArgs e)
        {
            Android.Views.View currentField;
            
            lock (this)
            {
                if (fieldView == null)
                {
                    return;
                }

                currentField = fieldView;
                fieldView.LayoutChange -= OnLayoutChanged;
                fieldView = null;
            }

            if (currentField != null)
            {
                RequestInputFocusWork(currentField);
            }
        }
    }
}
