/*
 * Drives the add/edit treatment overlay: a form with a patient-count spinner, an amount container
 * that animates in for derived-fee items, and a bottom sheet that shows the first question and
 * answer from the view model. OnCreateView finds the bottom sheet views and waits for one global
 * layout to size the sheet. SetupAddEditTreatmentLayout finds the form fields. OnActivityCreated
 * fills the spinner and configures the sheet, restoring the saved expanded or collapsed state.
 * Click handlers are attached in OnResume and detached in OnPause; which handlers depends on
 * whether the flow is DomesticMedical. ReleaseAndroidReferences disposes every view wrapper at the
 * end.
 */
namespace App.Claims
{
    using System;
    using System.Linq;
    using Android.Animation;
    using Android.Content;
    using Android.Graphics;
    using Android.OS;
    using Android.Runtime;
    using Android.Views;
    using Android.Views.Animations;
    using Android.Webkit;
    using Android.Widget;
    using AndroidX.Core.Content;
    using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Flows;
    using Bravavel.Mobile.MyBravavel.Droid;
    using Google.Android.Material.BottomSheet;
    using Google.Android.Material.ImageView;
    using Google.Android.Material.TextField;

    public class AddEditTreatmentOverlay : AddEditTreatmentFragmentBase<ClaimTreatmentsViewModel3, ClaimItemViewModel, ClaimItemViewModel2>
    {
        /// <summary>
        /// Bundle key for lastSwipeState. OnSaveInstanceState writes it and SetupPopup reads it
        /// back.
        /// </summary>
        private const string HintStateKey = "hint.state";
        /// <summary>
        /// Shared 400 ms duration for the arrow rotation, the amount-container weight animation and
        /// the delay before that container is shown.
        /// </summary>
        private readonly TimeSpan animateTimeSpan = TimeSpan.FromMilliseconds(400);
        private TextView treatmentItemTextView;
        private LinearLayout amountContainer;
        private Spinner numberSpinner;
        private TextInputEditText treatmentAmountEditText;
        private TextInputLayout treatmentInputLayout;
        private View bottomAddEditSheetSpacerView;
        private View hintThrobOverlayView;
        private WebView hintThrobWebView;
        private ViewGroup bottomSheetViewGroup;
        private View questionTitleView;
        private ImageView questionImageTitleImageView;
        private TextView questionTitleText;
        private ImageView questionImage;
        private ShapeableImageView questionImageContainer;
        private View popupTransparentView;
        private int bottomSheetPeekHeight;
        /// <summary>
        /// Sheet state as last completed by ToggleSheetState or restored from the bundle; it starts
        /// collapsed. HideOverlay and SetQuestion read it rather than asking the behavior.
        /// </summary>
        private int lastSwipeState = BottomSheetBehavior.StateCollapsed;

        public AddEditTreatmentOverlay()
        {
        }

        public AddEditTreatmentOverlay(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        protected override int LayoutId => Resource.Layout.view_quote;

        /// <summary>
        /// Looks up only the bottom sheet views here; the form fields are looked up in
        /// SetupAddEditTreatmentLayout.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            this.questionTitleView = view.FindViewById<View>(Resource.Id.question_title_imageview);
            this.hintThrobWebView = view.FindViewById<WebView>(Resource.Id.hint_web_view);
            this.questionImage = view.FindViewById<ImageView>(Resource.Id.question_image);
            this.bottomSheetViewGroup = view.FindViewById<ViewGroup>(Resource.Id.linear_layout);
            this.hintThrobOverlayView = view.FindViewById<View>(Resource.Id.right_view);
            this.questionImageTitleImageView = view.FindViewById<ImageView>(Resource.Id.question_title_image);
            this.questionImageContainer = view.FindViewById<ShapeableImageView>(Resource.Id.question_image_container);
            this.questionTitleText = view.FindViewById<TextView>(Resource.Id.question_title_text);
            this.popupTransparentView = view.FindViewById<View>(Resource.Id.transparent_view);

            // Sheet sizes are only known after layout, so OnGlobalLayoutAvailable waits for this
            // event and then unsubscribes itself, running once.
            if (this.bottomSheetViewGroup?.ViewTreeObserver != null)
            {
                this.bottomSheetViewGroup.ViewTreeObserver.GlobalLayout += this.OnGlobalLayoutAvailable;
            }

            if (this.hintThrobWebView != null)
            {
                this.hintThrobWebView.SetBackgroundColor(Android.Graphics.Color.Transparent);
            }

            return view;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // Falls back from Activity to Context to the application context, so the adapter
            // always gets a context.
            var context = this.Activity ?? this.Context ?? Android.App.Application.Context;

            // The spinner offers 1 to 12, so a position is always the count minus one. For
            // example, position 2 holds 3, which the bindings rely on.
            var numberAdapter = new ArrayAdapter<int>(context, Resource.Layout.item_spinner, Enumerable.Range(1, 12).ToArray());
            numberAdapter.SetDropDownViewResource(Resource.Layout.item_select_dialog);
            this.numberSpinner.Adapter = numberAdapter;

            // Runs after the spinner is set up and after OnCreateView has found the sheet views it
            // uses.
            this.SetupPopup(savedInstanceState);
        }

