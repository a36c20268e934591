/*
 * Runs an Android screen that lists a claim's attachments and edits the upload descriptions.
 * OnCreateView inflates the layout, caches its child views in fields and gives the list a layout
 * manager and divider. OnActivityCreated then binds the view model's Attachments collection to a
 * recycler adapter with an ItemTouchHelper swipe callback, links the attach button to the view
 * model's AttachCommand and subscribes to collection changes. After an item is added, a one-time
 * global-layout listener scrolls the description container into view once layout has finished.
 * Activity results go to AttachmentUploader, which hands files back through
 * AddDocumentAttachments, and teardown clears or disposes the cached views, the adapter and the
 * subscription.
 */
using System.Collections.Specialized;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Color = Android.Graphics.Color;

namespace App.Claims
{
    /// <inheritdoc cref="AttachmentsFragment" />
    public class AttachmentsFragment : ViewModelFragment3<AttachmentsViewModel2>,
        ViewTreeObserver.IOnGlobalLayoutListener, IActivityResultHandler, IToolbarTitleProvider
    {
        #region Variables
        private RecyclerView recyclerView;
        /// <summary>
        /// Built in OnActivityCreated over ViewModel.Attachments; its PendingCount also feeds the
        /// dirty check in OnFieldValidated.
        /// </summary>
        private RecyclerItemList<AttachmentItem, ItemViewHolder> adapter;
        private ActionButtonView attachButton;
        private ScrollView scrollView;
        /// <summary>
        /// The view that ScrollViewToView brings on screen after an attachment is added.
        /// </summary>
        private View descriptionContainer;
        private TextView descriptionEditText;
        private TextView emailText;
        private View descriptionHint;
        private View addDescriptionText;
        private View attachmentButtonHint;
        private DynamicSizedWebView descriptionWebView;
        #endregion

        public AttachmentsFragment()
        {
        }

        public AttachmentsFragment(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        #region Properties
        /// <summary>
        /// Read by ClaimActivity.UpdateToolbarTitle, which OnActivityCreated calls with this
        /// fragment.
        /// </summary>
        public string ToolbarTitle => this.GetString(2131951928);
        /// <inheritdoc />
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            ScreenName = StringTable.Text043;
            View view = inflater.Inflate(2131558444, null);
            // Each lookup is guarded, so a null inflation leaves every field null instead of
            // throwing.
            this.attachButton = (view != null) ? view.FindViewById<ActionButtonView>(2131362024) : null;
            this.descriptionEditText = (view != null) ? view.FindViewById<TextView>(2131362030) : null;
            this.scrollView = (view != null) ? view.FindViewById<ScrollView>(2131363650) : null;
            this.descriptionContainer = (view != null) ? view.FindViewById<View>(2131362675) : null;
            this.recyclerView = (view != null) ? view.FindViewById<RecyclerView>(2131362038) : null;
            this.emailText = (view != null) ? view.FindViewById<TextView>(2131362040) : null;
            this.descriptionHint = (view != null) ? view.FindViewById<View>(2131362039) : null;
            this.addDescriptionText = (view != null) ? view.FindViewById<View>(2131362031) : null;
            this.attachmentButtonHint = (view != null) ? view.FindViewById<View>(2131362034) : null;
            this.descriptionWebView = (view != null) ? view.FindViewById<DynamicSizedWebView>(2131362029) : null;
            var reviewRv = this.recyclerView;
            // Without the list there is nothing more to configure, so the view is returned as it
            // is.
            if (reviewRv == null)
            {
                return view;
            }

            reviewRv.SetLayoutManager(new LinearLayoutManager(view.Context));
            Context context = view.Context;
            // Falls back to the application context so the divider color can still be resolved.
            if (context == null)
            {
                context = Application.Context;
            }

            Color dividerColor = new Color(ContextCompat.GetColor(context, 2131099740));

            RecyclerView attachmentsList = this.recyclerView;
            attachmentsList?.AddItemDecoration(new ColorDividerDecoration(dividerColor));
            return view;
        }
        #endregion

        #region Overrides
        /// <inheritdoc />
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            ViewModel.ClaimFlow = ParentClaimFlow;
            attachButton.ClickCommand = new ActionCommand(OnAttachClicked, false);
            // The accessibility text joins a label, a separator from ResourceStrings and the
            // current file description. It is computed once here, so it holds the description as
            // it stood at this point.
            this.addDescriptionText.ContentDescription = GetString(2131951800) + ResourceStrings.GetString(25004) + ViewModel.UploadFileDescription;
            this.attachmentButtonHint.ContentDescription = GetString(2131951802) + ResourceStrings.GetString(25004) + GetString(2131951804);
            // The adapter reads straight from ViewModel.Attachments; OnCreateViewHolder and
            // BindViewHolder build and fill each row.
            adapter = BindingFactory.CreateRecyclerAdapter<AttachmentItem, ItemViewHolder>(ViewModel.Attachments, BindViewHolder, OnCreateViewHolder, null);
            recyclerView.SetAdapter(adapter);
            // The swipe callback gets the same adapter and the same color resource that the
            // divider uses.
            var touchHelper =
                new ItemTouchHelper(
                    new SwipeDeleteCallback<AttachmentItem, ItemViewHolder>(
                        (Context)Activity,
                        adapter,
                        2131099740));
            touchHelper.AttachToRecyclerView(recyclerView);
            // This subscription is removed in ReleaseAndroidReferences, not in OnDestroyView.
            ViewModel.Attachments.CollectionChanged += HandleCollectionChanged;
            // CollectionChanged only reports later changes, so attachments already present must
            // reveal these views here. Nothing in this class hides them again.
            if (ViewModel.Attachments.Count >= 1)
            {
                this.emailText.Visibility = ViewStates.Visible;
                this.descriptionHint.Visibility = ViewStates.Visible;
            }

            (Activity as ClaimActivity)?.UpdateToolbarTitle(this);
        }

