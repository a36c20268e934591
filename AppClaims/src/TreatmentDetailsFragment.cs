/*
 * Extends the shared add/edit treatment screen with a serviced-date field, a one-to-twelve
 * patient-count spinner and a question/answer hint bottom sheet. OnCreateView finds the hint views
 * and hooks a one-shot layout listener that sizes the sheet once heights are measured.
 * SetupAddEditTreatmentLayout finds the form views, and OnActivityCreated fills the spinner and
 * builds the hint from the first question/answer pair, restoring any saved sheet state. OnResume
 * attaches click handlers and OnPause removes them, with both choosing by flow type: the domestic
 * medical flow opens the hint as a dialog, while other flows slide the sheet open in place. The
 * stateHint field is shared by the animation, HideOverlay, state saving and restoring, and
 * ReleaseAndroidReferences disposes every view this class holds.
 */
#region Using Directives

using System;
using System.Linq;

using Android.App;
using Android.Animation;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Views.InputMethods;
using Android.Webkit;
using Android.Widget;

using AndroidX.Core.Content;
using AndroidX.Fragment.App;

using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Flows;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Generic;

using Google.Android.Material.BottomSheet;
using Google.Android.Material.ImageView;
using Google.Android.Material.TextField;

using Java.Lang;

#endregion

namespace App.Claims
{
    public partial class TreatmentDetailsFragment : AddEditTreatmentFragmentBase<MedicalItemViewModel, ClaimItemViewModel, BillableItem>
    {
        /// <summary>
        /// Bundle key under which OnSaveInstanceState stores stateHint; SetViewStateForHint reads
        /// it back only when a saved bundle is passed in.
        /// </summary>
        private const string KEY_InputState = "hint.state";

        private TextView numberOfPatientErrorLabel;
        private LinearLayout numberOfPatientSection;
        private Spinner numberOfPatientsSpinner;
        private TextInputEditText servicedDateTextBox;
        private TextInputLayout servicedDateTextBoxLayout;
        private View bottomSheetView;

        private View hintOverlay;
        private WebView hintWebView;
        private ViewGroup hintBottomSheet;
        private View hintToggle;
        private ImageView hintImage;
        private TextView hintTitle;
        private ImageView hintCloseButton;
        private ShapeableImageView pictureImage;
        private View curveView;

        /// <summary>
        /// Collapsed height of the hint sheet in pixels, set in BottomSheet_GlobalLayout;
        /// ValidatePeekHeight builds the overlay background's bottom margin from it.
        /// </summary>
        private int peekHeight;
        /// <summary>
        /// Shared by the toggle rotation, the patient-section weight animation and the delay before
        /// that section is revealed.
        /// </summary>
        private readonly TimeSpan animationDuration = TimeSpan.FromMilliseconds(400);
        /// <summary>
        /// Last settled hint sheet state. It is written only at the end of AnimateHintOverlay's
        /// fade or when restored from a bundle, so during a fade it still holds the old state while
        /// behavior.State already holds the new one.
        /// </summary>
        private int stateHint = BottomSheetBehavior.StateCollapsed;

        public TreatmentDetailsFragment()
        {
        }

        /// <summary>
        /// Constructor the Android binding layer uses to wrap an existing Java object from its JNI
        /// handle.
        /// </summary>
        public TreatmentDetailsFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected override int LayoutId => Resource.Layout.fragment_treatment_details_add_edit;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The base inflates the layout; the hint views are then looked up in the view it
            // returns.
            var contentView = base.OnCreateView(inflater, container, savedInstanceState);

            hintBottomSheet = contentView.FindViewById<ViewGroup>(Resource.Id.llBottomSheet);
            hintToggle = contentView.FindViewById<View>(Resource.Id.tvFrom);
            hintImage = contentView.FindViewById<ImageView>(Resource.Id.imgAnswer);
            hintWebView = contentView.FindViewById<WebView>(Resource.Id.wvAnswer);
            hintTitle = contentView.FindViewById<TextView>(Resource.Id.tvQuestion);
            hintOverlay = contentView.FindViewById<View>(Resource.Id.v_TreatmentDetailsOverlay);
            hintCloseButton = contentView.FindViewById<ImageView>(Resource.Id.imgClose);
            pictureImage = contentView.FindViewById<ShapeableImageView>(Resource.Id.imgPicture);
            curveView = contentView.FindViewById<View>(Resource.Id.vBackgroundCurve);

