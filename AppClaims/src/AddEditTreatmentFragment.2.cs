/*
 * Drives an add/edit form for one treatment item: an autocomplete item field, a tooth-id field
 * shown only for items that need one, and a collapsible hint bottom sheet filled from the first
 * question-and-answer entry. Typed text flows through the bindings to
 * OnAfterItemNameFilterChanged, which picks the matching procedure and stores it as TreatmentItem.
 * That change reaches UpdateViewWithBoundTreatmentItem, which rewrites the text and shows or hides
 * the tooth field and hint sheet. currentHintState is shared by the toggle animation, HideOverlay
 * and the saved-state handlers. Click handlers are attached in OnResume and removed in OnPause,
 * and ReleaseAndroidReferences disposes every view wrapper.
 */
namespace App.Claims
{
    using System;
    using System.Linq;
    using Android.Animation;
    using Android.App;
    using Android.Graphics;
    using Android.OS;
    using Android.Runtime;
    using Android.Text;
    using Android.Views;
    using Android.Views.Animations;
    using Android.Webkit;
    using Android.Widget;
    using AndroidX.Core.Content;
    using Bravavel.AppResources.Resx;
    using Code.Validators;
    using Google.Android.Material.BottomSheet;
    using Google.Android.Material.ImageView;
    using Google.Android.Material.TextField;

    public class AddEditTreatmentFragment : AddEditTreatmentFragmentBase<TreatmentPageViewModel, AddEditTreatmentViewModel, InvoiceItemModel>
    {
        /// <summary>
        /// Bundle key for currentHintState, so the hint sheet's expanded or collapsed state
        /// survives fragment recreation.
        /// </summary>
        private const string HintStateProerty = "hint.state";

        private TextInputLayout itemNameLayout;
        private AutoCompleteTextView itemNameView;

        private TextInputLayout nhsNumberLayout;
        private TextInputEditText nhsNumberView;

        private TextView itemMessage;
        private TextInputLayout dateLayout;

        private TextView instructionText;
        private ImageView instructionsTextIcon;

        private View instructionTapInterceptor;

        private View overlay;
        private WebView hintContent;
        private ViewGroup hintLayout;

        private View overlayDragger;
        private ImageView answerImage;
        private TextView hintText;
        private ImageView closeButton;

        private ShapeableImageView infoBubbleArrow;

        /// <summary>
        /// Pixel height of the hint sheet's header: question text height, plus its bottom margin,
        /// plus the sheet's top padding. It is computed once on first layout and used both as the
        /// peek height and as part of the interceptor's margin. It stays zero until
        /// OnHintLayoutLoaded has run.
        /// </summary>
        private int hintHeaderHeight;

        /// <summary>
        /// Duration of the dragger arrow rotation. The overlay fade in ToggleInfoBubble uses its
        /// own 200 ms, so the arrow keeps turning after the fade ends.
        /// </summary>
        private readonly TimeSpan animationDuration = TimeSpan.FromMilliseconds(400);

        /// <summary>
        /// Settled state of the hint sheet. ToggleInfoBubble updates it only in the fade's end
        /// action. HideOverlay reads it, OnSaveInstanceState writes it out, and SetupHintBackground
        /// restores it.
        /// </summary>
        private int currentHintState = BottomSheetBehavior.StateCollapsed;

        public AddEditTreatmentFragment()
        {
            // Required empty constructor.
        }

        /// <summary>
        /// Constructor the Xamarin runtime uses when it wraps an existing Java instance of this
        /// fragment.
        /// </summary>
        public AddEditTreatmentFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        protected override int LayoutId => Resource.Layout.fragment_add_edit_treatment;

        /// <summary>
        /// After the base inflates the layout, collects the hint sheet views. Their sizes are not
        /// known until measured, so sizing is deferred to a GlobalLayout callback.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            hintLayout = view.FindViewById<ViewGroup>(Resource.Id.info_bubble);
            overlayDragger = view.FindViewById<View>(Resource.Id.overlay_dragger);
            answerImage = view.FindViewById<ImageView>(Resource.Id.answer_image);
            hintContent = view.FindViewById<WebView>(Resource.Id.webview);
            hintText = view.FindViewById<TextView>(Resource.Id.info_bubble_text);
            overlay = view.FindViewById<View>(Resource.Id.add_edit_overlay);
            closeButton = view.FindViewById<ImageView>(Resource.Id.close_button);
            infoBubbleArrow = view.FindViewById<ShapeableImageView>(Resource.Id.info_bubble_arrow);