        public override void OnResume()
        {
            base.OnResume();
            this.treatmentAmountEditText.EditorAction += this.OnTreatmentIdEditorAction;

            // In DomesticMedical flows, taps on the sheet or the scrim open the medical statement
            // dialog. In other flows they toggle the sheet, and the question image runs the view
            // model's image command.
            if (this.ViewModel?.ClaimFlow?.FlowType == ClaimFlowType.DomesticMedical)
            {
                this.bottomSheetViewGroup.Click += this.OnQuestionTitleImageViewClicked;
                this.popupTransparentView.Click += this.OnQuestionTitleImageViewClicked;
            }
            else
            {
                this.bottomSheetViewGroup.Click += this.HideOverlayPressed;
                this.popupTransparentView.Click += this.HideOverlayPressed;
                this.questionImage.Click += this.OnQuestionTitleImageTapped;
            }
        }

        public override void OnPause()
        {
            this.treatmentAmountEditText.EditorAction -= this.OnTreatmentIdEditorAction;

            // Tests the same flow condition as OnResume so that the handlers detached are the ones
            // that were attached.
            if (this.ViewModel?.ClaimFlow?.FlowType == ClaimFlowType.DomesticMedical)
            {
                this.bottomSheetViewGroup.Click -= this.OnQuestionTitleImageViewClicked;
                this.popupTransparentView.Click -= this.OnQuestionTitleImageViewClicked;
            }
            else
            {
                this.bottomSheetViewGroup.Click -= this.HideOverlayPressed;
                this.popupTransparentView.Click -= this.HideOverlayPressed;
                this.questionImage.Click -= this.OnQuestionTitleImageTapped;
            }

            base.OnPause();
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Keeps the sheet's expanded or collapsed state across recreation; SetupPopup
            // reapplies it through SetQuestion.
            outState.PutInt(HintStateKey, this.lastSwipeState);
        }

        public override void HideOverlay()
        {
            // While the sheet is expanded, a hide request first collapses it, and only a request
            // made while collapsed closes the overlay. Because lastSwipeState changes only when
            // the toggle animation ends, a request during the animation still sees the old state.
            if (this.lastSwipeState == BottomSheetBehavior.StateCollapsed)
            {
                base.HideOverlay();
            }
            else
            {
                this.ToggleSheetState();
            }
        }

        protected override void OnFieldValidated(string fieldId, string message, bool showError, ref bool isValid)
        {
            base.OnFieldValidated(fieldId, message, showError, ref isValid);

            // Only the TreatmentId field is shown on this overlay; the base class handles every
            // other field.
            if (fieldId != "TreatmentId")
            {
                return;
            }

            // A null Error clears the message on the input layout. Focus moves to the field only
            // when it is invalid and errors are meant to be shown.
            this.treatmentInputLayout.Error = isValid ? null : message;
            this.ScrollWhenLaidOut(isValid, showError, this.treatmentAmountEditText);

            if (!isValid && showError)
            {
                this.treatmentAmountEditText.RequestFocus();
            }
        }