            // The listener must wait for the first layout pass, because the sheet is sized from
            // measured heights; it unsubscribes itself after one run.
            if (hintBottomSheet?.ViewTreeObserver != null)
            {
                hintBottomSheet.ViewTreeObserver.GlobalLayout += BottomSheet_GlobalLayout;
            }

            // A transparent background lets the sheet's own background show behind the answer
            // HTML.
            hintWebView?.SetBackgroundColor(Color.Transparent);

            return contentView;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // Falls back from the activity to the fragment context and then to the application
            // context, so the adapter always gets a context.
            var context = Activity ?? Context ?? Android.App.Application.Context;
            // Items are the integers 1 to 12, so spinner position p means p + 1 patients (position
            // 0 is one patient, position 11 is twelve); both patient-count bindings rely on this
            // offset.
            ArrayAdapter<int> dataAdapter = new ArrayAdapter<int>(context, Resource.Layout.custom_spinner_layout, Enumerable.Range(1, 12).ToArray());

            dataAdapter.SetDropDownViewResource(Resource.Layout.custom_spinner_toggle_selection_view);

            // The spinner field is set by SetupAddEditTreatmentLayout, which has to have run
            // before this point.
            numberOfPatientsSpinner.Adapter = dataAdapter;

            // Runs once the views exist; it fills the hint from the first question/answer pair and
            // reapplies any saved sheet state.
            SetViewStateForHint(savedInstanceState);
        }

        public override void OnResume()
        {
            base.OnResume();

            // Handlers are attached here and detached in OnPause, so a paused fragment reacts
            // neither to the keyboard nor to hint taps.
            servicedDateTextBox.EditorAction += HandleGetNextEditorAction;

            // Domestic medical opens the hint as a dialog; other flows expand the sheet in place
            // and make the answer image tappable. OnPause tests the same condition to remove the
            // matching set of handlers.
            if (this.ViewModel?.ClaimFlow?.FlowType == ClaimFlowType.DomesticMedical)
            {
                hintBottomSheet.Click += OnToggleClicked;
                hintOverlay.Click += OnToggleClicked;
            }
            else
            {
                hintBottomSheet.Click += HideOverlay;
                hintOverlay.Click += HideOverlay;
                hintImage.Click += OnPictureTapped;
            }
        }

        public override void OnPause()
        {
            servicedDateTextBox.EditorAction -= HandleGetNextEditorAction;

            if (this.ViewModel?.ClaimFlow?.FlowType == ClaimFlowType.DomesticMedical)
            {
                hintBottomSheet.Click -= OnToggleClicked;
                hintOverlay.Click -= OnToggleClicked;
            }
            else
            {
                hintBottomSheet.Click -= HideOverlay;
                hintOverlay.Click -= HideOverlay;
                hintImage.Click -= OnPictureTapped;
            }

            base.OnPause();
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // Saves the settled sheet state so that a re-created fragment shows the hint open or
            // closed as before.
            outState.PutInt(KEY_InputState, this.stateHint);
        }

        /// <summary>
        /// With the sheet settled as collapsed, the base overlay handling runs. Otherwise the call
        /// goes to AnimateHintOverlay, which closes the open sheet in non-domestic flows and does
        /// nothing in the domestic medical flow.
        /// </summary>
        public override void HideOverlay()
        {
            if (this.stateHint == BottomSheetBehavior.StateCollapsed)
            {
                base.HideOverlay();
            }
            else
            {
                AnimateHintOverlay();
            }
        }

        protected override void OnFieldValidated(string fieldName, string errorMessage, bool isRequestedToShowError, ref bool isValid)
        {
            base.OnFieldValidated(fieldName, errorMessage, isRequestedToShowError, ref isValid);

            // Only the treatment date gets extra handling here. Its error text is cleared when the
            // date is valid, and focus moves to the date box only when the date is invalid and
            // showing the error was requested.
            if (string.Equals(fieldName, nameof(this.ViewModel.AddEditTreatmentDetailsViewModel.TreatmentDate)))
            {
                servicedDateTextBoxLayout.Error = isValid ? null : errorMessage;

                this.UpdateViewAppearanceIfNecessary(isValid, isRequestedToShowError, this.servicedDateTextBox);

                if (isValid == false && isRequestedToShowError == true)
                {
                    this.servicedDateTextBox.RequestFocus();
                }
            }
        }

