/*
 * Shows the result screen after a claim is submitted: the reference number, a summary line,
 * payment details, the attached file names and a claim-details section built in code. OnCreate
 * gets the ClaimSummary from the intent parameters on a fresh start, or from JSON in the saved
 * bundle on recreation, and passes it to ViewModel.LoadClaim. The bindings in AttachBindings then
 * drive the text and visibility of the views, and ClaimDetails changes rebuild the claim-info
 * layout. A window-insets listener set up in OnPostCreate shifts the buttons and the scrolling
 * content clear of the system bars. ReleaseAndroidReferences disposes and nulls every cached view
 * wrapper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Autofac;
using Bravavel.Mobile.MyBravavel.Core.ViewModels;
using Google.Android.Material.AppBar;
using AndroidX.Core.Content;
using AndroidX.Core.View;
using AndroidX.Core.Util;
using AndroidX.Core.Widget;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.RecyclerView.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace App.Claims
{
    [Android.App.ActivityAttribute(Label = "@string/OshcClaimSuccessTitle", ConfigurationChanges = (Android.Content.PM.ConfigChanges)((Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.KeyboardHidden)), ScreenOrientation = (Android.Content.PM.ScreenOrientation.Portrait), WindowSoftInputMode = (Android.Views.SoftInput.AdjustResize | Android.Views.SoftInput.StateHidden))]
    public class ClaimSuccessActivity : ScopedBindableFragment<ClaimSuccessViewModel>, IRatingAware
    {
        /// <summary>
        /// Bundle key for whether the rating prompt has already been attempted, so recreation does
        /// not show it again.
        /// </summary>
        private const string RatingCheckedKey = "vm.RatingChecked";

        /// <summary>
        /// Bundle key for the JSON form of claimData, which replaces the intent parameter when the
        /// activity is recreated.
        /// </summary>
        private const string ClaimDataKey = "vm.ClaimData";

        private CoordinatorLayout scrollContentContainer;

        private CollapsingToolbarLayout collapsingToolbar;

        private RecyclerView attachmentsRecyclerView;

        private Button doneButton;

        private TextView paymentMethodAmountTextView;

        private TextView summaryTextView;

        private TextView titleTextView;

        private Toolbar toolbar;

        private View paymentMethodLayout;

        private View paymentAmountLayout;

        private LinearLayout buttonsLayout;

        /// <summary>
        /// Set to true in OnCreate right after the first rating attempt, and restored from the
        /// bundle, so only the first creation of this screen shows the prompt.
        /// </summary>
        private bool ratingChecked;

        /// <summary>
        /// Token source passed to the rating dialog call; OnPause cancels it, and ShowRatingIfValid
        /// cancels any earlier one before making a new source.
        /// </summary>
        private CancellationTokenSource dismissRatingDialogCancellationTokenSource;

        private LinearLayout claimInfoLayout;

        private LinearLayout paymentMethodContainer;

        private TextView providerPaymentTextView;

        private View paymentSummaryLayout;

        private View headerView;

        private TextView modifiedClaimsMessageTextView;

        private IOnApplyWindowInsetsListener windowInsetsListener;

        /// <summary>
        /// The last insets applied by UpdateMargins, kept so that identical repeat insets do not
        /// trigger another layout change.
        /// </summary>
        private WindowInsetsCompat lastWindowInsets;

        /// <summary>
        /// The claim this screen shows; it can stay null if neither the intent nor the bundle gives
        /// one, and then the view model is not loaded.
        /// </summary>
        private ClaimSummary claimData;

        /// <summary>
        /// Resolved from the global container when the field is initialised, before any constructor
        /// body runs.
        /// </summary>
        private readonly IParameterExtractor parameterExtractor = ContainerSetup.Container.Resolve<IParameterExtractor>();

        public ClaimSuccessActivity()
        {

        }

        public ClaimSuccessActivity(nint javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
		{

		}


        /// <summary>
        /// Always true, so this screen always allows the rating prompt as far as this flag decides.
        /// </summary>
        public bool CanShowRating => true;

        /// <summary>
        /// The views are looked up first because the adapter, the command binding and the toolbar
        /// setup below all use them. The claim is then loaded before the rating check and the
        /// analytics fields are set.
        /// </summary>
        protected override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(2131558768);
            toolbar = FindViewById<Toolbar>(2131362017);
            scrollContentContainer = FindViewById<CoordinatorLayout>(2131362357);
            collapsingToolbar = FindViewById<CollapsingToolbarLayout>(2131362318);
            paymentMethodLayout = FindViewById<View>(2131363348);
            paymentAmountLayout = FindViewById<View>(2131363354);
            attachmentsRecyclerView = FindViewById<RecyclerView>(2131362452);
            paymentMethodContainer = FindViewById<LinearLayout>(2131363522);
            claimInfoLayout = FindViewById<LinearLayout>(2131362240);
            providerPaymentTextView = FindViewById<TextView>(2131362663);
            paymentSummaryLayout = FindViewById<View>(2131363406);
            buttonsLayout = FindViewById<LinearLayout>(2131362108);
            doneButton = FindViewById<Button>(2131362458);
            headerView = FindViewById<View>(2131362044);
            modifiedClaimsMessageTextView = FindViewById<TextView>(2131362662);
            paymentMethodAmountTextView = FindViewById<TextView>(2131363355);
            summaryTextView = FindViewById<TextView>(2131363305);
            titleTextView = FindViewById<TextView>(2131363557);
            attachmentsRecyclerView.SetLayoutManager(new LinearLayoutManager(this));
            // The adapter reads ViewModel.AttachmentFileNames, and OnAttachmentBind writes each
            // file name into its row.
            ChoiceListAdapter<string, ItemViewHolder2> adapter = ChoiceListAdapterFactory.CreateAdapter<string>(ViewModel.AttachmentFileNames, OnAttachmentBind, 2131558769, null);
            attachmentsRecyclerView.SetAdapter(adapter);
            // Links the done button to the view model's DoneCommand.
            BindingFactory2.SetSearchCommand(doneButton, ViewModel.DoneCommand);
            // The toolbar becomes the action bar before its navigation icon and description are
            // set; OnResume wires the click handler.
            SetSupportActionBar(toolbar);
            toolbar.SetNavigationIcon(2131231066);
            toolbar.SetNavigationContentDescription(2131951714);

            // A non-null bundle means recreation, so the claim comes from the saved JSON; a null
            // bundle means a fresh start, so it comes from the intent.
            if (savedInstanceState != null)
            {
                ratingChecked = savedInstanceState.GetBoolean(RatingCheckedKey, false);
                // A bad or unreadable JSON string is ignored; claimData stays null and LoadClaim
                // is skipped further down.
                try
                {
                    string? serializedClaim = savedInstanceState.GetString(ClaimDataKey);

                    // OnSaveInstanceState writes the text "null" when claimData is null;
                    // Newtonsoft turns that back into null, so the null check below still holds.
                    if (!string.IsNullOrEmpty(serializedClaim))
                    {
                        claimData = JsonConvert.DeserializeObject<ClaimSummary>(serializedClaim);
                    }
                }
                catch (JsonException)
                {

                }
            }
            else
            {
                claimData = parameterExtractor.GetAndRemoveParameter<ClaimSummary>(Intent);
            }

            if (claimData != null)
            {
                ViewModel.LoadClaim(claimData);
            }
            
            // On a fresh start ratingChecked is false, so the prompt is tried once; on recreation
            // the restored flag is true and it is skipped.
            if (!ratingChecked)
            {
                ShowRatingIfValid();
                ratingChecked = true;
            }
            // Sets the screen name and analytics context data after LoadClaim, so the view model
            // has the loaded claim when its AnalyticsContextData is read.
            ScreenName = StringTable.Text039;
            EventParameters = ViewModel.AnalyticsContextData;
        }

        /// <summary>
        /// The insets listener goes on after the base post-create step, on the view found by this
        /// id; if that view is missing, no insets are handled.
        /// </summary>
        protected override void OnPostCreate(Android.OS.Bundle? savedInstanceState)
        {
            base.OnPostCreate(savedInstanceState);
            View? contentView = FindViewById<View>(16908290);

            if (contentView != null)
            {
                InitializeInsetListener(contentView);
            }
        }

        /// <summary>
        /// Saves the claim as JSON and the rating flag so OnCreate can restore both when the
        /// activity is recreated.
        /// </summary>
        protected override void OnSaveInstanceState(Android.OS.Bundle? outState)
        {
            base.OnSaveInstanceState(outState);

            // A serialisation failure is ignored, so no claim key is written and the claim is not
            // reloaded on the next recreation.
            try
            {
                string serializedClaim = JsonConvert.SerializeObject(claimData);
                outState?.PutString(ClaimDataKey, serializedClaim);
            }
            catch (JsonException)
            {

            }

            // The rating flag is saved even when the claim could not be serialised.
            outState?.PutBoolean(RatingCheckedKey, ratingChecked);
        }

        /// <summary>
        /// The navigation handler is added here and removed in OnPause, so each resume adds exactly
        /// one handler and no click reaches a paused screen.
        /// </summary>
        protected override void OnResume()
        {
            toolbar.NavigationClick += OnNavigationClick;
            base.OnResume();
        }

        protected override void OnPause()
        {
            toolbar.NavigationClick -= OnNavigationClick;
            base.OnPause();
            // Cancelling the token when the screen pauses stops the pending rating dialog call
            // from going on for a screen that is no longer in front.
            dismissRatingDialogCancellationTokenSource?.Cancel();
        }

        /// <summary>
        /// Each binding maps one view-model property to a view property through a converter.
        /// Payment layout visibility is bound from both IsProviderPaid and PaymentMethod.
        /// </summary>
        protected override void AttachBindings()
        {
            base.AttachBindings();
            this.AddBinding(this.CreateBinding(() => ViewModel.ReferenceNumber, () => titleTextView.Text, BindingMode.OneWay, null, null));

            this.AddBinding(this.CreateBinding(() => ViewModel.IsProviderPaid, () => summaryTextView.Text, BindingMode.OneWay, null, null)
                .WithConverter(GetSummaryText));

            // The payment method and amount rows are shown only when IsProviderPaid has a value,
            // whether that value is true or false.
            this.AddBinding(this.CreateBinding(() => ViewModel.IsProviderPaid, () => paymentMethodLayout.Visibility, BindingMode.OneWay, null, null)
                .WithConverter(isProviderPaid => isProviderPaid.HasValue ? ViewStates.Visible : ViewStates.Gone));

            this.AddBinding(this.CreateBinding(() => ViewModel.IsProviderPaid, () => paymentAmountLayout.Visibility, BindingMode.OneWay, null, null)
                .WithConverter(isProviderPaid => isProviderPaid.HasValue ? ViewStates.Visible : ViewStates.Gone));

            this.AddBinding(this.CreateBinding(() => ViewModel.PaymentMethod, () => paymentMethodContainer.Visibility, BindingMode.OneWay, null, null)
                .WithConverter(paymentMethod => paymentMethod.HasValue ? ViewStates.Visible : ViewStates.Gone));

            this.AddBinding(this.CreateBinding(() => ViewModel.PaymentMethod, () => paymentMethodAmountTextView.Text, BindingMode.OneWay, null, null)
                .WithConverter(GetPaymentMethodText));

            // paymentSummaryLayout and providerPaymentTextView each get two bindings, one from
            // IsProviderPaid and one from PaymentMethod. All four converters hide the view only
            // when both values are null, so the result is the same whichever binding fires last.
            // For example, IsProviderPaid null and PaymentMethod Cheque gives Visible.
            this.AddBinding(this.CreateBinding(() => ViewModel.IsProviderPaid, () => paymentSummaryLayout.Visibility, BindingMode.OneWay, null, null)
                .WithConverter(CalculateProviderPaymentTextViewVisibility));

            this.AddBinding(this.CreateBinding(() => ViewModel.IsProviderPaid, () => providerPaymentTextView.Visibility, BindingMode.OneWay, null, null)
                .WithConverter(CalculatePaymentDetailsVisibility));

            this.AddBinding(this.CreateBinding(() => ViewModel.PaymentMethod, () => paymentSummaryLayout.Visibility, BindingMode.OneWay, null, null)
                .WithConverter(CalculatePaymentSummaryVisibility));

            this.AddBinding(this.CreateBinding(() => ViewModel.PaymentMethod, () => providerPaymentTextView.Visibility, BindingMode.OneWay, null, null)
                .WithConverter(CalculatePaymentLayoutVisibility));

            // A source-only binding: any change to ClaimDetails rebuilds the whole claim-info
            // section through OnClaimDetailsUpdated.
            this.AddBinding(this.CreateSourceBinding(() => ViewModel.ClaimDetails, BindingMode.Default, null, null)
                .WhenSourceChanged(OnClaimDetailsUpdated));
        }

        /// <summary>
        /// Disposes each cached Java wrapper and sets its field to null, then calls the base
        /// release last. Code that runs after this must not use these fields.
        /// </summary>
        protected override void ReleaseAndroidReferences()
        {
            collapsingToolbar?.Dispose();
            collapsingToolbar = null;
            attachmentsRecyclerView?.Dispose();
            attachmentsRecyclerView = null;
            doneButton?.Dispose();
            doneButton = null;
            paymentMethodAmountTextView?.Dispose();
            paymentMethodAmountTextView = null;
            summaryTextView?.Dispose();
            summaryTextView = null;
            titleTextView?.Dispose();
            titleTextView = null;
            toolbar?.Dispose();
            toolbar = null;
            paymentMethodLayout?.Dispose();
            paymentMethodLayout = null;
            paymentAmountLayout?.Dispose();
            paymentAmountLayout = null;
            headerView?.Dispose();
            headerView = null;
            modifiedClaimsMessageTextView?.Dispose();
            modifiedClaimsMessageTextView = null;
            claimInfoLayout?.Dispose();
            claimInfoLayout = null;
            paymentMethodContainer?.Dispose();
            paymentMethodContainer = null;
            providerPaymentTextView?.Dispose();
            providerPaymentTextView = null;
            paymentSummaryLayout?.Dispose();
            paymentSummaryLayout = null;
            // The insets object and the listener are also Java-backed, so they are released with
            // the views.
            lastWindowInsets?.Dispose();
            lastWindowInsets = null;
            windowInsetsListener?.Dispose();
            windowInsetsListener = null;
            buttonsLayout?.Dispose();
            buttonsLayout = null;
            scrollContentContainer?.Dispose();
            scrollContentContainer = null;
            base.ReleaseAndroidReferences();
        }

        /// <summary>
        /// The toolbar's up arrow acts the same as the system back action.
        /// </summary>
        private void OnNavigationClick(object sender, Toolbar.NavigationClickEventArgs e)
        {
            OnBackPressed();
        }

        /// <summary>
        /// The listener is created only once and reused if this method runs again. Setting the
        /// visibility flags on the view lets the window insets reach the listener.
        /// </summary>
        private void InitializeInsetListener(View view)
        {
            if (view != null)
            {
                if (windowInsetsListener == null)
                {
                    windowInsetsListener = new WindowInsetsListener(this);
                }

                ViewCompat.SetOnApplyWindowInsetsListener(view, windowInsetsListener);
                view.SystemUiVisibility = (StatusBarVisibility)1280;
            }
        }

        /// <summary>
        /// Clears the section and then adds one block for each category in dictionary order; a null
        /// or empty dictionary leaves the section empty.
        /// </summary>
        private void UpdateClaimInfoLayout(Dictionary<string, List<KeyValuePair<string, string>>>? claimDetails)
        {
            (claimInfoLayout as LinearLayout)?.RemoveAllViewsInLayout();
            
            if (claimDetails == null || !claimDetails.Any())
            {
                return;
            }
            
            foreach (KeyValuePair<string, List<KeyValuePair<string, string>>> category in claimDetails)
            {
                // Only the category at index 0 skips the separator. With categories A, B and C, A
                // gets no separator and full top padding, while B and C each get a separator and
                // zero title top padding.
                bool isFirst = claimDetails.ToList().IndexOf(category) == 0;
                ConstructClaimSummaryCategory(category.Value, category.Key, !isFirst);
            }
            
            // Asks for a redraw once all the categories have been added.
            claimInfoLayout?.Invalidate();
        }

        /// <summary>
        /// Adds an optional separator, a title, and then a two-column row for each key/value pair,
        /// with a divider between rows but none after the last one.
        /// </summary>
        private void ConstructClaimSummaryCategory(List<KeyValuePair<string, string>> items, string title, bool addSeparator)
        {
            // An empty category adds nothing, not even its separator, although later categories
            // still get theirs.
            if (!items.Any())
            {
                return;
            }

            // The separator is a coloured view as wide as the section, with a height and equal top
            // and bottom margins taken from dimension resources. Each size falls back to 0 when
            // Resources is null.
            if (addSeparator)
            {
                View separator = new(this)
                {
                    Background = new ColorDrawable(new Color(ContextCompat.GetColor(this, 2131099741)))
                };
                Android.Content.Res.Resources? separatorResources = Resources;
                float separatorHeightValue;

                if (separatorResources == null)
                {
                    separatorHeightValue = 0f;
                }
                else
                {
                    separatorHeightValue = separatorResources.GetDimension(2131165428);
                }

                int separatorHeight = (int)separatorHeightValue;
                LinearLayout.LayoutParams? separatorParams = new(-1, separatorHeight);
                separatorParams.TopMargin = (int)((Resources != null) ? Resources.GetDimension(2131165498) : 0f);
                separatorParams.BottomMargin = (int)((Resources != null) ? Resources.GetDimension(2131165498) : 0f);
                claimInfoLayout?.AddView(separator, separatorParams);
            }

            // The title uses the same side padding as the rows below. Its top padding is dropped
            // when a separator already sits above it.
            TextView? titleView = new(this)
            {
                Text = title
            };
            TextViewCompat.SetTextAppearance(titleView, 2132017591);
            Android.Content.Res.Resources? leftResources = Resources;
            float leftPaddingValue;
            
            if (leftResources == null)
            {
                leftPaddingValue = 0f;
            }
            else
            {
                leftPaddingValue = leftResources.GetDimension(2131165450);
            }

            int leftPadding = (int)leftPaddingValue;
            Android.Content.Res.Resources? rightResources = Resources;
            float rightPaddingValue;
            
            if (rightResources == null)
            {
                rightPaddingValue = 0f;
            }
            else
            {
                rightPaddingValue = rightResources.GetDimension(2131165451);
            }

            int rightPadding = (int)rightPaddingValue;
            Android.Content.Res.Resources? topResources = Resources;
            float topPaddingValue;
            if (topResources == null)
            {
                topPaddingValue = 0f;
            }
            else
            {
                topPaddingValue = topResources.GetDimension(2131165452);
            }

            int topPadding = (int)topPaddingValue;
            Android.Content.Res.Resources? bottomResources = Resources;
            float bottomPaddingValue;
            if (bottomResources == null)
            {
                bottomPaddingValue = 0f;
            }
            else
            {
                bottomPaddingValue = bottomResources.GetDimension(2131165449);
            }

            int bottomPadding = (int)bottomPaddingValue;
            // The padding values are floored to whole pixels by the int casts, for example 16.5
            // becomes 16.
            titleView.SetPadding(leftPadding, addSeparator ? 0 : topPadding, rightPadding, bottomPadding);
            claimInfoLayout?.AddView(titleView);

            // Each row is a horizontal LinearLayout with the key on the left and the value on the
            // right, split by layout weights.
            for (int index = 0; index < items.Count; index++)
            {
                KeyValuePair<string, string> item = items[index];
                // Marks the last row, which gets no bottom margin and no divider after it.
                bool isLast = index == items.Count - 1;
                LinearLayout? rowLayout = new LinearLayout(this)
                {
                    Orientation = Orientation.Horizontal
                };
                // The rows use the title's side padding, so keys line up under the category title.
                rowLayout.SetPadding(leftPadding, 0, rightPadding, 0);
                TextView? keyView = new(this)
                {
                    Text = item.Key
                };
                TextViewCompat.SetTextAppearance(keyView, 2132017570);
                LinearLayout.LayoutParams? keyParams = new(-1, -2, 0.6f);
                rowLayout.AddView(keyView, keyParams);
                TextView? valueView = new(this)
                {
                    Text = item.Value
                };
                TextViewCompat.SetTextAppearance(valueView, 2132017586);
                LinearLayout.LayoutParams? valueParams = new(-1, -2, 0.4f);
                // The value column gets a left margin so it does not touch the key text.
                valueParams.LeftMargin = (int)((Resources != null) ? Resources.GetDimension(2131165887) : 0f);
                keyParams.Weight = 0.4f;
                rowLayout.AddView(valueView, valueParams);
                LinearLayout.LayoutParams? rowParams = new(-1, -2);

                // With three items, rows one and two each get a bottom margin and a divider after
                // them, and row three gets neither.
                if (!isLast)
                {
                    rowParams.BottomMargin = (int)((Resources != null) ? Resources.GetDimension(2131165497) : 0f);
                }

                claimInfoLayout?.AddView(rowLayout, rowParams);

                // Dividers use a different colour resource from the category separator but the
                // same height dimension. They are inset by the row padding on both sides, so they
                // are narrower than the separator.
                if (!isLast)
                {
                    View divider = new(this)
                    {
                        Background = new ColorDrawable(new Color(ContextCompat.GetColor(this, 2131099742)))
                    };
                    Android.Content.Res.Resources? dividerResources = Resources;
                    float dividerHeightValue;
                    if (dividerResources == null)
                    {
                        dividerHeightValue = 0f;
                    }
                    else
                    {
                        dividerHeightValue = dividerResources.GetDimension(2131165428);
                    }

                    int dividerHeight = (int)dividerHeightValue;
                    LinearLayout.LayoutParams? dividerParams = new(-1, dividerHeight);
                    dividerParams.TopMargin = (int)((Resources != null) ? Resources.GetDimension(2131165497) : 0f);
                    dividerParams.BottomMargin = (int)((Resources != null) ? Resources.GetDimension(2131165497) : 0f);
                    dividerParams.RightMargin = rightPadding;
                    dividerParams.LeftMargin = leftPadding;
                    claimInfoLayout?.AddView(divider, dividerParams);
                }
            }
        }

        /// <summary>
        /// Row binder for the attachments list: puts the file name in the row's text view and does
        /// nothing if that view is not found.
        /// </summary>
        private void OnAttachmentBind(ItemViewHolder2 viewHolder, string fileName, int position)
        {
            TextView? textView = viewHolder.FindView<TextView>(2131363915);

            if (textView != null)
            {
                textView.Text = fileName;
            }
        }

        /// <summary>
        /// Cancels any earlier rating request, then starts a new one with a fresh token. The task
        /// is not awaited, and any fault it raises is logged.
        /// </summary>
        private void ShowRatingIfValid()
        {
            IConnectivityService? viewModel = ViewModel;
            
            if (viewModel != null)
            {
                dismissRatingDialogCancellationTokenSource?.Cancel();
                dismissRatingDialogCancellationTokenSource = new CancellationTokenSource();
                TaskExtensions.ObserveFaultsWithLogging(viewModel.ShowPreRatingDialogAsync(true, dismissRatingDialogCancellationTokenSource.Token), null);
            }
        }

        /// <summary>
        /// The bottom system inset becomes the buttons' bottom margin and the top inset becomes the
        /// content container's top padding. For example, insets of 48 bottom and 24 top give a
        /// 48-pixel margin and 24-pixel padding.
        /// </summary>
        private void SetLayoutInsets(int bottomInset, int topInset)
        {
            // The changed params are set back on the view so that the new margin is applied.
            if (buttonsLayout.LayoutParameters is ViewGroup.MarginLayoutParams marginParams)
            {
                marginParams.BottomMargin = bottomInset;
                buttonsLayout.LayoutParameters = marginParams;
            }

            scrollContentContainer.SetPadding(0, topInset, 0, 0);
        }

        /// <summary>
        /// Applies the insets only when they differ from the last ones applied, and always returns
        /// the insets unchanged to the caller.
        /// </summary>
        private WindowInsetsCompat UpdateMargins(WindowInsetsCompat insets)
        {
            if (!ObjectsCompat.Equals(lastWindowInsets, insets))
            {
                lastWindowInsets = insets;
                SetLayoutInsets(lastWindowInsets.SystemWindowInsetBottom, lastWindowInsets.SystemWindowInsetTop);
            }

            return insets;
        }

        /// <summary>
        /// true gives one string; false and null both give the other.
        /// </summary>
        private string GetSummaryText(bool? isProviderPaid)
        {
            return GetString(((bool?)isProviderPaid == true) ? 2131953665 : 2131952897);
        }

        /// <summary>
        /// Cheque gives one string; any other method, including null, gives the other.
        /// </summary>
        private string GetPaymentMethodText(PaymentMethod? paymentMethod)
        {
            return GetString(paymentMethod == PaymentMethod.Cheque ? 2131953062 : 2131953063);
        }

        /// <summary>
        /// Shows the view if either IsProviderPaid or the view model's PaymentMethod has a value.
        /// It reads the other value live from the view model, not from the binding.
        /// </summary>
        private ViewStates CalculateProviderPaymentTextViewVisibility(bool? isProviderPaid)
        {
            if (!isProviderPaid.HasValue && !ViewModel.PaymentMethod.HasValue)
            {
                return ViewStates.Gone;
            }

            return ViewStates.Visible;
        }

        private ViewStates CalculatePaymentDetailsVisibility(bool? isProviderPaid)
        {
            if (!isProviderPaid.HasValue && !ViewModel.PaymentMethod.HasValue)
            {
                return ViewStates.Gone;
            }

            return ViewStates.Visible;
        }

        /// <summary>
        /// Same rule as the IsProviderPaid converters but seen from the PaymentMethod side: hidden
        /// only when both values are null.
        /// </summary>
        private ViewStates CalculatePaymentSummaryVisibility(PaymentMethod? paymentMethod)
        {
            if (!paymentMethod.HasValue && !ViewModel.IsProviderPaid.HasValue)
            {
                return ViewStates.Gone;
            }

            return ViewStates.Visible;
        }

        private ViewStates CalculatePaymentLayoutVisibility(PaymentMethod? paymentMethod)
        {
            if (!paymentMethod.HasValue && !ViewModel.IsProviderPaid.HasValue)
            {
                return ViewStates.Gone;
            }

            return ViewStates.Visible;
        }

        /// <summary>
        /// Handler for the ClaimDetails source binding; it always reads the current value from the
        /// view model.
        /// </summary>
        private void OnClaimDetailsUpdated()
        {
            UpdateClaimInfoLayout(ViewModel.ClaimDetails);
        }

        /// <summary>
        /// Sends window insets to the activity's UpdateMargins through a weak reference, so the
        /// listener set on the view does not keep the activity alive.
        /// </summary>
        private class WindowInsetsListener : Java.Lang.Object, IOnApplyWindowInsetsListener
        {
            private readonly WeakReference<ClaimSuccessActivity> activityReference;
            public WindowInsetsListener(ClaimSuccessActivity activity)
            {
                activityReference = new WeakReference<ClaimSuccessActivity>(activity);
            }

            /// <summary>
            /// Constructor used when the runtime wraps an existing Java object. It leaves
            /// activityReference null, which OnApplyWindowInsets checks for.
            /// </summary>
            public WindowInsetsListener(nint javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
		    {

		    }

            /// <summary>
            /// Returns the insets unchanged when there is no reference, the activity has been
            /// collected, or the insets are null. Otherwise the activity applies them and returns
            /// them.
            /// </summary>
            public WindowInsetsCompat OnApplyWindowInsets(View? view, WindowInsetsCompat? insets)
            {
                if (activityReference == null || !activityReference.TryGetTarget(out ClaimSuccessActivity activity) || insets == null)
                {
                    return insets;
                }

                return activity.UpdateMargins(insets);
            }
        }
    }
}
