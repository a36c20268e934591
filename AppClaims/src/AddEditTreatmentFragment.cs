/*
 * Runs the dental-claim treatment add/edit screen. It offers a searchable treatment-item picker, a
 * tooth-id field shown only for items whose ToothIdRequired is set, an item message, and a
 * collapsible hint bottom sheet that shows the first question and its HTML answer. Typing passes
 * through a binding to OnAutoCompleteTextChanged, which resolves the text to a treatment item on
 * the view model. The item-changed binding then runs UpdateSearchTextView, which rewrites the
 * label and shows or hides the tooth field and the hint sheet. The sheet's settled state lives in
 * _hintState: it is saved to the bundle, restored in SetUpBottomSheetState, and decides whether
 * HideOverlay closes the overlay or collapses the sheet. Views are found in OnCreateView and
 * SetupAddEditTreatmentLayout, handlers are attached in OnResume and detached in OnPause, and the
 * views are disposed in ReleaseAndroidReferences.
 */
using System;
using System.Linq;
using Android.Animation;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.Animations;
using Android.Views.InputMethods;
using Android.Webkit;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using Google.Android.Material.BottomSheet;

namespace App.Claims
{
    public class AddEditTreatmentFragment : AddEditTreatmentFragmentBase<ClaimTreatmentsViewModel, TreatmentItemEditor, ToothItemRecord>
    {
        /// <summary>
        /// Bundle key under which OnSaveInstanceState stores _hintState and SetUpBottomSheetState
        /// reads it back when the fragment is recreated.
        /// </summary>
        private const string HintStateKey = "hint.state";

        Google.Android.Material.TextField.TextInputLayout autoCompleteTextInputLayout;
        global::Android.Widget.AutoCompleteTextView autoCompleteTextView;
        Google.Android.Material.TextField.TextInputLayout toothIdTextInputLayout;
        Google.Android.Material.TextField.TextInputEditText toothIdTextInputEditText;
        TextView toothIdTextView;
        Google.Android.Material.TextField.TextInputLayout acknowledgementTextInputLayout;
        TextView acknowledgementTextView;
        ImageView acknowledgementDismissButton;
        View spacerView;
        View tapToCloseHintView;
        View bottomSheetHandleView;
        WebView webView;
        ViewGroup hintBottomSheetView;
        TextView questionTextView;
        ImageView combineImage;
        ImageView questionImage;
        Google.Android.Material.ImageView.ShapeableImageView hintImage;

        /// <summary>
        /// Length of the handle's rotation animation; the dimming fade in
        /// HandleBottomSheetHandleClick uses its own 200 ms instead.
        /// </summary>
        readonly TimeSpan _questionRootViewAnimationDuration = TimeSpan.FromMilliseconds(400);

        /// <summary>
        /// Pixel height the hint sheet shows while collapsed. It is computed once in
        /// OnHintBottomSheetGlobalLayout and reused by OnBottomSheetStateChanged to lift the button
        /// container above the sheet. It stays 0 until that first layout pass has run.
        /// </summary>
        private int peekHeight;
        /// <summary>
        /// Last settled state of the hint sheet. It changes only when an expand or collapse
        /// animation ends, when the sheet is hidden, or when it is read from the saved bundle. It
        /// starts collapsed, so HideOverlay closes the overlay directly by default.
        /// </summary>
        private int _hintState = BottomSheetBehavior.StateCollapsed;

        public AddEditTreatmentFragment() { }