        /// <inheritdoc />
        public override void OnDestroyView()
        {
            // Only drops the references; the Dispose calls are in ReleaseAndroidReferences, which
            // skips any field that is already null.
            base.OnDestroyView();
            scrollView = null;
            recyclerView = null;
            adapter = null;
            attachButton = null;
            descriptionWebView = null;
            descriptionEditText = null;
            descriptionContainer = null;
            addDescriptionText = null;
            attachmentButtonHint = null;
            emailText = null;
            descriptionHint = null;
        }

        /// <inheritdoc />
        public void OnGlobalLayout()
        {
            // A null scrollView means the views are already released, so there is nothing to
            // scroll.
            if (scrollView == null)
            {
                return;
            }

            ViewTreeObserver observer = recyclerView.ViewTreeObserver;
            // The listener removes itself, so each Add produces a single scroll after the next
            // layout pass.
            observer?.RemoveOnGlobalLayoutListener(this);

            ScrollViewToView();
        }

        /// <inheritdoc />
        public async void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // AddDocumentAttachments is passed as the callback that receives files resolved from
            // the result.
            await AttachmentUploader.HandleActivityResultAsync(requestCode, resultCode, data, AddDocumentAttachments);
        }

        /// <inheritdoc />
        protected override void ReleaseAndroidReferences()
        {
            // Unsubscribes first, so a late collection change cannot reach views that are disposed
            // below.
            if (ViewModel?.Attachments != null)
            {
                ViewModel.Attachments.CollectionChanged -= HandleCollectionChanged;
            }

            if (attachButton != null)
            {
                attachButton.Dispose();
                attachButton = null;
            }

            if (scrollView != null)
            {
                scrollView.Dispose();
                scrollView = null;
            }

            if (recyclerView != null)
            {
                // An Add may have registered the layout listener without a layout pass following
                // it, so it is removed here.
                var vto = recyclerView.ViewTreeObserver;
                vto?.RemoveOnGlobalLayoutListener(this);

                // The adapter is detached from the list before either of them is disposed.
                recyclerView.SetAdapter(null);
                recyclerView.Dispose();
                recyclerView = null;
            }

            if (adapter != null)
            {
                // Clearing DataSource stops the adapter from referring to the view model's
                // collection.
                adapter.DataSource = null;
                adapter.Dispose();
                adapter = null;
            }

            descriptionWebView?.Dispose();
            descriptionWebView = null;

            descriptionEditText?.Dispose();
            descriptionEditText = null;

            descriptionContainer?.Dispose();
            descriptionContainer = null;

            addDescriptionText?.Dispose();
            addDescriptionText = null;

            attachmentButtonHint?.Dispose();
            attachmentButtonHint = null;

            emailText?.Dispose();
            emailText = null;

            descriptionHint?.Dispose();
            descriptionHint = null;

            // The base release runs last, after this class has released its own references.
            base.ReleaseAndroidReferences();
        }

        /// <inheritdoc />
        protected override void AttachBindings()
        {
            // Two-way bindings: UploadDescription syncs with the web view's HTML and
            // UploadFileDescription syncs with the text field.
            AddBinding(BindingFactory2.CreateBinding<string, string>(this, () => ViewModel.UploadDescription, () => descriptionWebView.HtmlContent, BindingMode.TwoWay, null, null));
            AddBinding(BindingFactory.CreateBinding<string, string>(this, () => ViewModel.UploadFileDescription, () => descriptionEditText.Text, BindingMode.TwoWay, null, null));
        }

        /// <inheritdoc/>
        protected override void OnFieldValidated(string propertyName, string value, bool forceValidate, ref bool isDirty)
        {
            // Only the property whose name matches this resource string is handled; every other
            // field passes through unchanged.
            if (propertyName == ResourceStrings.GetString(25325))
            {
                // isDirty stays true only if it was already true and at least one attachment is
                // not pending. For example, 3 attachments with 1 pending gives 2 > 0 and stays
                // dirty, while 2 attachments with 2 pending gives 0 and clears it.
                isDirty = isDirty
                && ViewModel.Attachments.Count - adapter.PendingCount > 0;
                if (isDirty)
                {
                    return;
                }

                if (!string.IsNullOrEmpty(value))
                {
                    // The error is shown on the thread pool without awaiting, so validation
                    // returns at once.
                    Task.Run(() => ViewModel.ShowClaimErrorAsync(value)).ConfigureAwait(false);
                }
            }
        }
        #endregion

        #region Methods
        private ItemViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Inflating with the parent but attachToRoot false takes layout params from the list
            // and leaves adding the view to the RecyclerView.
            ItemViewHolder viewHolder = new ItemViewHolder(this.LayoutInflater.Inflate(2131558443, parent, false));

            return viewHolder;
        }

        private void BindViewHolder(ItemViewHolder viewHolder, AttachmentItem model, int position)
        {
            TextView nameText = viewHolder.FindView<TextView>(2131362798);
            TextView sizeText = viewHolder.FindView<TextView>(2131363786);
            ImageView fileIcon = viewHolder.FindView<ImageView>(2131364000);
            RelativeLayout remove = viewHolder.FindView<RelativeLayout>(2131363485);

            nameText.Text = model.DisplayName;
            sizeText.Text = PhoneFormatter.FormatBytes(model.FileSize);

            // The icon depends only on whether the path ends with this resource suffix; any other
            // path gets the second icon.
            int iconResource = model.Path.EndsWith(ResourceStrings.GetString(25365)) ? 2131231165 : 2131231133;
            fileIcon.SetImageResource(iconResource);
            // The remove control is hidden on every row.
            remove.Visibility = ViewStates.Gone;
        }

        private void HandleCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only additions schedule a scroll, and the scroll waits for the next layout pass so
            // the new row is measured first.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                var vto = recyclerView.ViewTreeObserver;
                vto?.AddOnGlobalLayoutListener(this);
            }

            // The same reveal rule as in OnActivityCreated, applied after each change.
            if (ViewModel.Attachments.Count >= 1)
            {
                this.emailText.Visibility = ViewStates.Visible;
                this.descriptionHint.Visibility = ViewStates.Visible;
            }
        }

        private void ScrollViewToView()
        {
            View viewReviewDescriptionField = this.descriptionContainer;

            // GetLocationInWindow fills this array as [x, y].
            int[] coordinatesOfDescriptionReview = new[] {
                0,
                0
            };

            Rect scrollBounds = new Rect();
            // scrollBounds begins as the scroll view's hit rectangle, then GetLocalVisibleRect
            // overwrites it.
            scrollView.GetHitRect(scrollBounds);

            // GetLocalVisibleRect returns false when no part of the container is visible. The
            // scroll target is then the container's window Y; a top at window y=1450 scrolls to
            // offset 1450.
            if (!viewReviewDescriptionField.GetLocalVisibleRect(scrollBounds))
            {
                viewReviewDescriptionField.GetLocationInWindow(coordinatesOfDescriptionReview);
                scrollView.SmoothScrollTo(0, coordinatesOfDescriptionReview[1]);
            }
        }

        private void OnAttachClicked()
        {
            // The command is executed with a null parameter.
            ViewModel.AttachCommand.Execute(null);
        }

        private async Task AddAttachmentAsync(AttachmentFile file)
        {
            // A null file is ignored, so the view model is never asked to add it.
            if (file != null)
            {
                await ViewModel.AddAttachmentAsync(file);
            }
        }

        /// <summary>
        /// This async void wrapper lets the Task-returning method fit the uploader's void callback.
        /// </summary>
        private async void AddDocumentAttachments(AttachmentFile file)
        {
            await AddAttachmentAsync(file);
        }
        #endregion
    }
}