            // OnHintLayoutLoaded unsubscribes itself, so the sheet is sized only once per view
            // creation.
            if (hintLayout?.ViewTreeObserver != null)
            {
                hintLayout.ViewTreeObserver.GlobalLayout += this.OnHintLayoutLoaded;
            }

            if (hintContent != null)
            {
                // A transparent WebView lets the sheet's own background show behind the HTML
                // answer.
                hintContent.SetBackgroundColor(Android.Graphics.Color.Transparent);
            }

            return view;
        }

        /// <summary>
        /// Loads the procedure list, fills the hint sheet, then attaches the suggestion adapter.
        /// itemNameView must already have been found by SetupAddEditTreatmentLayout, or the adapter
        /// assignment throws.
        /// </summary>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            ViewModel.LoadTreatmentItemsCommand.Execute(null);

            // Passing true hides the hint layout even when entries exist. The content is still
            // filled, and the sheet only appears once setOverlayLayoutVisibility shows it.
            this.SetupHintBackground(savedInstanceState, true);

            var adapter = new TreatmentItemAdapter
            {
                GetView = this.OnGetAdaptorView,
                DataSource = ViewModel.AddEditTreatmentDetailsViewModel.TreatmentItemViewModel,
            };

            itemNameView.Adapter = adapter;
            // One typed character is enough to open suggestions. The drop-down is anchored to the
            // whole text-input layout rather than the inner text view, so it lines up with the
            // full field.
            itemNameView.Threshold = 1;
            itemNameView.DropDownAnchor = Resource.Id.item_name_layout;
        }

        public override void OnResume()
        {
            base.OnResume();

            // Handlers are attached here and removed in OnPause, so repeated resume cycles never
            // subscribe twice. Both the sheet and the overlay behind it toggle the sheet.
            itemNameView.Click += this.OnItemNameFocused;
            itemNameView.EditorAction += this.OnItemNameEditor;

            hintLayout.Click += this.OnHintClick;
            overlay.Click += this.OnHintClick;
            answerImage.Click += this.OnGetAnswerImageClick;
        }

        public override void OnPause()
        {
            itemNameView.Click -= this.OnItemNameFocused;
            itemNameView.EditorAction -= this.OnItemNameEditor;

            hintLayout.Click -= this.OnHintClick;
            overlay.Click -= this.OnHintClick;
            answerImage.Click -= this.OnGetAnswerImageClick;

            base.OnPause();
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // Stores the settled state, not any state mid-animation, because currentHintState
            // changes only when a fade completes.
            outState.PutInt(HintStateProerty, this.currentHintState);
        }

        /// <summary>
        /// When the hint sheet is expanded, the first hide request collapses the sheet and leaves
        /// the add/edit overlay open. A later call, with the sheet collapsed, goes to the base and
        /// closes the overlay.
        /// </summary>
        public override void HideOverlay()
        {
            if (this.currentHintState == BottomSheetBehavior.StateCollapsed)
            {
                base.HideOverlay();
            }
            else
            {
                this.ToggleInfoBubble();
            }
        }

        /// <summary>
        /// Fills one row through the base BindRow. When the item carries a message, the separator
        /// label and that message are appended to the name text, e.g. "Filling" becomes "Filling" +
        /// label + "Missing date".
        /// </summary>
        protected override void BindTreatmentItem(ItemViewHolder2 holder, InvoiceItemModel item, int position)
        {
            var itemLayout = holder.FindViewById<View>(Resource.Id.item_layout);
            var codeView = holder.FindViewById<TextView>(Resource.Id.code_text);
            var nameView = holder.FindViewById<TextView>(Resource.Id.name_text);
            var dateView = holder.FindViewById<TextView>(Resource.Id.date_text);
            var deleteButton = holder.FindViewById<ImageButton>(Resource.Id.delete_button);
            var validatedIcon = holder.FindViewById<View>(Resource.Id.check_icon);

            this.BindRow(itemLayout, codeView, nameView, dateView, deleteButton, validatedIcon, item, null);

            if (!string.IsNullOrEmpty(item.ItemMessage))
            {
                var messageView = holder.FindViewById<TextView>(Resource.Id.name_text);
                messageView.Text = messageView.Text + ApplicationText.AC_DataUploadState_MessageText_Label_ColonSpace + item.ItemMessage;
            }
        }

        /// <summary>
        /// Captures the form views after the base has set up its own. OnActivityCreated, OnResume
        /// and the bindings all use these fields, so those fields are null until this hook has run.
        /// </summary>
        protected override void SetupAddEditTreatmentLayout(View view)
        {
            base.SetupAddEditTreatmentLayout(view);

            itemNameLayout = view.FindViewById<TextInputLayout>(Resource.Id.item_name_layout);
            itemNameView = view.FindViewById<AutoCompleteTextView>(Resource.Id.item_name);
            nhsNumberLayout = view.FindViewById<TextInputLayout>(Resource.Id.nhs_number_layout);
            nhsNumberView = view.FindViewById<TextInputEditText>(Resource.Id.nhs_number);
            itemMessage = view.FindViewById<TextView>(Resource.Id.item_message);
            dateLayout = view.FindViewById<TextInputLayout>(Resource.Id.item_name_layout);
            instructionText = view.FindViewById<TextView>(Resource.Id.instructions_text);
            instructionsTextIcon = view.FindViewById<ImageView>(Resource.Id.instructions_text_icon);
            instructionTapInterceptor = view.FindViewById<View>(Resource.Id.tap_to_read_tts_layer);
        }

        /// <summary>
        /// SearchTerm and the item text are bound two-way, so the adapter's data source sees what
        /// is typed. Text changes run the match lookup, and a TreatmentItem change repaints the
        /// form. ToothId is bound two-way to the tooth field. ClaimItemMessage sets the instruction
        /// text and shows both the text and its icon only when the message is neither null nor
        /// empty.
        /// </summary>
        protected override void AttachBindings()
        {
            base.AttachBindings();

            this.RegisterBinding(BindingFactory2.CreateBinding(this, () => ViewModel.AddEditTreatmentDetailsViewModel.TreatmentItemViewModel.SearchTerm, () => itemNameView.Text, BindingMode.TwoWay, null, null));
            // UpdateViewWithBoundTreatmentItem rewrites this text to the "code  description"
            // label, which raises TextChanged again. That label contains a space, so the next pass
            // takes the description branch and looks the item up by its full label.
            this.RegisterBinding(BindingFactory2.CreateBinding(this, () => itemNameView.Text, BindingMode.Default, null, null).ObserveSourceEvent<TextChangedEventArgs>(nameof(TextView.TextChanged)).WhenSourceChanges(this.OnAfterItemNameFilterChanged));
            this.RegisterBinding(BindingFactory2.CreateBinding(this, () => ViewModel.AddEditTreatmentDetailsViewModel.TreatmentItem, BindingMode.Default, null, null).WhenSourceChanges(this.UpdateViewWithBoundTreatmentItem));
            this.RegisterBinding(BindingFactory2.CreateBinding(this, () => ViewModel.AddEditTreatmentDetailsViewModel.ToothId, () => nhsNumberView.Text, BindingMode.TwoWay, null, null));
            this.RegisterBinding(BindingFactory2.CreateBinding(this, () => ViewModel.AddEditTreatmentDetailsViewModel.ClaimItemMessage, () => instructionText.Text, BindingMode.OneWay, null, null));
            this.RegisterBinding(BindingFactory2.CreateBinding(this, () => ViewModel.AddEditTreatmentDetailsViewModel.ClaimItemMessage, () => instructionText.Visibility, BindingMode.OneWay, null, null).ConvertSourceToTarget(message => string.IsNullOrEmpty(message) ? ViewStates.Gone : ViewStates.Visible));

            this.RegisterBinding(BindingFactory2.CreateBinding(this, () => ViewModel.AddEditTreatmentDetailsViewModel.ClaimItemMessage, () => instructionsTextIcon.Visibility, BindingMode.OneWay, null, null).ConvertSourceToTarget(message => string.IsNullOrEmpty(message) ? ViewStates.Gone : ViewStates.Visible));
        }

        /// <summary>
        /// Hides the hint sheet and forces it collapsed before the overlay opens, and clears both
        /// field errors so a previous edit's validation text is not shown.
        /// </summary>
        protected override void BeforeShowingAddEditOverlay()
        {
            base.BeforeShowingAddEditOverlay();

            this.setOverlayLayoutVisibility(ViewStates.Gone);

            itemNameLayout.Error = null;
            nhsNumberLayout.Error = null;
        }

        /// <summary>
        /// Shows the hint sheet again only when the current item requires a tooth id; a null item
        /// leaves it hidden.
        /// </summary>
        protected override void AfterShowingAddEditOverlay()
        {
            base.AfterShowingAddEditOverlay();
            if (ViewModel.AddEditTreatmentDetailsViewModel.TreatmentItem?.ToothIdRequired == true)
            {
                this.setOverlayLayoutVisibility(ViewStates.Visible);
            }
        }

        /// <summary>
        /// Handles only the item-name and tooth-id fields; any other field name goes to the base
        /// alone. For these two, the error is shown on the matching layout, or cleared when valid.
        /// When the value is invalid and resetFocus is set, focus is also requested directly on
        /// that field.
        /// </summary>
        protected override void OnFieldValidated(string fieldName, string validationMessage, bool resetFocus, ref bool valueIsValid)
        {
            base.OnFieldValidated(fieldName, validationMessage, resetFocus, ref valueIsValid);

            if (fieldName == ItemNameValidator.FieldName || fieldName == ToothIdValidator.FieldName)
            {
                if (fieldName == ItemNameValidator.FieldName)
                {
                    itemNameLayout.Error = valueIsValid ? null : validationMessage;
                    this.RequestFocusOnValidatedElement(valueIsValid, resetFocus, itemNameView);

                    if (!valueIsValid && resetFocus)
                    {
                        itemNameView.RequestFocus();
                    }
                }
                else
                {
                    nhsNumberLayout.Error = valueIsValid ? null : validationMessage;
                    this.RequestFocusOnValidatedElement(valueIsValid, resetFocus, nhsNumberView);

                    if (!valueIsValid && resetFocus)
                    {
                        nhsNumberView.RequestFocus();
                    }
                }
            }
        }

        /// <summary>
        /// Drops every Java view wrapper and nulls each field. Event handlers are removed and the
        /// WebView client is cleared before the views are disposed. The base release runs last,
        /// after this class's own fields.
        /// </summary>
        protected override void ReleaseAndroidReferences()
        {
            itemNameView?.Dispose();
            itemNameView = null;

            itemNameLayout?.Dispose();
            itemNameLayout = null;

            nhsNumberLayout?.Dispose();
            nhsNumberLayout = null;

            nhsNumberView?.Dispose();
            nhsNumberView = null;

            dateLayout?.Dispose();
            dateLayout = null;

            itemMessage?.Dispose();
            itemMessage = null;

            instructionText?.Dispose();
            instructionText = null;

            instructionsTextIcon?.Dispose();
            instructionsTextIcon = null;

            // The GlobalLayout handler is removed here as well, in case the sheet never completed
            // its first layout and so never unsubscribed itself.
            if (hintLayout != null)
            {
                hintLayout.Click -= this.OnHintClick;

                if (hintLayout.ViewTreeObserver != null)
                {
                    hintLayout.ViewTreeObserver.GlobalLayout -= this.OnHintLayoutLoaded;
                }

                hintLayout?.Dispose();
                hintLayout = null;
            }

            overlayDragger?.Dispose();
            overlayDragger = null;

            answerImage?.Dispose();
            answerImage = null;

            if (hintContent != null)
            {
                hintContent.SetWebViewClient(null);
                hintContent.Dispose();
            }

            hintContent = null;

            hintText?.Dispose();
            hintText = null;

            overlay?.ClearAnimation();
            overlay?.Dispose();
            overlay = null;

            closeButton?.Dispose();
            closeButton = null;

            infoBubbleArrow?.Dispose();
            infoBubbleArrow = null;

            instructionTapInterceptor?.Dispose();
            instructionTapInterceptor = null;

            base.ReleaseAndroidReferences();
        }

        /// <summary>
        /// The Next action moves focus to the tooth field when it is visible, or else to the cost
        /// field through FocusCostField. Every other action is ignored and left unhandled.
        /// </summary>
        private void OnItemNameEditor(object sender, TextView.EditorActionEventArgs e)
        {
            if (e.ActionId != Android.Views.InputMethods.ImeAction.Next)
            {
                return;
            }

            if (nhsNumberView.Visibility == ViewStates.Visible)
            {
                nhsNumberView.RequestFocus();
            }
            else
            {
                this.FocusCostField();
            }
        }

        /// <summary>
        /// Acts only when the field already has focus. It reopens the suggestion drop-down if the
        /// drop-down is not showing.
        /// </summary>
        private void OnItemNameFocused(object sender, EventArgs e)
        {
            if (itemNameView.HasFocus == false)
            {
                return;
            }

            if (!itemNameView.IsPopupShowing)
            {
                itemNameView.ShowDropDown();
            }
        }

        /// <summary>
        /// Row factory for the adapter. It reuses convertView when given one and inflates a new row
        /// without attaching it to the parent. The text is "code  description", with two spaces.
        /// OnAfterItemNameFilterChanged and UpdateViewWithBoundTreatmentItem build the same label,
        /// so all three must stay identical. With no Activity and no convertView, it returns null.
        /// </summary>
        private View OnGetAdaptorView(int position, DentalProcedure item, View convertView)
        {
            if (convertView == null)
            {
                convertView = this.Activity?.LayoutInflater.Inflate(Resource.Layout.list_item_with_text, (ViewGroup)View, false);
            }

            if (convertView is TextView textView)
            {
                textView.Text = item.ProcedureCode + "  " + item.Description;
            }

            return convertView;
        }

        /// <summary>
        /// Runs once after the first layout. It sets the sheet's peek height to its header and caps
        /// the sheet's height at three quarters of the fragment's measured height. Division comes
        /// before multiplication, so 1000 gives 750 and 1001 gives 250 * 3 = 750.
        /// </summary>
        private void OnHintLayoutLoaded(object sender, EventArgs e)
        {
            var tree = hintLayout?.ViewTreeObserver;
            if (tree == null)
            {
                return;
            }

            hintLayout.ViewTreeObserver.GlobalLayout -= this.OnHintLayoutLoaded;

            if (View == null)
            {
                return;
            }

            // Limit the height of the bottomsheet to 75% of the parent.
            var bottomHeight = (View.MeasuredHeight / 4) * 3;
            var behavior = BottomSheetBehavior.From(hintLayout);

            try
            {
                // The peek height equals the header, so the collapsed sheet shows only the
                // question line. For example, text 48 + margin 8 + padding 16 gives 72.
                var headerHeight = hintText.MeasuredHeight + ViewMarginExtensions.GetBottomMargin(hintText) + hintLayout.PaddingTop;

                hintHeaderHeight = (int)headerHeight;

                behavior.PeekHeight = hintHeaderHeight;
            }
            finally
            {
                // Releases the managed wrapper obtained from From. It sits in finally, so the
                // release happens even if measuring throws.
                behavior?.Dispose();
            }

            var layoutParams = hintLayout.LayoutParameters;
            if (layoutParams != null)
            {
                layoutParams.Height = bottomHeight;
            }

            // Reassigning the parameters makes the view lay out again with the capped height.
            hintLayout.LayoutParameters = layoutParams;
        }

        /// <summary>
        /// Shows or hides the whole hint sheet and makes it clickable only while it is not gone.
        /// Hiding also removes the overlay, makes the answer content invisible and forces the sheet
        /// collapsed. The interceptor margin is recomputed afterwards, because it depends on the
        /// sheet's visibility.
        /// </summary>
        private void setOverlayLayoutVisibility(ViewStates viewState)
        {
            hintLayout.Visibility = viewState;
            hintLayout.Clickable = !(viewState == ViewStates.Gone);

            if (viewState == ViewStates.Gone)
            {
                overlay.Visibility = ViewStates.Gone;
                hintContent.Visibility = ViewStates.Invisible;

                var bottomSheetBehavior = BottomSheetBehavior.From(hintLayout);

                try
                {
                    bottomSheetBehavior.State = BottomSheetBehavior.StateCollapsed;
                }
                finally
                {
                    bottomSheetBehavior?.Dispose();
                }
            }

            this.SetupButtonMargin();
        }

        /// <summary>
        /// Positions the read-aloud tap layer above the sheet. When the sheet is visible, the
        /// margin is the header height plus the expanded dimension, e.g. 72 + 16 = 88. Otherwise it
        /// is the collapsed dimension. Without an Activity both dimensions count as 0, so a visible
        /// sheet yields the header height alone.
        /// </summary>
        private void SetupButtonMargin()
        {
            var expanded = hintLayout.Visibility == ViewStates.Visible;

            // get the proper margin for each state.
            var bottomSheetMargin = (int)(Activity?.Resources?.GetDimension(Resource.Dimension.info_bubble_tts_button_margin_collapsed) ?? 0f);
            var expandedSheetMargin = hintHeaderHeight + (int)(Activity?.Resources?.GetDimension(Resource.Dimension.info_bubble_tts_button_margin_expanded) ?? 0f);
            var margin = expanded ? expandedSheetMargin : bottomSheetMargin;

            if (instructionTapInterceptor.LayoutParameters is ViewGroup.MarginLayoutParams interceptorLayoutParams)
            {
                interceptorLayoutParams.BottomMargin = margin;
                instructionTapInterceptor.LayoutParameters = interceptorLayoutParams;
            }
        }

        /// <summary>
        /// Forwards a tap to the first entry's command, passing that entry's image name. The image
        /// is only made visible when SetupHintBackground found at least one entry with an image.
        /// </summary>
        private void OnGetAnswerImageClick(object sender, EventArgs e)
        {
            ViewModel.QuestionsAndAnswers.First().AnswerImageTappedCommand.Execute(ViewModel.QuestionsAndAnswers.First().AnswerImage);
        }

        /// <summary>
        /// Applies a restored currentHintState without animating. Collapsed means the overlay is
        /// gone and transparent, the answer is invisible and the arrow is turned to 180 degrees.
        /// Expanded means the overlay is fully opaque and visible, the answer is visible and the
        /// arrow sits at 0 degrees.
        /// </summary>
        private void SetupOverlayVisibility()
        {
            // If there is no content, don't set up for more.
            if (!ViewModel.QuestionsAndAnswers.Any())
            {
                return;
            }

            // Set the default state based on the stored state.
            var behavior = BottomSheetBehavior.From(hintLayout);

            try
            {
                behavior.State = this.currentHintState;
            }
            finally
            {
                behavior?.Dispose();
            }

            var isCollapsed = this.currentHintState == BottomSheetBehavior.StateCollapsed;

            overlay.Visibility = isCollapsed ? ViewStates.Gone : ViewStates.Visible;
            overlay.Alpha = isCollapsed ? 0f : 1f;

            hintContent.Visibility = isCollapsed ? ViewStates.Invisible : ViewStates.Visible;
            overlayDragger.Rotation = isCollapsed ? 180f : 0f;
        }

        private void OnHintClick(object sender, EventArgs e)
        {
            this.ToggleInfoBubble();
        }

        /// <summary>
        /// Flips the sheet between collapsed and expanded based on its live state; collapsed refers
        /// to the state before the flip. The overlay fades over 200 ms, to alpha 1 when opening or
        /// 0 when closing, and the arrow turns over 400 ms (180 to 0 when opening). The start
        /// action makes the overlay and answer visible before a fade-in, or makes the overlay
        /// unclickable before a fade-out.
        /// </summary>
        private void ToggleInfoBubble()
        {
            var bottomSheetBehavior = BottomSheetBehavior.From(hintLayout);

            try
            {
                var collapsed = bottomSheetBehavior.State == BottomSheetBehavior.StateCollapsed;

                bottomSheetBehavior.State = collapsed ? BottomSheetBehavior.StateExpanded : BottomSheetBehavior.StateCollapsed;

                overlay?.ClearAnimation();

                var targetAlpha = collapsed ? 1.0f : 0;

                overlay?.Animate()?
                    .SetInterpolator(new AccelerateDecelerateInterpolator())?
                    .SetDuration(200)?
                    .Alpha(targetAlpha)?
                    .WithStartAction(new ActionRunnable(() =>
                    {
                        if (collapsed)
                        {
                            overlay.Visibility = ViewStates.Visible;
                            hintContent.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            overlay.Clickable = false;
                        }

                        var startRotation = collapsed ? 180f : 0f;
                        var endRotation = collapsed ? 0f : 180f;

                        this.AnimateRotation(overlayDragger, startRotation, endRotation).Start();
                    }))?.WithEndAction(new ActionRunnable(() =>
                    {
                        // After a fade-in the overlay becomes clickable, so tapping it collapses
                        // the sheet. After a fade-out the overlay and answer are removed from
                        // view.
                        if (collapsed)
                        {
                            overlay.Clickable = true;
                        }
                        else
                        {
                            overlay.Visibility = ViewStates.Gone;
                            hintContent.Visibility = ViewStates.Invisible;
                        }

                        // currentHintState changes only here, once the fade has finished.
                        this.currentHintState = collapsed ? BottomSheetBehavior.StateExpanded : BottomSheetBehavior.StateCollapsed;

                        // The sheet is clickable only while collapsed. While expanded, taps on the
                        // overlay do the collapsing instead.
                        hintLayout!.Clickable = !collapsed;

                        if (currentHintState == BottomSheetBehavior.StateExpanded)
                        {
                            // The analytics command runs only when the sheet has opened, not when
                            // it closes.
                            ViewModel.LogPageHintTapAnalyticsCommand.Execute(null);
                        }
                    }))?.Start();
            }
            finally
            {
                // The wrapper is released right after the animation starts. The runnables touch
                // only this fragment's fields, not this wrapper.
                bottomSheetBehavior?.Dispose();
            }
        }

        /// <summary>
        /// Builds, but does not start, a linear rotation animator over animationDuration for the
        /// given view. The caller starts it.
        /// </summary>
        private ValueAnimator AnimateRotation(View from, float fromDegree, float toDegrees)
        {
            var valueAnimator = ObjectAnimator.OfFloat(from, "rotation", fromDegree, toDegrees);
            valueAnimator?.SetDuration((long)animationDuration.TotalMilliseconds);
            valueAnimator?.SetInterpolator(new LinearInterpolator());

            return valueAnimator;
        }

        /// <summary>
        /// Fills the hint sheet from the first entry. With no entries the sheet is hidden and
        /// nothing else happens. The answer HTML is wrapped in a page that links a stylesheet, and
        /// the sheet is made clickable and enabled. If saved state is present, the stored sheet
        /// state is restored and applied.
        /// </summary>
        private void SetupHintBackground(Bundle savedInstanceState, bool resetDisplayState = false)
        {
            var hasQuestions = ViewModel.QuestionsAndAnswers.Any();
            if (!hasQuestions || resetDisplayState)
            {
                hintLayout.Visibility = ViewStates.Gone;
                if (!hasQuestions)
                {
                    return;
                }
            }

            var bottomSheetBehavior = BottomSheetBehavior.From(hintLayout);

            try
            {
                bottomSheetBehavior.State = BottomSheetBehavior.StateCollapsed;
            }
            finally
            {
                bottomSheetBehavior?.Dispose();
            }

            // set the text
            var question = ViewModel.QuestionsAndAnswers.First().Question;

            string answer = ViewModel.QuestionsAndAnswers.First().Answer!;
            this.hintText.Text = question;
            // The base URL points at the bundled asset folder, so the relative stylesheet link
            // resolves against the app's assets.
            hintContent.LoadDataWithBaseURL("file:///android_asset/", "<html><head><link rel=\"stylesheet\" type=\"text/css\" href=\"../fonts-support.css\"></head><body>" + answer + "</body></html>", "text/html", "utf-8", null);
            hintContent.SetBackgroundColor(Android.Graphics.Color.Transparent);
            hintContent.VerticalScrollBarEnabled = false;

            hintLayout.Clickable = true;
            hintLayout.Enabled = true;

            var questionAnswer = ViewModel.QuestionsAndAnswers.First();

            // The image, close button and arrow appear or disappear together, depending on whether
            // the entry names an image.
            if (string.IsNullOrEmpty(questionAnswer.AnswerImage))
            {
                this.answerImage.Visibility = ViewStates.Gone;
                this.closeButton.Visibility = ViewStates.Gone;
                this.infoBubbleArrow.Visibility = ViewStates.Gone;
            }
            else
            {
                this.answerImage.Visibility = ViewStates.Visible;
                this.closeButton.Visibility = ViewStates.Visible;
                this.infoBubbleArrow.Visibility = ViewStates.Visible;

                // The asset name is the entry's image name plus ".png", e.g. "chart" loads
                // "chart.png".
                var stream = this.Activity?.Assets?.Open($"{questionAnswer.AnswerImage}.png");
                var bitmap = BitmapFactory.DecodeStream(stream);
                answerImage.SetImageBitmap(bitmap);
            }

            // The overlay takes the page background colour, so fading it in covers the form. The
            // application context is used when no Activity is attached.
            var pageColor = new Android.Graphics.Color(ContextCompat.GetColor(this.Activity ?? Application.Context, Resource.Color.page_background));
            this.overlay.SetBackgroundColor(pageColor);

            if (savedInstanceState != null)
            {
                this.currentHintState = savedInstanceState.GetInt(HintStateProerty);
                this.SetupOverlayVisibility();
            }
        }

        /// <summary>
        /// Resolves typed text to a procedure on the UI thread. Text containing a space is treated
        /// as a full label: it is trimmed and must equal "code  description" exactly. Any other
        /// text is treated as a code, which must equal the trimmed text, so " A12" matches code
        /// "A12" but "A1" matches nothing. A failed lookup sets TreatmentItem to null.
        /// </summary>
        private void OnAfterItemNameFilterChanged()
        {
            this.Activity?.RunOnUiThread(() =>
            {
                // If a space exists, this is a description, attempt to find existing item
                if (itemNameView.Text != null && itemNameView.Text.Contains(' '))
                {
                    var searchText = itemNameView.Text.Trim();
                    var foundItem = ViewModel.AddEditTreatmentDetailsViewModel.TreatmentItemViewModel.Data.FirstOrDefault(i => (i.ProcedureCode + "  " + i.Description).Equals(searchText));
                    ViewModel.AddEditTreatmentDetailsViewModel.TreatmentItem = foundItem;
                    return;
                }

                ViewModel.AddEditTreatmentDetailsViewModel.TreatmentItem = ViewModel.AddEditTreatmentDetailsViewModel.TreatmentItemViewModel.Data.FirstOrDefault(this.FindCompleteMatch);
            });
        }

        /// <summary>
        /// Exact, case-sensitive comparison of the procedure code with the trimmed field text.
        /// </summary>
        private bool FindCompleteMatch(DentalProcedure item)
        {
            return itemNameView.Text != null && item.ProcedureCode.Equals(itemNameView.Text.Trim());
        }

        /// <summary>
        /// Repaints the form from TreatmentItem on the UI thread. The text becomes the item's
        /// label, or empty for null. The item message, tooth field and hint sheet are shown only
        /// when the item requires a tooth id, and the tooth field then takes focus.
        /// </summary>
        private void UpdateViewWithBoundTreatmentItem()
        {
            this.Activity?.RunOnUiThread(() =>
            {
                itemNameView.Text = ViewModel.AddEditTreatmentDetailsViewModel.TreatmentItem == null ? string.Empty : ViewModel.AddEditTreatmentDetailsViewModel.TreatmentItem.ProcedureCode + "  " + ViewModel.AddEditTreatmentDetailsViewModel.TreatmentItem.Description;

                var itemVisibility = ViewModel.AddEditTreatmentDetailsViewModel.TreatmentItem != null && ViewModel.AddEditTreatmentDetailsViewModel.TreatmentItem.ToothIdRequired ? ViewStates.Visible : ViewStates.Gone;

                ViewStates visibility = itemVisibility;

                itemMessage.Visibility = visibility;
                nhsNumberLayout.Visibility = visibility;
                this.setOverlayLayoutVisibility(visibility);

                if (visibility == ViewStates.Visible)
                {
                    nhsNumberView.RequestFocus();
                }
            });
        }

        /// <summary>
        /// Wraps a C# delegate as a Java Runnable so it can serve as an animator start or end
        /// action. Instances created through the JNI constructor have no action, so their Run does
        /// nothing.
        /// </summary>
        private class ActionRunnable : Java.Lang.Object, Java.Lang.IRunnable
        {
            private readonly Action action;

            public ActionRunnable(Action action)
            {
                this.action = action;
            }

            public ActionRunnable(IntPtr javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            public void Run()
            {
                if (this.action == null)
                {
                    return;
                }

                this.action();
            }
        }
    }
}
