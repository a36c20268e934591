/*
 * Coordinates one form step of a wizard: it resolves the step's view model, forwards Next and
 * Previous presses to it, and keeps the activity's footer button in sync with FooterText. While
 * the fragment is resumed it listens for the view model's field validation events and hands them
 * to the subclass through OnFieldValidated. The subclass can then call ScrollWhenLaidOut to bring
 * an invalid control into view. If that control has not been laid out yet, the request waits for
 * its next layout change. The scroll views are looked up lazily and cached, and are dropped or
 * disposed when the view or its Android references are released.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Core.View;
using AndroidX.Core.Widget;
using Autofac;
using Google.Android.Material.TextField;

namespace App.Claims
{
    /// <summary>
    /// Provides common functionality for a form step that supports scroll to invalid controls.
    /// </summary>
    /// <typeparam name="TViewModel">The view model Type.</typeparam>
    public abstract class FormStepFragment<TViewModel> : BaseFragment<TViewModel>, IWizardNavigationHandler, IClaimFlowBinder
        where TViewModel : WizardStepBase<TViewModel>
    {
        private TViewModel viewModel;
        private ScrollView scrollView;
        private NestedScrollView nestedScrollView;
        /// <summary>
        /// The one view waiting for a layout pass before scrolling; it is read and replaced only
        /// under lock(this) in ScrollWhenLaidOut, OnLayoutChange and ReleaseAndroidReferences.
        /// </summary>
        private Android.Views.View invalidatedView;
        /// <summary>
        /// True from OnAttach until OnDetach; HideKeyboard and UpdateFooterButtons return early
        /// while it is false because both go through Activity.
        /// </summary>
        private bool isAttached;
        private string footerText;

        protected FormStepFragment()
        {
        }

        protected FormStepFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Gets the flow associated with the current claim.
        /// </summary>
        public IClaimFlow ActiveFlow => LifetimeScopeHolder.LifetimeScope.Resolve<IClaimFlowService>().CurrentFlow;

        /// <inheritdoc />
        protected override TViewModel ViewModel
        {
            get
            {
                // Resolved on first access from the shared lifetime scope and cached for the life
                // of this fragment instance, so every later call sees the same view model.
                if (this.viewModel == null)
                {
                    this.viewModel = ViewModelLocator.Instance.Resolve<TViewModel>(LifetimeScopeHolder.LifetimeScope);
                }

                return this.viewModel;
            }
        }

        /// <summary>
        /// Gets or sets the text of the footer button.
        /// </summary>
        public string FooterText
        {
            get => this.footerText;
            set
            {
                // Unchanged values skip the footer refresh, so repeated assignments cost nothing.
                if (this.footerText == value)
                {
                    return;
                }

                this.footerText = value;
                this.UpdateFooterButtons();
            }
        }

        /// <summary>
        /// Gets the scroll view holding the step content.
        /// </summary>
        protected ScrollView ContentScroll
        {
            get
            {
                // ContentScroll and ContentNestedScroll look up the same id, and only the matching
                // cast is non-null; the other lookup returns null and is repeated on each access.
                if (this.scrollView == null)
                {
                    this.scrollView = this.View.FindViewById(Resource.Id.scroll_view) as ScrollView;
                }

                return this.scrollView;
            }
        }

        /// <summary>
        /// Gets the nested scroll view holding the step content.
        /// </summary>
        protected NestedScrollView ContentNestedScroll
        {
            get
            {
                if (this.nestedScrollView == null)
                {
                    this.nestedScrollView = this.View.FindViewById(Resource.Id.scroll_view) as NestedScrollView;
                }

                return this.nestedScrollView;
            }
        }

        /// <inheritdoc />
        public void SetClaimFlow(ILifetimeScope scope, IClaimFlow flow)
        {
            // Reading ViewModel here resolves it if needed, so a flow can be bound before the view
            // exists.
            this.ViewModel.ClaimFlow = flow;
        }

        /// <inheritdoc />
        public override void OnDestroyView()
        {
            // Only the cached references are cleared here; after the view is recreated, the next
            // access looks the scroll views up again in the new hierarchy.
            this.scrollView = null;
            this.nestedScrollView = null;
            base.OnDestroyView();
        }

        /// <inheritdoc />
        public override void OnResume()
        {
            base.OnResume();
            // Subscribing on resume and unsubscribing on pause keeps exactly one handler attached
            // while the step is visible.
            this.SubscribeToFieldValidated();
        }

        /// <inheritdoc />
        public override void OnPause()
        {
            this.UnsubscribeFromFieldValidated();
            base.OnPause();
        }

        /// <inheritdoc />
        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            this.isAttached = true;
        }

        /// <inheritdoc />
        public override void OnDetach()
        {
            this.isAttached = false;
            base.OnDetach();
        }

        /// <summary>
        /// Falls back to moving to the next step by default on next pressed.
        /// </summary>
        public virtual void OnNextPressed()
        {
            this.HideKeyboard();
            this.ViewModel.GoToNextStepAsync();
        }

        /// <summary>
        /// Falls back to moving to a previous step on default in prev pressed.
        /// </summary>
        public virtual void OnPrevPressed()
        {
            this.HideKeyboard();
            this.ViewModel.GoToPreviousStepAsync();
        }

        /// <inheritdoc />
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // Assigning through the property setter refreshes the footer button if the fragment is
            // already attached.
            this.FooterText = this.GetString(2131952856);
        }

        /// <inheritdoc />
        protected override void OnFragmentAppeared()
        {
            base.OnFragmentAppeared();

            // The action bar is touched only when the hosting activity implements IWizardHost.
            if (this.Activity is not IWizardHost host)
            {
                return;
            }

            host.ShowClaimActionBar();
            this.SetNextPrevButtonState(host);
        }

        /// <summary>
        /// Sets the next previous button state for each form step.
        /// </summary>
        /// <param name="host">The host activity.</param>
        protected virtual void SetNextPrevButtonState(IWizardHost host)
        {
            // By default the action bar buttons are hidden; steps that show Next or Previous
            // override this.
            host.HideClaimActionBarButtons();
        }

        /// <inheritdoc />
        protected override void ReleaseAndroidReferences()
        {
            // Removes the pending layout listener under the same lock that OnLayoutChange uses, so
            // a late layout callback finds no view and returns.
            if (this.invalidatedView != null)
            {
                lock (this)
                {
                    this.invalidatedView.LayoutChange -= this.OnLayoutChange;
                    this.invalidatedView = null;
                }
            }

            if (this.scrollView != null)
            {
                this.scrollView.Dispose();
                this.scrollView = null;
            }

            if (this.nestedScrollView != null)
            {
                this.nestedScrollView.Dispose();
                this.nestedScrollView = null;
            }

            base.ReleaseAndroidReferences();
        }

        /// <inheritdoc />
        protected override void AttachBindings()
        {
            base.AttachBindings();
            // Reapplies the current footer text once bindings exist, in case FooterText was set
            // before attach.
            this.UpdateFooterButtons();
        }

        /// <summary>
        /// Performs logic when a field is validated.
        /// </summary>
        /// <param name="fieldName">The field that was validated.</param>
        /// <param name="value">The value of this field.</param>
        /// <param name="isValid">Whether or not it passes validation.</param>
        /// <param name="continueProcessing">Whether or not to continue processing the validated logic.</param>
        protected abstract void OnFieldValidated(string fieldName, string value, bool isValid, ref bool continueProcessing);

        /// <summary>
        /// Scrolls to a view if it isn't valid, waiting for its layout when needed.
        /// </summary>
        /// <param name="isValid">Whether the view is valid.</param>
        /// <param name="scrollIfNotValid">Whether to scroll if not valid.</param>
        /// <param name="view">A view to scroll to.</param>
        protected void ScrollWhenLaidOut(bool isValid, bool scrollIfNotValid, Android.Views.View view)
        {
            // Nothing happens for a valid field, or when the caller asked not to scroll.
            if (isValid || !scrollIfNotValid)
            {
                return;
            }

            // An unlaid view has no position yet, so scrolling waits for its LayoutChange; only
            // the latest request is kept.
            if (!ViewCompat.IsLaidOut(view))
            {
                lock (this)
                {
                    if (this.invalidatedView != null)
                    {
                        // The listener is removed from the earlier view first, so one fragment
                        // never listens on two views.
                        this.invalidatedView.LayoutChange -= this.OnLayoutChange;
                    }

                    this.invalidatedView = view;
                    this.invalidatedView.LayoutChange += this.OnLayoutChange;

                    // Invalidate requests a redraw of the view.
                    view.Invalidate();
                }

                return;
            }

            this.UpdateScrollPosition(view);
        }

        /// <summary>
        /// Closes the keyboard.
        /// </summary>
        protected void HideKeyboard()
        {
            if (!this.isAttached)
            {
                return;
            }

            // The token of the focused view is preferred; if nothing has focus, the decor view's
            // token is used.
            Window window = this.Activity.Window;
            IBinder windowToken = window?.CurrentFocus?.WindowToken
                                  ?? window?.DecorView?.WindowToken;
            InputMethodManager im = this.Activity.GetSystemService(Context.InputMethodService)
                .JavaCast<InputMethodManager>();
            im.HideSoftInputFromWindow(windowToken, HideSoftInputFlags.None);
        }

        private void SubscribeToFieldValidated()
        {
            // Given the type constraint, this test passes whenever ViewModel is non-null.
            if (this.ViewModel is WizardStepBase<TViewModel> stepViewModel)
            {
                stepViewModel.FieldValidated += this.OnViewModelFieldValidated;
            }
        }

        private void UnsubscribeFromFieldValidated()
        {
            if (this.ViewModel is WizardStepBase<TViewModel> stepViewModel)
            {
                stepViewModel.FieldValidated -= this.OnViewModelFieldValidated;
            }
        }

        private void OnViewModelFieldValidated(object sender, PromptEventArgs eventArgs)
        {
            // The event fields are passed on as follows: Title as the field name, Message as the
            // value and IsCancelable as the validity flag. IsSelected carries continueProcessing
            // in and receives the handler's result back.
            var continueProcessing = eventArgs.IsSelected;
            this.OnFieldValidated(eventArgs.Title, eventArgs.Message, eventArgs.IsCancelable, ref continueProcessing);
            eventArgs.IsSelected = continueProcessing;
        }

        private void UpdateScrollPosition(Android.Views.View view)
        {
            // A layout without either scroll type leaves nothing to scroll.
            if (this.ContentScroll == null && this.ContentNestedScroll == null)
            {
                return;
            }

            // A TextInputLayout counts as focused when its inner TextInputEditText holds focus.
            var hasFocus = view.IsFocused || (view is TextInputLayout && view.FindFocus() is TextInputEditText);

            if (hasFocus)
            {
                // Get the view's parent TextInputLayout if it has one
                view = this.FindTextInputLayout(view);

                var myRect = new Rect();

                if (this.ContentScroll != null)
                {
                    this.ContentScroll.GetHitRect(myRect);
                }
                else
                {
                    this.ContentNestedScroll?.GetHitRect(myRect);
                }

                // GetLocalVisibleRect fills myRect and returns true if any part of the view is
                // visible; a visible focused field is left where it is.
                if (view.GetLocalVisibleRect(myRect))
                {
                    return;
                }

                // A child of a TextInputLayout is replaced by the layout so the hint and error
                // text come into view as well.
                if (view.Parent is TextInputLayout parentLayout)
                {
                    view = parentLayout;
                }

                // Asking the parent to focus the child makes the scrolling ancestors bring it into
                // view.
                view.Parent.RequestChildFocus(view, view);
                return;
            }

            // An unfocused field first gets focus on its editable child, then is scrolled to
            // explicitly.
            this.RequestEditableFocus(view);

            view = this.FindTextInputLayout(view);
            var position = new int[2];
            // The window y coordinate is converted to a content offset and clamped to zero, so a
            // view above the content top scrolls to the start.
            view.GetLocationInWindow(position);
            var scrollPosition = new int[2];
            Android.Views.View scrollContainer = (Android.Views.View)this.ContentScroll ?? this.ContentNestedScroll;
            scrollContainer.GetLocationInWindow(scrollPosition);
            // For example, a view at window y 900 inside a container at window y 200 that is
            // already scrolled by 100 gives a target of 900 - 200 + 100 = 800.
            var target = position[1] - scrollPosition[1] + scrollContainer.ScrollY;

            // Scroll to the invalidated spot.
            if (this.ContentScroll != null)
            {
                this.ContentScroll.SmoothScrollTo(0, (int)Math.Max(0f, target));
                return;
            }

            this.ContentNestedScroll?.SmoothScrollTo(0, (int)Math.Max(0f, target));
        }

        private void RequestEditableFocus(Android.Views.View view)
        {
            if (view is TextInputLayout layout)
            {
                // A TextInputLayout is not the editable view, so its first EditText descendant
                // takes focus instead.
                view = this.FindChildOfType(layout, typeof(EditText));
            }

            // If no EditText was found, the layout itself is focused only when focusable.
            if (view.Focusable)
            {
                view.RequestFocus();
            }
        }

        private Android.Views.View FindChildOfType(Android.Views.View view, Type type)
        {
            // A leaf view is returned as is; the caller's type test decides whether it matched.
            if (view is not ViewGroup group)
            {
                return view;
            }

            // Depth-first search: the first descendant in child order whose result matches the
            // type wins.
            for (var i = 0; i < group.ChildCount; i++)
            {
                var found = this.FindChildOfType(group.GetChildAt(i), type);

                if (type.IsInstanceOfType(found))
                {
                    return found;
                }
            }

            // With no match, the view passed in is returned, so callers always get a non-null
            // view.
            return view;
        }

        private Android.Views.View FindTextInputLayout(Android.Views.View view)
        {
            // A detached view or the hierarchy root ends the upward search.
            if (view.Parent == null)
            {
                return view;
            }

            if (view is TextInputLayout)
            {
                return view;
            }

            var parent = view.Parent;

            if (parent is TextInputLayout parentLayout)
            {
                return parentLayout;
            }

            // The walk continues through View ancestors only. The original view is kept unless a
            // TextInputLayout is found higher up.
            if (parent is Android.Views.View parentView)
            {
                parentView = this.FindTextInputLayout(parentView);

                if (parentView is TextInputLayout)
                {
                    view = parentView;
                }
            }

            return view;
        }

        private void OnLayoutChange(object sender, Android.Views.View.LayoutChangeEventArgs eventArgs)
        {
            Android.Views.View view;

            lock (this)
            {
                // A null field means the request was already handled or released, so a duplicate
                // callback does nothing.
                if (this.invalidatedView == null)
                {
                    return;
                }

                view = this.invalidatedView;
                this.invalidatedView.LayoutChange -= this.OnLayoutChange;
                this.invalidatedView = null;
            }

            // Scrolling runs outside the lock; the listener is already removed, so it fires once
            // per request.
            if (view != null)
            {
                this.UpdateScrollPosition(view);
            }
        }

        private void UpdateFooterButtons()
        {
            if (!this.isAttached)
            {
                return;
            }

            if (this.Activity is not IWizardHost)
            {
                return;
            }

            var footerButton = this.Activity.FindViewById<Button>(Resource.Id.next_button);
            // Invisible rather than Gone keeps the button's space in the layout when the text is
            // null or empty.
            footerButton.Visibility = string.IsNullOrEmpty(this.footerText) ? ViewStates.Invisible : ViewStates.Visible;
            footerButton.Text = this.footerText;
        }
    }
}
