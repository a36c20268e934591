/*
 * Runs one claim question screen that asks whether an accident happened, which accident type it
 * was and the claim manager details, and shows a hint in a bottom sheet that slides over the
 * content. Android lifecycle callbacks drive it: the view is inflated and widgets looked up first,
 * then the view model is tied to the claim flow and the hint is set up, then click handlers are
 * attached on resume and detached on pause. AttachBindings links the widgets to view model
 * properties in both directions, and OnFieldValidated shows or hides the error label for each
 * field. The hint sheet's state lives in hintSheetState, which ApplyHintSheetState applies, the
 * toggle animation updates and the saved-state bundle carries across recreation.
 */
using System;
using System.Linq;
using Android.Animation;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Webkit;
using Android.Widget;
using AndroidX.Core.Content;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims;
using Google.Android.Material.BottomSheet;

namespace App.Claims
{
    public class AccidentClaimFragment: ViewModelFragment3<AccidentQuestionViewModel>
    {
        private const string HintStateKey = "hint.state";
        private TextView isAccidentErrorText;
        private TextView accidentTypeErrorText;
        private TextView claimManagerErrorText;
        private SelectionRadioGroup isAccidentRadioGroup;
        private SelectionRadioGroup accidentTypeRadioGroup;
        private LinearLayout accidentTypeLayout;
        private EditText claimManagerDetailsEditText;
        private WebView hintWebView;
        private ViewGroup hintBottomSheet;
        private View hintArrow;
        private View hintOverlay;
        private ImageView hintImage;
        private TextView hintTitle;
        private View contentLayout;
        /// <summary>
        /// Last settled state of the hint sheet. It starts collapsed and changes only when a toggle
        /// animation ends or a saved state is restored.
        /// </summary>
        private int hintSheetState = BottomSheetBehavior.StateCollapsed;
        
        /// <summary>
        /// Duration of the arrow rotation that runs alongside the 200 ms overlay fade.
        /// </summary>
        private static readonly TimeSpan
            RotationDuration = TimeSpan.FromMilliseconds(value: 400);

        public AccidentClaimFragment()
        {
        }