        protected override void BindTreatmentItem(ChoiceViewHolder holder, ClaimItemViewModel2 item, int position)
        {
            var rowView = holder.Get<View>(Resource.Id.treatment_item_layout);
            var nameView = holder.Get<TextView>(Resource.Id.item_name_text);
            var unitView = holder.Get<TextView>(Resource.Id.treatment_item_unit);
            var priceView = holder.Get<TextView>(Resource.Id.treatment_item_price);
            var itemImage = holder.Get<ImageButton>(Resource.Id.treatment_item_image);
            var separator = holder.Get<View>(Resource.Id.seperator);
            var itemTitle = holder.Get<TextView>(Resource.Id.treatment_item_title);

            if (itemTitle != null)
            {
                // The per-item title row is shown only in domestic medical claims and collapsed
                // otherwise.
                itemTitle.Visibility = this.ViewModel.IsDomesticMedical ? ViewStates.Visible : ViewStates.Gone;
            }

            this.BindTreatmentRow(rowView, nameView, unitView, priceView, itemImage, separator, item, itemTitle);
        }

        protected override void SetupAddEditTreatmentLayout(View view)
        {
            base.SetupAddEditTreatmentLayout(view);

            this.bottomAddEditSheetSpacerView = view.FindViewById<View>(Resource.Id.bottom_sheet_spacer);
            this.treatmentInputLayout = view.FindViewById<TextInputLayout>(Resource.Id.treatment_amount_input_layout);
            this.numberSpinner = view.FindViewById<Spinner>(Resource.Id.number_spinner);
            this.treatmentAmountEditText = view.FindViewById<TextInputEditText>(Resource.Id.treatment_amount_edit_text);
            this.amountContainer = view.FindViewById<LinearLayout>(Resource.Id.treatment_amount_container);
            this.treatmentItemTextView = view.FindViewById<TextView>(Resource.Id.treatment_amount_name);
        }

