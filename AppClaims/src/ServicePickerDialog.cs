/*
 * Shows a full-screen-style dialog listing the view model's Services in a RecyclerView, with a
 * filter box and a clear button. Text typed in the filter box is pushed into ServiceFilterText,
 * and the clear button runs ClearFilterTextCommand. Picking a row sets CurrentService and
 * dismisses the dialog, and the close button also dismisses it. OnCancel and OnDismiss both raise
 * DialogCloseEvent, so one close can reach subscribers from either path. Views are looked up in
 * OnViewCreated, and event handlers are added in OnResume and removed in OnPause. All Android
 * references are disposed in ReleaseAndroidReferences.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Android.Views.InputMethods;

namespace App.Claims
{
    /// <summary>
    /// Dialog listing claim services with a filter box; choosing a service or closing raises
    /// DialogCloseEvent.
    /// </summary>
    public class ServicePickerDialog : BaseDialogFragment<StartClaimViewModel>
    {
        Button closeButton;
        RecyclerView serviceRecyclerView;
        EditText searchText;
        ImageButton clearFilterText;
        /// <summary>
        /// Adapter that also exposes SelectedItem and SelectionChanged; the selection binding and
        /// the dismiss handler both listen to it.
        /// </summary>
        BindingRecyclerAdapter<ClaimForm, ChoiceViewHolder> serviceBinding;

        public event EventHandler DialogCloseEvent;

        public ServicePickerDialog() { }

        public ServicePickerDialog(StartClaimViewModel viewModel) : base(viewModel) { }

        public ServicePickerDialog(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Sets the dialog theme in OnCreate, before the dialog window is built.
            SetStyle((int)DialogFragmentStyle.Normal, Resource.Style.PickerDialogTheme);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.layoutPractitionerOverlayLayout, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            closeButton = view.FindViewById<Button>(Resource.Id.closeButton);
            clearFilterText = view.FindViewById<ImageButton>(Resource.Id.buttonView);
            // Null-conditional so a layout without the clear button still works.
            clearFilterText?.SetCommand(nameof(clearFilterText.Click), ViewModel.ClearFilterTextCommand);

            var layoutManager = new LinearLayoutManager(Context);

            // Each cell shows only the service's name.
            serviceBinding = BindingExtensions.BindRecyclerViewWithCount<ClaimForm, ChoiceViewHolder>(ViewModel.Services, Resource.Layout.cellServicesOverlayLayout, (viewHolder, item, index) =>
                            {
                                viewHolder.FindViewById<TextView>(Resource.Id.serviceTitle).Text = item.Name;
                            }, null);

            serviceRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.serviceListView);
            serviceRecyclerView.SetAdapter(serviceBinding);
            searchText = view.FindViewById<EditText>(Resource.Id.serviceSearchInput);
            // A RecyclerView needs a layout manager to show rows; here it is set after the
            // adapter, still before the first layout pass.
            serviceRecyclerView.SetLayoutManager(layoutManager);
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var dialog = base.OnCreateDialog(savedInstanceState);
            // Keeps the soft keyboard closed when the dialog first appears, even though it
            // contains a text field.
            dialog.Window.SetSoftInputMode(SoftInput.StateHidden);
            return dialog;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Subscribed here and removed in OnPause, so a selection made while paused does not
            // dismiss the dialog.
            serviceBinding.SelectionChanged += ServiceBinding_SelectionChanged;
            closeButton.Click += CloseButton_Click;
        }

        public override void OnPause()
        {
            closeButton.Click -= CloseButton_Click;
            serviceBinding.SelectionChanged -= ServiceBinding_SelectionChanged;

            base.OnPause();
        }

        public override void OnCancel(IDialogInterface dialog)
        {
            // Subscribers are notified before the base class finishes cancelling.
            DialogCloseEvent?.Invoke(this, EventArgs.Empty);
            base.OnCancel(dialog);
        }

        public override void OnDismiss(IDialogInterface dialog)
        {
            DialogCloseEvent?.Invoke(this, EventArgs.Empty);
            base.OnDismiss(dialog);
        }

        public override void Dismiss()
        {
            // Hides the keyboard while the dialog's View and its window token still exist, before
            // base.Dismiss closes the window.
            HideKeyboard();
            base.Dismiss();
        }

        protected override void AttachBindings()
        {
            base.AttachBindings();

            // The source here is the EditText, so typing flows into ServiceFilterText; filtering
            // of Services is left to the view model.
            RegisterBinding(this.SetBinding(() => searchText.Text, () => ViewModel.ServiceFilterText, ListStyle.Fourth));

            // Re-reads SelectedItem whenever the adapter raises SelectionChanged and hands it to
            // UpdateCurrentService.
            RegisterBinding(this.SetBinding(() => serviceBinding.SelectedItem, ListStyle.First)
                .WhenSourceChanges(UpdateCurrentService)
                .UpdateTargetTrigger(nameof(serviceBinding.SelectionChanged)));
        }

        void CloseButton_Click(object sender, EventArgs e)
        {
            Dismiss();
        }

        void ServiceBinding_SelectionChanged(object sender, EventArgs e)
        {
            Dismiss();
        }

        private void HideKeyboard()
        {
            var methodManager = Android.App.Application.Context.GetSystemService(Context.InputMethodService).JavaCast<InputMethodManager>();
            // Passes flags 0; the keyboard is hidden for whatever window currently holds it.
            methodManager.HideSoftInputFromWindow(View.WindowToken, 0);
        }

        void UpdateCurrentService()
        {
            // A cleared selection is ignored, so the last chosen service stays in CurrentService.
            if (serviceBinding.SelectedItem == null)
            {
                return;
            }

            ViewModel.CurrentService = serviceBinding.SelectedItem;
        }

        protected override void ReleaseAndroidReferences()
        {
            base.ReleaseAndroidReferences();

            closeButton?.Dispose();
            closeButton = null;

            // Detaches the adapter before disposing the list and adapter, so the RecyclerView no
            // longer holds it.
            serviceRecyclerView?.SetAdapter(null);
            serviceRecyclerView?.Dispose();
            serviceRecyclerView = null;

            searchText?.Dispose();
            searchText = null;

            clearFilterText?.Dispose();
            clearFilterText = null;

            serviceBinding?.Dispose();
            serviceBinding = null;
        }
    }
}
