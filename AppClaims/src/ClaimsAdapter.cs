/*
 * Shows an observable collection of claims as rows in a RecyclerView list, with an optional extra
 * footer row at the end. The constructor installs OnCreateViewHolder as the holder factory, and it
 * builds either a claim row or the footer depending on the view type. OnBindViewHolder fills a
 * claim row from its claim and sets which of its text views are visible. The footer's link
 * resolves the navigation service from the container on first click. When a footer holder is
 * disposed, its clickable spans are cleared first, and disposing the adapter drops its reference
 * to the collection.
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
using Bravavel.Mobile.MyBravavel.Extensions;

namespace App.Claims
{
    /// <summary>
    /// The claims adapter.
    /// </summary>
    public class ClaimsAdapter : BindingAdapter<BaseClaim, ItemViewHolder2>
    {
        /// <summary>
        /// A fixed culture is used for currency formatting, so the amount text does not change with
        /// the device's culture setting.
        /// </summary>
        private static readonly CultureInfo cultureDontKnowWhyAustralia = CultureInfo.GetCultureInfo("en-AU");
        private readonly IDateFormatter claimsService;
        private NavigationService navigationService;
        /// <summary>
        /// When true, the item count is one more than the collection size, and the extra last
        /// position gets view type 2. For example, 5 claims with the footer shown give a count of
        /// 6, and position 5 is the footer.
        /// </summary>
        private bool showFooter;

        /// <summary>
        /// Initializes a new instance of the <see cref="ClaimsAdapter"/> class.
        /// </summary>
        /// <param name="dataSource">The data source.</param>
        /// <param name="iClaimsService">The date formatter.</param>
        public ClaimsAdapter(ObservableCollection<BaseClaim> dataSource, IDateFormatter iClaimsService)
        {
            claimsService = iClaimsService;
            DataSource = dataSource;
            // The footer starts hidden, so the count at first matches the collection.
            ShowFooter = false;
            // The base adapter creates holders through this delegate, and that is where view type
            // 2 becomes a footer holder.
            ViewHolderFactory = OnCreateViewHolder;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the footer is shown.
        /// </summary>
        public bool ShowFooter
        {
            get => showFooter;
            set => showFooter = value;
        }

        private NavigationService NavigationService
        {
            // The service is resolved from the container the first time it is used and cached in
            // the field after that.
            get => navigationService ?? (navigationService = ContainerBootstrap.Container.Resolve<NavigationService>());
        }

        /// <summary>
        /// On get item count.
        /// </summary>
        /// <returns>The item count.</returns>
        public override int ItemCount => ShowFooter ? base.ItemCount + 1 : base.ItemCount;

        /// <summary>
        /// On get item view type.
        /// </summary>
        /// <returns>The item type view.</returns>
        /// <param name="position">The position.</param>
        public override int GetItemViewType(int position) => ShowFooter && position == ItemCount - 1 ? 2 : 1;

        /// <summary>
        /// On bind view holder.
        /// </summary>
        /// <param name="holder">The holder.</param>
        /// <param name="position">The position.</param>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // FooterViewHolder derives from ItemViewHolder2, so the type test alone would let
            // footers through. The second check stops the footer position from being used as an
            // index into DataSource, which has one item fewer.
            if (holder is not ItemViewHolder2 featureCompositeViewHolder || holder is FooterViewHolder)
            {
                return;
            }

            var dataSource = DataSource[position];

            TextView tvHeading = null;
            TextView tvTotalApprovedBenefit = null;
            TextView tvAmountClaimed = null;
            TextView tvDateSubmitted = null;
            TextView tvReferenceNumber = null;
            TextView tvUpload = null;
            TextView tvMore = null;
            TextView tvText = null;
            TextView tvAdditionalDocument = null;

            tvHeading = featureCompositeViewHolder.FindViewById<TextView>(Resource.Id.txt_provider_name);
            tvReferenceNumber = featureCompositeViewHolder.FindViewById<TextView>(Resource.Id.item_claim_date);
            tvTotalApprovedBenefit = featureCompositeViewHolder.FindViewById<TextView>(Resource.Id.tv_amount);
            tvAmountClaimed = featureCompositeViewHolder.FindViewById<TextView>(Resource.Id.tv_amount_claimed);
            tvDateSubmitted = featureCompositeViewHolder.FindViewById<TextView>(Resource.Id.tv_submitted_date);
            tvText = featureCompositeViewHolder.FindViewById<TextView>(Resource.Id.tv_text);
            tvUpload = featureCompositeViewHolder.FindViewById<TextView>(Resource.Id.tv_upload);
            tvMore = featureCompositeViewHolder.FindViewById<TextView>(Resource.Id.tv_more);
            tvAdditionalDocument = featureCompositeViewHolder.FindViewById<TextView>(Resource.Id.tv_additional_document);

            // A null provider name leaves the heading text null.
            tvHeading.Text = dataSource.ProviderName?.ToUpperInvariant();
            tvMore.Text = Application.Context.GetString(Resource.String.Claim_MoreDetails);
            tvUpload.Text = Application.Context.GetString(Resource.String.Claim_Upload);
            tvAmountClaimed.Text = GetClaimReferenceText(dataSource);
            tvText.Text = Application.Context.GetString(Resource.String.Claims_Message_Additional_Document);
            tvAdditionalDocument.Text = Application.Context.GetString(Resource.String.Claim_AdditionalDocument);
            // The submission date, formatted in full by the injected formatter, goes into the view
            // found under item_claim_date.
            tvReferenceNumber.Text = claimsService.FormatDate(dataSource.DateSubmitted, DateFormat2.Full);
            // With "C2" the amount shows two decimals and the culture's currency symbol, so 12.5
            // becomes "$12.50".
            tvDateSubmitted.Text = dataSource.TotalBenefitPaid.ToString("C2", cultureDontKnowWhyAustralia);

            // The amount view is shown only for the Submitted, Paid, Processed and Rejected
            // statuses.
            tvDateSubmitted.Visibility = dataSource.Status == Status.Submitted || dataSource.Status == Status.Paid || dataSource.Status == Status.Processed || dataSource.Status == Status.Rejected
                ? ViewStates.Visible
                : ViewStates.Gone;
            // The ReminderInterval values are cast to ClaimStage, so these three tests compare the
            // underlying enum numbers.
            tvAdditionalDocument.Visibility = dataSource.UnSubmittedStatus == (ClaimStage)ReminderInterval.Weekly ? ViewStates.Visible : ViewStates.Gone;
            tvUpload.Visibility = dataSource.UnSubmittedStatus == (ClaimStage)ReminderInterval.Yearly ? ViewStates.Visible : ViewStates.Gone;
            tvMore.Visibility = dataSource.UnSubmittedStatus == (ClaimStage)ReminderInterval.Monthly ? ViewStates.Visible : ViewStates.Gone;
            // Unsubmitted claims hide their reference text.
            tvAmountClaimed.Visibility = dataSource.IsUnSubmitted ? ViewStates.Gone : ViewStates.Visible;
            tvTotalApprovedBenefit.Visibility = dataSource.Status == Status.ReceiptsRequested
                ? ViewStates.Visible
                : ViewStates.Gone;
            // The heading shows for manual assessment, or when receipts have been received for an
            // OshcMedical form. The second condition is the same one that shows tvText below.
            tvHeading.Visibility =
                dataSource.Status == Status.ReferredForManualAssessment
                || (dataSource.Status == Status.ReceiptsReceived
                && dataSource.FormType == ClaimFormType.OshcMedical)
                ? ViewStates.Visible
                : ViewStates.Gone;
            tvText.Visibility = dataSource.Status == Status.ReceiptsReceived
                && dataSource.FormType == ClaimFormType.OshcMedical
                ? ViewStates.Visible
                : ViewStates.Gone;
        }

        /// <summary>
        /// On view holder disposing.
        /// </summary>
        /// <param name="holder">The holder.</param>
        protected override void OnViewHolderDisposing(RecyclerView.ViewHolder holder)
        {
            // Only footer holders carry the clickable span that OnCreateViewHolder attached.
            if (holder is FooterViewHolder footerViewHolder)
            {
                var viewButton = footerViewHolder.FindViewById<TextView>(Resource.Id.tv_more_options);
                if (viewButton != null)
                {
                    // The span set up in OnCreateViewHolder is removed before the holder goes to
                    // base disposal.
                    TextSpanExtensions.ClearClickableSpans(viewButton);
                }
            }

            base.OnViewHolderDisposing(holder);
        }

        /// <summary>
        /// Passes the work to the claim's own GetClaimReferenceText.
        /// </summary>
        private string GetClaimReferenceText(BaseClaim claim)
            => claim.GetClaimReferenceText();

        /// <summary>
        /// On dispose.
        /// </summary>
        /// <param name="disposing">The disposing.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The adapter stops holding the claim collection once it is disposed.
                DataSource = null;
            }

            base.Dispose(disposing);
        }

        private ItemViewHolder2 OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var inflater = LayoutInflater.From(parent.Context);
            // View type 2 is what GetItemViewType returns for the last position while the footer
            // is shown.
            if (viewType == 2)
            {
                // Passing false for attachToRoot lets the RecyclerView attach the inflated view
                // itself.
                var footerViewHolder = new FooterViewHolder(inflater?.Inflate(Resource.Layout.list_item_claim_footer, parent, false));
                // The footer's text view shows the MoreOptions string in blue1_no_night as a
                // clickable span, and a click calls OnOverflowButtonClicked.
                TextSpanExtensions.SetClickableResourceText(
                    footerViewHolder.FindViewById<TextView>(Resource.Id.tv_more_options),
                    Resource.String.Accessibility_Generic_MoreOptions,
                    Resource.Color.blue1_no_night,
                    OnOverflowButtonClicked);
                return footerViewHolder;
            }

            var viewHolder = new ItemViewHolder2(inflater?.Inflate(Resource.Layout.list_item_claims, parent, false));
            // Only claim rows get the item click handler. The footer reacts only through its span.
            viewHolder.ViewHolderClickedHandler = OnItemClicked;
            return viewHolder;
        }

        private void OnOverflowButtonClicked()
        {
            // The first click here triggers the lazy container lookup in the NavigationService
            // property.
            NavigationService.NavigateTo(AppPages.MakeAClaim);
        }

        /// <summary>
        /// The FooterViewHolder.
        /// </summary>
        private class FooterViewHolder : ItemViewHolder2
        {
            public FooterViewHolder(View itemView)
                : base(itemView)
            {
            }

            /// <summary>
            /// Xamarin.Android calls this constructor when it wraps an existing Java instance.
            /// </summary>
            public FooterViewHolder(nint handle, JniHandleOwnership transfer)
                : base(handle, transfer)
            {
            }
        }
    }
}