        protected override void AttachBindings()
        {
            base.AttachBindings();

            // Model to spinner: a count of 3 selects position 2. The false argument selects
            // without animation. A null count leaves the selection unchanged.
            this.RegisterBinding(BindingFactory.SetBinding<int?>(this, () => this.ViewModel.AddEditTreatmentDetailsViewModel.NumberOfPatients, ListStyle.First, null, null).WhenSourceChanges(() =>
            {
                if (this.ViewModel.AddEditTreatmentDetailsViewModel.NumberOfPatients != null)
                {
                    this.numberSpinner.SetSelection(this.ViewModel.AddEditTreatmentDetailsViewModel.NumberOfPatients.Value - 1, false);
                }
            }));

            // Spinner to model, triggered by the item-selected event named from StringTable3.
            // Position 0 stores 1 and position 11 stores 12.
            this.RegisterBinding(BindingFactory.SetBinding<int>(this, () => this.numberSpinner.SelectedItemPosition, ListStyle.First, 0, 0)
                .ObserveSourceEvent<AdapterView.ItemSelectedEventArgs>(StringTable3.Get(1746))
                .WhenSourceChanges(() =>
                {
                    this.ViewModel.AddEditTreatmentDetailsViewModel.NumberOfPatients = this.numberSpinner.SelectedItemPosition + 1;
                }));

            this.RegisterBinding(BindingExtensions.BindProperty<FeeScheduleItem>(this, () => this.ViewModel.AddEditTreatmentDetailsViewModel.ClaimItem, ListStyle.First, null, null).WhenSourceChanges(() =>
            {
                // A missing ClaimItem or an empty name hides the label instead of showing empty
                // text.
                string itemName = this.ViewModel.AddEditTreatmentDetailsViewModel.ClaimItem != null ? this.ViewModel.AddEditTreatmentDetailsViewModel.ClaimItem.ItemName : string.Empty;
                if (string.IsNullOrEmpty(itemName))
                {
                    this.treatmentItemTextView.Visibility = ViewStates.Gone;
                }
                else
                {
                    this.treatmentItemTextView.Text = itemName;
                    this.treatmentItemTextView.Visibility = ViewStates.Visible;
                }

                // The amount container appears only for a derived-fee item whose current input
                // text has no delimiter, as judged by ContainsDelimiter. Any other case hides it
                // if it is visible.
                if (this.ViewModel.AddEditTreatmentDetailsViewModel.ClaimItem != null
                    && this.ViewModel.AddEditTreatmentDetailsViewModel.ClaimItem.IsDerivedFee
                    && !ValidationExtensions.ContainsDelimiter(this.treatmentAmountEditText.Text))
                {
                    // The container is shown 400 ms later on the main looper, and only when it is
                    // currently Gone, so repeated changes do not restart it.
                    if (this.amountContainer.Visibility == ViewStates.Gone)
                    {
                        new Handler(Looper.MainLooper).PostDelayed(this.ShowAmountContainer, this.animateTimeSpan.Milliseconds);
                    }
                }
                else if (this.amountContainer.Visibility == ViewStates.Visible)
                {
                    // Starts the weight animation from 0.4 to 0, sets the container Gone right
                    // away, and clears the patient count, which was only relevant for the derived
                    // fee.
                    this.ToggleAmountContainer(false).Start();
                    this.amountContainer.Visibility = ViewStates.Gone;
                    this.ViewModel.AddEditTreatmentDetailsViewModel.NumberOfPatients = null;
                }
            }));

            // The amount input is enabled only once a treatment date exists; a null date disables
            // it.
            this.RegisterBinding(BindingFactory.SetBinding<DateTime?, bool>(this, () => this.ViewModel.AddEditTreatmentDetailsViewModel.TreatmentDate, () => this.treatmentAmountEditText.Enabled, ListStyle.Third, null, null).ConvertSourceToTarget(date => date.HasValue));

            this.RegisterBinding(BindingFactory.SetBinding<string, string>(this, () => this.ViewModel.AddEditTreatmentDetailsViewModel.ItemInputText, () => this.treatmentAmountEditText.Text, ListStyle.Fourth, null, null));

            // Picks the doctor title in DomesticMedical flows and the treatment title otherwise,
            // and refreshes it whenever the claim flow changes.
            this.RegisterBinding(BindingExtensions.BindProperty<IClaimFlow>(this, () => this.ViewModel.ClaimFlow, ListStyle.First, null, null).WhenSourceChanges(() =>
            {
                this.questionTitleText.Text = this.GetString(this.ViewModel?.ClaimFlow?.FlowType == ClaimFlowType.DomesticMedical ? Resource.String.claims_item_title_doctor : Resource.String.claims_item_title_treatment);
            }));
        }

        protected override void BeforeShowingAddEditOverlay()
        {
            base.BeforeShowingAddEditOverlay();
            // Each time the overlay opens it starts with no error and the spinner at position 0,
            // which stands for one patient.
            this.treatmentInputLayout.Error = null;
            this.numberSpinner.SetSelection(0);
        }

