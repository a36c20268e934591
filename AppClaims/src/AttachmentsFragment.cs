/*
 * Shows a claim's attached files in a list, starts file picking from the attach button and decides
 * whether the form step counts as valid. OnCreateView inflates the layout and looks up views.
 * OnActivityCreated then binds the view model's Attachments collection to a selectable adapter,
 * listens for collection changes and registers the fragment with the wizard host. A picked file
 * arrives through OnActivityResult and the attachment picker, reaches HandleAttachResult, and is
 * passed to the view model. An added item schedules a one-shot global layout listener that scrolls
 * the done section into view once the list has been laid out.
 */
using System;
using System.Collections.Specialized;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;

namespace App.Claims
{
    /// <summary>
    /// Implements IOnGlobalLayoutListener so it can pass itself to the recycler view's
    /// ViewTreeObserver, and IActivityResultHandler so picker results are routed back to it.
    /// </summary>
    public class AttachmentsFragment : FormStepFragment<ClaimAttachmentsViewModel>, ViewTreeObserver.IOnGlobalLayoutListener, IActivityResultHandler, IToolbarTitled
    {
        #region Variables

        private RecyclerView _attachmentsRecyclerView;
        /// <summary>
        /// Adapter over ViewModel.Attachments; its PendingCount is subtracted from the attachment
        /// count when the form is validated.
        /// </summary>
        private SelectableAdapter<UploadItem, CartItemViewHolder> _attachmentsCollection;
        private ScrollView _scrollView;
        private View _noAttachmentsView;
        private TextView _titleTextView;
        private TextView _instructionTextview;
        private View _needToKnowView;
        private View _activitySheetView;
        private View _doneButtonView;
        private BottomButtonBar _attachButton;
        private DynamicSizedWebView _uploadDescription;

        #endregion

        #region Constructors

        public AttachmentsFragment()
        {
        }

        public AttachmentsFragment(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        #endregion

        public string ToolbarTitle => GetString(Resource.String.blank_claim_capture_overview_toolbar_title);

        #region Fragment lifecycle

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            ScreenName = StringTable2.Text043;
            // With a null parent the root's layout params are not resolved against the container;
            // the fragment framework attaches the returned view itself.
            var view = inflater.Inflate(Resource.Layout.my_claims_blank_claim_capture_overview_view, null);
            _titleTextView = view?.FindViewById<TextView>(Resource.Id.titleText);

            _attachButton = view?.FindViewById<BottomButtonBar>(Resource.Id.attachBtn);
            _scrollView = view?.FindViewById<ScrollView>(Resource.Id.Scrollview);
            _noAttachmentsView = view?.FindViewById<View>(Resource.Id.noAttachmentsView);
            _attachmentsRecyclerView = view?.FindViewById<RecyclerView>(Resource.Id.recyclerView);
            _instructionTextview = view?.FindViewById<TextView>(Resource.Id.instructionsTextView);
            _needToKnowView = view?.FindViewById<View>(Resource.Id.needToKnowTile);
            _activitySheetView = view?.FindViewById<View>(Resource.Id.activitySheetTile);
            _doneButtonView = view?.FindViewById<View>(Resource.Id.doneSection);
            _uploadDescription = view?.FindViewById<DynamicSizedWebView>(Resource.Id.uploadDescriptionField);

            _attachmentsRecyclerView?.SetLayoutManager(new LinearLayoutManager(container.Context));
            // Falls back to the application context when the container has no context; the same
            // negative color is used by the swipe callback below.
            var color = new Color(ContextCompat.GetColor(container.Context ?? Android.App.Application.Context, Resource.Color.bravavel_negative_color));
            _attachmentsRecyclerView?.AddItemDecoration(new SectionBackgroundDecoration(color));
            return view;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            ViewModel.ClaimFlow = ActiveFlow;
            _attachButton.PrimaryClick = new ActionCommand(AttachButtonClicked, false);

            // Accessibility labels join a fixed string with descriptive text so screen readers
            // announce more than the tile caption.
            _noAttachmentsView.ContentDescription = GetString(Resource.String.mC_uploadClaim_add_file_txt) + " " + ViewModel.UploadFileDescription;
            _activitySheetView.ContentDescription = GetString(Resource.String.mC_blankClaimForm_fill_activity_sheet) + " " + GetString(Resource.String.mB_blankClaimForm_open_AS_title);

            _attachmentsCollection = BindingExtensions.BindRecyclerViewTemplate<UploadItem, CartItemViewHolder>(
                ViewModel.Attachments,
                BindAttachmentViewHolder,
                CreateAttachmentViewHolder,
                null
            );

            _attachmentsRecyclerView.SetAdapter(_attachmentsCollection);

            // Attaches swipe handling that works on the same adapter instance, so swipe actions
            // and bound rows share one data source.
            new ItemTouchHelper(new SwipeActionCallback<UploadItem, CartItemViewHolder>(Activity, _attachmentsCollection, Resource.Color.bravavel_negative_color)).AttachToRecyclerView(_attachmentsRecyclerView);

            // Unsubscribed in ReleaseAndroidReferences; otherwise the view model would keep
            // calling into this fragment after its views are gone.
            ViewModel.Attachments.CollectionChanged += AttachmentsCollectionChanged;

            // Covers items already present when the view is created; later additions go through
            // AttachmentsCollectionChanged. No code here hides these views again once shown.
            if (ViewModel.Attachments.Count >= 1)
            {
                _instructionTextview.Visibility = ViewStates.Visible;
                _needToKnowView.Visibility = ViewStates.Visible;
            }

            if (Activity is IWizardHost host)
            {
                host.RegisterStep(this);
            }
        }