        /// <summary>
        /// Finds the row's views and passes them to the base row binding. The item name label is
        /// shown only in the domestic medical flow.
        /// </summary>
        protected override void BindTreatmentItem(ChoiceViewHolder holder, BillableItem treatmentItem, int position)
        {
            var priceLabel = holder.FindView<TextView>(Resource.Id.tvPrice);
            var specialFeatureLabel = holder.FindView<TextView>(Resource.Id.tvSpecialFeatures);
            var serviceTypeLabel = holder.FindView<TextView>(Resource.Id.tvServiceType);
            var subservicesButton = holder.FindView<ImageButton>(Resource.Id.btShowSubServices);
            var divider = holder.FindView<View>(Resource.Id.vDivider);
            var grantFieldLabel = holder.FindView<View>(Resource.Id.tvGRantFieldCode);

            var itemNameLabel = holder.FindView<TextView>(Resource.Id.tvItemName);
            if (itemNameLabel != null)
            {
                itemNameLabel.Visibility = ViewModel.IsDomesticMedical ? ViewStates.Visible : ViewStates.Gone;
            }

            base.BindTreatmentRow(grantFieldLabel, specialFeatureLabel, serviceTypeLabel, priceLabel, subservicesButton, divider, treatmentItem, itemNameLabel);
        }

        protected override void SetupAddEditTreatmentLayout(View view)
        {
            // The base setup runs first; this class's form-view fields stay null until this method
            // has run.
            base.SetupAddEditTreatmentLayout(view);

            this.bottomSheetView = view.FindViewById<View>(Resource.Id.bottomSheetBackground);
            this.servicedDateTextBoxLayout = view.FindViewById<TextInputLayout>(Resource.Id.serviced_date_layout);
            this.numberOfPatientSection = view.FindViewById<LinearLayout>(Resource.Id.number_treated_section);
            this.numberOfPatientsSpinner = view.FindViewById<Spinner>(Resource.Id.number_treated_spinner);
            this.servicedDateTextBox = view.FindViewById<TextInputEditText>(Resource.Id.serviced_date_text_box);
            this.numberOfPatientErrorLabel = view.FindViewById<TextView>(Resource.Id.numberOfPatientError);
        }

        protected override void AttachBindings()
        {
            base.AttachBindings();

            // Model to spinner: a count of n selects position n - 1 without animation (3 selects
            // position 2). A null count leaves the current selection unchanged.
            this.KeepBinding(this.SetBinding(() => this.ViewModel.AddEditTreatmentDetailsViewModel.NumberOfPatients)
                .WhenSourceChanges(() =>
                    {
                        if (base.ViewModel.AddEditTreatmentDetailsViewModel.NumberOfPatients.HasValue == true)
                        {
                            this.numberOfPatientsSpinner.SetSelection(base.ViewModel.AddEditTreatmentDetailsViewModel.NumberOfPatients.Value - 1, false);
                        }
                    }));

            // Spinner to model: each ItemSelected event writes position + 1 back, so this binding
            // and the one above carry the same value in both directions.
            this.KeepBinding(this.SetBinding(() => this.numberOfPatientsSpinner.SelectedItemPosition)
                              .UpdateSourceByEvent<AdapterView.ItemSelectedEventArgs>(nameof(AdapterView.ItemSelected))
                              .WhenSourceChanges(this.HandleNumberOfPatientSelection));

            // The date text box is enabled only while TreatmentDate has a value.
            Binding<DateTime?, bool> textBoxBinder = this.CreateBinding(() => this.ViewModel.AddEditTreatmentDetailsViewModel.TreatmentDate, () => this.servicedDateTextBox.Enabled, BindingMode.OneWay);
            this.KeepBinding(textBoxBinder.ConvertSourceToTarget(date => date.HasValue));

            // The box's text is bound both ways to ItemInputText, not to TreatmentDate.
            this.KeepBinding(this.CreateBinding(() => this.ViewModel.AddEditTreatmentDetailsViewModel.ItemInputText, () => this.servicedDateTextBox.Text, BindingMode.TwoWay));

            Binding<IClaimFlow, IClaimFlow> flowTypeBinder = this.SetBinding(() => this.ViewModel.ClaimFlow);
            this.KeepBinding(flowTypeBinder.WhenSourceChanges(this.HandleFlowTypeChanged));

            // Every change of the selected claim item re-evaluates the item name label and whether
            // the patient section is shown.
            Binding<ClaimItemModel, ClaimItemModel> descriptionBinder = this.SetBinding(() => this.ViewModel.AddEditTreatmentDetailsViewModel.ClaimItem);
            this.KeepBinding(descriptionBinder.WhenSourceChanges(this.HandleNumberOfPatientEntryVisibility));
        }