        /// <summary>
        /// Constructor that the Xamarin.Android runtime uses to wrap an existing Java instance.
        /// </summary>
        public AccidentClaimFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            // The overlay colour is read from the activity's resources before the base call runs.
            var overlayColor = new Color(ContextCompat.GetColor(base.Activity, 2131100718));
            base.OnActivityCreated(savedInstanceState);
            FlowKey = StringTable.Text042;
            // The view model gets the current claim flow and then syncs its properties from it, so
            // the bindings and the hint read values that are already filled in.
            ViewModel.ClaimFlow = Flow;
            ViewModel.SyncFromClaimFlow();
            hintOverlay.SetBackgroundColor(overlayColor);
            // A one-shot handler: OnHintSheetGlobalLayout unsubscribes itself on its first call,
            // once the layout pass has sized the views.
            hintBottomSheet.ViewTreeObserver.GlobalLayout += OnHintSheetGlobalLayout;
            SetUpHint(savedInstanceState: savedInstanceState);
        }

        
        /// <summary>
        /// Inflates the layout and caches every widget the fragment uses. The later lifecycle
        /// methods read these fields without null checks, so they depend on this running first.
        /// </summary>
        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            View
                view = inflater.Inflate(resource: 2131558430, root: null);
            isAccidentRadioGroup = view.FindViewById<SelectionRadioGroup>(id: 2131362787);
            accidentTypeRadioGroup = view.FindViewById<SelectionRadioGroup>(id: 2131361884);
            accidentTypeLayout = view.FindViewById<LinearLayout>(id: 2131361883);
            claimManagerDetailsEditText = view.FindViewById<EditText>(id: 2131362244);
            isAccidentErrorText = view.FindViewById<TextView>(id: 2131363058);
            accidentTypeErrorText = view.FindViewById<TextView>(id: 2131363056);
            claimManagerErrorText = view.FindViewById<TextView>(id: 2131363057);
            hintWebView = view.FindViewById<WebView>(id: 2131362534);
            hintBottomSheet = view.FindViewById<ViewGroup>(id: 2131362530);
            hintArrow = view.FindViewById<View>(id: 2131362532);
            hintOverlay = view.FindViewById<View>(id: 2131362423);
            hintImage = view.FindViewById<ImageView>(id: 2131362533);
            hintTitle = view.FindViewById<TextView>(id: 2131362535);
            contentLayout = view.FindViewById<View>(id: 2131363651);
            return view;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Stores the settled sheet state so SetUpHint can restore it when the fragment is
            // recreated.
            outState.PutInt(key: ResourceStrings.GetString(25120), value: hintSheetState);
        }

        public override void OnResume()
        {
            base.OnResume();
            // Handlers are added here and removed in OnPause, so each one stays attached only once
            // across repeated resume and pause cycles.
            hintOverlay.Click += OnHintToggleClick;
            hintBottomSheet.Click += OnHintToggleClick;
            // Reapplies the overlay, web view, arrow and padding for the current hintSheetState
            // each time the fragment becomes visible.
            ApplyHintSheetState();
        }

        public override void OnPause()
        {
            hintOverlay.Click -= OnHintToggleClick;
            hintBottomSheet.Click -= OnHintToggleClick;
            base.OnPause();
        }

        public override void OnDestroyView()
        {
            // Cancels any overlay fade that is still running before the view references are
            // dropped.
            hintOverlay?.Animate().Cancel();
            isAccidentErrorText = null;
            accidentTypeErrorText = null;
            claimManagerErrorText = null;
            isAccidentRadioGroup = null;
            accidentTypeRadioGroup = null;
            accidentTypeLayout = null;
            claimManagerDetailsEditText = null;
            hintWebView = null;
            // Removes the layout listener in case it never fired, which would happen if no layout
            // pass ran.
            hintBottomSheet.ViewTreeObserver.GlobalLayout -= OnHintSheetGlobalLayout;
            hintBottomSheet = null;
            hintArrow = null;
            hintOverlay = null;
            hintImage = null;
            hintTitle = null;
            contentLayout = null;
            base.OnDestroyView();
        }

        /// <summary>
        /// Disposes each managed wrapper that is still set and nulls the field. Fields already
        /// cleared in OnDestroyView are skipped by their null checks.
        /// </summary>
        protected override void ReleaseAndroidReferences()
        {
            if (hintBottomSheet != null)
            {
                hintBottomSheet.ViewTreeObserver.GlobalLayout -= OnHintSheetGlobalLayout;
                hintBottomSheet.Dispose();
                hintBottomSheet = null;
            }

            if (hintWebView != null)
            {
                hintWebView.Dispose();
                hintWebView = null;
            }

            if (hintArrow != null)
            {
                hintArrow.Dispose();
                hintArrow = null;
            }

            if (hintOverlay != null)
            {
                hintOverlay.ClearAnimation();
                hintOverlay.Dispose();
                hintOverlay = null;
            }

            if (hintImage != null)
            {
                hintImage.Dispose();
                hintImage = null;
            }

            if (hintWebView != null)
            {
                hintWebView.Dispose();
                hintWebView = null;
            }

            if (hintTitle != null)
            {
                hintTitle.Dispose();
                hintTitle = null;
            }

            if (isAccidentErrorText != null)
            {
                isAccidentErrorText.Dispose();
                isAccidentErrorText = null;
            }

            if (accidentTypeErrorText != null)
            {
                accidentTypeErrorText.Dispose();
                accidentTypeErrorText = null;
            }

            if (claimManagerErrorText != null)
            {
                claimManagerErrorText.Dispose();
                claimManagerErrorText = null;
            }

            if (isAccidentRadioGroup != null)
            {
                isAccidentRadioGroup.Dispose();
                isAccidentRadioGroup = null;
            }

            if (accidentTypeRadioGroup != null)
            {
                accidentTypeRadioGroup.Dispose();
                accidentTypeRadioGroup = null;
            }

            if (accidentTypeLayout != null)
            {
                accidentTypeLayout.Dispose();
                accidentTypeLayout = null;
            }

            if (claimManagerDetailsEditText != null)
            {
                claimManagerDetailsEditText.Dispose();
                claimManagerDetailsEditText = null;
            }

            if (contentLayout != null)
            {
                contentLayout.Dispose();
                contentLayout = null;
            }

            base.ReleaseAndroidReferences();
        }

        protected override void AttachBindings()
        {
            // Two-way link between IsAccident and the yes/no radio group. Null maps to id 0, which
            // leaves no button selected. True selects 2131361886 and false selects 2131361880.
            // Going back, only 2131361886 gives true, so any other checked id gives false,
            // including 0 when nothing is checked.
            this.AddBinding(BindingFactory2.CreateBinding<bool?, int>(
                    this,
                    () => ViewModel.IsAccident,
                    () => isAccidentRadioGroup.SelectedButtonId,
                    BindingMode.TwoWay,
                    default(bool?),
                    default(bool?)).
                UpdateSourceOn<Android.Widget.RadioGroup.CheckedChangeEventArgs>(ResourceStrings.GetString(25135)).
                ConvertSourceToTarget(isAccident =>
                {
                    if (!isAccident.HasValue)
                    {
                        return default;
                    }

                    return isAccident.Value
                        ? 2131361886
                        : 2131361880;
                }).
                ConvertTargetToSource(checkedId => checkedId == 2131361886));
            // One-way visibility rule: the accident type section is shown only when IsAccident is
            // true. Both null and false hide it with Gone.
            this.AddBinding(BindingFactory2.CreateBinding<bool?, ViewStates>(
                    this,
                    () => ViewModel.IsAccident,
                    () => accidentTypeLayout.Visibility,
                    BindingMode.OneWay,
                    default(bool?),
                    default(bool?)).
                ConvertSourceToTarget(isAccident => isAccident.GetValueOrDefault() ? ViewStates.Visible : ViewStates.Gone));
            // Two-way link between AccidentType and its radio group, using the paired mapping
            // methods below.
            this.AddBinding(BindingFactory2.CreateBinding<AccidentType?, int>(
                    this,
                    () => ViewModel.AccidentType,
                    () => accidentTypeRadioGroup.SelectedButtonId,
                    BindingMode.TwoWay,
                    default(AccidentType?),
                    default(AccidentType?)).
                UpdateSourceOn<Android.Widget.RadioGroup.CheckedChangeEventArgs>(ResourceStrings.GetString(25135)).
                ConvertTargetToSource(ConvertOptionIdToAccidentType).
                ConvertSourceToTarget(ConvertAccidentTypeToOptionId));
            // Plain two-way text binding. Null is passed for both default values.
            this.AddBinding(BindingFactory2.CreateBinding<string, string>(
                this,
                () => ViewModel.ClaimManagerDetails,
                () => claimManagerDetailsEditText.Text,
                BindingMode.TwoWay,
                null,
                null));
        }

        /// <summary>
        /// Matches the validated field name against three resource strings and updates that field's
        /// error label. A valid field clears and hides its label, and an invalid one shows the
        /// message. Any other field name is ignored, and isValid is not changed here.
        /// </summary>
        protected override void OnFieldValidated(string fieldName, string errorMessage, bool setValuesWithoutAnimation, ref bool isValid)
        {
            switch (fieldName)
            {
                case var field when 
                    field == ResourceStrings.GetString(25145):

                    isAccidentErrorText.Text = isValid ? null : errorMessage;
                    isAccidentErrorText.Visibility = isValid ? ViewStates.Gone : ViewStates.Visible;
                    SetLabelVisibility(isValid, setValuesWithoutAnimation,
                        isAccidentErrorText);
                    break;
                
                case var field when 
                    field == ResourceStrings.GetString(25156):

                    accidentTypeErrorText.Text = isValid ? null : errorMessage;
                    accidentTypeErrorText.Visibility = isValid ? ViewStates.Gone : ViewStates.Visible;
                    SetLabelVisibility(isValid, setValuesWithoutAnimation,
                        accidentTypeErrorText);
                    break;
                
                case var field when 
                    field == ResourceStrings.GetString(25169):

                    claimManagerErrorText.Text = isValid ? null : errorMessage;
                    claimManagerErrorText.Visibility = isValid ? ViewStates.Gone : ViewStates.Visible;
                    SetLabelVisibility(isValid, setValuesWithoutAnimation,
                        claimManagerErrorText);
                    break;
            }
        }

        /// <summary>
        /// Maps a checked radio button id to an accident type. Any id not listed falls to
        /// PublicLiability, including 0 when nothing is selected. For example, 2131361876 gives
        /// CompulsoryThirdParty.
        /// </summary>
        private AccidentType ToAccidentType(int optionId)
        {
            switch (optionId)
            {
                case var option when option == 2131361874:

                    return AccidentType.CommonLaw;

                case var option when option == 2131361876:

                    return AccidentType.CompulsoryThirdParty;

                case var option when option == 2131361879:

                    return AccidentType.MedicalNegligence;

                case var option when option == 2131361881:

                    return AccidentType.ProductLiability;

                case var option when option == 2131361885:

                    return AccidentType.WorkCover;

                default:

                    return AccidentType.PublicLiability;
            }
        }

        /// <summary>
        /// Reverse of ToAccidentType. Null gives 0. PublicLiability and any other unlisted value
        /// give 2131361882. For example, CommonLaw gives 2131361874, which ToAccidentType maps back
        /// to CommonLaw.
        /// </summary>
        private int ToAccidentTypeOptionId(AccidentType? accidentType)
        {
            if (!accidentType.HasValue)
            {
                return default;
            }

            switch (accidentType.GetValueOrDefault())
            {
                case AccidentType.CommonLaw:

                    return 2131361874;

                case AccidentType.CompulsoryThirdParty:

                    return 2131361876;

                case AccidentType.MedicalNegligence:

                    return 2131361879;

                case AccidentType.ProductLiability:

                    return 2131361881;

                case AccidentType.WorkCover:

                    return 2131361885;

                default:

                    return 2131361882;
            }
        }

        private void OnHintSheetGlobalLayout(object sender, System.EventArgs e)
        {
            if (hintBottomSheet == null)
            {
                return;
            }

            // Unsubscribes first, so the sizing below runs only once even if later layout passes
            // happen.
            hintBottomSheet.ViewTreeObserver.GlobalLayout -= OnHintSheetGlobalLayout;

            if (View != null)
            {
                // Integer division runs before the multiply, so the sheet takes about three
                // quarters of the fragment's height. For example, 1000 gives 250 * 3 = 750, and
                // 1001 also gives 750.
                var sheetHeight = View.MeasuredHeight / 4 * 3;
                using (var behavior = BottomSheetBehavior.From(hintBottomSheet))
                {
                    // The peek height leaves the title, its bottom margin and the sheet's top
                    // padding showing when the sheet is collapsed.
                    var peekHeight = hintTitle.MeasuredHeight + ViewMarginExtensions.GetBottomMargin(hintTitle) +
                             hintBottomSheet.PaddingTop;
                    behavior.PeekHeight = (int) peekHeight;
                }

                var layoutParameters = hintBottomSheet.LayoutParameters;
                layoutParameters.Height = sheetHeight;
                hintBottomSheet.LayoutParameters = layoutParameters;
            }
        }

        /// <summary>
        /// Toggles the sheet. Only the collapsed state expands it, and any other state collapses
        /// it. The overlay fades over 200 ms while the arrow rotates in step with it.
        /// hintSheetState changes only in the end action, so a save before the fade finishes keeps
        /// the previous state.
        /// </summary>
        private void OnHintToggleClick(object sender, System.EventArgs e)
        {
            // Declared outside the using block because both animation callbacks capture this value
            // after the block has ended.
            var
                wasCollapsed = false; 
            using (var behavior = BottomSheetBehavior.From(hintBottomSheet))
            {
                wasCollapsed = behavior.State == BottomSheetBehavior.StateCollapsed;

                if (wasCollapsed)
                {
                    behavior.State = BottomSheetBehavior.StateExpanded;
                }
                else
                {
                    behavior.State = BottomSheetBehavior.StateCollapsed;
                }

                hintOverlay.ClearAnimation();
                var
                    targetAlpha = wasCollapsed
                        ? 1f
                        : 0f; 

                hintOverlay.Animate().SetInterpolator(interpolator: new AccelerateDecelerateInterpolator())
                    .SetDuration(200).Alpha(value: targetAlpha)
                    .WithStartAction(runnable: new RunnableAction(action: () =>
                    {
                        // When expanding, the overlay and web view are made visible before the
                        // fade-in starts. When collapsing, the overlay stops taking clicks at
                        // once.
                        if (wasCollapsed)
                        {
                            hintOverlay.Visibility = ViewStates.Visible;
                            hintWebView.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            hintOverlay.Clickable = false;
                        }

                        // When expanding, the arrow turns from 180 to 0 degrees, which matches the
                        // rotation ApplyHintSheetState sets for each state.
                        var
                            startRotation = wasCollapsed
                                ? 180
                                : 0;
                        var
                            endRotation = wasCollapsed
                                ? 0
                                : 180;

                        CreateRotationAnimator(view: hintArrow, start: startRotation, end: endRotation).Start();
                    })).WithEndAction(runnable: new RunnableAction(action: () =>
                    {
                        // When collapsing, the views are hidden only after the fade-out ends, so
                        // the overlay stays visible while it fades.
                        if (wasCollapsed)
                        {
                            hintOverlay.Clickable = true;
                        }
                        else
                        {
                            hintOverlay.Visibility = ViewStates.Gone;
                            hintWebView.Visibility = ViewStates.Invisible;
                        }

                        hintSheetState = wasCollapsed
                            ? BottomSheetBehavior.StateExpanded
                            : BottomSheetBehavior.StateCollapsed;
                        // After expanding, the sheet stops taking clicks, which leaves the overlay
                        // as the tap target for closing. After collapsing, the sheet becomes
                        // clickable again.
                        hintBottomSheet.Clickable = !wasCollapsed;
                        if (hintSheetState == BottomSheetBehavior.StateExpanded)
                        {
                            // The hint-tapped command runs only when the sheet finishes expanding,
                            // never when it collapses.
                            ViewModel.CaptureHintTappedCommand.Execute(parameter: null);
                        }
                    })).Start();
            }
        }

        private ValueAnimator CreateRotationAnimator(View view, float start, float end)
        {
            // Animates the float property named by the resource string on the given view, from
            // start to end at a constant rate.
            var animator = ObjectAnimator.OfFloat(view, ResourceStrings.GetString(25189),
                new[] {start, end});
            animator.SetDuration((long) RotationDuration.TotalMilliseconds);
            animator.SetInterpolator(new LinearInterpolator());
            return animator;
        }

        /// <summary>
        /// Fills the hint from the first question and answer. Enumerable.First throws if
        /// QuestionsAndAnswers is empty. The answer is wrapped between two resource strings before
        /// it is loaded into the web view.
        /// </summary>
        private void SetUpHint(Bundle savedInstanceState)
        {
            var
                question = System.Linq.Enumerable.First(source: ViewModel.QuestionsAndAnswers).Question; 
            
            hintWebView.LoadDataWithBaseURL(
                baseUrl: ResourceStrings.GetString(25202),
                data: ResourceStrings.GetString(25234) + System.Linq.Enumerable.First(source: ViewModel.QuestionsAndAnswers).Answer +
                      ResourceStrings.GetString(25238),
                mimeType: ResourceStrings.GetString(25243), encoding: ResourceStrings.GetString(25249), historyUrl: null);
            hintTitle.Text = question;
            hintImage.Visibility = ViewStates.Gone;
            hintWebView.Clickable = false;
            hintBottomSheet.Clickable = true;
            hintBottomSheet.Enabled = true;
            hintWebView.SetBackgroundColor(Color.Transparent);
            

            // Only a recreated fragment restores a stored state. A new one keeps the collapsed
            // state the field starts with.
            if (savedInstanceState != null)
            {
                hintSheetState = savedInstanceState.GetInt(key: ResourceStrings.GetString(25259));
                ApplyHintSheetState();
            }
        }

        /// <summary>
        /// Sets the sheet and its related views straight to the state in hintSheetState, with no
        /// animation. The overlay, web view and arrow values match what the toggle animation ends
        /// with.
        /// </summary>
        private void ApplyHintSheetState()
        {
            using (var behavior = BottomSheetBehavior.From(hintBottomSheet))
            {
                behavior.State = hintSheetState;
            }

            var
                isCollapsed = hintSheetState == BottomSheetBehavior.StateCollapsed; 
            hintOverlay.Visibility = isCollapsed ? ViewStates.Gone : ViewStates.Visible;
            hintOverlay.Alpha = isCollapsed ? 0f : 1f;

            hintWebView.Visibility = isCollapsed ? ViewStates.Invisible : ViewStates.Visible;
            hintArrow.Rotation = isCollapsed ? 180f : 0f;

            // A measure spec of 0 means unspecified mode, so the title measures to its natural
            // height even before layout.
            hintTitle.Measure(0, 0); //the height will be 0 unless we do this
            var
                titleHeight = hintTitle.MeasuredHeight; 
            
            var
                leftPadding = (int) base.Resources.GetDimension(id: 2131165450);

            var
                rightPadding = (int) base.Resources.GetDimension(id: 2131165451);

            var
                bottomPadding = (int) base.Resources.GetDimension(id: 2131165449);

            // Adds the title height to the bottom padding, so the content is padded by at least
            // the title's height at its bottom.
            contentLayout.SetPadding(left: leftPadding, top: 0, right: rightPadding,
                bottom: bottomPadding + titleHeight);
        }

        /// <summary>
        /// Adapts a .NET Action to the Java Runnable that the view property animator's start and
        /// end callbacks take.
        /// </summary>
        private
            class RunnableAction :
                Java.Lang.Object, Java.Lang.IRunnable 
        {
            private readonly Action action;

            public RunnableAction(Action action)
            {
                this.action = action;
            }

            /// <summary>
            /// Runtime wrapper constructor. It leaves action null, so Run does nothing for such
            /// instances.
            /// </summary>
            public RunnableAction(IntPtr javaReference, JniHandleOwnership transfer): base(javaReference, transfer)
            {
            }

            public void Run()
            {
                action?.Invoke();
            }
        }

        private AccidentType? ConvertOptionIdToAccidentType(int optionId)
        {
            // Reads the radio group's current selection directly and maps it through
            // ToAccidentType.
            return ToAccidentType(optionId: accidentTypeRadioGroup.SelectedButtonId); 
        }

        /// <summary>
        /// Null gives 0, which leaves no accident type button selected.
        /// </summary>
        private int ConvertAccidentTypeToOptionId(AccidentType? accidentType)
        {
            if (accidentType.HasValue)
            {
                return ToAccidentTypeOptionId(accidentType: accidentType);
            }

            return default;
        }
    }
}