        /// <summary>
        /// Only drops the references here; disposing views and unhooking handlers is done in
        /// ReleaseAndroidReferences.
        /// </summary>
        public override void OnDestroyView()
        {
            base.OnDestroyView();
            _scrollView = null;
            _instructionTextview = null;
            _attachmentsRecyclerView = null;
            _attachButton = null;
            _doneButtonView = null;
            _titleTextView = null;
            _needToKnowView = null;
            _attachmentsCollection = null;
            _noAttachmentsView = null;
            _uploadDescription = null;
            _activitySheetView = null;
        }

        /// <summary>
        /// OnGlobalLayout - scrolls down once the attachment list has been laid out
        /// </summary>
        public void OnGlobalLayout()
        {
            // A null scroll view means the views were already released, so there is nothing to
            // scroll.
            if (_scrollView == null)
            {
                return;
            }

            var observer = _attachmentsRecyclerView?.ViewTreeObserver;
            // Removing the listener first makes each added attachment produce one scroll, not one
            // per later layout pass.
            observer?.RemoveOnGlobalLayoutListener(this);
            SmoothScrollToBottom();
        }

        /// <summary>
        /// Handle the result
        /// </summary>
        /// <param name="requestCode">The request code</param>
        /// <param name="resultCode">The result code</param>
        /// <param name="data">The data.</param>
        public async void OnActivityResult(int requestCode, [GeneratedEnum] Android.App.Result resultCode, Intent data)
        {
            // The picker interprets the request and result codes and calls HandleAttachResult with
            // the chosen file.
            await AttachmentPicker.HandleActivityResultAsync(requestCode, resultCode, data, HandleAttachResult);
        }

        #endregion

        private async Task SubmitAttachmentAsync(AttachmentFileInfo attachment)
        {
            // A null attachment from the picker is ignored and nothing is added.
            if (attachment == null)
            {
                return;
            }

            await ViewModel.AddPickedFileAsync(attachment);
        }

        protected override void ReleaseAndroidReferences()
        {
            if (ViewModel?.Attachments != null)
            {
                // A new delegate over the same method and target compares equal, so this removes
                // the handler added in OnActivityCreated.
                ViewModel.Attachments.CollectionChanged -= new NotifyCollectionChangedEventHandler(AttachmentsCollectionChanged);
            }

            if (_attachButton != null)
            {
                _attachButton.Dispose();
                _attachButton = null;
            }

            if (_scrollView != null)
            {
                _scrollView.Dispose();
                _scrollView = null;
            }

            if (_attachmentsRecyclerView != null)
            {
                var observer = _attachmentsRecyclerView?.ViewTreeObserver;
                // Removes a layout listener that may still be pending when an add happened without
                // a following layout pass.
                observer?.RemoveOnGlobalLayoutListener(this);

                // The adapter is detached before the recycler view is disposed so the view no
                // longer references it.
                _attachmentsRecyclerView.SetAdapter(null);
                _attachmentsRecyclerView.Dispose();
                _attachmentsRecyclerView = null;
            }

            if (this._attachmentsCollection != null)
            {
                // Clearing DataSource before Dispose cuts the adapter's link to the view model's
                // collection.
                this._attachmentsCollection.DataSource = null;
                this._attachmentsCollection.Dispose();
                this._attachmentsCollection = null;
            }

            if (_uploadDescription != null)
            {
                _uploadDescription.Dispose();
            }

            _uploadDescription = null;

            if (_titleTextView != null)
            {
                _titleTextView.Dispose();
            }

            _titleTextView = null;

            if (_doneButtonView != null)
            {
                _doneButtonView.Dispose();
            }

            _doneButtonView = null;

            if (_noAttachmentsView != null)
            {
                _noAttachmentsView.Dispose();
            }

            _noAttachmentsView = null;

            if (_activitySheetView != null)
            {
                _activitySheetView.Dispose();
            }

            _activitySheetView = null;

            if (_instructionTextview != null)
            {
                _instructionTextview.Dispose();
            }

            _instructionTextview = null;

            if (_needToKnowView != null)
            {
                _needToKnowView.Dispose();
            }

            _needToKnowView = null;

            // The base release runs last, after this fragment's own views are disposed.
            base.ReleaseAndroidReferences();
        }