        /// <summary>
        /// JNI constructor used by the runtime when it wraps an existing Java instance of this
        /// fragment.
        /// </summary>
        public AddEditTreatmentFragment(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        protected override int LayoutId => Resource.Layout.DentalClaimTreatmentItemsFragmentUplift;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var root = base.OnCreateView(inflater, container, savedInstanceState);

            bottomSheetHandleView = root.FindViewById(Resource.Id.expandable_popup_container_chevron);
            combineImage = root.FindViewById<ImageView>(Resource.Id.image_overlay_open_icon);
            tapToCloseHintView = root.FindViewById(Resource.Id.dimming_overlay);
            questionImage = root.FindViewById<ImageView>(Resource.Id.expandable_popup_container_image);
            hintBottomSheetView = root.FindViewById<ViewGroup>(Resource.Id.expandable_popup_container);
            questionTextView = root.FindViewById<TextView>(Resource.Id.expandable_popup_container_title);
            webView = root.FindViewById<WebView>(Resource.Id.expandable_popup_container_message);
            hintImage = root.FindViewById<Google.Android.Material.ImageView.ShapeableImageView>(Resource.Id.expandable_popup_container_background);

            // The sheet's height depends on the measured fragment height, so sizing waits for the
            // first layout pass; the handler removes itself after running once.
            if (hintBottomSheetView?.ViewTreeObserver != null)
            {
                hintBottomSheetView.ViewTreeObserver.GlobalLayout += OnHintBottomSheetGlobalLayout;
            }

            if (webView != null)
            {
                webView.SetBackgroundColor(Color.Transparent);
            }

            return root;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // Items are loaded before the adapter below is given the item view model as its data
            // source.
            ViewModel.LoadTreatmentItemsCommand.Execute(null);

            // hideHint is true here, so the sheet starts hidden and appears only when
            // UpdateSearchTextView finds an item that needs a tooth id; a saved bundle still has
            // its hint state applied.
            SetUpBottomSheetState(savedInstanceState, true);

            var adapter = new FilterableCollectionAdapter
            {
                PlainTextItemTemplateSelector = GetTreatmentView,
                DataSource = ViewModel.AddEditTreatmentDetailsViewModel.TreatmentItemViewModel
            };
            autoCompleteTextView.Adapter = adapter;
            // A threshold of 1 starts filtering the drop-down after a single typed character.
            autoCompleteTextView.Threshold = 1;
            // Anchors the drop-down under the whole input layout rather than under the inner text
            // view.
            autoCompleteTextView.DropDownAnchor = Resource.Id.add_treatment_item_number_layout;
        }

        public override void OnResume()
        {
            base.OnResume();

            // Attached here and detached in OnPause, so a pause/resume cycle never leaves
            // duplicate subscriptions.
            autoCompleteTextView.Click += OnAutoCompleteTextViewClick;
            autoCompleteTextView.EditorAction += OnAutoCompleteTextViewEditorAction;
            // A tap on the sheet itself and a tap on the dimming overlay both go to the same
            // toggle.
            hintBottomSheetView.Click += OnOutsideBottomSheetClick;
            tapToCloseHintView.Click += OnOutsideBottomSheetClick;
            questionImage.Click += OnQuestionImageClick;
        }

        public override void OnPause()
        {
            autoCompleteTextView.Click -= OnAutoCompleteTextViewClick;
            autoCompleteTextView.EditorAction -= OnAutoCompleteTextViewEditorAction;
            hintBottomSheetView.Click -= OnOutsideBottomSheetClick;
            tapToCloseHintView.Click -= OnOutsideBottomSheetClick;
            questionImage.Click -= OnQuestionImageClick;

            base.OnPause();
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Persisting the hint state lets a recreated fragment reopen the sheet expanded or
            // collapsed as it was.
            outState.PutInt(HintStateKey, _hintState);
        }

        /// <summary>
        /// While the hint sheet is not collapsed, a close request collapses the sheet and leaves
        /// the overlay open; a second request then closes the overlay.
        /// </summary>
        public override void HideOverlay()
        {
            if (_hintState == BottomSheetBehavior.StateCollapsed)
            {
                base.HideOverlay();
            }
            else
            {
                HandleBottomSheetHandleClick();
            }
        }

        protected override void BindTreatmentItem(ChoiceViewHolder view, ToothItemRecord viewModel, int position)
        {
            var rowView = view.VisibilityFindViewById<View>(Resource.Id.item_background);
            var descriptionTextView = view.VisibilityFindViewById<TextView>(Resource.Id.claim_treatment_desc);
            var procedureCodeTextView = view.VisibilityFindViewById<TextView>(Resource.Id.claim_treatment_date);
            var itemMessageTextView = view.VisibilityFindViewById<TextView>(Resource.Id.claim_treatment_cost);
            var invisibleClick = view.VisibilityFindViewById<ImageButton>(Resource.Id.item_context_menu_button);
            var divider = view.VisibilityFindViewById<View>(Resource.Id.error_line);

            BindTreatmentRow(rowView, descriptionTextView, procedureCodeTextView, itemMessageTextView, invisibleClick, divider, viewModel, null);
            // Whatever BindTreatmentRow put in procedureCodeTextView gets " - " and the item
            // message appended; for example, "ABC" with message "Check" becomes "ABC - Check".
            if (!string.IsNullOrEmpty(viewModel.ItemMessage))
            {
                var procedureCodeTextViewText = procedureCodeTextView.Text;
                procedureCodeTextView.Text = $"{procedureCodeTextViewText}" + $" - {viewModel.ItemMessage}";
            }
        }

