/*
 * Shows a full-screen bottom sheet that lists search results for adding a treatment and reports
 * the outcome through a shared TaskCompletionSource. OnCreate builds the list, registers the
 * dialog as its own show listener and attaches an insets listener. OnShow sizes the sheet to the
 * display and locks it open. OnStart hooks the close button, which cancels the dialog and
 * completes the task with false. OnStop undoes everything OnCreate and OnStart set up, and the
 * insets listener pads the sheet's bottom by the keyboard height.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.Graphics;
using AndroidX.Core.View;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.BottomSheet;

namespace App.Claims
{
    public class TreatmentDetailsDialog : BottomSheetDialog, IDialogInterfaceOnShowListener
    {
        private readonly InsetsListener insetsListener;
        /// <summary>
        /// This source is shared with the adapter; the dialog itself only completes it with false
        /// when it is cancelled.
        /// </summary>
        private readonly TaskCompletionSource<bool> taskCompletion;
        private RecyclerView recyclerView;
        private PharmacyItemSearchViewModel addTreatmentViewModel;
        private SearchResultsAdapter listAdapter;
        private ItemSpacingDecoration decoration;
        private ImageButton closeButton;

        public TreatmentDetailsDialog(PharmacyItemSearchViewModel viewModel, TaskCompletionSource<bool> taskCompletion, Context context) : base(context)
        {
            this.addTreatmentViewModel = viewModel;
            this.taskCompletion = taskCompletion;
            this.insetsListener = new InsetsListener(this);
        }

        /// <summary>
        /// This runtime constructor receives no view model, so AddTreatmentViewModel falls back to
        /// the service locator.
        /// </summary>
        public TreatmentDetailsDialog(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            this.insetsListener = new InsetsListener(this);
        }

        private PharmacyItemSearchViewModel AddTreatmentViewModel
        {
            get
            {
                // On first use, the property resolves the ClaimTreatments view model and caches
                // its AddEditTreatmentDetailsViewModel. If either is null, the field stays null
                // and the next access tries again.
                return this.addTreatmentViewModel ??= ServiceLocator.Current.Resolve<ClaimTreatmentsViewModel4>(ProviderViewModelKey.ClaimTreatments)?.AddEditTreatmentDetailsViewModel;
            }
        }

        private View ContentContainer
        {
            get
            {
                // The sheet container is looked up again on every access instead of being cached.
                return FindViewById<View>(Resource.Id.design_bottom_sheet);
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
            // closeButton is assigned in OnCreate, so this depends on OnCreate having run first;
            // OnStop removes the handler.
            this.closeButton.Click += this.CloseButtonClick;
        }

        public void OnShow(IDialogInterface dialog)
        {
            // These are the display size in pixels, or 0 when resources or metrics are missing.
            // For example, a 1080×2340 display makes the sheet 1080 wide and 2340 tall, with a
            // peek height of 2340.
            int maxHeight = this.Context.Resources?.DisplayMetrics?.HeightPixels ?? 0;
            int maxWidth = this.Context.Resources?.DisplayMetrics?.WidthPixels ?? 0;

            if (ContentContainer == null)
            {
                return;
            }

            ContentContainer.Background = new ColorDrawable(new Color(ContextCompat.GetColor(this.Context, Resource.Color.bravavelWhiteColor)));

            if (ContentContainer.LayoutParameters != null)
            {
                ContentContainer.LayoutParameters.Height = maxHeight;
                ContentContainer.LayoutParameters.Width = maxWidth;
            }

            BottomSheetBehavior behavior = BottomSheetBehavior.From(ContentContainer);
            if (behavior == null)
            {
                return;
            }

            // A peek height equal to the full height, with SkipCollapsed set and Hideable cleared,
            // makes the sheet open fully expanded and unable to be swiped away.
            behavior.SetPeekHeight(maxHeight, false);
            behavior.SkipCollapsed = true;
            behavior.Hideable = false;

            // AdjustResize lets the window resize for the keyboard, and the insets listener adds
            // the matching bottom padding.
            this.Window?.SetSoftInputMode(SoftInput.AdjustResize);
        }

        public override void Cancel()
        {
            // TrySetResult does nothing if the task is already complete, so an earlier result is
            // kept; then the base class dismisses the dialog.
            this.taskCompletion.TrySetResult(false);
            base.Cancel();
        }

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The adapter gets the same completion source, so a choice made in the list can
            // complete the task.
            this.listAdapter = new SearchResultsAdapter(this.AddTreatmentViewModel, this.taskCompletion);
            this.SetContentView(Resource.Layout.addTreatmentView);
            this.recyclerView = FindViewById<RecyclerView>(Resource.Id.addTreatmentRecycler);
            this.recyclerView?.SetLayoutManager(new LinearLayoutManager(this.Context));
            this.decoration = new ItemSpacingDecoration(this.Context);
            this.recyclerView?.AddItemDecoration(this.decoration);
            this.recyclerView?.SetAdapter(this.listAdapter);
            this.closeButton = FindViewById<ImageButton>(Resource.Id.closeButton);

            // Set our OnShowListener here
            this.SetOnShowListener(this);

            // Handle keyboard
            if (this.Window?.DecorView != null)
            {
                // The decor view's insets are routed to ApplyImeInsets through the listener, which
                // holds the dialog weakly.
                ViewCompat.SetOnApplyWindowInsetsListener(this.Window.DecorView, this.insetsListener);
            }
        }

        protected override void OnStop()
        {
            // The adapter is detached before it is disposed, so the RecyclerView no longer holds
            // it.
            this.recyclerView?.SetAdapter(null);
            this.recyclerView?.RemoveItemDecoration(this.decoration);
            this.recyclerView?.Dispose();
            this.recyclerView = null;
            this.listAdapter?.Dispose();
            this.listAdapter = null;
            this.decoration?.Dispose();
            this.decoration = null;
            if (closeButton != null)
            {
                this.closeButton.Click -= this.CloseButtonClick;
                this.closeButton.Dispose();
                this.closeButton = null;
            }

            this.SetOnShowListener(null);
            this.insetsListener.Dispose();
            base.OnStop();
        }

        private void CloseButtonClick(object sender, EventArgs e)
        {
            this.Cancel();
        }

        /// <summary>
        /// The bottom padding equals the keyboard's inset. For example, a 900 px keyboard gives 900
        /// px of padding, and a hidden keyboard gives 0, which resets it.
        /// </summary>
        private void ApplyImeInsets(WindowInsetsCompat insets)
        {
            Insets imeInsets = insets.GetInsets(WindowInsetsCompat.Type.Ime());
            ContentContainer?.SetPadding(0, 0, 0, imeInsets.Bottom);
        }

        private class InsetsListener : Java.Lang.Object, IOnApplyWindowInsetsListener
        {
            /// <summary>
            /// A weak reference keeps the listener registered on the decor view from holding the
            /// dialog alive; once the dialog is collected, insets pass through unchanged.
            /// </summary>
            private readonly WeakReference<TreatmentDetailsDialog> fragmentWeakReference;

            public InsetsListener(TreatmentDetailsDialog fragment)
            {
                this.fragmentWeakReference = new WeakReference<TreatmentDetailsDialog>(fragment);
            }

            public InsetsListener(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            public WindowInsetsCompat OnApplyWindowInsets(View v, WindowInsetsCompat insets)
            {
                if (this.fragmentWeakReference.TryGetTarget(out var fragment))
                {
                    fragment.ApplyImeInsets(insets);
                }

                // The insets are returned unconsumed, so other handlers still receive them.
                return insets;
            }
        }

        private class ItemSpacingDecoration : RecyclerView.ItemDecoration
        {
            private readonly Drawable mDrawable;

            public ItemSpacingDecoration(Context context)
            {
                this.mDrawable = ContextCompat.GetDrawable(context, Resource.Drawable.recyclerview_space);
            }

            public ItemSpacingDecoration(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            /// <summary>
            /// A spacer is drawn below each visible child from index 1 to childCount − 2, skipping
            /// the first and last. For example, 5 children get spacers under children 1, 2 and 3,
            /// and fewer than 3 children get none.
            /// </summary>
            public override void OnDrawOver(Canvas c, RecyclerView parent, RecyclerView.State state)
            {
                int left = parent.PaddingLeft;
                int right = parent.Width - parent.PaddingRight;

                int childCount = parent.ChildCount;
                for (int i = 1; i < childCount - 1; i++)
                {
                    View child = parent.GetChildAt(i);
                    RecyclerView.LayoutParams paramsRecycler = (RecyclerView.LayoutParams)child.LayoutParameters;
                    // Each spacer starts below the child's bottom margin and is as tall as the
                    // drawable's intrinsic height, spanning the padded width.
                    int top = child.Bottom + paramsRecycler.BottomMargin;
                    int bottom = top + this.mDrawable.IntrinsicHeight;
                    this.mDrawable.SetBounds(left, top, right, bottom);
                    this.mDrawable.Draw(c);
                }
            }

            protected override void Dispose(bool disposing)
            {
                // The drawable is released only on a managed dispose.
                if (disposing)
                {
                    this.mDrawable?.Dispose();
                }

                base.Dispose(disposing);
            }
        }
    }
}