        /// <summary>
        /// Each time the add/edit overlay is about to show, the date error is cleared and the
        /// spinner is reset to its first entry (one patient).
        /// </summary>
        protected override void BeforeShowingAddEditOverlay()
        {
            base.BeforeShowingAddEditOverlay();

            this.servicedDateTextBoxLayout.Error = null;

            this.numberOfPatientsSpinner.SetSelection(0);
        }

        /// <summary>
        /// Disposes the managed wrappers of the views held by this class and sets each field to
        /// null, then lets the base release its own references. Code that runs later sees null in
        /// these fields.
        /// </summary>
        protected override void ReleaseAndroidReferences()
        {
            if (this.numberOfPatientSection != null)
            {
                this.numberOfPatientSection.Dispose();
            }

            this.numberOfPatientSection = null;

            if (this.numberOfPatientsSpinner != null)
            {
                this.numberOfPatientsSpinner.Adapter = null;
                this.numberOfPatientsSpinner.Dispose();
            }

            this.numberOfPatientsSpinner = null;

            if (this.servicedDateTextBox != null)
            {
                this.servicedDateTextBox.Dispose();
            }

            this.servicedDateTextBox = null;

            if (this.servicedDateTextBoxLayout != null)
            {
                this.servicedDateTextBoxLayout.Dispose();
            }

            this.servicedDateTextBoxLayout = null;

            if (this.numberOfPatientErrorLabel != null)
            {
                this.numberOfPatientErrorLabel.Dispose();
            }

            this.numberOfPatientErrorLabel = null;

            if (this.hintBottomSheet != null)
            {
                // Handlers are removed before the view is disposed. The layout listener has
                // normally already removed itself after the first layout pass.
                this.hintBottomSheet.Click -= HideOverlay;
                if (this.hintBottomSheet.ViewTreeObserver != null)
                {
                    this.hintBottomSheet.ViewTreeObserver.GlobalLayout -= BottomSheet_GlobalLayout;
                }

                this.hintBottomSheet.Dispose();
            }
            this.hintBottomSheet = null;

            if (this.hintToggle != null)
            {
                this.hintToggle.Dispose();
            }
            this.hintToggle = null;

            if (this.hintCloseButton != null)
            {
                this.hintCloseButton.Dispose();
            }
            this.hintCloseButton = null;

            if (this.hintWebView != null)
            {
                // Detaches the web view client before the web view is disposed.
                this.hintWebView.SetWebViewClient(null);
            }

            if (this.hintWebView != null)
            {
                this.hintWebView.Dispose();
            }
            this.hintWebView = null;

            if (this.hintTitle != null)
            {
                this.hintTitle.Dispose();
            }
            this.hintTitle = null;

            if (this.hintOverlay != null)
            {
                // Cancels any running fade. A ViewPropertyAnimator's end action does not run once
                // the animation is cancelled, so it cannot touch the views after they are
                // disposed.
                this.hintOverlay.ClearAnimation();
                this.hintOverlay.Animate()?.Cancel();
            }

            if (this.hintOverlay != null)
            {
                this.hintOverlay.Dispose();
            }
            this.hintOverlay = null;

            if (this.hintImage != null)
            {
                this.hintImage.Dispose();
            }
            this.hintImage = null;

            if (this.pictureImage != null)
            {
                this.pictureImage.Dispose();
            }
            this.pictureImage = null;

            if (this.curveView != null)
            {
                this.curveView.Dispose();
            }
            this.curveView = null;

            if (this.bottomSheetView != null)
            {
                this.bottomSheetView.Dispose();
            }
            this.bottomSheetView = null;

            base.ReleaseAndroidReferences();
        }

