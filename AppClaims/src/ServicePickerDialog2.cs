/*
 * Shows a list of claim services from `ViewModel.Services` with a filter box that is bound two-way
 * to `ServiceFilterText`. Selecting a row does two things: the selected-item binding copies it
 * into `ViewModel.CurrentService`, and the `SelectionChanged` handler dismisses the dialog. The
 * close button also dismisses it, and the clear button runs `ClearFilterTextCommand`. `Dismiss`
 * hides the soft keyboard first, and both cancel and dismiss raise `Dismissed` for listeners.
 * Views and the adapter are created in `OnViewCreated`, handlers are attached in `OnResume` and
 * removed in `OnPause`, and everything is disposed in `ReleaseAndroidReferences`.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace App.Claims
{
    public class ServicePickerDialog2 : BaseDialogFragment<ClaimServiceSelectionViewModel>
    {
        private Button closeBottomSheetButton;
        private RecyclerView serviceRecyclerView;
        private EditText serviceFilter;
        private ImageButton closeButton;
        /// <summary>
        /// The adapter over `ViewModel.Services`. Its `SelectedItem` is what ends up in
        /// `CurrentService`.
        /// </summary>
        private BindingAdapter<ClaimModality, ItemViewHolder2> serviceListAdapter;

        /// <summary>
        /// Raised from both `OnCancel` and `OnDismiss`, so listeners are notified whether the user
        /// cancels or the code dismisses.
        /// </summary>
        public event EventHandler Dismissed;

        public ServicePickerDialog2()
        {
        }

        public ServicePickerDialog2(ClaimServiceSelectionViewModel viewModel) : base(viewModel)
        {
        }

        public ServicePickerDialog2(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Sets the dialog style and theme in `OnCreate`, because `SetStyle` only takes effect
            // before the dialog is created.
            SetStyle((int)DialogFragmentStyle.Normal, 2132017495);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // `attachToRoot` is false because the fragment adds the returned view itself.
            var view = inflater.Inflate(2131558806, container, false);
            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            closeBottomSheetButton = view.FindViewById<Button>(2131363657);
            serviceRecyclerView = view.FindViewById<RecyclerView>(2131363671);
            serviceFilter = view.FindViewById<EditText>(2131363666);
            closeButton = view.FindViewById<ImageButton>(2131363658);
            // Each row is inflated from the given layout and filled by `ConfigureServicesCell`.
            serviceListAdapter = BindingFactory.CreateAdapter<ClaimModality, ItemViewHolder2>(ViewModel.Services, 2131558805, ConfigureServicesCell, null);
            // A `RecyclerView` needs a layout manager before it lays out any rows.
            serviceRecyclerView.SetLayoutManager(new LinearLayoutManager(Context));
            serviceRecyclerView.SetAdapter(serviceListAdapter);
            BindingFactory2.SetCommand(closeButton, ResourceStrings.GetString(28517), ViewModel.ClearFilterTextCommand);
        }

        public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var dialog = base.OnCreateDialog(savedInstanceState);
            // Keeps the soft keyboard hidden when the dialog first opens, even though it contains
            // the filter field.
            dialog.Window.SetSoftInputMode(SoftInput.StateHidden);
            return dialog;
        }

        public override void OnResume()
        {
            base.OnResume();
            serviceListAdapter.SelectionChanged += ServiceListAdapter_SelectionChanged;
            closeBottomSheetButton.Click += CloseBottomSheetButton_Click;
        }

        public override void OnPause()
        {
            closeBottomSheetButton.Click -= CloseBottomSheetButton_Click;
            serviceListAdapter.SelectionChanged -= ServiceListAdapter_SelectionChanged;
            base.OnPause();
        }

        public override void OnCancel(IDialogInterface dialog)
        {
            Dismissed?.Invoke(this, EventArgs.Empty);
            base.OnCancel(dialog);
        }

        public override void OnDismiss(IDialogInterface dialog)
        {
            Dismissed?.Invoke(this, EventArgs.Empty);
            base.OnDismiss(dialog);
        }

        public override void Dismiss()
        {
            // The keyboard is hidden before the base dismiss, while `View.WindowToken` is still
            // available.
            HideSoftInput();
            base.Dismiss();
        }

        protected override void AttachBindings()
        {
            base.AttachBindings();
            this.RegisterBinding(BindingFactory2.CreateBinding(this, () => serviceFilter.Text, () => ViewModel.ServiceFilterText, BindingMode.TwoWay, null, null));
            // `ConvertServiceSelectedItem` runs whenever the adapter raises the event named by
            // this resource string.
            this.RegisterBinding(BindingFactory2.CreateSourceBinding(this, () => serviceListAdapter.SelectedItem, BindingMode.Default, null, null)
                .WhenSourceChanges(ConvertServiceSelectedItem)
                .ObserveSourceEvent(ResourceStrings.GetString(28554)));
        }

        private void CloseBottomSheetButton_Click(object sender, EventArgs e)
        {
            Dismiss();
        }

        protected override void ReleaseAndroidReferences()
        {
            base.ReleaseAndroidReferences();
            closeBottomSheetButton?.Dispose();
            closeBottomSheetButton = null;
            // The adapter is detached from the list before both are disposed.
            serviceRecyclerView?.SetAdapter(null);
            serviceRecyclerView?.Dispose();
            serviceRecyclerView = null;
            serviceFilter?.Dispose();
            serviceFilter = null;
            closeButton?.Dispose();
            closeButton = null;
            serviceListAdapter?.Dispose();
            serviceListAdapter = null;
        }

        private void ConfigureServicesCell(ItemViewHolder2 vh, ClaimModality item, int position)
        {
            // Each row shows only the service's `Name`.
            vh.FindViewById<TextView>(2131363716).Text = item.Name;
        }

        private void ServiceListAdapter_SelectionChanged(object sender, EventArgs e)
        {
            Dismiss();
        }

        private void HideSoftInput()
        {
            // Looks up a system service by a name taken from resources and casts it to
            // `InputMethodManager` with `JavaCast`.
            var inputMethodManager = Application.Context.GetSystemService(ResourceStrings.GetString(28573)).JavaCast<InputMethodManager>();
            inputMethodManager.HideSoftInputFromWindow(this.View.WindowToken, HideSoftInputFlags.None);
        }

        private void ConvertServiceSelectedItem()
        {
            // A null selection is ignored, so `CurrentService` keeps its previous value.
            if (serviceListAdapter.SelectedItem == null)
            {
                return;
            }

            ViewModel.CurrentService = serviceListAdapter.SelectedItem;
        }
    }
}