        protected override void ReleaseAndroidReferences()
        {
            // Every wrapper is disposed and nulled. The null checks let this run safely even if
            // the views were never found.
            this.amountContainer?.Dispose();
            this.amountContainer = null;

            if (this.numberSpinner != null)
            {
                // Detaches the adapter before disposing the spinner.
                this.numberSpinner.Adapter = null;
                this.numberSpinner.Dispose();
                this.numberSpinner = null;
            }

            this.treatmentAmountEditText?.Dispose();
            this.treatmentAmountEditText = null;
            this.treatmentInputLayout?.Dispose();
            this.treatmentInputLayout = null;
            this.treatmentItemTextView?.Dispose();
            this.treatmentItemTextView = null;

            if (this.bottomSheetViewGroup != null)
            {
                this.bottomSheetViewGroup.Click -= this.HideOverlayPressed;
                if (this.bottomSheetViewGroup.ViewTreeObserver != null)
                {
                    // Removes the layout listener in case the one-time handler never ran.
                    this.bottomSheetViewGroup.ViewTreeObserver.GlobalLayout -= this.OnGlobalLayoutAvailable;
                }

                this.bottomSheetViewGroup.Dispose();
                this.bottomSheetViewGroup = null;
            }

            this.questionTitleView?.Dispose();
            this.questionTitleView = null;
            this.questionImage?.Dispose();
            this.questionImage = null;

            if (this.hintThrobWebView != null)
            {
                // Clears the web view client before disposal.
                this.hintThrobWebView.SetWebViewClient(null);
                this.hintThrobWebView.Dispose();
                this.hintThrobWebView = null;
            }

            this.questionTitleText?.Dispose();
            this.questionTitleText = null;

            // Stops any running scrim fade before the view is disposed.
            this.popupTransparentView?.ClearAnimation();
            this.popupTransparentView?.Animate()?.Cancel();
            this.popupTransparentView?.Dispose();
            this.popupTransparentView = null;

            this.questionImageTitleImageView?.Dispose();
            this.questionImageTitleImageView = null;
            this.questionImageContainer?.Dispose();
            this.questionImageContainer = null;

            this.hintThrobOverlayView?.Dispose();
            this.hintThrobOverlayView = null;

            this.bottomAddEditSheetSpacerView?.Dispose();
            this.bottomAddEditSheetSpacerView = null;

            // The base class releases its own references after this class has released its own.
            base.ReleaseAndroidReferences();
        }

        /// <summary>
        /// Runs once after the first layout. It sizes the sheet to three quarters of the fragment's
        /// measured height and sets the peek height so that only the title shows while collapsed.
        /// </summary>
        private void OnGlobalLayoutAvailable(object sender, EventArgs e)
        {
            var viewTreeObserver = this.bottomSheetViewGroup?.ViewTreeObserver;
            if (viewTreeObserver == null)
            {
                return;
            }

            this.bottomSheetViewGroup.ViewTreeObserver.GlobalLayout -= this.OnGlobalLayoutAvailable;

            if (this.View != null)
            {
                // Integer division happens before the multiply. For example, a root height of 1602
                // gives 1602 / 4 = 400, and 400 * 3 = 1200.
                var popupHeight = (this.View.MeasuredHeight / 4) * 3;
                using (var sheetBehavior = BottomSheetBehavior.From(this.bottomSheetViewGroup))
                {
                    // Peek height is the title text height plus its bottom margin plus the sheet's
                    // top padding. For example, 60 + 12 + 8 = 80 px.
                    float peekHeight = this.questionTitleText.MeasuredHeight + ViewMarginExtensions.GetBottomMargin(this.questionTitleText) + this.bottomSheetViewGroup.PaddingTop;
                    this.bottomSheetPeekHeight = (int)peekHeight;
                    sheetBehavior.PeekHeight = this.bottomSheetPeekHeight;

                    this.SetWidgetsMargin();
                }

                var layoutParameters = this.bottomSheetViewGroup.LayoutParameters;
                if (layoutParameters != null)
                {
                    layoutParameters.Height = popupHeight;
                }

                // Assigns the modified parameters back so the new height is applied in the next
                // layout pass.
                this.bottomSheetViewGroup.LayoutParameters = layoutParameters;
            }
        }

        /// <summary>
        /// Pushes the form's spacer down by the collapsed sheet height plus the header margin. For
        /// example, a peek of 80 plus a margin of 16 gives a bottom margin of 96. Without an
        /// Activity, both dimensions fall back to 0.
        /// </summary>
        private void SetWidgetsMargin()
        {
            var height = this.bottomSheetPeekHeight;

            var marginBottomSum = (int)(this.Activity?.Resources?.GetDimension(Resource.Dimension.bottom_sheet_header_margin) ?? default(int));
            var margetBottom = height + marginBottomSum;

            var layoutParams = this.bottomAddEditSheetSpacerView?.LayoutParameters as ViewGroup.MarginLayoutParams;
            if (layoutParams != null)
            {
                layoutParams.TopMargin = (int)(this.Activity?.Resources?.GetDimension(Resource.Dimension.bottom_sheet_header_width_claim) ?? default(int));
                layoutParams.BottomMargin = margetBottom;
                this.bottomAddEditSheetSpacerView.LayoutParameters = layoutParams;
            }
        }