        /// <summary>
        /// Runs once, because it unsubscribes itself: it sizes the sheet and sets its peek height
        /// from measured values.
        /// </summary>
        private void BottomSheet_GlobalLayout(object sender, EventArgs e)
        {
            ViewTreeObserver viewTreeObserver = this.hintBottomSheet?.ViewTreeObserver;
            if (viewTreeObserver == null)
            {
                return;
            }

            this.hintBottomSheet.ViewTreeObserver.GlobalLayout -= BottomSheet_GlobalLayout;
            if (View != null)
            {
                // The sheet takes three quarters of the root's measured height. The division
                // happens first: a height of 1000 gives 250 × 3 = 750, and 1001 also gives 750.
                int containerHeight = View.MeasuredHeight / 4 * 3;

                using (var behavior = BottomSheetBehavior.From(this.hintBottomSheet))
                {
                    // The peek height is the title height plus the title's bottom margin plus the
                    // sheet's top padding, so the collapsed sheet shows only the title row; for
                    // example 60 + 8 + 16 = 84.
                    float childHeight = hintTitle.MeasuredHeight + ViewMarginExtensions.GetBottomMargin(hintTitle) + hintBottomSheet.PaddingTop;
                    peekHeight = (int)childHeight;
                    behavior.PeekHeight = peekHeight;
                    // Moves the overlay background so that it ends above the collapsed sheet.
                    ValidatePeekHeight();
                }

                var layout = this.hintBottomSheet.LayoutParameters;
                if (layout != null)
                {
                    layout.Height = containerHeight;
                }

                // Assigning the layout params back makes the new height take effect.
                this.hintBottomSheet.LayoutParameters = layout;
            }
        }

        /// <summary>
        /// Places bottomSheetView between a fixed top margin and the collapsed sheet. The bottom
        /// margin is the peek height plus the Material bottom-sheet shadow dimension, truncated to
        /// int: a peek of 84 with a shadow of 8.4 gives 92. With no activity, both dimensions count
        /// as 0.
        /// </summary>
        private void ValidatePeekHeight()
        {
            float initialPeekHeight = this.peekHeight;
            var margins = (float?)this.Activity?.Resources?.GetDimension(Resource.Dimension.mtrl_bottomsheet_shadow_height) ?? default;
            int peekHeightWithMargins = (int)initialPeekHeight + (int)margins;
            var overlayLayoutParams = this.bottomSheetView?.LayoutParameters as ViewGroup.MarginLayoutParams;

            if (overlayLayoutParams != null)
            {
                ViewGroup.MarginLayoutParams overlayParams = overlayLayoutParams;

                var topMarginPixels = (int?)Activity?.Resources?.GetDimension(Resource.Dimension.hintPopup_overlay_topMargin) ?? default;
                overlayParams.TopMargin = topMarginPixels;

                overlayParams.BottomMargin = peekHeightWithMargins;
                this.bottomSheetView.LayoutParameters = overlayParams;
            }
        }

        private void OnPictureTapped(object sender, EventArgs eventArgs)
        {
            // Uses the first pair, which is the same one SetViewStateForHint shows in the sheet.
            var answer = this.ViewModel.QuestionsAndAnswers.First();
            answer.AnswerImageTappedCommand.Execute(answer.AnswerImage);
        }

        /// <summary>
        /// Applies stateHint at once, without animation. It sets the sheet state and gives the
        /// overlay, web view and toggle the same end values that AnimateHintOverlay reaches.
        /// </summary>
        private void ToggleTutorialOverlay()
        {
            // Don't toggle hint(question/answer etc) if no answers were found
            if (!this.ViewModel.QuestionsAndAnswers.Any())
            {
                return;
            }

            bool shouldOpen;
            using (var behavior = BottomSheetBehavior.From(this.hintBottomSheet))
            {
                behavior.State = this.stateHint;

                // Any state other than collapsed counts as open, so the overlay is shown, the web
                // view is visible and the toggle is rotated to 0 degrees (180 when collapsed).
                shouldOpen = this.stateHint != BottomSheetBehavior.StateCollapsed;

                // Visible when the state is open
                this.hintOverlay.Visibility = shouldOpen ? ViewStates.Visible : ViewStates.Gone;

                this.hintOverlay.Alpha = shouldOpen ? 1 : 0;
                this.hintWebView.Visibility = shouldOpen ? ViewStates.Visible : ViewStates.Invisible;
                this.hintToggle.Rotation = shouldOpen ? 0 : 180;
            }
        }

