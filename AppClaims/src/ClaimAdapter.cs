/*
 * Turns an observable collection of claims into RecyclerView rows, with an optional footer row
 * after the last claim. ItemCount and GetItemViewType decide whether a position is a claim or the
 * footer. The factory set in the constructor inflates the matching layout for each type.
 * OnBindViewHolder fills claim rows with the provider name, amount, reference, date and status
 * labels, choosing each from the claim's status fields. The footer carries a clickable back
 * message that navigates through a lazily resolved navigation service, and its clickable spans are
 * removed when the holder is disposed.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Autofac;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.MyBravavel.Core.Services.Claims;
using Bravavel.Mobile.MyBravavel.Droid;
using View = Android.Views.View;

namespace App.Claims
{
    /// <summary>
    /// Recycler view adapter for claims.
    /// </summary>
    public partial class ClaimAdapter
        : BindingRecyclerAdapter<BaseClaim, ChoiceViewHolder>
    {
        /// <summary>
        /// GetItemViewType returns these values and CreateViewHolder checks them; only
        /// FooterViewType is tested explicitly, so any other value gets a claim cell.
        /// </summary>
        private const int ClaimViewType = 1;
        private const int FooterViewType = 2;

        /// <summary>
        /// Currency is always formatted as en-AU whatever the device locale, so a TotalBenefitPaid
        /// of 12.5 shows as "$12.50".
        /// </summary>
        private static readonly CultureInfo AustralianCulture = CultureInfo.GetCultureInfo("en-AU");

        private readonly IDateFormatter dateFormatter;
        /// <summary>
        /// Stays null until NavigationService is first read.
        /// </summary>
        private INavigationService navigationService;
        /// <summary>
        /// When true, ItemCount gains one extra position at the end for the footer.
        /// </summary>
        private bool hasFooter;

        /// <summary>
        /// Initializes a new instance of the <see cref="ClaimAdapter" /> class.
        /// </summary>
        /// <param name="dataSource">Collection of claims.</param>
        /// <param name="dateFormatter">claim data formatter</param>
        public ClaimAdapter(ObservableCollection<BaseClaim> dataSource, IDateFormatter dateFormatter)
        {
            this.dateFormatter = dateFormatter;
            this.DataSource = dataSource;
            this.HasFooter = false;
            // CreateViewHolder picks the layout by view type, so claim rows and the footer share
            // this one factory.
            this.ViewHolderFactory = this.CreateViewHolder;
        }

        /// <summary>
        /// Gives the base class's selection callback a second name; both get and set go straight to
        /// ItemSelectedAction.
        /// </summary>
        public Action<int, View, int, View> ItemClick
        {
            get => this.ItemSelectedAction;
            set => this.ItemSelectedAction = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the footer row is shown.
        /// </summary>
        public bool HasFooter
        {
            get
            {
                return this.hasFooter;
            }

            set
            {
                this.hasFooter = value;
            }
        }

        private INavigationService NavigationService
        {
            get
            {
                // ??= resolves INavigationService from the container only on first access and
                // caches it, so later reads reuse the same instance.
                return this.navigationService ??= ContainerBootstrap.Container.Resolve<INavigationService>();
            }
        }

        /// <summary>
        /// Returns the total number of items in the data set held by the adapter.
        /// </summary>
        public override int ItemCount
        {
            // The footer counts as one position past the data: with 3 claims and HasFooter true,
            // ItemCount is 4 and position 3 is the footer.
            get => this.HasFooter ? base.ItemCount + 1 : base.ItemCount;
        }

        /// <summary>
        /// Gets view type for item in given position.
        /// </summary>
        /// <param name="position">item position.</param>
        /// <returns>view type</returns>
        public override int GetItemViewType(int position)
        {
            // Compares against the overridden ItemCount, so with 3 claims and a footer, position 3
            // gives FooterViewType and positions 0 to 2 give ClaimViewType.
            if (this.HasFooter && position == this.ItemCount - 1)
            {
                return FooterViewType;
            }

            return ClaimViewType;
        }

        /// <summary>
        /// Called by RecyclerView to display the data at the specified position.
        /// </summary>
        /// <param name="holder">View Holder.</param>
        /// <param name="position">Position.</param>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // Footer holders are ActionViewHolder, a subclass of ChoiceViewHolder, so they pass
            // the first type test and must be excluded by name; this also stops the footer
            // position from indexing past the end of DataSource.
            if (!(holder is ChoiceViewHolder holderType) || holder is ActionViewHolder)
            {
                return;
            }

            // Position maps straight onto DataSource because the footer, when present, always
            // comes after the last claim.
            BaseClaim claim = this.DataSource[position];

            TextView providerNameTextView = holderType.FindViewById<TextView>(Resource.Id.nameText);
            // The null-conditional leaves the name text null when ProviderName is null instead of
            // throwing.
            providerNameTextView.Text = claim.ProviderName?.ToUpperInvariant();

            var textView = holderType.FindViewById<TextView>(Resource.Id.amountText);
            textView.Text = claim.TotalBenefitPaid.ToString("C", AustralianCulture);

            string claimReferenceText = this.GetClaimReferenceText(claim);

            TextView unSubmittedTextView = holderType.FindViewById<TextView>(Resource.Id.unSubmittedText);
            // The three status labels get fixed resource strings on every bind; only their
            // visibility changes from claim to claim below.
            unSubmittedTextView.Text = Application.Context.GetString(Resource.String.Claims_ClaimsList_Item_StatusText_UnSubmitted);

            TextView outOfNetworkTextView = holderType.FindViewById<TextView>(Resource.Id.outOfNetworkText);
            outOfNetworkTextView.Text = Application.Context.GetString(Resource.String.Claims_ClaimsList_Item_StatusText_OutOfNetwork);

            TextView manualAssesmentTextView = holderType.FindViewById<TextView>(Resource.Id.manualAssesmentText);
            manualAssesmentTextView.Text = Application.Context.GetString(Resource.String.Claims_ClaimsList_Item_StatusText_ManualAssesment);

            // The amount appears only for Submitted, Paid, Processed and Rejected claims and is
            // hidden for every other status.
            textView.Visibility = claim.Status == Status.Submitted || claim.Status == Status.Paid || claim.Status == Status.Processed || claim.Status == Status.Rejected ? ViewStates.Visible : ViewStates.Gone;
            // Each of the three labels is tied to one UnSubmittedStatus value: Submitted shows the
            // unsubmitted label, Completed shows out of network, and Pending shows manual
            // assessment.
            unSubmittedTextView.Visibility = claim.UnSubmittedStatus == ClaimStage.Submitted ? ViewStates.Visible : ViewStates.Gone;
            outOfNetworkTextView.Visibility = claim.UnSubmittedStatus == ClaimStage.Completed ? ViewStates.Visible : ViewStates.Gone;
            manualAssesmentTextView.Visibility = claim.UnSubmittedStatus == ClaimStage.Pending ? ViewStates.Visible : ViewStates.Gone;

            TextView providerReferenceNumberTextView = holderType.FindViewById<TextView>(Resource.Id.providerReferenceNumberText);
            providerReferenceNumberTextView.Text = claimReferenceText;
            // Unsubmitted claims hide the reference number.
            providerReferenceNumberTextView.Visibility = claim.IsUnSubmitted
                ? ViewStates.Gone : ViewStates.Visible;

            holderType.FindViewById<TextView>(Resource.Id.receiptRequestedIcon).Visibility = claim.Status == Status.ReceiptsRequested
                ? ViewStates.Visible : ViewStates.Gone;

            TextView submitReceiptsTextView = holderType.FindViewById<TextView>(Resource.Id.submitReceipt);
            // ReferredForManualAssessment always shows the submit-receipt action. ReceiptsReceived
            // splits by form type: OshcMedical shows submit receipt, and any other form shows the
            // receipts-submitted label below.
            submitReceiptsTextView.Visibility = claim.Status == Status.ReferredForManualAssessment || (claim.Status == Status.ReceiptsReceived && claim.FormType == ClaimFormType.OshcMedical)
                ? ViewStates.Visible : ViewStates.Gone;
            TextView receiptsSubmittedTextView = holderType.FindViewById<TextView>(Resource.Id.receiptsSubmitted);
            receiptsSubmittedTextView.Visibility = claim.Status == Status.ReceiptsReceived && claim.FormType != ClaimFormType.OshcMedical
                ? ViewStates.Visible : ViewStates.Gone;

            // The date comes from the injected formatter in its Full style, not from culture
            // formatting.
            string date = this.dateFormatter.FormatDate(claim.DateSubmitted, DateFormat2.Full);
            TextView dateTextView = holderType.FindViewById<TextView>(Resource.Id.dateText);
            dateTextView.Text = date;
        }

        /// <summary>
        /// Clear the resources as needed when the the view it is attached to is destroyed.
        /// </summary>
        /// <param name="holder">Holder view.</param>
        protected override void OnViewHolderDisposing(RecyclerView.ViewHolder holder)
        {
            // Only footer holders get clickable spans, set up in CreateViewHolder, so only they
            // need those spans removed before the base disposal runs.
            if (holder is ActionViewHolder footerHolder)
            {
                if (footerHolder.FindViewById<TextView>(Resource.Id.placeholder) is TextView placeholderView)
                {
                    SpannableTextExtensions.RemoveClickableSpans(placeholderView);
                }
            }

            base.OnViewHolderDisposing(holder);
        }

        /// <summary>
        /// Delegates to the claim's own GetClaimReferenceText.
        /// </summary>
        private string GetClaimReferenceText(BaseClaim modal)
        {
            return modal.GetClaimReferenceText();
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources;
        /// <c>false</c> to release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Releases the collection reference only on managed disposal, before the base
                // class runs its own cleanup.
                this.DataSource = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Fetch cell view holder
        /// </summary>
        /// <param name="parent">parent view</param>
        /// <param name="viewType">cell view type</param>
        /// <returns>view holder</returns>
        private ChoiceViewHolder CreateViewHolder(ViewGroup parent, int viewType)
        {
            var inflater = LayoutInflater.From(parent.Context);
            ChoiceViewHolder viewHolder;

            // Claim cells are wired to OnItemClicked; the footer branch sets no item click
            // handler.
            if (viewType != FooterViewType)
            {
                var view = inflater?.Inflate(Resource.Layout.claim_common_cell, parent, attachToRoot: false);
                viewHolder = new ChoiceViewHolder(view);
                viewHolder.ItemClicked = this.OnItemClicked;
            }
            else
            {
                var view = inflater?.Inflate(Resource.Layout.claim_default_loading_cell, parent, attachToRoot: false);
                viewHolder = new ActionViewHolder(view);

                // Turns the footer placeholder into an accessible back message whose click runs
                // BackNavigationButton_Clicked; OnViewHolderDisposing later strips these spans.
                var backButton = viewHolder.FindViewById<TextView>(Resource.Id.placeholder);
                SpannableTextExtensions.SetA11YNavBackMessage(
                    backButton,
                    Resource.String.A11y_NavigationBar_NavigateBackLabel,
                    Resource.Color.text_chat_sentence_light,
                    () => this.BackNavigationButton_Clicked());
            }

            return viewHolder;
        }

        /// <summary>
        /// Fire when claim back navigation button tapped.
        /// </summary>
        private void BackNavigationButton_Clicked()
        {
            // Goes through the lazy NavigationService property, so the container is consulted only
            // once a back tap actually happens.
            this.NavigationService.NavigateTo(AppConstants.Navigation_BackDestinationKey);
        }

        /// <summary>
        /// Holds the footer row.
        /// </summary>
        private class ActionViewHolder : ChoiceViewHolder
        {
            public ActionViewHolder(View itemView)
                : base(itemView)
            {
            }

            /// <summary>
            /// The handle-and-ownership constructor lets the Android runtime build a managed
            /// wrapper around an existing Java object.
            /// </summary>
            public ActionViewHolder(IntPtr javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }
        }
    }
}