        private void OnQuestionTitleImageTapped(object sender, EventArgs e)
        {
            // Uses the first question, as SetupPopup does, and passes its answer image name to the
            // command.
            var nextItem = this.ViewModel.QuestionsAndAnswers.First();
            nextItem.AnswerImageTappedCommand.Execute(nextItem.AnswerImage);
        }

        /// <summary>
        /// Applies lastSwipeState to the sheet without animation. It puts the scrim, web view and
        /// arrow in the same end state that ToggleSheetState leaves them in.
        /// </summary>
        private void SetQuestion()
        {
            var isQuestionsAndAnswersAvailable = this.ViewModel.QuestionsAndAnswers.Any();

            if (!isQuestionsAndAnswersAvailable)
            {
                return;
            }

            using (var sheetBehavior = BottomSheetBehavior.From(this.bottomSheetViewGroup))
            {
                sheetBehavior.State = this.lastSwipeState;
            }

            // When collapsed, the scrim is gone and transparent, the answer is invisible and the
            // arrow is turned 180 degrees. When expanded, these are visible, opaque and at 0
            // degrees.
            var isCollapsed = this.lastSwipeState == BottomSheetBehavior.StateCollapsed;
            this.popupTransparentView.Visibility = isCollapsed ? ViewStates.Gone : ViewStates.Visible;
            this.popupTransparentView.Alpha = isCollapsed ? 0 : 1;
            this.hintThrobWebView.Visibility = isCollapsed ? ViewStates.Invisible : ViewStates.Visible;
            this.questionTitleView.Rotation = isCollapsed ? 180 : 0;
        }

        private void HideOverlayPressed(object sender, EventArgs e)
        {
            this.ToggleSheetState();
        }

        private void ToggleSheetState()
        {
            // DomesticMedical flows never expand the sheet; their taps open the statement dialog
            // instead.
            if (this.ViewModel?.ClaimFlow?.FlowType == ClaimFlowType.DomesticMedical)
            {
                return;
            }

            using (var sheetBehavior = BottomSheetBehavior.From(this.bottomSheetViewGroup))
            {
                // Decides the direction from the behavior's current state rather than
                // lastSwipeState, so the new direction follows any change made directly on the
                // behavior.
                var openSheet = sheetBehavior.State == BottomSheetBehavior.StateCollapsed;

                sheetBehavior.State = openSheet ? BottomSheetBehavior.StateExpanded : BottomSheetBehavior.StateCollapsed;
                this.popupTransparentView?.ClearAnimation();

                var endValue = openSheet ? 1 : 0;
                // Fades the scrim toward alpha 1 when opening or 0 when closing over 200 ms. Each
                // call in the chain is null-conditional, so without a scrim nothing is animated
                // and lastSwipeState stays unchanged.
                this.popupTransparentView?.Animate()
                    ?.SetInterpolator(new AccelerateDecelerateInterpolator())
                    ?.SetDuration(200)
                    ?.Alpha(endValue)
                    ?.WithStartAction(new ActionRunnable(() =>
                    {
                        // When opening, the scrim and answer are made visible before the fade
                        // starts so it can be seen. When closing, the scrim stops accepting clicks
                        // while it fades out.
                        if (openSheet)
                        {
                            this.popupTransparentView.Visibility = ViewStates.Visible;
                            this.hintThrobWebView.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            this.popupTransparentView.Clickable = false;
                        }

                        // The arrow rotates from 180 to 0 degrees when opening and from 0 to 180
                        // when closing, over 400 ms, longer than the 200 ms fade.
                        var animateFromValue = openSheet ? 180 : 0;
                        var animateToValue = openSheet ? 0 : 180;
                        this.GetIconRotationAnimator(this.questionTitleView, animateFromValue, animateToValue).Start();
                    }))
                    ?.WithEndAction(new ActionRunnable(() =>
                    {
                        // lastSwipeState is committed only here, after the fade. The sheet is
                        // clickable only while collapsed, so once it is expanded, taps close it
                        // through the scrim.
                        if (openSheet)
                        {
                            this.popupTransparentView.Clickable = true;
                        }
                        else
                        {
                            this.popupTransparentView.Visibility = ViewStates.Gone;
                            this.hintThrobWebView.Visibility = ViewStates.Invisible;
                        }

                        this.lastSwipeState = openSheet ? BottomSheetBehavior.StateExpanded : BottomSheetBehavior.StateCollapsed;
                        this.bottomSheetViewGroup.Clickable = !openSheet;

                        // The page-hint tap is logged each time the sheet finishes expanding.
                        if (this.lastSwipeState == BottomSheetBehavior.StateExpanded)
                        {
                            this.ViewModel.LogPageHintTapAnalyticsCommand.Execute(null);
                        }
                    }))
                    ?.Start();
            }
        }