        /// <summary>
        /// Click-event adapter for the overlay and the sheet in non-domestic flows.
        /// </summary>
        private void HideOverlay(object sender, EventArgs e)
        {
            AnimateHintOverlay();
        }

        /// <summary>
        /// Toggles the sheet using the live behavior.State, not stateHint, which changes only when
        /// the fade ends. It does nothing in the domestic medical flow, where the hint is shown as
        /// a dialog instead.
        /// </summary>
        private void AnimateHintOverlay()
        {
            if (this.ViewModel?.ClaimFlow?.FlowType == ClaimFlowType.DomesticMedical)
            {
                return;
            }

            using (var behavior = BottomSheetBehavior.From(hintBottomSheet))
            {
                // True when the sheet is collapsed now, so a tap expands it; any other state
                // collapses it.
                var open = behavior.State == BottomSheetBehavior.StateCollapsed;

                behavior.State = open ? BottomSheetBehavior.StateExpanded : BottomSheetBehavior.StateCollapsed;

                if (this.hintOverlay != null)
                {
                    // Clears any earlier view animation before the new fade starts.
                    this.hintOverlay.ClearAnimation();
                }

                var newOpacity = open ? 1 : 0;

                // Fades the overlay over 200 ms to alpha 1 when opening or 0 when closing. The
                // start action makes the overlay and web view visible before a fade-in, makes the
                // overlay unclickable at once when closing, and rotates the toggle from 180 to 0
                // when opening or from 0 to 180 when closing.
                this.hintOverlay?.Animate()
                    ?.SetInterpolator(new AccelerateDecelerateInterpolator())
                    ?.SetDuration(200)
                    ?.Alpha(newOpacity)
                    ?.WithStartAction(new ActionRunnable(() =>
                    {
                        if (open)
                        {
                            this.hintOverlay.Visibility = ViewStates.Visible;
                            this.hintWebView.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            this.hintOverlay.Clickable = false;
                        }

                        var valueAnimator = open ? this.CreateRotationAnimator(this.hintToggle, 180, 0) : this.CreateRotationAnimator(this.hintToggle, 0, 180);
                        valueAnimator?.Start();
                    }))
                    ?.WithEndAction(new ActionRunnable(() =>
                    {
                        // After the fade, an opened overlay becomes clickable so that a tap on it
                        // closes the sheet again, and a closed overlay and web view are hidden.
                        if (open)
                        {
                            this.hintOverlay.Clickable = true;
                        }
                        else
                        {
                            this.hintOverlay.Visibility = ViewStates.Gone;
                            this.hintWebView.Visibility = ViewStates.Invisible;
                        }

                        // The state is stored only now. The sheet stays clickable only while
                        // collapsed, so an expanded sheet is closed through the overlay, and
                        // analytics are logged only when the sheet expands.
                        this.stateHint = open ? BottomSheetBehavior.StateExpanded : BottomSheetBehavior.StateCollapsed;

                        this.hintBottomSheet.Clickable = !open;

                        if (this.stateHint == BottomSheetBehavior.StateExpanded)
                        {
                            this.ViewModel.LogPageHintTapAnalyticsCommand.Execute(null);
                        }
                    }))
                    ?.Start();
            }
        }

        private void OnToggleClicked(object sender, EventArgs e)
        {
            // Shows the hint as a dialog tagged HintPopupFragment. Any fragment already under that
            // tag is removed in the same transaction so only one copy exists, and the transaction
            // goes on the back stack, so popping it removes the dialog.
            var fragmentManager = this.Activity?.SupportFragmentManager;
            var transaction = fragmentManager?.BeginTransaction();

            // Remove any existing fragment before showing
            var existingFragment = Activity?.SupportFragmentManager.FindFragmentByTag("HintPopupFragment");
            if (existingFragment != null)
            {
                transaction?.Remove(existingFragment);
            }

            transaction?.AddToBackStack(null);

            var fragment = new AddMedicalItemDialog(this.ViewModel);
            fragment.Show(transaction, "HintPopupFragment");

            this.ViewModel.LogHintShownAnalytics();
        }

