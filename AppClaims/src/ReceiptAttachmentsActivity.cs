/*
 * Shows a submitted claim's receipt attachments in a swipeable list and lets the user attach more
 * or say they have none. The list rows come from the view model's Attachments collection. Files
 * returned by a picker activity pass through AttachmentPicker into the view model. Attachments not
 * pending removal are written to the saved-state bundle as JSON and merged back by Id when the
 * activity is recreated. The isTakingPhoto flag is set when another activity is started for a
 * result and cleared on resume; while it is set, disposal and state restoration are skipped.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.FloatingActionButton;
using Newtonsoft.Json;

namespace App.Claims
{
    [Activity(Label = "@string/ClaimSubmittedPending", ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.StateHidden | SoftInput.AdjustResize)]
    public class ReceiptAttachmentsActivity : ClaimDetailActivity<ClaimAttachViewModel>
    {
        private const string AttachmentsId = "retail.attachments";
        /// <summary>
        /// Created in OnCreate and read by IsItemUploading through a null-forgiving access, so
        /// selection checks assume OnCreate has already run.
        /// </summary>
        private SelectableAdapter<UploadItem, CartItemViewHolder>? adapter;
        public ReceiptAttachmentsActivity()
        {
        }
        public ReceiptAttachmentsActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
        FloatingActionButton? attachFAB;
        RecyclerView? attachments;
        TextView? attachmentsEmptyTextView;
        TextView? attachmentsText;
        TextView? claimNumber;
        Button? dontHaveReceiptButton;
        TextView? errorText;
        View? pendingView;
        View? receiptsReceivedView;
        View? receiptsUploadedView;
        TextView? textReceiptsReceived;
        /// <summary>
        /// Set by StartActivityForResult, cleared at the end of OnCreate and in OnResume; read by
        /// Dispose and RestoreAttachments.
        /// </summary>
        private bool isTakingPhoto;

        /// <summary>
        /// Each view property looks up its view on first access and caches it in its backing field.
        /// ReleaseAndroidReferences nulls those fields, so a later access looks the view up again.
        /// The null-forgiving operator assumes the layout set in OnCreate contains every id.
        /// </summary>
        private RecyclerView AttachmentsView => this.attachments ??= this.FindViewById<RecyclerView>(Resource.Id.claim_submitted_attachment_list)!;

        private TextView AttachmentsEmptyTextView => this.attachmentsEmptyTextView ??= this.FindViewById<TextView>(Resource.Id.claim_submitted_attachd_files_header)!;

        private View PendingView => this.pendingView ??= this.FindViewById<View>(Resource.Id.claim_submitted_provider_treatment_line)!;

        private FloatingActionButton AttachFabView => this.attachFAB ??= this.FindViewById<FloatingActionButton>(Resource.Id.claim_submitted_attach_button)!;

        private Button DontHaveReceiptButton => this.dontHaveReceiptButton ??= this.FindViewById<Button>(Resource.Id.dont_have_receipts_button)!;

        private TextView ClaimNumberView => this.claimNumber ??= this.FindViewById<TextView>(Resource.Id.claim_reference_no_value)!;

        private View ReceiptsReceivedView => this.receiptsReceivedView ??= this.FindViewById<View>(Resource.Id.claim_submitted_receipts_submitted_description_layout)!;

        private TextView TextReceiptsReceivedView => this.textReceiptsReceived ??= this.FindViewById<TextView>(Resource.Id.claim_attach_receipts_label)!;

        private TextView AttachmentsTextView => this.attachmentsText ??= this.FindViewById<TextView>(Resource.Id.claim_receipts_received_label)!;

        private TextView ErrorTextView => this.errorText ??= this.FindViewById<TextView>(Resource.Id.claim_submitted_attach_description)!;

        private View ReceiptsUploadedView => this.receiptsUploadedView ??= this.FindViewById<View>(Resource.Id.bottom_toolbar)!;

        /// <summary>
        /// The base handler runs first, then the result goes to AttachmentPicker with
        /// OnAttachmentSelected as its callback. The method is async void, so callers do not wait
        /// for the attachment to be added.
        /// </summary>
        protected async override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent? data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            await AttachmentPicker.HandleActivityResultAsync(requestCode, resultCode, data, this.OnAttachmentSelected);
        }

        /// <summary>
        /// The flag is raised only after the base call has launched the target activity. OnResume
        /// lowers it again when this activity comes back to the foreground.
        /// </summary>
        public override void StartActivityForResult(Intent? intent, int requestCode)
        {
            base.StartActivityForResult(intent, requestCode);
            this.isTakingPhoto = true;
        }

        /// <summary>
        /// The bottom inset is applied as the bottom toolbar's margin. The params are assigned back
        /// so the view picks up the new margin. If the params are not margin params, nothing
        /// changes.
        /// </summary>
        protected override void UpdateViewInsets(int bottom)
        {
            if (this.ReceiptsUploadedView.LayoutParameters is ViewGroup.MarginLayoutParams layoutParams)
            {
                layoutParams.BottomMargin = bottom;
                this.ReceiptsUploadedView.LayoutParameters = layoutParams;
            }
        }

        /// <summary>
        /// Attachments are restored before the layout and adapter are set up, so restored items are
        /// already in the collection when the list first binds. Setting isTakingPhoto to false at
        /// the end means a later Dispose is no longer skipped.
        /// </summary>
        protected override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Inject back view model data from saved bundle
            this.RestoreAttachments(savedInstanceState);

            this.SetContentView(Resource.Layout.ClaimSubmittedAttach);
            this.SetSupportActionBar(this.ToolbarView);
            this.ToolbarView.SetNavigationIcon(Resource.Drawable.ic_back);
            this.ToolbarView.SetNavigationContentDescription(2131951708);

            // Every row gets a new UploadProgressView inflated from AttachmentItem without
            // attaching it to the parent. Binding a row hands the row's UploadItem to that view as
            // its view model.
            this.adapter = BindingExtensions.BindRecyclerViewTemplate<UploadItem, CartItemViewHolder>(
            this.ViewModel.Attachments,
            (holder, attachment, position) =>
            {
                if (holder is UploadProgressView uploadProgressView)
                {
                    uploadProgressView.ViewModel = attachment;
                }
            },
            (viewGroup, viewType) =>
            {
                return new UploadProgressView(this.LayoutInflater.Inflate(Resource.Layout.AttachmentItem, viewGroup, false)!);
            },
            null);

            // Uses the upload check on the item at each index as the adapter's selection filter.
            this.adapter.SelectionFilter = this.IsItemUploading;

            BindingFactory.BindCommand(this.AttachFabView, this.ViewModel.AttachCommand);
            BindingFactory.BindCommand(this.DontHaveReceiptButton, this.ViewModel.DontHaveReceiptCommand);

            this.InitializeRecyclerView(this.adapter);
            this.TouchCallBack(this.adapter);
            this.isTakingPhoto = false;
        }

        /// <summary>
        /// Items pending removal are left out. For example, three items with one pending removal
        /// save two. If none remain, no "attachments" key is written, and RestoreAttachments then
        /// reads an empty default and returns.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            IEnumerable<UploadItem> attachments = this.ViewModel.Attachments.Where(a => !a.IsPendingRemoval);
            if (attachments.Any())
            {
                outState.PutString("attachments", JsonConvert.SerializeObject(attachments));
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            this.isTakingPhoto = false;
        }

        /// <summary>
        /// While isTakingPhoto is true, the call returns without reaching the base Dispose, so
        /// nothing is released for that call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (this.isTakingPhoto)
            {
                return;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Each cached view is disposed and its field nulled. The RecyclerView's adapter is
        /// detached before the list and the adapter are disposed. The action bar is cleared before
        /// the base release runs last.
        /// </summary>
        protected override void ReleaseAndroidReferences()
        {
            if (this.attachFAB != null)
            {
                this.attachFAB.Dispose();
                this.attachFAB = null;
            }

            if (this.attachments != null)
            {
                this.attachments.SetAdapter(null);
                this.attachments.Dispose();
                this.attachments = null;
            }

            if (this.adapter != null)
            {
                this.adapter.Dispose();
                this.adapter = null;
            }

            if (this.attachmentsEmptyTextView != null)
            {
                this.attachmentsEmptyTextView.Dispose();
                this.attachmentsEmptyTextView = null;
            }

            if (this.dontHaveReceiptButton != null)
            {
                this.dontHaveReceiptButton.Dispose();
                this.dontHaveReceiptButton = null;
            }

            if (this.claimNumber != null)
            {
                this.claimNumber.Dispose();
                this.claimNumber = null;
            }

            if (this.pendingView != null)
            {
                this.pendingView.Dispose();
                this.pendingView = null;
            }

            if (this.receiptsReceivedView != null)
            {
                this.receiptsReceivedView.Dispose();
                this.receiptsReceivedView = null;
            }

            if (this.receiptsUploadedView != null)
            {
                this.receiptsUploadedView.Dispose();
                this.receiptsUploadedView = null;
            }

            if (this.textReceiptsReceived != null)
            {
                this.textReceiptsReceived.Dispose();
                this.textReceiptsReceived = null;
            }

            if (this.attachmentsText != null)
            {
                this.attachmentsText.Dispose();
                this.attachmentsText = null;
            }

            if (this.errorText != null)
            {
                this.errorText.Dispose();
                this.errorText = null;
            }

            this.SetSupportActionBar(null);
            base.ReleaseAndroidReferences();
        }

        /// <summary>
        /// All bindings use the same style and target views through the lazy properties. The claim
        /// number is prefixed with "#", so "12345" is shown as "#12345".
        /// </summary>
        protected override void AttachBindings()
        {
            base.AttachBindings();
            this.AddBinding(BindingFactory.CreateBinding(this, () => this.ViewModel.ClaimNumber, () => this.ClaimNumberView.Text, ListStyle.Third, null, null).WithConverter(src => string.Concat("#", src)));
            // When IsAttachmentsEmpty is true, the list, the header text and the treatment line
            // are set to Gone; otherwise they are Visible.
            this.AddBinding(BindingFactory.CreateBinding(this, () => this.ViewModel.IsAttachmentsEmpty, () => this.AttachmentsView.Visibility, ListStyle.Third, false, false).WithConverter(a => a == true ? ViewStates.Gone : ViewStates.Visible));
            this.AddBinding(BindingFactory.CreateBinding(this, () => this.ViewModel.IsAttachmentsEmpty, () => this.AttachmentsEmptyTextView.Visibility, ListStyle.Third, false, false).WithConverter(a => a == true ? ViewStates.Gone : ViewStates.Visible));
            this.AddBinding(BindingFactory.CreateBinding(this, () => this.ViewModel.IsAttachmentsEmpty, () => this.PendingView.Visibility, ListStyle.Third, false, false).WithConverter(a => a == true ? ViewStates.Gone : ViewStates.Visible));
            this.AddBinding(BindingFactory.CreateBinding(this, () => this.ViewModel.ReceiptsUploaded, () => this.ReceiptsReceivedView.Visibility, ListStyle.Third, false, false).WithConverter(a => a == true ? ViewStates.Visible : ViewStates.Gone));
            // The two ReceiptsReceived bindings are opposites: true shows AttachmentsTextView and
            // hides TextReceiptsReceivedView. Invisible is used rather than Gone, so the hidden
            // label still takes up its space.
            this.AddBinding(BindingFactory.CreateBinding(this, () => this.ViewModel.ReceiptsReceived, () => this.AttachmentsTextView.Visibility, ListStyle.Third, false, false).WithConverter(a => a == true ? ViewStates.Visible : ViewStates.Invisible));
            this.AddBinding(BindingFactory.CreateBinding(this, () => this.ViewModel.ReceiptsReceived, () => this.TextReceiptsReceivedView.Visibility, ListStyle.Third, false, false).WithConverter(a => a == true ? ViewStates.Invisible : ViewStates.Visible));
            this.AddBinding(BindingExtensions.BindPropertyPair(this, () => this.ViewModel.AttachmentExplanation, () => this.ErrorTextView.Text, ListStyle.Third, null, null));
            this.BindTreatmentList();
        }

        /// <summary>
        /// Called with an adapter index; true only when that item's UploadStatus is Uploading.
        /// </summary>
        private bool IsItemUploading(int index)
        {
            return this.adapter!.GetItemAt(index).UploadStatus == Bravavel.Mobile.MyBravavel.Core.Messages.UploadStatus.Uploading;
        }

        /// <summary>
        /// Sets a vertical linear layout, adds the background and spacing decorations in that
        /// order, then attaches the adapter. A null Resources gives 0 for each dimension.
        /// </summary>
        private void InitializeRecyclerView(SelectableAdapter<UploadItem, CartItemViewHolder> adapter)
        {
            this.AttachmentsView.SetLayoutManager(new LinearLayoutManager(this));
            Color dividerColor = new Color(ContextCompat.GetColor(this, 2131099740));
            this.AttachmentsView.AddItemDecoration(new SectionBackgroundDecoration(dividerColor));

            Color textColor = new Color(ContextCompat.GetColor(this, 2131100724));
            float dividerOffset = this.Resources?.GetDimension(2131165490) ?? 0;
            float dividerInset = this.Resources?.GetDimension(2131165443) ?? 0;
            float dividerThickness = this.Resources?.GetDimension(2131165443) ?? 0;

            this.AttachmentsView.AddItemDecoration(new ItemSpacingDecoration(textColor, dividerOffset, dividerInset, dividerThickness, AnimationTarget.Exit));
            this.AttachmentsView.SetAdapter(adapter);
        }

        /// <summary>
        /// The SwipeActionCallback, built with this activity and the adapter, handles swipe
        /// gestures on the attachment list.
        /// </summary>
        private void TouchCallBack(SelectableAdapter<UploadItem, CartItemViewHolder> adapter)
        {
            ItemTouchHelper itemTouchHelper = new (new SwipeActionCallback<UploadItem, CartItemViewHolder>(this, adapter, 2131099740));
            itemTouchHelper.AttachToRecyclerView(this.AttachmentsView);
        }

        /// <summary>
        /// Called through OnAttachmentSelected; adding the file to the view model's collection is
        /// what makes it appear as a row.
        /// </summary>
        private async Task HandleResult(AttachmentFileInfo attachment)
        {
            await this.ViewModel.AddAttachmentAsync(attachment);
        }

        private async void OnAttachmentSelected(AttachmentFileInfo attachment)
        {
            await this.HandleResult(attachment);
        }

        /// <summary>
        /// Returns early on a fresh start, while isTakingPhoto is set, on a missing or blank
        /// "attachments" string, or when deserialization gives null.
        /// </summary>
        private void RestoreAttachments(Bundle? savedInstanceState)
        {
            if (savedInstanceState == null)
            {
                return;
            }

            if (this.isTakingPhoto)
            {
                return;
            }

            string? attachmentString = savedInstanceState.GetString("attachments", string.Empty);
            if (string.IsNullOrWhiteSpace(attachmentString))
            {
                return;
            }

            ObservableCollection<UploadItem>? attachments = JsonConvert.DeserializeObject<ObservableCollection<UploadItem>>(attachmentString);
            if (attachments == null)
            {
                return;
            }

            // Only items whose Id is not already present are added. For example, if the view model
            // holds A and the bundle holds A and B, only B is appended.
            foreach (UploadItem attachment in attachments)
            {
                if (!this.ViewModel.Attachments.Any(a => a.Id == attachment.Id))
                {
                    this.ViewModel.Attachments.Add(attachment);
                }
            }
        }
    }
}