        protected override void SetupAddEditTreatmentLayout(View root)
        {
            // The base runs first so its views exist; the lookups below feed the bindings in
            // AttachBindings and the overlay hooks.
            base.SetupAddEditTreatmentLayout(root);

            autoCompleteTextView = root.FindViewById<global::Android.Widget.AutoCompleteTextView>(Resource.Id.add_treatment_item_number_spinner);
            autoCompleteTextInputLayout = root.FindViewById<Google.Android.Material.TextField.TextInputLayout>(Resource.Id.add_treatment_item_number_layout);
            toothIdTextInputLayout = root.FindViewById<Google.Android.Material.TextField.TextInputLayout>(Resource.Id.add_treatment_tooth_id_layout);
            toothIdTextInputEditText = root.FindViewById<Google.Android.Material.TextField.TextInputEditText>(Resource.Id.add_treatment_tooth_id_edittext);
            toothIdTextView = root.FindViewById<TextView>(Resource.Id.tooth_id_description);
            // Both lookups use the same resource id as autoCompleteTextInputLayout, so they
            // resolve to the same view.
            acknowledgementTextInputLayout = root.FindViewById<Google.Android.Material.TextField.TextInputLayout>(Resource.Id.add_treatment_item_number_layout);
            acknowledgementTextView = root.FindViewById<TextView>(Resource.Id.claim_item_message);
            acknowledgementDismissButton = root.FindViewById<ImageView>(Resource.Id.claim_item_message_icon);
            spacerView = root.FindViewById(Resource.Id.add_edit_button_container);
        }

        protected override void AttachBindings()
        {
            base.AttachBindings();

            RegisterBinding(BindingFactory.Bind<string, string>(this,
                () => ViewModel.AddEditTreatmentDetailsViewModel.TreatmentItemViewModel.SearchTerm,
                () => autoCompleteTextView.Text,
                ListStyle.Fourth, null, null));
            // Every text change of the field goes to OnAutoCompleteTextChanged, which resolves the
            // text to a treatment item on the view model.
            RegisterBinding(BindingFactory.Bind<string>(this, () => autoCompleteTextView.Text, ListStyle.First, null, null)
                .WithEventArg<TextChangedEventArgs>(nameof(TextChangedEventArgs.Text))
                .WhenSourceChanges(OnAutoCompleteTextChanged));
            // A change of the selected item runs UpdateSearchTextView. Together with the text
            // binding above this forms a loop, which settles because the label written back
            // resolves to the same item.
            RegisterBinding(BindingFactory.Bind<TreatmentItem2>(this, () => ViewModel.AddEditTreatmentDetailsViewModel.TreatmentItem, ListStyle.First, null, null)
                .WhenSourceChanges(OnAutoCompleteTreatmentItemSelectedEvent));
            RegisterBinding(BindingFactory.Bind<string, string>(this,
                () => ViewModel.AddEditTreatmentDetailsViewModel.ToothId,
                () => toothIdTextInputEditText.Text,
                ListStyle.Fourth, null, null));
            RegisterBinding(BindingFactory.Bind<string, string>(this,
                () => ViewModel.AddEditTreatmentDetailsViewModel.ClaimItemMessage,
                () => acknowledgementTextView.Text,
                ListStyle.Third, null, null));
            // The message and its dismiss icon are Gone whenever the message is null or empty, and
            // Visible otherwise.
            RegisterBinding(BindingFactory.Bind<string, ViewStates>(this,
                    () => ViewModel.AddEditTreatmentDetailsViewModel.ClaimItemMessage,
                    () => acknowledgementTextView.Visibility,
                    ListStyle.Third, null, null)
                .WithConversion(acknowledgement => string.IsNullOrEmpty(acknowledgement) ? ViewStates.Gone : ViewStates.Visible));
            RegisterBinding(BindingFactory.Bind<string, ViewStates>(this,
                    () => ViewModel.AddEditTreatmentDetailsViewModel.ClaimItemMessage,
                    () => acknowledgementDismissButton.Visibility,
                    ListStyle.Third, null, null)
                .WithConversion(acknowledgement => string.IsNullOrEmpty(acknowledgement) ? ViewStates.Gone : ViewStates.Visible));
        }

