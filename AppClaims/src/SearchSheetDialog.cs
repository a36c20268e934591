/*
 * Shows a full-screen Material bottom sheet that lists pharmacy item search results and reports
 * its outcome through a TaskCompletionSource that it shares with the results adapter. OnCreate
 * inflates the layout and wires up the list, the divider decoration, the close button and the
 * window-insets listener. It also registers the dialog as its own show listener, so that OnShow
 * can then size the sheet to the screen and lock it expanded. Cancelling the dialog completes the
 * source with false. OnStart subscribes the close button, and OnStop detaches and disposes the
 * list, adapter, decoration, button and insets listener.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.Graphics;
using AndroidX.Core.View;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.BottomSheet;


namespace App.Claims
{
    public class SearchSheetDialog : BottomSheetDialog, IDialogInterfaceOnShowListener
    {
        /// <summary>
        /// Set to false on cancel. The same instance is passed to SearchResultsAdapter, so whoever
        /// awaits it receives whichever result is set first.
        /// </summary>
        private readonly TaskCompletionSource<bool> _taskCompletionSource;
        /// <summary>
        /// Registered on the window's decor view in OnCreate and disposed in OnStop. It reaches
        /// back to this dialog only through a weak reference.
        /// </summary>
        private readonly WeakInsetsListener _onApplyWindowInsetsListener;
        private RecyclerView _memberSearchResultsRecyclerView;
        private PharmacyItemSearchViewModel _viewModel;
        private SearchResultsAdapter _memberSearchAdapter;
        private DividerItemDecoration2 _spacingItemDecorator;
        private ImageButton _closeButton;

        private PharmacyItemSearchViewModel ViewModel
        {
            get
            {
                // Returns the view model given to the constructor. When none was given, as after
                // the Java-handle constructor, it is resolved from the lifetime scope and cached.
                // It stays null if the resolved object or its AddEditTreatmentDetailsViewModel is
                // null, and resolution is then tried again on the next access.
                return this._viewModel
                    ??= ViewModelLocator.Instance.Resolve<ClaimTreatmentsViewModel4>(LifetimeScopeHolder.LifetimeScope)?.AddEditTreatmentDetailsViewModel;
            }
        }

        /// <summary>
        /// Looked up on every access rather than stored. It is null before SetContentView runs or
        /// if the layout lacks the id.
        /// </summary>
        private View SheetView => this.FindViewById<View>(Resource.Id.member_search_dialog_view);

        public SearchSheetDialog(
            PharmacyItemSearchViewModel viewModel,
            TaskCompletionSource<bool> taskCompletionSource,
            Context context)
            : base(context)
        {
            this._viewModel = viewModel;
            this._taskCompletionSource = taskCompletionSource;
            this._onApplyWindowInsetsListener = new WeakInsetsListener(this);
        }

        public SearchSheetDialog(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            // Only the insets listener is created here. The view model is left for the ViewModel
            // property to resolve.
            this._onApplyWindowInsetsListener = new WeakInsetsListener(this);
        }

        public void OnShow(IDialogInterface dialog)
        {
            // If the display metrics are unavailable, both sizes fall back to 0.
            var displayMetrics = this.Context.Resources?.DisplayMetrics;
            int screenHeight = displayMetrics?.HeightPixels ?? default;
            int screenWidth = displayMetrics?.WidthPixels ?? default;

            if (this.SheetView is null)
            {
                return;
            }

            // Replaces the sheet's default background with a solid color taken from a color
            // resource.
            this.SheetView.Background = new ColorDrawable(new Color(this.Context.GetColor(Resource.Color.greenlake_50_opacity)));

            if (this.SheetView.LayoutParameters is not null)
            {
                this.SheetView.LayoutParameters.Height = screenHeight;
                this.SheetView.LayoutParameters.Width = screenWidth;
            }

            BottomSheetBehavior bottomSheetBehavior = BottomSheetBehavior.From(this.SheetView);

            if (bottomSheetBehavior is null)
            {
                return;
            }

            // A peek height equal to the screen height makes the sheet open fully expanded. With
            // SkipCollapsed on and Hideable off, it cannot settle into a collapsed state or be
            // dragged away to hidden.
            bottomSheetBehavior.SetPeekHeight(screenHeight, animate: false);
            bottomSheetBehavior.SkipCollapsed = true;
            bottomSheetBehavior.Hideable = false;

            // Lets the window resize when the soft keyboard appears. Together with the insets
            // listener, this keeps the sheet content above the keyboard.
            this.Window?.SetSoftInputMode(SoftInput.AdjustResize);
        }

        public override void Cancel()
        {
            // TrySetResult returns false instead of throwing when the shared source is already
            // complete, so cancelling after a result was set keeps that earlier result.
            this._taskCompletionSource.TrySetResult(false);
            base.Cancel();
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The content view must be set before the FindViewById calls below and before
            // SheetView can resolve.
            this.SetContentView(Resource.Layout.dialog_member_search);
            this._memberSearchResultsRecyclerView = this.FindViewById<RecyclerView>(Resource.Id.member_search_results_recycler_view);
            this._memberSearchAdapter = new SearchResultsAdapter(this.ViewModel, this._taskCompletionSource);
            this._memberSearchResultsRecyclerView?.SetLayoutManager(new LinearLayoutManager(this.Context));

            this._spacingItemDecorator = new DividerItemDecoration2(this.Context);
            this._memberSearchResultsRecyclerView?.AddItemDecoration(this._spacingItemDecorator);
            this._memberSearchResultsRecyclerView?.SetAdapter(this._memberSearchAdapter);

            this._closeButton = this.FindViewById<ImageButton>(Resource.Id.close);
            // Makes OnShow run once the dialog is displayed, when the sheet view exists and can be
            // resized.
            this.SetOnShowListener(this);

            if (this.Window?.DecorView is not null)
            {
               ViewCompat.SetOnApplyWindowInsetsListener(this.Window.DecorView, this._onApplyWindowInsetsListener);
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Subscribed here and removed in OnStop, so each start and stop pair adds and then
            // removes one handler.
            this._closeButton.Click += this.CloseButtonOnClick;
        }

        protected override void OnStop()
        {
            // The adapter and decoration are detached from the list before their wrappers are
            // disposed, so the RecyclerView holds no reference to disposed objects.
            this._memberSearchResultsRecyclerView?.SetAdapter(null);
            this._memberSearchResultsRecyclerView?.RemoveItemDecoration(this._spacingItemDecorator);
            this._memberSearchResultsRecyclerView?.Dispose();
            this._memberSearchResultsRecyclerView = null;
            this._memberSearchAdapter?.Dispose();
            this._memberSearchAdapter = null;
            this._spacingItemDecorator?.Dispose();
            this._spacingItemDecorator = null;

            if (this._closeButton is not null)
            {
                // The handler is removed before the button wrapper is disposed.
                this._closeButton.Click -= this.CloseButtonOnClick;
                this._closeButton.Dispose();
                this._closeButton = null;
            }

            this.SetOnShowListener(null);
            base.OnStop();
            this._onApplyWindowInsetsListener.Dispose();
        }

        private void CloseButtonOnClick(object sender, EventArgs eventArgs)
        {
            this.Cancel();
        }

        private void OnApplyWindowInsets(WindowInsetsCompat windowInsetsCompat)
        {
            // Only the IME (soft keyboard) inset is read, and its bottom value becomes the sheet's
            // bottom padding. For example, a 900-pixel keyboard pads the sheet by 900 pixels, and
            // a hidden keyboard resets the padding to 0.
            var navBars = windowInsetsCompat.GetInsets(WindowInsetsCompat.Type.Ime());
            this.SheetView?.SetPadding(0, 0, 0, navBars.Bottom);
        }

        /// <summary>
        /// Holds the dialog only weakly, so registering this listener on the decor view does not
        /// keep the dialog alive. Once the dialog has been collected, insets pass through
        /// untouched.
        /// </summary>
        private sealed class WeakInsetsListener : Java.Lang.Object, IOnApplyWindowInsetsListener
        {
            private readonly WeakReference<SearchSheetDialog> _memberSearchDialogWeakReference;

            public WeakInsetsListener(SearchSheetDialog memberSearchDialog)
            {
                this._memberSearchDialogWeakReference = new(memberSearchDialog);
            }

            public WeakInsetsListener(IntPtr javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            public WindowInsetsCompat OnApplyWindowInsets(View v, WindowInsetsCompat insets)
            {
                if (this._memberSearchDialogWeakReference.TryGetTarget(out SearchSheetDialog self))
                {
                    self.OnApplyWindowInsets(insets);
                }

                // The insets are returned unconsumed so that other views still receive them.
                return insets;
            }
        }

        /// <summary>
        /// Draws a divider drawable below list rows, spanning from the list's left padding to its
        /// width minus its right padding.
        /// </summary>
        private class DividerItemDecoration2 : RecyclerView.ItemDecoration
        {
            private readonly Drawable _divider;

            public DividerItemDecoration2(Context context)
            {
                this._divider = context.GetDrawable(Resource.Drawable.divider_search);
            }

            public DividerItemDecoration2(IntPtr javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            public override void OnDrawOver(Canvas c, RecyclerView parent, RecyclerView.State state)
            {
                var dividerLeft = parent.PaddingLeft;
                var dividerRight = parent.Width - parent.PaddingRight;

                var childCount = parent.ChildCount;

                // Starts at 1 and stops before the last attached child, so the first and last
                // attached rows get no divider. With 5 attached children, dividers are drawn under
                // children 1, 2 and 3; with 2 or fewer, none are drawn.
                for (var i = 1; i < childCount - 1; i++)
                {
                    var child = parent.GetChildAt(i);

                    var layoutParams = (RecyclerView.LayoutParams)child.LayoutParameters;

                    // The divider starts at the child's bottom edge plus its bottom margin and is
                    // as tall as the drawable's intrinsic height.
                    var dividerTop = child.Bottom + layoutParams.BottomMargin;
                    var dividerBottom = dividerTop + this._divider.IntrinsicHeight;

                    this._divider.SetBounds(dividerLeft, dividerTop, dividerRight, dividerBottom);
                    this._divider.Draw(c);
                }
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    // The drawable is released only on explicit disposal, not on the finalizer
                    // path.
                    this._divider?.Dispose();
                }

                base.Dispose(disposing);
            }
        }
    }
}