        private void OnQuestionTitleImageViewClicked(object sender, EventArgs e)
        {
            // Removes any dialog already shown under the same tag in the same transaction, so only
            // one instance exists. The transaction is added to the back stack so Back dismisses
            // the new dialog.
            var transaction = this.Activity?.SupportFragmentManager.BeginTransaction();
            var fragment = this.Activity?.SupportFragmentManager.FindFragmentByTag("EditClaimEvidenceOverlayView");
            if (fragment != null)
            {
                transaction?.Remove(fragment);
            }

            transaction?.AddToBackStack(null);
            var sheetDialog = new MedicalStatementDialog(this.ViewModel);
            // Show commits the transaction with the tag, and the view model is then told that help
            // was requested.
            sheetDialog.Show(transaction, "EditClaimEvidenceOverlayView");
            this.ViewModel.OnHelpRequested();
        }

        /// <summary>
        /// Animates the view's rotation property from the first angle to the second over 400 ms at
        /// a constant rate. The caller must call Start.
        /// </summary>
        private ValueAnimator GetIconRotationAnimator(View toggleMedialBadgeButton, float triggerRadius, float resultRadius)
        {
            var animator = ObjectAnimator.OfFloat(toggleMedialBadgeButton, "rotation", triggerRadius, resultRadius);
            animator?.SetDuration((long)this.animateTimeSpan.TotalMilliseconds);
            animator?.SetInterpolator(new LinearInterpolator());

            return animator;
        }

        /// <summary>
        /// Returns an unstarted animator that drives the amount container's LinearLayout weight
        /// from 0 to 0.4 to show it, or from 0.4 to 0 to hide it.
        /// </summary>
        private ValueAnimator ToggleAmountContainer(bool shouldAppear)
        {
            ValueAnimator animator;

            if (shouldAppear)
            {
                animator = ValueAnimator.OfFloat(new[] { 0, 0.4f });
            }
            else
            {
                animator = ValueAnimator.OfFloat(new[] { 0.4f, 0 });
            }

            if (animator == null)
            {
                return null;
            }

            animator.SetDuration(this.animateTimeSpan.Milliseconds);
            animator.SetInterpolator(new AccelerateDecelerateInterpolator());
            animator.Update += (sender, e) =>
            {
                // Stops updating once the container has been released or when it is not in a
                // LinearLayout.
                if (!(this.amountContainer?.LayoutParameters is LinearLayout.LayoutParams layoutParams))
                {
                    return;
                }

                // The animated value arrives boxed, so it is converted through its string form; a
                // value that fails to parse leaves the weight unchanged for that frame.
                if (float.TryParse(e.Animation?.AnimatedValue?.ToString(), out var value))
                {
                    layoutParams.Weight = value;
                }

                // A weight change takes effect only after a new layout is requested.
                this.amountContainer.RequestLayout();
            };
            return animator;
        }

