/*
 * Scrolls a form's scroll container, found as either a ScrollView or a NestedScrollView, to a
 * field when validation reports that field as invalid and asks for scrolling. While the screen is
 * resumed, the view model's FieldValidated event goes to the abstract OnFieldValidated, and its
 * ref result is copied back into the event args. The subclass then hands the field to
 * ObserveLayoutChange. A field that is already laid out goes straight to ProcessToFocus; one that
 * is not waits in contentView, under the KeyboardFix lock, for its next layout change.
 * ProcessToFocus either lets the parent chain focus an already focused field, or focuses the field
 * and smooth-scrolls whichever container was found.
 */
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.View;
using Google.Android.Material.TextField;
using Math = System.Math;
using NestedScrollView = AndroidX.Core.Widget.NestedScrollView;

namespace App.Claims
{
    /// <summary>
    /// Abstract fragment generic form validation.
    /// </summary>
    /// <typeparam name="T">The concrete view model.</typeparam>
    public abstract class FieldScrollFragment<T> : BindableActivity<T>
        where T : ViewModelBase<T>
    {
        /// <summary>
        /// Static, so one lock object is shared by every instance with the same T; it guards
        /// contentView.
        /// </summary>
        private static readonly object KeyboardFix = new object();
        /// <summary>
        /// Both caches look up the same view id, and the as casts pick one type each, so for a
        /// given layout at most one of them is non-null.
        /// </summary>
        private ScrollView scrollView;
        private NestedScrollView nestedScrollView;
        /// <summary>
        /// The single field waiting for its first layout before it is scrolled to.
        /// </summary>
        private View contentView;

        /// <summary>
        /// Initializes a new instance of the <see cref="FieldScrollFragment{T}"/> class.
        /// </summary>
        protected FieldScrollFragment()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FieldScrollFragment{T}"/> class.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        protected FieldScrollFragment(T viewModel)
            : base(viewModel)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FieldScrollFragment{T}"/> class.
        /// </summary>
        /// <param name="javaReference">The java reference.</param>
        /// <param name="transfer">The handle ownership.</param>
        public FieldScrollFragment(nint javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Gets the parent scroll view.
        /// </summary>
        public ScrollView ParentScrollView => scrollView ??= View.FindViewById(Resource.Id.personal_form_parent_scrollview) as ScrollView;

        /// <summary>
        /// Gets the parent nested scroll view.
        /// </summary>
        public NestedScrollView NestedScrollView => nestedScrollView ??= View.FindViewById(Resource.Id.personal_form_parent_scrollview) as NestedScrollView;

        /// <inheritdoc />
        public override void OnDestroyView()
        {
            // Clears both caches so a recreated view is looked up afresh; a property whose cast
            // fails stays null and repeats the lookup on every access.
            scrollView = null;
            nestedScrollView = null;
            base.OnDestroyView();
        }

        /// <inheritdoc/>
        public override void OnResume()
        {
            base.OnResume();
            // Subscribing here and unsubscribing in OnPause keeps one handler attached across
            // resume/pause cycles, as long as ViewModel stays the same object.
            InAttachValidation();
        }

        /// <inheritdoc/>
        public override void OnPause()
        {
            // Unhooked before the base pause, so validation results stop reaching this fragment
            // while it is paused.
            InDettachValidation();
            base.OnPause();
        }

        /// <inheritdoc />
        protected override void ReleaseAndroidReferences()
        {
            // Checked again inside the lock, so the unhook happens only while the lock is held and
            // only if a field is still waiting; this keeps a waiting field from scrolling after
            // release.
            if (contentView != null)
            {
                lock (KeyboardFix)
                {
                    if (contentView != null)
                    {
                        contentView.LayoutChange -= OnContentViewLayoutChange;
                        contentView = null;
                    }
                }
            }

            // Disposes the cached Java peers of the containers before the base class releases its
            // own references.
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
        /// Handles full field validation.
        /// </summary>
        /// <param name="isValid">If the field is valid.</param>
        /// <param name="scrollToInvalidField">If the validation should scroll to the field.</param>
        /// <param name="view">The view.</param>
        protected void ObserveLayoutChange(
            bool isValid,
            bool scrollToInvalidField,
            View view)
        {
            // There is nothing to do for a valid field, or when the caller did not ask for
            // scrolling.
            if (isValid || !scrollToInvalidField)
            {
                return;
            }

            // Window positions and visibility are not settled before the view's first layout, so
            // the work waits for its LayoutChange event.
            if (!ViewCompat.IsLaidOut(view))
            {
                lock (KeyboardFix)
                {
                    // Only the newest waiting field is kept; unhooking the previous one stops it
                    // from scrolling later.
                    if (contentView != null)
                    {
                        contentView.LayoutChange -= OnContentViewLayoutChange;
                    }

                    contentView = view;
                    contentView.LayoutChange += OnContentViewLayoutChange;
                    // Marks the view for redraw; the scroll itself waits for
                    // OnContentViewLayoutChange.
                    contentView.Invalidate();
                }
            }
            else
            {
                // The view is already laid out, so its positions can be read now.
                ProcessToFocus(view);
            }
        }

        /// <summary>
        /// Tells the implementing class the validation state has changed for any field of the form.
        /// </summary>
        /// <param name="tag">The field tag.</param>
        /// <param name="errorMessage">Any error message.</param>
        /// <param name="scrollToInvalidFieldOnValidation">If the validation should scroll to the field.</param>
        /// <param name="isValid">If the field is valid.</param>
        protected abstract void OnFieldValidated(string tag, string errorMessage, bool scrollToInvalidFieldOnValidation, ref bool isValid);

        private void InAttachValidation()
        {
            // The type test also skips the subscription when ViewModel is null.
            if (ViewModel is ViewModelBase<T> formPage)
            {
                formPage.FieldValidated += OnFormFieldValidated;
            }
        }

        private void InDettachValidation()
        {
            if (ViewModel is ViewModelBase<T> formPage)
            {
                formPage.FieldValidated -= OnFormFieldValidated;
            }
        }

        private void OnFormFieldValidated(object sender, EmailValidationEventArgs args)
        {
            // A property cannot be passed by ref, so the flag is copied into a local, given to the
            // subclass, and written back so the raiser of FieldValidated sees the subclass's
            // decision.
            var isValid = args.IsSelected;
            OnFieldValidated(args.Title, args.Message, args.IsCancelable, ref isValid);
            args.IsSelected = isValid;
        }

        private void ProcessToFocus(View retryableView)
        {
            // Either container type is enough; with neither there is nothing to scroll, and the
            // field is not focused either.
            if (ParentScrollView == null && NestedScrollView == null)
            {
                return;
            }

            // A field counts as focused when it holds focus itself, or when it is a
            // TextInputLayout whose focused descendant is a TextInputEditText.
            bool shouldBeFocused = retryableView.IsFocused || (retryableView is TextInputLayout && retryableView.FindFocus() is TextInputEditText);
            if (shouldBeFocused)
            {
                View viewToFocus = GetParentWithField(retryableView);
                Rect boundsToTest = new Rect();
                // The ScrollView is checked first; since both properties read the same view, only
                // one of them can be set.
                if (ParentScrollView != null)
                {
                    ParentScrollView.GetHitRect(boundsToTest);
                }
                else if (NestedScrollView != null)
                {
                    NestedScrollView.GetHitRect(boundsToTest);
                }

                // GetLocalVisibleRect fills boundsToTest with the visible part of the field
                // container and returns false when no part of it is on screen.
                if (!viewToFocus.GetLocalVisibleRect(boundsToTest))
                {
                    // The control is out of view so we have to focus in the layout
                    if (viewToFocus.Parent is TextInputLayout textInputLayout)
                    {
                        viewToFocus = textInputLayout;
                    }

                    // RequestChildFocus is passed up the view hierarchy, where a scroll container
                    // can bring the child into view; an already focused field is not moved with
                    // SmoothScrollTo.
                    viewToFocus.Parent.RequestChildFocus(viewToFocus, viewToFocus);
                }
            }
            else
            {
                // The field is not focused yet: focus goes to the EditText inside a
                // TextInputLayout, and the scroll target is measured from the field's container.
                RequestFocus(retryableView);
                View child = GetParentWithField(retryableView);

                int[] offsetViewBounds = new int[2];
                child.GetLocationInWindow(offsetViewBounds);
                // The cast to View gives both sides of ?? the same type; the ScrollView wins when
                // it was found.
                View scrollContainer = (View)ParentScrollView ?? NestedScrollView;
                int[] scrollBounds = new int[2];
                scrollContainer?.GetLocationInWindow(scrollBounds);
                // Turns the window Y into a Y within the scroll content. For example, a field at
                // window Y 1200 in a container at window Y 150 that is not yet scrolled gives 1200
                // + 0 - 150 = 1050.
                offsetViewBounds[1] += (scrollContainer?.ScrollY ?? 0) - scrollBounds[1];

                if (ParentScrollView != null)
                {
                    // Scrolls to the field's Y in the scroll content, clamped at 0 so it never
                    // gives a negative scroll; a field at Y = -40 scrolls to 0.
                    ParentScrollView.SmoothScrollTo(0, (int)Math.Max(0f, offsetViewBounds[1]));
                }
                else if (NestedScrollView != null)
                {
                    // Same clamped scroll for a NestedScrollView.
                    NestedScrollView.SmoothScrollTo(0, (int)Math.Max(0f, offsetViewBounds[1]));
                }
            }
        }

        private void RequestFocus(Android.Views.View retryableView)
        {
            // Inside a TextInputLayout, focus goes to the first EditText found depth-first; if
            // none is found, the layout itself is tried, and only a focusable view is asked to
            // take focus.
            TextInputLayout textInputLayoutField = retryableView as TextInputLayout;
            if (textInputLayoutField != null)
            {
                retryableView = GetFirstChildFocusable(textInputLayoutField, typeof(EditText));
            }

            if (retryableView.Focusable)
            {
                retryableView.RequestFocus();
            }
        }

        /// <summary>
        /// Depth-first search that returns the first descendant of the given type; a leaf returns
        /// itself, and when no child matches, the starting view is returned.
        /// </summary>
        private Android.Views.View GetFirstChildFocusable(Android.Views.View view, System.Type type)
        {
            if (view is ViewGroup viewGroup)
            {
                for (int i = 0; i < viewGroup.ChildCount; ++i)
                {
                    var child = viewGroup.GetChildAt(i);
                    var firstTextInputEditText = GetFirstChildFocusable(child, type);
                    // Testing the runtime type with IsAssignableFrom also matches subclasses of
                    // EditText, such as TextInputEditText.
                    if (type.IsAssignableFrom(firstTextInputEditText.GetType()))
                    {
                        return firstTextInputEditText;
                    }
                }
            }

            return view;
        }

        private Android.Views.View GetParentWithField(Android.Views.View child)
        {
            // A detached view has no ancestors to search, so it counts as its own container.
            if (child.Parent == null)
            {
                return child;
            }

            // Returns the closest TextInputLayout holding the view, or the view itself.
            if (!(child is TextInputLayout textInputLayout))
            {
                if (child.Parent is TextInputLayout layout)
                {
                    return layout;
                }
                else if (child.Parent is Android.Views.View view)
                {
                    // Searches upward; for example, an EditText in a FrameLayout in a
                    // TextInputLayout gets the TextInputLayout back from this call. The recursion
                    // stops where the parent is not a View, as at the hierarchy root.
                    var parent = GetParentWithField(view);
                    if (parent is TextInputLayout)
                    {
                        child = parent;
                    }
                }
            }
            else
            {
                return textInputLayout;
            }

            // No TextInputLayout was found above it, so the view itself is the container.
            return child;
        }

        private void OnContentViewLayoutChange(System.Object sender, Android.Views.View.LayoutChangeEventArgs args)
        {
            Android.Views.View viewLayoutLaid;
            // Takes and clears the waiting field under the lock, so a field is handled at most
            // once even if layout changes repeat; scrolling runs after the lock is released.
            lock (KeyboardFix)
            {
                if (contentView == null)
                {
                    return;
                }

                viewLayoutLaid = contentView;
                contentView.LayoutChange -= OnContentViewLayoutChange;
                contentView = null;
            }

            if (viewLayoutLaid != null)
            {
                ProcessToFocus(viewLayoutLaid);
            }
        }
    }
}
