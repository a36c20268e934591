/*
 * Shows a bottom sheet listing the given option strings, each with a logo picked by matching the
 * string against localized names, and reports the chosen option through a caller-supplied
 * TaskCompletionSource. A tap completes the task with that option and dismisses the sheet. Dismiss
 * and OnDestroy both complete the task with the fallback value when no option was chosen, so an
 * awaiting caller always gets a result. OnDestroy also detaches and disposes the list and its
 * adapter.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.BottomSheet;
using System;
using System.Threading.Tasks;
using AndroidX.Core.Content;
using Android.Graphics.Drawables;
using Android.Content;
using Bravavel.Mobile.GarvaRel.Droid;

namespace App.Claims
{
    public class ChoiceSheet : BottomSheetDialogFragment
    {
        private readonly string[] _supportedDeviceTypes;
        private readonly string _iOSDevice;
        /// <summary>
        /// Shared with the caller, who awaits its Task; the first of a tap or the fallback
        /// completes it.
        /// </summary>
        private readonly TaskCompletionSource<string> _tcs;
        private RecyclerView _recyclerView;
        private BindingRecyclerAdapter<string, ChoiceViewHolder> _syncToDeviceRecyclerViewAdapter;

        public ChoiceSheet(string[] supportedDeviceTypes, string iOSDevice, TaskCompletionSource<string> tcs) 
        {
            _supportedDeviceTypes = supportedDeviceTypes;
            _iOSDevice = iOSDevice;
            _tcs = tcs;
        }

        /// <summary>
        /// Runtime re-creation constructor; it leaves every field unset, including the task source.
        /// </summary>
        public ChoiceSheet(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.chooser_option_list_dialog, container, false);
            _recyclerView = view.FindViewById<RecyclerView>(Resource.Id.recyclerView);
            _recyclerView.SetLayoutManager(new LinearLayoutManager(this.Context));
            // Each option string becomes one row: OnBind fills it and taps are routed to OnClick.
            _syncToDeviceRecyclerViewAdapter = BindingExtensions.BindRecyclerViewWithCount<string, ChoiceViewHolder>(
                _supportedDeviceTypes,
                Resource.Layout.item_layout_with_separator,
                OnBind,
                OnClick);

            _recyclerView.SetAdapter(_syncToDeviceRecyclerViewAdapter);
            return view;
        }

        public override void Dismiss()
        {
            // Completing before the base dismiss lets a close without a tap still yield a value;
            // after a tap the task is already done and this is a no-op.
            TrySetResultAndDismiss();
            base.Dismiss();
        }

        public override void OnDestroy()
        {
            // Covers closes that bypass the Dismiss override, so the caller is never left waiting.
            TrySetResultAndDismiss();
            // The adapter is detached before the view and the adapter are disposed.
            _recyclerView?.SetAdapter(null);
            _recyclerView?.Dispose();
            _recyclerView = null;
            _syncToDeviceRecyclerViewAdapter?.Dispose();
            _syncToDeviceRecyclerViewAdapter = null;
            base.OnDestroy();
        }

        private void OnBind(ChoiceViewHolder viewHolder, string value, int position)
        {
            var optionLogo = viewHolder.Get<ImageView>(Resource.Id.iconImageView);
            viewHolder.Get<Button>(Resource.Id.optionButton).Text = value;

            optionLogo.SetImageDrawable(GetLogo(value));
        }

        private void OnClick(int id, View v, int position, View viewOption)
        {
            // The position indexes the same array the adapter was built from, so it gives the
            // tapped row's string.
            var type = _supportedDeviceTypes[position];

            _tcs.TrySetResult(type);
            Dismiss();
        }

        private Drawable GetLogo(string value)
        {
           
            // Matching is by localized display text. Any value that matches neither name,
            // including an unknown one, gets the last logo.
            if (value == GetString(Resource.String.profile_sync_to_device_iOS_name))
            {
                return ContextCompat.GetDrawable(Context, Resource.Drawable.ic_icon_ios);
            }

            if (value == GetString(Resource.String.profile_sync_to_device_gfit_name))
            {
                return ContextCompat.GetDrawable(Context, Resource.Drawable.ic_logo_google);
            }

            return ContextCompat.GetDrawable(Context, Resource.Drawable.ic_logo_fitbit);
        }

        private void TrySetResultAndDismiss()
        {
            // Fallback only when no option was picked; the first completion wins.
            // A sheet rebuilt by the platform has no task source to complete.
            if (_tcs != null && _tcs.Task.IsCompleted == false)
            {
                _tcs.TrySetResult(_iOSDevice);
            }
        }

    }
}