        protected override void AttachBindings()
        {
            // One-way display bindings: the upload description HTML goes into the web view, the
            // file description into the title text.
            RegisterBinding(BindingFactory.CreateBinding<string, string>(this, () => ViewModel.UploadDescription, () => _uploadDescription.HtmlContent, ListStyle.Third, null, null));
            RegisterBinding(BindingExtensions.BindPropertyPair<string, string>(this, () => ViewModel.UploadFileDescription, () => _titleTextView.Text, ListStyle.Third, null, null));
        }

        protected override void OnFieldValidated(string bindingSetKey, string propertyName, bool isValid, ref bool isFormValid)
        {
            // Only the default binding set, keyed by an empty string, is checked here; other sets
            // keep their own result.
            if (bindingSetKey != string.Empty)
            {
                return;
            }

            // Needs at least one attachment that is not pending: 3 items with 1 pending gives 2 >
            // 0, valid; 1 item with 1 pending gives 0, invalid. An already invalid form stays
            // invalid.
            isFormValid =
                isFormValid &&
                ViewModel.Attachments.Count - _attachmentsCollection.PendingCount > 0;

            // The message is looked up by the failing property's name; an empty name shows
            // nothing.
            if (!isFormValid && !string.IsNullOrEmpty(propertyName))
            {
                ViewModel.ShowMessage(propertyName);
            }
        }

        private CartItemViewHolder CreateAttachmentViewHolder(ViewGroup parent, int viewType)
        {
            // attachToRoot is false because the RecyclerView adds row views itself.
            return new CartItemViewHolder(LayoutInflater.Inflate(Resource.Layout.my_claims_attachment_view, parent, false));
        }

        private void BindAttachmentViewHolder(CartItemViewHolder holder, UploadItem item, int index)
        {
            var itemTitleView = holder.FindViewById<TextView>(Resource.Id.attachmentTitle);
            var itemSubtitleView = holder.FindViewById<TextView>(Resource.Id.attachmentFileInfo);
            var attachmentIcon = holder.FindViewById<ImageView>(Resource.Id.attachmentIcon);
            var relLayout = holder.FindViewById<RelativeLayout>(Resource.Id.attachmentDescriptionRelLayout);

            itemTitleView.Text = item.DisplayName;
            itemSubtitleView.Text = TextFormatter.FormatByteSize(item.FileSize);

            // The suffix test is case-sensitive, so "scan.pdf" gets the PDF icon but "scan.PDF"
            // gets the generic document icon.
            var imageResource = item.Path.EndsWith(".pdf") ? Resource.Drawable.file_pdf : Resource.Drawable.file_document;

            attachmentIcon.SetImageResource(imageResource);
            // The description block is hidden on every row.
            relLayout.Visibility = ViewStates.Gone;
        }

        private void AttachmentsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only additions schedule the scroll; removals and resets just refresh the instruction
            // views.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                var observer = _attachmentsRecyclerView?.ViewTreeObserver;
                observer?.AddOnGlobalLayoutListener(this);
            }

            if (ViewModel.Attachments.Count >= 1)
            {
                _instructionTextview.Visibility = ViewStates.Visible;
                _needToKnowView.Visibility = ViewStates.Visible;
            }
        }

        private void SmoothScrollToBottom()
        {
            var targetView = _doneButtonView;
            var visualBounds = new Rect();

            // GetLocalVisibleRect returns true when any part of the done section is already on
            // screen, and then no scroll happens.
            if (targetView.GetLocalVisibleRect(visualBounds))
            {
                return;
            }

            _scrollView.GetHitRect(visualBounds);
            var locations = new int[2];
            targetView.GetLocationInWindow(locations);
            // Scrolls to the done section's vertical window position; for example, a section at
            // window y 1800 scrolls the view to 1800.
            _scrollView.SmoothScrollTo(0, locations[1]);
        }

        private void AttachButtonClicked()
        {
            // The attach command takes no parameter; the file it picks comes back through
            // OnActivityResult.
            ViewModel.AttachCommand.Execute(null);
        }

        /// <summary>
        /// async void matches the callback signature the picker expects; the await lets the view
        /// model finish adding the file.
        /// </summary>
        private async void HandleAttachResult(AttachmentFileInfo attachment)
        {
            await SubmitAttachmentAsync(attachment);
        }
    }
}
