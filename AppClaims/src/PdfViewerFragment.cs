/*
 * Shows a PDF as horizontally paged pages: a page cache loads the view model's stream on a
 * background task, and an adapter built from that cache is attached to a ViewPager2 on the main
 * thread. Content reaches the fragment through a static field that the content constructor sets
 * and OnViewCreated hands to the view model. A binding on the view model's Stream calls
 * OnStreamChanged, which drops the old adapter and starts RenderPages, wrapping each load in a
 * wait screen. A back-navigation flag decides in OnDestroyView whether cached pages and the stream
 * are released, and ReleaseAndroidReferences cancels any pending load and disposes the views.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Graphics;
using AndroidX.Core.View;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager2.Widget;

namespace App.Claims
{
    public class PdfViewerFragment : BaseFragment<PdfViewModel>, IBackPressHandler
    {
        /// <summary>
        /// Holds the fragment through a weak reference, so the listener registered on the view does
        /// not keep the fragment alive. Insets are returned unchanged after the fragment turns them
        /// into padding.
        /// </summary>
        private class OnApplyWindowInsetsListener : Java.Lang.Object, IOnApplyWindowInsetsListener
        {
            private readonly WeakReference<PdfViewerFragment> reference;

            public OnApplyWindowInsetsListener(PdfViewerFragment value) =>
                reference = new WeakReference<PdfViewerFragment>(value);

            /// <summary>
            /// Used when the runtime wraps an existing Java instance; reference stays null here, so
            /// OnApplyWindowInsets then only returns the insets.
            /// </summary>
            public OnApplyWindowInsetsListener(nint handle, JniHandleOwnership transfer) : base(handle, transfer)
            {
            }

            public WindowInsetsCompat OnApplyWindowInsets(View v, WindowInsetsCompat insets)
            {
                if (reference is not null && reference.TryGetTarget(out var fragment))
                {
                    fragment.OnApplyWindowInsets(insets);
                }

                return insets;
            }
        }

        /// <summary>
        /// Static, so it is shared by every instance and outlives any single fragment; the content
        /// constructor replaces it after disposing the previous stream.
        /// </summary>
        private static ContentSource contentForFragment;

        private readonly Lazy<IMainThreadDispatcher> _dispatcher;
        private readonly Lazy<IUserFeedbackService> _waitClient;
        private readonly PdfPageCache _pdfFileViewer;
        private readonly OnApplyWindowInsetsListener _compatApplyListener;

        /// <summary>
        /// Replaced on every RenderPages call; cancelling it stops Task.Run only if the load has
        /// not started, since PrepareDataForPager never reads the token.
        /// </summary>
        private CancellationTokenSource _cancelStream;

        private ViewPager2 _recyclerView;
        private DividerItemDecoration _dividerItemDecoration;
        private MarginPageTransformer _marginPageTransformer;
        private RecyclerView.Adapter _pdfAdapter;
        private ImageButton _backButton;
        private ImageButton _sharePdfButton;
        private TextView _title;

        private bool disposed;
        private bool isBackPressed;

        public PdfViewerFragment()
        {
            this._dispatcher = new Lazy<IMainThreadDispatcher>(() => Autofac.ResolutionExtensions.Resolve<IMainThreadDispatcher>(ContainerBootstrap.Container));

            this._waitClient = new Lazy<IUserFeedbackService>(() => Autofac.ResolutionExtensions.Resolve<IUserFeedbackService>(ContainerBootstrap.Container));

            this._pdfFileViewer = new PdfPageCache();

            _compatApplyListener = new OnApplyWindowInsetsListener(this);
        }

        public PdfViewerFragment(ContentSource content)
        {
            this._dispatcher = new Lazy<IMainThreadDispatcher>(() => Autofac.ResolutionExtensions.Resolve<IMainThreadDispatcher>(ContainerBootstrap.Container));

            this._waitClient = new Lazy<IUserFeedbackService>(() => Autofac.ResolutionExtensions.Resolve<IUserFeedbackService>(ContainerBootstrap.Container));

            this._pdfFileViewer = new PdfPageCache();

            // The stream of the content being replaced is disposed first, so it is not left open
            // once the static field points elsewhere.
            var previousStream = contentForFragment.Content;
            if (previousStream is not null)
            {
                previousStream.Dispose();
            }

            contentForFragment = content;
            _compatApplyListener = new OnApplyWindowInsetsListener(this);
        }

        /// <summary>
        /// Leaves the static content untouched, so an instance created this way shows whatever
        /// content was last stored.
        /// </summary>
        public PdfViewerFragment(nint handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
            this._dispatcher = new Lazy<IMainThreadDispatcher>(() => Autofac.ResolutionExtensions.Resolve<IMainThreadDispatcher>(ContainerBootstrap.Container));
            this._waitClient = new Lazy<IUserFeedbackService>(() => Autofac.ResolutionExtensions.Resolve<IUserFeedbackService>(ContainerBootstrap.Container));
            this._pdfFileViewer = new PdfPageCache();
            _compatApplyListener = new OnApplyWindowInsetsListener(this);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_pdf_viewer, container, false);

            this._recyclerView = view?.FindViewById<ViewPager2>(Resource.Id.recyclerViewPdf);
            this._backButton = view?.FindViewById<ImageButton>(Resource.Id.buttonBack);
            this._sharePdfButton = view?.FindViewById<ImageButton>(Resource.Id.buttonShareFile);
            this._title = view?.FindViewById<TextView>(Resource.Id.textTitle);

            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Registers the weakly held listener so system bar insets become top and bottom
            // padding; OnDestroyView removes it again.
            ViewCompat.SetOnApplyWindowInsetsListener(View, _compatApplyListener);

            // Passes the stored content to the view model, whose Title and Stream are shown
            // through the bindings in AttachBindings.
            this.ViewModel.ApplyNavigationArgs(contentForFragment);

            if (this._pdfFileViewer == null)
            {
                return;
            }

            this._dividerItemDecoration = new DividerItemDecoration(this.Context, DividerItemDecoration.Horizontal);
            this._recyclerView.AddItemDecoration(this._dividerItemDecoration);

            // Gap between pages in pixels from pdf_margin, falling back to 0 when the context or
            // its resources are null.
            this._marginPageTransformer = new MarginPageTransformer(
                this.Context?.Resources?.GetDimensionPixelSize(Resource.Dimension.pdf_margin) ?? 0);
            this._recyclerView.SetPageTransformer(this._marginPageTransformer);
        }

        public override void OnResume()
        {
            base.OnResume();

            // Handlers are added on resume and removed in OnPause, so a fragment resumed several
            // times still has each handler attached once.
            this._backButton.Click += this.BackButtonClicked;
            this._sharePdfButton.Click += this.ShareButtonClicked;
        }

        public override void OnPause()
        {
            this._backButton.Click -= this.BackButtonClicked;
            this._sharePdfButton.Click -= this.ShareButtonClicked;

            base.OnPause();
        }

        public override void OnDestroyView()
        {
            // After back navigation the cache and stream are kept; any other exit clears the
            // cached pages and, unless the activity is being recreated for a configuration change
            // (the recreated fragment reads the same static content), disposes the file stream.
            if (!isBackPressed)
            {
                this._pdfFileViewer?.ClearCache();
                if (Activity?.IsChangingConfigurations != true)
                {
                    contentForFragment.Content?.Dispose();
                }
            }

            ViewCompat.SetOnApplyWindowInsetsListener(View, null);

            base.OnDestroyView();
        }

        public void BackPressed()
        {
            // Set before popping, so OnDestroyView keeps the cached pages and the stream for back
            // navigation.
            this.isBackPressed = true;
            var fragmentActivity = Activity;

            if (fragmentActivity is null)
            {
                return;
            }

            var fragmentManager = fragmentActivity.SupportFragmentManager;

            if (fragmentManager is null)
            {
                return;
            }

            fragmentManager.PopBackStack();
        }

        protected override void AttachBindings()
        {
            base.AttachBindings();

            this.RegisterBinding(
                BindingExtensions.BindPropertyPair(
                    this,
                    () => this.ViewModel.Title,
                    () => this._title.Text,
                    ListStyle.Third,
                    null,
                    null));

            // Every change of Stream runs OnStreamChanged, which replaces the pager's adapter and
            // starts a new load.
            this.RegisterBinding(
                BindingFactory.CreateBinding(
                    this,
                    () => this.ViewModel.Stream,
                    ListStyle.First,
                    null,
                    null).WhenSourceChanges(this.OnStreamChanged));
        }

        protected override void ReleaseAndroidReferences()
        {
            base.ReleaseAndroidReferences();

            // The flag guards only the listener's disposal, so it is disposed at most once if this
            // runs again; the other fields are null-checked one by one instead.
            if (!this.disposed)
            {
                this.disposed = true;
                this._compatApplyListener?.Dispose();
            }

            this._cancelStream?.Cancel();

            // Decoration, adapter and transformer are detached before the pager is disposed, so it
            // holds no references to the objects disposed below.
            if (this._recyclerView != null)
            {
                this._recyclerView.RemoveItemDecoration(this._dividerItemDecoration);
                this._recyclerView.Adapter = null;
                this._recyclerView.SetPageTransformer(null);
                this._recyclerView.Dispose();
                this._recyclerView = null;
            }

            this._pdfAdapter?.Dispose();
            this._pdfAdapter = null;
            this._marginPageTransformer?.Dispose();
            this._marginPageTransformer = null;
            this._dividerItemDecoration?.Dispose();
            this._dividerItemDecoration = null;

            this._backButton?.Dispose();
            this._backButton = null;

            this._sharePdfButton?.Dispose();
            this._sharePdfButton = null;

            this._title?.Dispose();
            this._title = null;
        }

        private void RenderPages(Stream stream)
        {
            this._cancelStream?.Cancel();

            // Stream.Null means no content: any pending load is cancelled above, and no wait
            // screen or new load is started.
            if (stream == Stream.Null)
            {
                return;
            }

            this._cancelStream = new CancellationTokenSource();

            try
            {
                // The show request is posted before the load is queued, so the dismiss posted
                // later by either path below lands after it on the main thread.
                this._dispatcher.Value.BeginInvokeOnMainThread(this.ShowWaitScreen);

                var token = this._cancelStream.Token;
                token.ThrowIfCancellationRequested();

                _ = Task.Run(this.PrepareDataForPager, this._cancelStream.Token) // run only when cancellation is not requested
                    .ContinueWith(_ => this._dispatcher.Value.BeginInvokeOnMainThread(this.DismissWaitScreen));
            }
            catch (System.OperationCanceledException)
            {
                // A load cancelled before it starts posts its dismiss here, after the matching show
                // request; a started load posts its dismiss when it completes.
                this._dispatcher.Value.BeginInvokeOnMainThread(this.DismissWaitScreen);
                return;
            }
        }

        /// <summary>
        /// Sets the same flag as BackPressed, but leaves through ExitActivity, which pops
        /// synchronously.
        /// </summary>
        private void BackButtonClicked(object sender, EventArgs e)
        {
            this.isBackPressed = true;
            this.ExitActivity();
        }

        private void ExitActivity()
        {
            var fragmentActivity = Activity;

            if (fragmentActivity is null)
            {
                return;
            }

            // PopBackStackImmediate runs the pop synchronously, unlike PopBackStack in
            // BackPressed; this path is also posted when the document fails to load.
            fragmentActivity.SupportFragmentManager.PopBackStackImmediate();
        }

        private void ShareButtonClicked(object sender, EventArgs e)
        {
            this.ViewModel.SharePdfCommand.Execute(null);
        }

        private void OnApplyWindowInsets(WindowInsetsCompat insets)
        {
            // Ignoring visibility keeps the padding the same when the system bars are hidden; left
            // and right padding are always set to 0.
            Insets iInsets = insets.GetInsetsIgnoringVisibility(WindowInsetsCompat.Type.SystemBars());

            View?.SetPadding(0, iInsets.Top, 0, iInsets.Bottom);
        }

        private void OnStreamChanged()
        {
            // The adapter is detached before it is disposed, so the pager never keeps a disposed
            // adapter.
            if (this._recyclerView is not null)
            {
                this._recyclerView.Adapter = null;
            }

            this._pdfAdapter?.Dispose();

            this.RenderPages(this.ViewModel.Stream);
        }

        private async void ShowWaitScreen()
        {
            await this._waitClient.Value.ShowWaitAsync();
        }

        /// <summary>
        /// Runs on a thread-pool thread through Task.Run; the adapter is created here but attached
        /// to the pager only on the main thread. If loading fails, the view model reports an
        /// unknown file type and the fragment pops itself.
        /// </summary>
        private async Task PrepareDataForPager()
        {
            if (await this._pdfFileViewer.LoadDocumentAsync(this.ViewModel.Stream))
            {
                this._pdfAdapter = new ItemListAdapter(this._pdfFileViewer);

                this._dispatcher.Value.BeginInvokeOnMainThread(this.AttachPdfAdapter);
            }
            else
            {
                this.ViewModel.ReportUnknownFileType();
                this._dispatcher.Value.BeginInvokeOnMainThread(this.ExitActivity);
            }
        }

        private void AttachPdfAdapter()
        {
            // The pager may already have been released by ReleaseAndroidReferences before this
            // posted call runs, in which case the adapter is not attached.
            if (this._recyclerView != null)
            {
                this._recyclerView.Adapter = this._pdfAdapter;
            }
        }

        /// <summary>
        /// Posted to the main thread either by the continuation of a started load or by the
        /// cancelled path in RenderPages.
        /// </summary>
        private async void DismissWaitScreen()
        {
            await this._waitClient.Value.DismissWaitAsync();
        }
    }
}