        protected override void BeforeShowingAddEditOverlay()
        {
            base.BeforeShowingAddEditOverlay();

            // Stale validation errors from an earlier edit are cleared before the overlay opens.
            autoCompleteTextInputLayout.Error = null;
            toothIdTextInputLayout.Error = null;
            // Passing Gone hides and collapses the hint sheet and resets _hintState, so each
            // opening starts with the sheet closed.
            OnAcknowledgementDismissClicked(ViewStates.Gone);
        }

        protected override void AfterShowingAddEditOverlay()
        {
            base.AfterShowingAddEditOverlay();
            var treatmentItem = ViewModel.AddEditTreatmentDetailsViewModel.TreatmentItem;
            // Comparing with true treats a null item as not requiring a tooth id. Opening an
            // existing item that does need one shows the hint sheet again.
            if (treatmentItem?.ToothIdRequired == true)
            {
                OnAcknowledgementDismissClicked(ViewStates.Visible);
            }
        }

        protected override void OnFieldValidated(string viewModelPropertyName, string message, bool isShouldFocused, ref bool isValid)
        {
            base.OnFieldValidated(viewModelPropertyName, message, isShouldFocused, ref isValid);

            if (viewModelPropertyName == nameof(ViewModel.AddEditTreatmentDetailsViewModel.TreatmentItem))
            {
                // A valid field clears its error text; an invalid one shows the message on the
                // input layout.
                autoCompleteTextInputLayout.Error = isValid ? null : message;
                ScrollWhenLaidOut(isValid, isShouldFocused, autoCompleteTextView);

                // Focus moves to an invalid field only when the caller asks for it.
                if (isValid || !isShouldFocused)
                {
                    return;
                }

                autoCompleteTextView.RequestFocus();
            }
            else if (viewModelPropertyName == nameof(ViewModel.AddEditTreatmentDetailsViewModel.ToothId))
            {
                toothIdTextInputLayout.Error = isValid ? null : message;
                ScrollWhenLaidOut(isValid, isShouldFocused, toothIdTextInputEditText);

                if (isValid || !isShouldFocused)
                {
                    return;
                }

                toothIdTextInputEditText.RequestFocus();
            }
        }

        protected override void ReleaseAndroidReferences()
        {
            // Each Java peer is disposed and its field nulled. Views that carry handlers have them
            // removed first.
            autoCompleteTextView?.Dispose();
            autoCompleteTextView = null;

            autoCompleteTextInputLayout?.Dispose();
            autoCompleteTextInputLayout = null;

            toothIdTextInputLayout?.Dispose();
            toothIdTextInputLayout = null;

            toothIdTextInputEditText?.Dispose();
            toothIdTextInputEditText = null;

            acknowledgementTextInputLayout?.Dispose();
            acknowledgementTextInputLayout = null;

            toothIdTextView?.Dispose();
            toothIdTextView = null;

            acknowledgementTextView?.Dispose();
            acknowledgementTextView = null;

            acknowledgementDismissButton?.Dispose();
            acknowledgementDismissButton = null;

            if (hintBottomSheetView != null)
            {
                // The click handler and the one-shot layout listener are removed before disposal,
                // in case the first layout pass never ran.
                hintBottomSheetView.Click -= OnOutsideBottomSheetClick;
                if (hintBottomSheetView.ViewTreeObserver != null)
                {
                    hintBottomSheetView.ViewTreeObserver.GlobalLayout -= OnHintBottomSheetGlobalLayout;
                }

                hintBottomSheetView?.Dispose();
                hintBottomSheetView = null;
            }

            bottomSheetHandleView?.Dispose();
            bottomSheetHandleView = null;

            questionImage?.Dispose();
            questionImage = null;

            if (webView != null)
            {
                // The web view client is detached before the web view is disposed.
                webView.SetWebViewClient(null);
                webView.Dispose();
                webView = null;
            }

            questionTextView?.Dispose();
            questionTextView = null;

            // Cancelling the running fade keeps its end action, which touches this view and
            // webView, from running after they are released.
            tapToCloseHintView?.ClearAnimation();
            tapToCloseHintView?.Animate()?.Cancel();
            tapToCloseHintView?.Dispose();
            tapToCloseHintView = null;

            combineImage?.Dispose();
            combineImage = null;

            hintImage?.Dispose();
            hintImage = null;

            spacerView?.Dispose();
            spacerView = null;

            // The base class releases its own references after this class has released its views.
            base.ReleaseAndroidReferences();
        }

        private void OnAutoCompleteTextViewEditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            // Only the Next action is acted on; every other editor action is ignored here.
            if (e.ActionId != ImeAction.Next)
            {
                return;
            }

            // Next moves to the tooth field when it is shown, and otherwise skips straight to the
            // cost input.
            if (toothIdTextInputEditText.Visibility == ViewStates.Visible)
            {
                toothIdTextInputEditText.RequestFocus();
            }
            else
            {
                FocusCostInput();
            }
        }

        private void OnAutoCompleteTextViewClick(object sender, EventArgs e)
        {
            // The tap that first gives the field focus is ignored. Once the field is focused, a
            // tap reopens the list if it is closed.
            if (!autoCompleteTextView.HasFocus)
            {
                return;
            }

            if (!autoCompleteTextView.IsPopupShowing)
            {
                autoCompleteTextView.ShowDropDown();
            }
        }

        /// <summary>
        /// Item template for the drop-down. The "code - description" label it builds is the exact
        /// format that DetermineToothVisibility and UpdateSearchTextView compare against, so the
        /// three must stay in step.
        /// </summary>
        private View GetTreatmentView(
            int position,
            TreatmentItem2 item,
            View reusableView)
        {
            if (reusableView == null)
            {
                // The fragment root is passed for layout parameters only; the new view is not
                // attached to it. The result is null when the fragment has no activity.
                reusableView = ((Activity)Activity)?.LayoutInflater.Inflate(Resource.Layout.BravavelDropDownItem, (ViewGroup)View, false);
            }

            if (reusableView is TextView textview)
            {
                textview.Text = $"{item.ProcedureCode} - {item.Description}";
            }

            return reusableView;
        }

        private void OnHintBottomSheetGlobalLayout(object sender, EventArgs e)
        {
            ViewTreeObserver vto = hintBottomSheetView?.ViewTreeObserver;
            if (vto == null)
            {
                return;
            }

            vto.GlobalLayout -= OnHintBottomSheetGlobalLayout;
            // The fragment's view can already be gone by the time the layout pass fires.
            if (View == null)
            {
                return;
            }

            int displayHeight = View.MeasuredHeight;
            // The sheet takes three quarters of the fragment view's measured height, dividing
            // first: a height of 1601 gives 400 * 3 = 1200.
            int dialogHeight = (displayHeight / 4) * 3;

            var sheetBehavior = BottomSheetBehavior.From(hintBottomSheetView);

            try
            {
                // The peek shows exactly the question title: its measured height, plus its bottom
                // margin, plus the sheet's top padding. For example, 60 + 16 + 24 gives a peek of
                // 100 px.
                var h = this.questionTextView.MeasuredHeight + ViewMarginExtensions.GetBottomMargin(this.questionTextView) + this.hintBottomSheetView.PaddingTop;
                this.peekHeight = (int)h;
                sheetBehavior.PeekHeight = this.peekHeight;
            }
            finally
            {
                // Disposing releases only the managed wrapper; the behavior itself stays attached
                // to the sheet view.
                sheetBehavior?.Dispose();
            }

            ViewGroup.LayoutParams lp = hintBottomSheetView.LayoutParameters;
            if (lp != null)
            {
                lp.Height = dialogHeight;
            }

            // Reassigning the layout parameters makes the new height take effect on the next
            // layout.
            hintBottomSheetView.LayoutParameters = lp;
        }

        /// <summary>
        /// Sets the hint sheet's visibility and makes it clickable unless the state is Gone. Hiding
        /// also removes the dimming overlay, hides the answer, and forces collapsed into both
        /// _hintState and the behavior. Every call ends by recomputing the button container's
        /// margin.
        /// </summary>
        private void OnAcknowledgementDismissClicked(ViewStates state)
        {
            hintBottomSheetView.Visibility = state;
            hintBottomSheetView.Clickable = state != ViewStates.Gone;

            if (state == ViewStates.Gone)
            {
                tapToCloseHintView.Visibility = ViewStates.Gone;
                webView.Visibility = ViewStates.Invisible;
                _hintState = BottomSheetBehavior.StateCollapsed;
                var behavior = BottomSheetBehavior.From(hintBottomSheetView);
                try
                {
                    behavior.State = BottomSheetBehavior.StateCollapsed;
                }
                finally
                {
                    behavior?.Dispose();
                }
            }

            OnBottomSheetStateChanged();
        }