        /// <summary>
        /// Turns the view's "rotation" property from one angle to the other over animationDuration
        /// (400 ms) at constant speed; the caller starts it.
        /// </summary>
        private ValueAnimator CreateRotationAnimator(View viewToAnimate, float from, float to)
        {
#pragma warning disable CA1416 // Validate platform compatibility
            var valueAnimator = ObjectAnimator.OfFloat(viewToAnimate, "rotation", from, to);

            valueAnimator?.SetDuration((long)this.animationDuration.TotalMilliseconds);
            valueAnimator?.SetInterpolator(new LinearInterpolator());

            return valueAnimator;
#pragma warning restore CA1416 // Validate platform compatibility
        }

        /// <summary>
        /// Animates a float from 0 to 0.4 to show the section or from 0.4 to 0 to hide it, over 400
        /// ms. ValueAnimator_Update applies the value as the patient section's layout weight, so
        /// the section grows or shrinks within its LinearLayout parent.
        /// </summary>
        private ValueAnimator AlphaAnimator(bool makeOpaque)
        {
            var valueAnimator = makeOpaque ? ValueAnimator.OfFloat(0, 0.4f) : ValueAnimator.OfFloat(0.4f, 0);

            if (valueAnimator == null)
            {
                return null;
            }

            valueAnimator?.SetDuration(this.animationDuration.Milliseconds);
            valueAnimator?.SetInterpolator(new AccelerateDecelerateInterpolator());

#pragma warning disable CA1416 // Validate platform compatibility
            valueAnimator.Update += ValueAnimator_Update;
#pragma warning restore CA1416 // Validate platform compatibility

            return valueAnimator;
        }

        private void ValueAnimator_Update(object sender, ValueAnimator.AnimatorUpdateEventArgs e)
        {
            // Only LinearLayout params have a weight, so any other kind skips the frame.
            var layoutParams = this.numberOfPatientSection?.LayoutParameters as LinearLayout.LayoutParams;
            if (layoutParams == null)
            {
                return;
            }

            // The animated value is read back through its string form. A frame that cannot be
            // parsed keeps the previous weight but still asks for a new layout.
            var valueString = e.Animation?.AnimatedValue?.ToString();

            if (float.TryParse(valueString, out var result))
            {
                layoutParams.Weight = result;
            }

            this.numberOfPatientSection.RequestLayout();
        }

        /// <summary>
        /// With no question/answer pairs, the sheet is hidden and nothing else happens. forceHide
        /// with pairs present hides the sheet but still fills in its content.
        /// </summary>
        private void SetViewStateForHint(Bundle savedInstanceState, bool forceHide = false)
        {
            var shouldHide = !ViewModel.QuestionsAndAnswers.Any() || forceHide;
            if (shouldHide)
            {
                this.hintBottomSheet.Visibility = ViewStates.Gone;

                if (!ViewModel.QuestionsAndAnswers.Any())
                {
                    return;
                }
            }

            string description;

            using (var behavior = BottomSheetBehavior.From(this.hintBottomSheet))
            {
                // The sheet always starts collapsed here; a saved state is applied at the end.
                behavior.State = BottomSheetBehavior.StateCollapsed;
            }

            description = ViewModel.QuestionsAndAnswers.First().Question;

            this.hintWebView.VerticalScrollBarEnabled = false;

            hintTitle.Text = description;

            string answer = ViewModel.QuestionsAndAnswers.First().Answer;

            // The answer is wrapped in an html body, and its relative references resolve against
            // PolicyHelpBaseUrl.
            this.hintWebView.LoadDataWithBaseURL(ViewModel.PolicyHelpBaseUrl, $"<html><body>{answer}</body></html>", "text/html", "UTF-8", null);

            this.hintWebView.SetBackgroundColor(Color.Transparent);

            this.hintBottomSheet.Clickable = true;
            this.hintBottomSheet.Enabled = true;

            var answerDto = ViewModel.QuestionsAndAnswers.First();

            // Set image visibility
            if (!string.IsNullOrEmpty(answerDto.AnswerImage))
            {
                this.hintImage.Visibility = ViewStates.Visible;
                this.hintCloseButton.Visibility = ViewStates.Visible;
                this.pictureImage.Visibility = ViewStates.Visible;
                using (var stream = this.Activity?.Assets?.Open($"{answerDto.AnswerImage}.jpg"))
                {
                    var bitmap = BitmapFactory.DecodeStream(stream);
                    this.hintImage.SetImageBitmap(bitmap);
                }
            }
            else
            {
                this.hintImage.Visibility = ViewStates.Gone;
                this.hintCloseButton.Visibility = ViewStates.Gone;
                this.pictureImage.Visibility = ViewStates.Gone;
            }

            var grayColor = new Color(ContextCompat.GetColor(Activity ?? Android.App.Application.Context, Resource.Color.bravavelCoolGray));
            hintOverlay.SetBackgroundColor(grayColor);

            // On a fresh start the sheet stays collapsed and stateHint keeps its current value.
            if (savedInstanceState == null)
            {
                return;
            }

            // The restored state is applied at once, without animation.
            this.stateHint = savedInstanceState.GetInt(KEY_InputState);
            ToggleTutorialOverlay();
        }