        private void SetupPopup(Bundle bundle, bool skipQuestion = false)
        {
            var questionsAndAnswersAvailable = this.ViewModel.QuestionsAndAnswers.Any();

            // With no questions the sheet is hidden and nothing else is set. With skipQuestion set
            // the sheet is hidden but still filled with content.
            if (!questionsAndAnswersAvailable || skipQuestion)
            {
                this.bottomSheetViewGroup.Visibility = ViewStates.Gone;

                if (!questionsAndAnswersAvailable)
                {
                    return;
                }
            }

            using (var sheetBehavior = BottomSheetBehavior.From(this.bottomSheetViewGroup))
            {
                // Always starts collapsed; a saved state is applied at the end through
                // SetQuestion.
                sheetBehavior.State = BottomSheetBehavior.StateCollapsed;
            }

            var question = this.ViewModel.QuestionsAndAnswers.First().Question;

            this.hintThrobWebView.SetBackgroundColor(Color.Transparent);
            var answer = this.ViewModel.QuestionsAndAnswers.First().Answer;
            this.questionTitleText.Text = question;
            this.hintThrobWebView.VerticalScrollBarEnabled = false;
            // The answer is rendered as HTML in white 15 px text with an indented first line,
            // using the base URL taken from StringTable3.
            this.hintThrobWebView.LoadDataWithBaseURL(StringTable3.Get(1661), $"<body style=\"color:white;font-size:15px; text-indent:30px\"> {answer}" + " </body>", "text/html", "utf-8", null);
            // The sheet starts enabled and clickable so that a tap on the collapsed sheet can
            // expand it.
            this.bottomSheetViewGroup.Enabled = true;
            this.bottomSheetViewGroup.Clickable = true;

            var questionAndAnswer = this.ViewModel.QuestionsAndAnswers.First();

            // The answer image is loaded from the app's assets as the image name plus ".png".
            // Without an image, the image, the title icon and the image container are all
            // collapsed.
            if (!string.IsNullOrEmpty(questionAndAnswer.AnswerImage))
            {
                this.questionImage.Visibility = this.questionImageTitleImageView.Visibility = this.questionImageContainer.Visibility = ViewStates.Visible;
                using (var stream = this.Activity?.Assets?.Open(questionAndAnswer.AnswerImage + ".png"))
                {
                    var bitmap = BitmapFactory.DecodeStream(stream);
                    this.questionImage.SetImageBitmap(bitmap);
                }
            }
            else
            {
                this.questionImage.Visibility = this.questionImageTitleImageView.Visibility = this.questionImageContainer.Visibility = ViewStates.Gone;
            }

            var context = this.Activity ?? Android.App.Application.Context;
            var darkColor = new Color(ContextCompat.GetColor(context, Resource.Color.bravavel_medical_container_scrim_color));
            this.popupTransparentView.SetBackgroundColor(darkColor);

            // A null bundle means a first start, so the sheet stays collapsed. Otherwise the saved
            // state is read under the same key that OnSaveInstanceState writes.
            if (bundle == null)
            {
                return;
            }

            this.lastSwipeState = bundle.GetInt("hint.state");

            this.SetQuestion();
        }

        /// <summary>
        /// Handles only the Next key on the amount field. It moves focus to the patient spinner
        /// when that is visible and to the cost input otherwise.
        /// </summary>
        private void OnTreatmentIdEditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            if (e.ActionId != Android.Views.InputMethods.ImeAction.Next)
            {
                return;
            }

            if (this.amountContainer.Visibility == ViewStates.Visible)
            {
                this.numberSpinner.RequestFocus();
                return;
            }

            this.FocusCostInput();
        }

        /// <summary>
        /// Makes the container visible before its weight grows from 0, so the space opens as it
        /// animates.
        /// </summary>
        private void ShowAmountContainer()
        {
            this.amountContainer.Visibility = ViewStates.Visible;
            this.ToggleAmountContainer(true).Start();
        }

        /// <summary>
        /// Wraps a .NET Action as a Java Runnable so lambdas can be passed to WithStartAction and
        /// WithEndAction.
        /// </summary>
        private class ActionRunnable : Java.Lang.Object, Java.Lang.IRunnable
        {
            private readonly Action action;

            public ActionRunnable(Action action)
            {
                this.action = action;
            }

            /// <summary>
            /// The runtime uses this constructor when it wraps an existing Java object; action is
            /// then null and Run does nothing.
            /// </summary>
            public ActionRunnable(IntPtr handle, JniHandleOwnership transfer)
                : base(handle, transfer)
            {
            }

            public void Run()
            {
                this.action?.Invoke();
            }
        }
    }
}