        private void OnBottomSheetStateChanged()
        {
            // True whenever the sheet is Visible, whether it is collapsed or expanded.
            bool isExpanded = hintBottomSheetView.Visibility == ViewStates.Visible;

            int marginEnd = (int)(Activity?.Resources?.GetDimension(2131165890) ?? 0f);
            // While the sheet is visible, the container's bottom margin is the peek height plus a
            // dimension, keeping the buttons above the collapsed sheet. For example, a peek of 100
            // with a 16 px dimension gives 116.
            int marginVisible = peekHeight + (int)(Activity?.Resources?.GetDimension(2131165881) ?? 0f);
            int bottomMargin = isExpanded ? marginVisible : marginEnd;

            // The margin is changed only when the container has margin layout parameters;
            // reassigning them requests a relayout.
            if (spacerView.LayoutParameters is ViewGroup.MarginLayoutParams layoutParams)
            {
                layoutParams.BottomMargin = bottomMargin;
                spacerView.LayoutParameters = layoutParams;
            }
        }

        private void OnQuestionImageClick(object sender, EventArgs e)
        {
            // A tap on the image passes the first question's answer image name to that question's
            // command.
            HelpQuestion questionAndAnswer = ViewModel.QuestionsAndAnswers.First();
            questionAndAnswer.AnswerImageTappedCommand.Execute(questionAndAnswer.AnswerImage);
        }

        /// <summary>
        /// Applies the restored _hintState to the behavior, then sets the overlay, answer and
        /// handle to match without animating. The handle sits at 180 degrees when collapsed and 0
        /// when expanded, as in HandleBottomSheetHandleClick. It does nothing when there are no
        /// questions.
        /// </summary>
        private void SetUpHintBottomSheet()
        {
            if (!ViewModel.QuestionsAndAnswers.Any())
            {
                return;
            }

            var sheetBehavior = BottomSheetBehavior.From(hintBottomSheetView);

            try
            {
                sheetBehavior.State = _hintState;
            }
            finally
            {
                sheetBehavior?.Dispose();
            }

            var collapsed = _hintState == BottomSheetBehavior.StateCollapsed;
            tapToCloseHintView.Visibility = collapsed ? ViewStates.Gone : ViewStates.Visible;
            tapToCloseHintView.Alpha = collapsed ? 0f : 1f;
            webView.Visibility = collapsed ? ViewStates.Invisible : ViewStates.Visible;
            bottomSheetHandleView.Rotation = collapsed ? 180f : 0f;
        }

        private void OnOutsideBottomSheetClick(object sender, EventArgs e)
        {
            HandleBottomSheetHandleClick();
        }

        /// <summary>
        /// Toggles based on the behavior's live state, not _hintState. Expanding makes the overlay
        /// and answer visible, fades the overlay from its current alpha to 1 over 200 ms, and
        /// rotates the handle from 180 to 0. At the end the overlay becomes clickable, _hintState
        /// is set to expanded, and analytics are logged. Collapsing reverses this: the overlay
        /// stops taking taps at the start and is hidden with the answer at the end.
        /// </summary>
        private void HandleBottomSheetHandleClick()
        {
            // The direction is captured once so the start and end actions agree even if the
            // behavior's state changes mid-animation.
            var expand = false;
            var behavior = BottomSheetBehavior.From(hintBottomSheetView);
            try
            {
                expand = behavior.State == BottomSheetBehavior.StateCollapsed;

                behavior.State = expand ? BottomSheetBehavior.StateExpanded : BottomSheetBehavior.StateCollapsed;
                tapToCloseHintView?.ClearAnimation();

                var alpha = expand ? 1f : 0f;
                tapToCloseHintView?.Animate()
                    ?.SetInterpolator(new AccelerateDecelerateInterpolator())
                    ?.SetDuration(200)
                    ?.Alpha(alpha)
                    ?.WithStartAction(new RunnableAction(() =>
                    {
                        if (expand)
                        {
                            tapToCloseHintView.Visibility = ViewStates.Visible;
                            webView.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            // The overlay stops taking taps as soon as a collapse begins; only the
                            // end of an expand makes it clickable again.
                            tapToCloseHintView.Clickable = false;
                        }

                        var oldrotation = expand ? 180f : 0f;
                        var newRotation = expand ? 0f : 180f;

                        this.StartRotationAnimation(this.bottomSheetHandleView, oldrotation, newRotation).Start();
                    }))
                    ?.WithEndAction(new RunnableAction(() =>
                    {
                        if (expand)
                        {
                            tapToCloseHintView.Clickable = true;
                        }
                        else
                        {
                            tapToCloseHintView.Visibility = ViewStates.Gone;
                            webView.Visibility = ViewStates.Invisible;
                        }

                        _hintState = expand ? BottomSheetBehavior.StateExpanded : BottomSheetBehavior.StateCollapsed;
                        // The sheet is clickable only while collapsed, so a tap on the collapsed
                        // sheet expands it. While it is expanded, closing taps go to the overlay.
                        hintBottomSheetView.Clickable = !expand;
                        if (_hintState == BottomSheetBehavior.StateExpanded)
                        {
                            // Analytics are logged once for each expand that runs to completion.
                            ViewModel.LogPageHintTapAnalyticsCommand.Execute(null);
                        }
                    }))?.Start();
            }
            finally
            {
                behavior?.Dispose();
            }
        }

