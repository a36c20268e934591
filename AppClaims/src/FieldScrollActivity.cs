/*
 * Scrolls a form's scroll container to a field when validation reports that field as invalid and
 * asks for scrolling. While the screen is resumed, the view model's FieldValidated event goes to
 * the abstract OnFieldValidated, and its ref result is written back into the event args. The
 * subclass then passes the field view to ObserveLayoutChange. A field that is already laid out is
 * handled at once by ProcessToFocus; one that is not is parked in contentView, guarded by
 * keyboardFix, until its next layout change. ProcessToFocus either lets the parent chain focus an
 * already focused field, or focuses the field and smooth-scrolls the container to it.
 */
namespace App.Claims
{
    using Android.Graphics;
    using Android.Runtime;
    using Android.Views;
    using Android.Widget;
    using AndroidX.Core.View;
    using Google.Android.Material.TextField;
    using Math = System.Math;
    using NestedScrollView = AndroidX.Core.Widget.NestedScrollView;

    /// <summary>
    /// Abstract activity generic form validation.
    /// </summary>
    /// <typeparam name="T">The concrete view model.</typeparam>
    public abstract class FieldScrollActivity<T>
        : ScopedBindableFragment<T>
        where T : ViewModelBase<T>
    {
        /// <summary>
        /// Lock around contentView, which ObserveLayoutChange sets and OnContentViewLayoutChange
        /// takes and clears.
        /// </summary>
        private readonly object keyboardFix = new ();
        /// <summary>
        /// Cached lookup of the scroll container; once cleared, the next ScrollRootView access
        /// finds the view again by id.
        /// </summary>
        private View scrollRootView;
        /// <summary>
        /// The one field waiting for its first layout before it is scrolled to; storing a new field
        /// unhooks the previous one.
        /// </summary>
        private View contentView;

        /// <summary>
        /// Initializes a new instance of the <see cref="FieldScrollActivity{T}"/> class.
        /// </summary>
        public FieldScrollActivity()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FieldScrollActivity{T}"/> class.
        /// </summary>
        /// <param name="javaReference">The java reference.</param>
        /// <param name="transfer">The handle ownership.</param>
        public FieldScrollActivity(nint javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Gets the parent scroll root view.
        /// </summary>
        public View ScrollRootView => this.scrollRootView ??= this.FindViewById(Resource.Id.personal_form_parent_scrollview);

        /// <inheritdoc/>
        protected override void OnDestroy()
        {
            // Dropping the cache makes a later ScrollRootView access look the view up again
            // instead of reusing the old one.
            this.scrollRootView = null;
            base.OnDestroy();
        }

        /// <inheritdoc/>
        protected override void OnResume()
        {
            base.OnResume();
            // Subscribing here and unsubscribing in OnPause keeps one handler attached across
            // resume/pause cycles, as long as ViewModel stays the same object.
            this.InAttachValidation();
        }

        /// <inheritdoc/>
        protected override void OnPause()
        {
            // Unhooked before the base pause, so validation results stop reaching this screen
            // while it is paused.
            this.InDettachValidation();
            base.OnPause();
        }

        /// <inheritdoc />
        protected override void ReleaseAndroidReferences()
        {
            // Disposes the cached Java peer of the scroll container and clears it before the base
            // class releases its own references.
            if (this.scrollRootView != default)
            {
                this.scrollRootView.Dispose();
                this.scrollRootView = default;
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
                lock (this.keyboardFix)
                {
                    // Only the newest waiting field is kept; unhooking the previous one stops it
                    // from scrolling later.
                    if (this.contentView != default)
                    {
                        this.contentView.LayoutChange -= this.OnContentViewLayoutChange;
                    }

                    this.contentView = view;
                    this.contentView.LayoutChange += this.OnContentViewLayoutChange;
                    // Marks the view for redraw; the scroll itself waits for
                    // OnContentViewLayoutChange.
                    this.contentView.Invalidate();
                }
            }
            else
            {
                // The view is already laid out, so its positions can be read now.
                this.ProcessToFocus(view);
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
            if (this.ViewModel is ViewModelBase<T> formPage)
            {
                formPage.FieldValidated += this.OnFormFieldValidated;
            }
        }

        private void InDettachValidation()
        {
            if (this.ViewModel is ViewModelBase<T> formPage)
            {
                formPage.FieldValidated -= this.OnFormFieldValidated;
            }
        }

        private void OnFormFieldValidated(object sender, EmailValidationEventArgs args)
        {
            // A property cannot be passed by ref, so the flag is copied into a local, given to the
            // subclass, and written back so the raiser of FieldValidated sees the subclass's
            // decision.
            var isValid = args.IsSelected;
            this.OnFieldValidated(args.Title, args.Message, args.IsCancelable, ref isValid);
            args.IsSelected = isValid;
        }

        private void ProcessToFocus(View retryableView)
        {
            // Without a container there is nothing to scroll, so the field is not focused either.
            if (this.ScrollRootView == default)
            {
                return;
            }

            // A field counts as focused when it holds focus itself, or when it is a
            // TextInputLayout whose focused descendant is a TextInputEditText.
            var shouldBeFocused = retryableView.IsFocused || (retryableView is TextInputLayout && retryableView.FindFocus() is TextInputEditText);

            if (shouldBeFocused)
            {
                // Uses the enclosing TextInputLayout when there is one, so the visibility test
                // covers the whole field container.
                var viewToFocus = this.GetParentWithField(retryableView);
                var boundsToTest = new Rect();

                this.ScrollRootView.GetHitRect(boundsToTest);

                // GetLocalVisibleRect fills boundsToTest with the field's visible part and returns
                // false when no part of it is on screen.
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

                return;
            }

            // The field is not focused yet: focus goes to the EditText inside a TextInputLayout,
            // and the scroll target is measured from the field's container.
            this.RequestFocus(retryableView);
            var child = this.GetParentWithField(retryableView);

            var offsetViewBounds = new int[2];
            child.GetLocationInWindow(offsetViewBounds);

            var viewToScroll = this.ScrollRootView;
            var scrollBounds = new int[2];
            viewToScroll?.GetLocationInWindow(scrollBounds);
            // Turns the window Y into a Y within the scroll content. For example, a field at
            // window Y 900 in a scroll view at window Y 200 that is already scrolled by 300 gives
            // 900 + 300 - 200 = 1000.
            offsetViewBounds[1] += (viewToScroll?.ScrollY ?? 0) - scrollBounds[1];

            if (viewToScroll is ScrollView scrollView)
            {
                // The field's Y in the scroll content, clamped at 0 so it cannot give a negative
                // scroll target.
                scrollView.SmoothScrollTo(0, (int)Math.Max(0f, offsetViewBounds[1]));
                return;
            }

            // Same scroll for a NestedScrollView; a container of any other type is left
            // unscrolled.
            if (viewToScroll is NestedScrollView nestedScrollView)
            {
                nestedScrollView.SmoothScrollTo(0, (int)Math.Max(0f, offsetViewBounds[1]));
            }
        }

        /// <summary>
        /// Inside a TextInputLayout, focus goes to the first EditText found depth-first; if none is
        /// found, the layout itself is tried, and only a focusable view is asked to take focus.
        /// </summary>
        private void RequestFocus(Android.Views.View retryableView)
        {
            if (retryableView is TextInputLayout textInputLayoutField)
            {
                retryableView = this.GetFirstChildFocusable(textInputLayoutField, typeof(EditText));
            }

            if (retryableView.Focusable)
            {
                retryableView.RequestFocus();
            }
        }

        /// <summary>
        /// Depth-first search that returns the first descendant of the given type; a leaf returns
        /// itself, and when no child matches, the starting view is returned for the caller to test.
        /// </summary>
        private Android.Views.View GetFirstChildFocusable(Android.Views.View view, System.Type type)
        {
            if (view is ViewGroup viewGroup)
            {
                for (var i = 0; i < viewGroup.ChildCount; ++i)
                {
                    var child = viewGroup.GetChildAt(i);
                    var firstTextInputEditText = this.GetFirstChildFocusable(child, type);

                    if (type.IsInstanceOfType(firstTextInputEditText))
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
            if (child.Parent == default)
            {
                return child;
            }

            // Returns the closest TextInputLayout holding the view, or the view itself.
            if (child is not TextInputLayout textInputLayout)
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
                    var parent = this.GetParentWithField(view);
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
            lock (this.keyboardFix)
            {
                if (this.contentView == default)
                {
                    return;
                }

                viewLayoutLaid = this.contentView;
                this.contentView.LayoutChange -= this.OnContentViewLayoutChange;
                this.contentView = default;
            }

            if (viewLayoutLaid != default)
            {
                this.ProcessToFocus(viewLayoutLaid);
            }
        }
    }
}