        /// <summary>
        /// Next on the date keyboard moves to the spinner when the patient section is shown, and
        /// otherwise to the cost field.
        /// </summary>
        private void HandleGetNextEditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            if (e.ActionId == ImeAction.Next)
            {
                if (this.numberOfPatientSection.Visibility == ViewStates.Visible)
                {
                    this.numberOfPatientsSpinner.RequestFocus();
                }
                else
                {
                    this.FocusCostField();
                }
            }
        }

        private void HandleNumberOfPatientSelection()
        {
            // Converts the zero-based position to a count: position 0 stores 1.
            this.ViewModel.AddEditTreatmentDetailsViewModel.NumberOfPatients = this.numberOfPatientsSpinner.SelectedItemPosition + 1;
        }

        private void HandleNumberOfPatientEntryVisibility()
        {
            // Shows the selected item's name in the label below the spinner when it is non-empty,
            // and hides the label otherwise.
            string description = this.ViewModel.AddEditTreatmentDetailsViewModel.ClaimItem != null ? this.ViewModel.AddEditTreatmentDetailsViewModel.ClaimItem.ItemName : string.Empty;

            if (string.IsNullOrEmpty(description))
            {
                this.numberOfPatientErrorLabel.Visibility = ViewStates.Gone;
            }
            else
            {
                numberOfPatientErrorLabel.Text = description;
                this.numberOfPatientErrorLabel.Visibility = ViewStates.Visible;
            }

            // block to run animation if number of patients spinner should be visible
            if (this.ViewModel.AddEditTreatmentDetailsViewModel.ClaimItem != null
                && this.ViewModel.AddEditTreatmentDetailsViewModel.ClaimItem.IsDerivedFee == true
                && StringChecks.IsNullOrEmpty(this.servicedDateTextBox.Text) == false)
            {
                if (this.numberOfPatientSection.Visibility == ViewStates.Gone)
                {
                    new Handler(Android.OS.Looper.MainLooper).PostDelayed(
                        () =>
                        {
                            this.numberOfPatientSection.Visibility = ViewStates.Visible;
                            this.AlphaAnimator(true)?.Start();
                        },
                        this.animationDuration.Milliseconds);

                    return;
                }

                return;
            }

            // block to run second animation if number of patients spinner should be hidden
            if (this.numberOfPatientSection.Visibility != ViewStates.Visible)
            {
                return;
            }

            // The shrink animation is started, the section is set to Gone and NumberOfPatients is
            // cleared, so a hidden section leaves no patient count in the model.
            this.AlphaAnimator(false)?.Start();
            this.numberOfPatientSection.Visibility = ViewStates.Gone;
            this.ViewModel.AddEditTreatmentDetailsViewModel.NumberOfPatients = null;
        }

        private void HandleFlowTypeChanged()
        {
            // Chooses the hint title by flow type; the domestic medical flow has its own string.
            this.hintTitle.Text = GetString(this.ViewModel?.ClaimFlow?.FlowType == ClaimFlowType.DomesticMedical ? Resource.String.InformationHintTitle_DMF : Resource.String.InformationHintTitle);
        }

        /// <summary>
        /// Wraps a managed Action as a Java IRunnable for the animator's start and end actions. A
        /// null callback does nothing, and the JNI-handle constructor leaves the callback null.
        /// </summary>
        private class ActionRunnable : Java.Lang.Object, IRunnable
        {
            private readonly Action callback;
            public ActionRunnable(Action callback) => this.callback = callback;

            public ActionRunnable(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            public void Run() => this.callback?.Invoke();
        }
    }
}
