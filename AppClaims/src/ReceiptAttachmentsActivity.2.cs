/*
 * Android screen that lists a claim's receipt attachments, lets the user add receipts through
 * another activity and swipe entries away. OnCreate first merges any attachments saved in the
 * instance-state bundle into ViewModel.Attachments, then inflates the layout, builds an adapter
 * over that collection, binds the two buttons to view-model commands and sets up list decorations
 * and swipe handling. Activity results go to AttachmentUploader, which is given ProcessUpload as
 * its callback, so a chosen file flows into ViewModel.UploadAttachmentAsync. The isStarted flag is
 * raised when another activity is launched for a result and cleared in OnResume and at the end of
 * OnCreate; while it is set, saved-state merging and base disposal are skipped.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Bravavel.Mobile.GarvaRel.Droid;
using Google.Android.Material.FloatingActionButton;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading.Tasks;
using static AndroidX.RecyclerView.Widget.RecyclerView;
using Android.Graphics;
using System.Collections.ObjectModel;
using Bravavel.Mobile.GarvaRel.Services.Helpers;
using Android.Widget;
using Bravavel.Mobile.MyBravavel.Core.Messages;

namespace App.Claims
{
    [Activity(Label = "@string/ClaimSubmittedPending", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.Orientation, WindowSoftInputMode = SoftInput.StateHidden | SoftInput.AdjustResize)]
    public class ReceiptAttachmentsActivity : ClaimDetailActivityBase<AttachReceiptsViewModel>
    {
        /// <summary>
        /// Bundle key for the JSON list of attachments; OnSaveInstanceState writes it and
        /// UpdateAdapterItems reads it back.
        /// </summary>
        private const string ListKey = "retail.attachments";

        /// <summary>
        /// Created in OnCreate over ViewModel.Attachments, so list changes in the view model feed
        /// this adapter; disposed and nulled in ReleaseAndroidReferences.
        /// </summary>
        private RecyclerItemList<AttachmentItem, ItemViewHolder> attachmentListViewAdapter;
        private FloatingActionButton addReceiptsButton;
        private RecyclerView attachmentListView;
        private TextView claimNumberTitleTextView;
        private TextView claimNumberTextView;
        private TextView attachmentTextView;
        private Button submitReceiptsButton;
        private TextView attachmentsExplanationTextView;
        private View receiptsUploadedBackground;
        private View receiptsReceivedBackground;
        private View buttonTopSeparator;
        private TextView receiptsUploadedTextView;
        /// <summary>
        /// True from StartActivityForResult until the next OnResume or the end of OnCreate; Dispose
        /// and UpdateAdapterItems both return early while it is true.
        /// </summary>
        private bool isStarted = false;

        public ReceiptAttachmentsActivity()
        {
        }

        public ReceiptAttachmentsActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Each view property looks its view up on first use and caches it in a backing field whose
        /// name may differ from the property's. They only resolve after SetContentView;
        /// ReleaseAndroidReferences nulls the fields, so a later access looks the view up again.
        /// </summary>
        private RecyclerView AttachmentsListView => attachmentListView ?? (attachmentListView = FindViewById<RecyclerView>(Resource.Id.attachments_list));

        private TextView AttachmentsHeadingContentDescriptionTextView => claimNumberTitleTextView ?? (claimNumberTitleTextView = FindViewById<TextView>(Resource.Id.attachments_heading));

        private TextView AttachmentsListContentDescriptionTextView => claimNumberTextView ?? (claimNumberTextView = FindViewById<TextView>(Resource.Id.attachments_list_description));

        private TextView AttachmentsInfoContentDescriptionTextView => attachmentTextView ?? (attachmentTextView = FindViewById<TextView>(Resource.Id.attachments_information));

        private View AttachmentsSeparatorTextView => buttonTopSeparator ?? (buttonTopSeparator = FindViewById<View>(Resource.Id.buttonTopSeparator));

        private FloatingActionButton AttachReceiptsButton => addReceiptsButton ?? (addReceiptsButton = FindViewById<FloatingActionButton>(Resource.Id.attachReceiptsButton));

        private Button SubmitButton => submitReceiptsButton ?? (submitReceiptsButton = FindViewById<Button>(Resource.Id.submitButton));

        private TextView ReceiptUploadingSummaryTextView => attachmentsExplanationTextView ?? (attachmentsExplanationTextView = FindViewById<TextView>(Resource.Id.attachments_explanation));

        private View ReceiptsUploadingBackgroundView => receiptsUploadedBackground ?? (receiptsUploadedBackground = FindViewById<View>(Resource.Id.receipt_uploaded_view));

        private View ReceiptsReceivedBackgroundView => receiptsReceivedBackground ?? (receiptsReceivedBackground = FindViewById<View>(Resource.Id.receipt_received_view));

        private TextView ReceiptUploadingTextView => receiptsUploadedTextView ?? (receiptsUploadedTextView = FindViewById<TextView>(Resource.Id.receipt_upload_in_process_status));

        /// <inheritdoc />
        protected override async void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // The base call runs first; the handler then calls ProcessUpload with the resulting
            // file. Being async void, the caller does not wait for the upload to finish.
            await AttachmentUploader.HandleActivityResultAsync(requestCode, resultCode, data, ProcessUpload);
        }

        public override void StartActivityForResult(Intent intent, int requestCode)
        {
            base.StartActivityForResult(intent, requestCode);

            // Set after the base call so the flag is only raised once the launch has been
            // requested.
            isStarted = true;
        }

        protected override void UpdateViewInsets(int bottom)
        {
            // Only margin-based layout parameters are adjusted; otherwise the inset is ignored.
            // For bottom = 48 the separator gets a 48-pixel bottom margin, and reassigning
            // LayoutParameters makes the view lay out again with it.
            if (AttachmentsSeparatorTextView.LayoutParameters is ViewGroup.MarginLayoutParams marginLayoutParams)
            {
                marginLayoutParams.BottomMargin = bottom;

                AttachmentsSeparatorTextView.LayoutParameters = marginLayoutParams;
            }
        }

        /// <inheritdoc />
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Runs before the adapter exists, so restored items are already in
            // ViewModel.Attachments when the adapter is built over that collection.
            UpdateAdapterItems(savedInstanceState);

            SetContentView(Resource.Layout.activity_attachments);

            SetSupportActionBar(ToolbarView);
            ToolbarView.SetNavigationIcon(Resource.Drawable.ic_close);
            ToolbarView.SetNavigationContentDescription(Language.Common_CloseButtonContentDescription);

            // The action callback fills a holder with its item and the holder callback inflates
            // new holders; the last argument is passed as null.
            attachmentListViewAdapter = BindingFactory.CreateRecyclerAdapter<AttachmentItem, ItemViewHolder>(
                ViewModel.Attachments,
                TrustedPurchasesAdapterFuncAction,
                TrustedPurchasesAdapterFuncVholder,
                null);

            // The adapter's filter is true for a position whose item is still uploading.
            attachmentListViewAdapter.ItemFilter = attachmentDownload;

            // Both buttons are bound with the same resource string: the floating button runs
            // AttachCommand, the submit button DontHaveReceiptCommand.
            BindingFactory2.SetCommand(AttachReceiptsButton, ResourceStrings.GetString(22762), ViewModel.AttachCommand);

            BindingFactory2.SetCommand(SubmitButton, ResourceStrings.GetString(22762), ViewModel.DontHaveReceiptCommand);

            // Both setup steps need the adapter created above: one sets it on the list, the other
            // hands it to the swipe callback.
            SetRecyclerView();

            SetUploadingView();

            isStarted = false;
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // Items marked for removal are left out, so a swiped-away attachment is not brought
            // back on restore.
            var attachments = ViewModel.Attachments.Where(a => !a.IsPendingRemoval);

            // Nothing is written for an empty list, so UpdateAdapterItems later reads the empty
            // default and restores nothing.
            if (attachments.Any())
            {
                outState.PutString(ListKey, JsonConvert.SerializeObject(attachments));
            }
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Returning to this screen ends the launched-activity period, re-enabling disposal.
            isStarted = false;
        }

        protected override void ReleaseAndroidReferences()
        {
            // Each cached view is disposed and its field nulled so a later property access finds a
            // fresh view instead of a disposed one.
            if (addReceiptsButton != null)
            {
                addReceiptsButton.Dispose();
                addReceiptsButton = null;
            }

            if (attachmentListView != null)
            {
                // The adapter is detached from the list before either is disposed.
                attachmentListView.SetAdapter(null);
                attachmentListView.Dispose();
                attachmentListView = null;
            }


            if (attachmentListViewAdapter != null)
            {
                attachmentListViewAdapter.Dispose();
                attachmentListViewAdapter = null;
            }

            if (claimNumberTextView != null)
            {
                claimNumberTextView.Dispose();
                claimNumberTextView = null;
            }

            if (submitReceiptsButton != null)
            {
                submitReceiptsButton.Dispose();
                submitReceiptsButton = null;
            }

            if (claimNumberTitleTextView != null)
            {
                claimNumberTitleTextView.Dispose();
                claimNumberTitleTextView = null;
            }

            if (buttonTopSeparator != null)
            {
                buttonTopSeparator.Dispose();
                buttonTopSeparator = null;
            }

            if (receiptsUploadedBackground != null)
            {
                receiptsUploadedBackground.Dispose();
                receiptsUploadedBackground = null;
            }

            if (receiptsReceivedBackground != null)
            {
                receiptsReceivedBackground.Dispose();
                receiptsReceivedBackground = null;
            }

            if (attachmentsExplanationTextView != null)
            {
                attachmentsExplanationTextView.Dispose();
                attachmentsExplanationTextView = null;
            }

            if (attachmentTextView != null)
            {
                attachmentTextView.Dispose();
                attachmentTextView = null;
            }

            if (receiptsUploadedTextView != null)
            {
                receiptsUploadedTextView.Dispose();
                receiptsUploadedTextView = null;
            }

            // Clears the toolbar as action bar before the base class releases its own references.
            SetSupportActionBar(null);

            base.ReleaseAndroidReferences();
        }

        protected override void AttachBindings()
        {
            base.AttachBindings();

            // The subtitle is the localized prefix plus the claim number, e.g. prefix + "1234".
            this.AddBinding(BindingFactory2.CreateBinding(this, () => ViewModel.ClaimNumber, () => AttachmentsListContentDescriptionTextView.Text).ConvertSourceToTarget(claimNumber => Language.RetailClaimAttachment_ClaimNumberSubTitle + claimNumber));

            // Gone, not Invisible, so the empty list, its heading and the upload background take
            // no space.
            this.AddBinding(BindingFactory2.CreateBinding(this, () => ViewModel.IsAttachmentsEmpty, () => AttachmentsListView.Visibility).ConvertSourceToTarget(isEmpty => isEmpty ? ViewStates.Gone : ViewStates.Visible));

            this.AddBinding(BindingFactory2.CreateBinding(this, () => ViewModel.IsAttachmentsEmpty, () => AttachmentsHeadingContentDescriptionTextView.Visibility).ConvertSourceToTarget(isEmpty => isEmpty ? ViewStates.Gone : ViewStates.Visible));

            this.AddBinding(BindingFactory2.CreateBinding(this, () => ViewModel.IsAttachmentsEmpty, () => ReceiptsUploadingBackgroundView.Visibility).ConvertSourceToTarget(isEmpty => isEmpty ? ViewStates.Gone : ViewStates.Visible));

            // The received background follows ReceiptsUploaded, showing only while it is true.
            this.AddBinding(BindingFactory2.CreateBinding(this, () => ViewModel.ReceiptsUploaded, () => ReceiptsReceivedBackgroundView.Visibility).ConvertSourceToTarget(isUploading => isUploading ? ViewStates.Visible : ViewStates.Gone));

            // These two bindings are complementary: once receipts are received the info text shows
            // and the claim-number line becomes Invisible, keeping its space in the layout.
            this.AddBinding(BindingFactory2.CreateBinding(this, () => ViewModel.ReceiptsReceived, () => AttachmentsInfoContentDescriptionTextView.Visibility).ConvertSourceToTarget(isReceived => isReceived ? ViewStates.Visible : ViewStates.Invisible));

            this.AddBinding(BindingFactory2.CreateBinding(this, () => ViewModel.ReceiptsReceived, () => AttachmentsListContentDescriptionTextView.Visibility).ConvertSourceToTarget(isReceived => isReceived ? ViewStates.Invisible : ViewStates.Visible));

            this.AddBinding(BindingFactory.CreateBinding(this, () => ViewModel.AttachmentExplanation, () => ReceiptUploadingTextView.Text));

            BindTreatmentItems();
        }

        protected override void Dispose(bool disposing)
        {
            // While another activity was launched for a result, base disposal is skipped for both
            // disposing paths.
            if (isStarted)
            {
                return;
            }

            base.Dispose(disposing);
        }

        private bool attachmentDownload(int itemPosition)
        {
            // Assumes itemPosition is a valid index into the adapter's items.
            return attachmentListViewAdapter.GetItem(itemPosition).UploadStatus == UploadStatus.Uploading;
        }

        private void SetRecyclerView()
        {
            // Vertical linear layout; the divider and line decorations below are both drawn on
            // this list.
            AttachmentsListView.SetLayoutManager(new LinearLayoutManager(this));

            var color = new Color(ContextCompat.GetColor(this, Resource.Color.attachment_item_label_separator_and_divider));

            AttachmentsListView.AddItemDecoration(
                new ColorDividerDecoration(
                    color));

            var colorPrimary = new Color(ContextCompat.GetColor(this, Resource.Color.notification_item_blip));

            // When Resources is null each dimension falls back to 0, so the line is drawn with
            // zero offsets rather than failing.
            AttachmentsListView.AddItemDecoration(
                new LineItemDecoration(
                    colorPrimary,
                    this.Resources?.GetDimension(Resource.Dimension.indent_x4) ?? 0f,
                    this.Resources?.GetDimension(Resource.Dimension.indent_x3) ?? 0f,
                    this.Resources?.GetDimension(Resource.Dimension.indent_x3) ?? 0f,
                    PopDirection.Down));

            AttachmentsListView.SetAdapter(attachmentListViewAdapter);
        }

        private void SetUploadingView()
        {
            // Swipe gestures are routed to the adapter through this callback, which also receives
            // the divider colour.
            var helper = new ItemTouchHelper(new SwipeDeleteCallback<AttachmentItem, ItemViewHolder>(this, attachmentListViewAdapter, Resource.Color.attachment_item_label_separator_and_divider));

            helper.AttachToRecyclerView(AttachmentsListView);
        }

        private ItemViewHolder TrustedPurchasesAdapterFuncVholder(ViewGroup parent, int position)
        {
            // Each holder inflates its own view_attachment layout; attachToRoot is false because
            // the RecyclerView attaches the view itself. The position argument is not used.
            return new UploadItemView(LayoutInflater.Inflate(Resource.Layout.view_attachment, parent, false));
        }

        private void TrustedPurchasesAdapterFuncAction(ItemViewHolder holder, AttachmentItem item, int position)
        {
            // Only UploadItemView holders receive the item; any other holder type is left
            // unchanged.
            if (holder is UploadItemView viewHolder)
            {
                viewHolder.Item = item;
            }
        }

        private async Task UploadAttachment(AttachmentFile attachmentFile)
        {
            await ViewModel.UploadAttachmentAsync(attachmentFile);
        }

        private void UpdateAdapterItems(Bundle savedInstanceState)
        {
            // Nothing to restore on a fresh launch (null bundle), and the merge is skipped while
            // isStarted is set.
            if (savedInstanceState == null || isStarted)
            {
                return;
            }

            // Defaults to an empty string when the key is absent, which the check below treats as
            // nothing saved.
            var jsonValue = savedInstanceState.GetString(ListKey, string.Empty);

            if (!string.IsNullOrWhiteSpace(jsonValue))
            {
                var savedAttachments = JsonConvert.DeserializeObject<ObservableCollection<AttachmentItem>>(jsonValue);

                if (savedAttachments != null)
                {
                    foreach (var savedAttachment in savedAttachments)
                    {
                        // Merge by Id: existing view-model entries win. With view-model Ids {1, 2}
                        // and saved Ids {2, 3}, only the item with Id 3 is appended.
                        if (!ViewModel.Attachments.Any(l => l.Id == savedAttachment.Id))
                        {
                            ViewModel.Attachments.Add(savedAttachment);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Async void so it can serve as the uploader's callback; it awaits the view model's upload
        /// for the given file.
        /// </summary>
        private async void ProcessUpload(AttachmentFile attachmentFile)
        {
            await UploadAttachment(attachmentFile);
        }
    }
}