        /// <summary>
        /// Builds a 400 ms linear rotation of the view's Rotation property without starting it; the
        /// caller calls Start.
        /// </summary>
        private ValueAnimator StartRotationAnimation(View view, float fromRotation, float toRotation)
        {
            ObjectAnimator oa = ObjectAnimator.OfFloat(view, nameof(View.Rotation), fromRotation, toRotation);
            oa?.SetDuration((long)this._questionRootViewAnimationDuration.TotalMilliseconds);
            oa?.SetInterpolator(new LinearInterpolator());

            return oa;
        }

        /// <summary>
        /// Collapses the sheet, fills its title, answer and image from the first question, colours
        /// the overlay, and reapplies any saved state. With hideHint set or no questions, the sheet
        /// is hidden; with no questions, nothing further is set up.
        /// </summary>
        private void SetUpBottomSheetState(Bundle savedInstanceState, bool hideHint = false)
        {
            bool showTreatmentHint = ViewModel.QuestionsAndAnswers.Any();

            if (hideHint || !showTreatmentHint)
            {
                hintBottomSheetView.Visibility = ViewStates.Gone;
                if (!showTreatmentHint)
                {
                    return;
                }
            }

            var sheetBehavior = BottomSheetBehavior.From(hintBottomSheetView);

            try
            {
                sheetBehavior.State = BottomSheetBehavior.StateCollapsed;
            }
            finally
            {
                sheetBehavior?.Dispose();
            }

            string treatmentHintQandAText = ViewModel.QuestionsAndAnswers.First().Question;
            string answer = ViewModel.QuestionsAndAnswers.First().Answer;

            questionTextView.Text = treatmentHintQandAText;
            // The answer HTML is loaded with the asset folder as its base URL, so relative
            // references in the markup resolve against bundled assets.
            webView.LoadDataWithBaseURL("file:///android_asset/", "<link rel='stylesheet' href='vendor/@(/css/style.css')'/>" + answer + "</html>", "text/html", "utf-8", null);
            webView.SetBackgroundColor(Color.Transparent);
            webView.VerticalScrollBarEnabled = false;
            hintBottomSheetView.Clickable = true;
            hintBottomSheetView.Enabled = true;

            var questionnaires = ViewModel.QuestionsAndAnswers.First();

            // AnswerImage holds an asset file name without its ".png" extension, which is appended
            // when the asset is opened.
            if (!string.IsNullOrEmpty(questionnaires.AnswerImage))
            {
                questionImage.Visibility = ViewStates.Visible;
                combineImage.Visibility = ViewStates.Visible;
                hintImage.Visibility = ViewStates.Visible;

                var stream = Activity?.Assets?.Open($"{questionnaires.AnswerImage}.png");

                var bitmap = BitmapFactory.DecodeStream(stream);
                this.questionImage.SetImageBitmap(bitmap);
            }
            else
            {
                questionImage.Visibility = ViewStates.Gone;
                combineImage.Visibility = ViewStates.Gone;
                hintImage.Visibility = ViewStates.Gone;
            }

            // Falls back to the application context when the fragment is detached from its
            // activity.
            var colorValue = Activity != null ? Activity : Application.Context;
            var color = new Color(ContextCompat.GetColor(colorValue, 2131100715));

            this.tapToCloseHintView.SetBackgroundColor(color);

            // The saved state is reapplied only when the fragment is recreated; on first creation
            // the sheet stays collapsed.
            if (savedInstanceState != null)
            {
                this._hintState = savedInstanceState.GetInt(HintStateKey);
                SetUpHintBottomSheet();
            }
        }

        private void OnAutoCompleteTextChanged()
        {
            // Resolution is posted to the UI thread, since it reads and writes views. The call is
            // dropped when the fragment has no activity.
            this.Activity?.RunOnUiThread(this.DetermineToothVisibility);
        }

        private void DetermineToothVisibility()
        {
            // Text that contains a space is treated as a full label and must match "code -
            // description" exactly after trimming, for example "ABC - Filling". Other text is
            // compared with the bare procedure code, for example "ABC". When nothing matches, the
            // item is set to null.
            if (autoCompleteTextView.Text != null && autoCompleteTextView.Text.Contains(' '))
            {
                var label = autoCompleteTextView.Text.Trim();
                var treatmentItem = ViewModel.AddEditTreatmentDetailsViewModel.TreatmentItemViewModel.Data.FirstOrDefault(item => $"{item.ProcedureCode} - {item.Description}".Equals(label));
                ViewModel.AddEditTreatmentDetailsViewModel.TreatmentItem = treatmentItem;
                return;
            }

            ViewModel.AddEditTreatmentDetailsViewModel.TreatmentItem = ViewModel.AddEditTreatmentDetailsViewModel.TreatmentItemViewModel.Data.FirstOrDefault(item => (autoCompleteTextView.Text != null) && item.ProcedureCode.Equals(autoCompleteTextView.Text.Trim()));
        }

        private void OnAutoCompleteTreatmentItemSelectedEvent()
        {
            // Posted to the UI thread because it rewrites the text and visibility of views.
            this.Activity?.RunOnUiThread(this.UpdateSearchTextView);
        }

        private void UpdateSearchTextView()
        {
            // Writing the label back raises a text change, which DetermineToothVisibility resolves
            // to the same item again.
            // With no item, text that is no item's label is the user's own typing and is kept;
            // a label left from an earlier item (a new item was started) is cleared.
            var label = autoCompleteTextView.Text?.Trim();
            if (ViewModel.AddEditTreatmentDetailsViewModel.TreatmentItem != null || ViewModel.AddEditTreatmentDetailsViewModel.TreatmentItemViewModel.Data.Any(item => $"{item.ProcedureCode} - {item.Description}".Equals(label)))
            {
                this.autoCompleteTextView.Text = ViewModel.AddEditTreatmentDetailsViewModel.TreatmentItem == null ? string.Empty : $"{ViewModel.AddEditTreatmentDetailsViewModel.TreatmentItem.ProcedureCode} - {ViewModel.AddEditTreatmentDetailsViewModel.TreatmentItem.Description}";
            }
            // The tooth field, its description and the hint sheet are shown only for an item whose
            // ToothIdRequired is set; a null item hides all three.
            ViewStates viewStates = ViewModel.AddEditTreatmentDetailsViewModel.TreatmentItem == null || !ViewModel.AddEditTreatmentDetailsViewModel.TreatmentItem.ToothIdRequired ? ViewStates.Gone : ViewStates.Visible;

            this.OnAcknowledgementDismissClicked(viewStates);
            this.toothIdTextInputLayout.Visibility = viewStates;
            this.toothIdTextView.Visibility = viewStates;
            if (viewStates == ViewStates.Visible)
            {
                // The view model's ShowHelp runs each time the tooth field is shown.
                this.ViewModel.ShowHelp();
            }
        }

        /// <summary>
        /// Wraps a managed delegate as a Java Runnable so it can be passed to the animator's start
        /// and end actions.
        /// </summary>
        private class RunnableAction : Java.Lang.Object, Java.Lang.IRunnable
        {
            private readonly Action action;

            public RunnableAction(Action action)
            {
                this.action = action;
            }

            /// <summary>
            /// JNI constructor; action stays null there, so Run does nothing.
            /// </summary>
            public RunnableAction(IntPtr handle, JniHandleOwnership transfer)
                : base(handle, transfer)
            {
            }

            public void Run()
            {
                action?.Invoke();
            }
        }
    }
}
