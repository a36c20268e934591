/*
 * Shows a contact screen with a local number, an overseas number and a chat option. OnCreateView
 * wires the buttons to view-model commands. Both call buttons share CallCommand, and an Outcome
 * value tells it which number was chosen. AttachBindings pushes the numbers into the text views
 * and into spoken accessibility descriptions built by the two converters. IsMessagingAlive shows
 * or hides the chat button and several call-related views as one group. The toolbar is set up in
 * OnActivityCreated, and both the toolbar navigation icon and the back press navigate back.
 */
using System;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace App.Claims;

internal sealed partial class ContactOptionsFragment : ViewModelFragment2<ContactViewModel>, IBackPressHandler
{
    private Toolbar? _toolbar;

    private TextView? _txtLocalNumber;
    private TextView? _txtOverseasNumber;

    private View? _btnLocalNumber;
    private View? _btnChat;
    private View? _btnOverseasNumber;
    private TextView? _localNumberTitle;
    private TextView? _overseasNumberTitle;
    private View? _callIconContainer;
    private ImageView? _callIcon;

    public ContactOptionsFragment()
    {
    }

    /// <summary>
    /// The cast between the two ErrorReason enums maps by underlying numeric value, not by member
    /// name.
    /// </summary>
    public ContactOptionsFragment(OnboardingErrorViewModel.ErrorReason errorReason)
    {
        ViewModel.ReportCallError((ErrorViewModel.ErrorReason)errorReason);
    }

    public ContactOptionsFragment(IntPtr ptr, Android.Runtime.JniHandleOwnership jh) : base(ptr, jh)
    {
    }

    /// <summary>
    /// The back press does the same as the toolbar navigation icon.
    /// </summary>
    public void BackPressed()
    {
        NavigateBack();
    }

    public override Android.Views.View? OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup? container, Android.OS.Bundle? savedInstanceState)
    {
        var root = inflater.Inflate(Resource.Layout.contact_us, container, false);
        _toolbar = root?.FindViewById<Toolbar>(Resource.Id.toolbar);
        _txtLocalNumber = root?.FindViewById<TextView>(Resource.Id.txtLocalNumber);
        _txtOverseasNumber = root?.FindViewById<TextView>(Resource.Id.txtOverseasNumber);
        _btnLocalNumber = root?.FindViewById<View>(Resource.Id.btnLocalNumber);
        _btnChat = root?.FindViewById<View>(Resource.Id.btnChat);
        _btnOverseasNumber = root?.FindViewById<View>(Resource.Id.btnOverseasNumber);
        _localNumberTitle = root?.FindViewById<TextView>(Resource.Id.localNumberTitle);
        _overseasNumberTitle = root?.FindViewById<TextView>(Resource.Id.overseasNumberTitle);
        _callIconContainer = root?.FindViewById<View>(Resource.Id.callIconContainer);
        _callIcon = root?.FindViewById<ImageView>(Resource.Id.icoCall);

        _btnChat?.SetCommand(ResourceStrings.GetString(22506), ViewModel.ChatCommand);
        // Outcome.First marks the local number and Outcome.Second the overseas one; both go
        // through the same CallCommand.
        _btnLocalNumber?.SetCommand<Outcome>(ResourceStrings.GetString(22506), ViewModel.CallCommand, Outcome.First);
        _btnOverseasNumber?.SetCommand<Outcome>(ResourceStrings.GetString(22506), ViewModel.CallCommand, Outcome.Second);

        return root;
    }

    public override void OnViewCreated(Android.Views.View view, Android.OS.Bundle? savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        PageName = StringTable.Text021;
        // Takes the view model's analytics data for this page.
        AnalyticsContextData = ViewModel.AnalyticsContextData;
    }

    public override void OnActivityCreated(Android.OS.Bundle? savedInstanceState)
    {
        base.OnActivityCreated(savedInstanceState);
        // Runs here, once the host activity exists, since SetSupportActionBar needs it.
        EvaluateToolbar();
    }

    public override void OnResume()
    {
        base.OnResume();

        // Subscribed on resume and removed on pause, so handlers never stack.
        _toolbar.NavigationClick += OnToolbarNavigationClick;
    }

    public override void OnPause()
    {
        _toolbar.NavigationClick -= OnToolbarNavigationClick;
        
        base.OnPause();
    }

    protected override void AttachBindings()
    {
        base.AttachBindings();

        // The converter builds the spoken description. An empty or null number gives an empty
        // description rather than a label with a blank in it.
        RegisterBinding(this.SetBinding(() => ViewModel.LocalNumber, () => _btnLocalNumber.ContentDescription, BindingMode.Default).ConvertSourceToTarget(Convert_LocalNumberTalkbackText));

        RegisterBinding(this.SetBinding(() => ViewModel.LocalNumber, () => _txtLocalNumber.Text, BindingMode.OneWay));

        RegisterBinding(this.SetBinding(() => ViewModel.OverseasNumber, () => _btnOverseasNumber.ContentDescription, BindingMode.Default).ConvertSourceToTarget(Convert_OverseasNumberTalkbackText));

        RegisterBinding(this.SetBinding(() => ViewModel.OverseasNumber, () => _txtOverseasNumber.Text, BindingMode.OneWay));

        // Runs each time IsMessagingAlive changes. One state is applied to all five views: true
        // gives Visible, false gives Gone, which also frees their layout space.
        RegisterBinding(this.SetBinding(() => ViewModel.IsMessagingAlive).WhenSourceChanges(() =>
        {
            var visibilityState = ViewModel.IsMessagingAlive ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;

            _btnChat.Visibility = visibilityState;
            _callIconContainer.Visibility = visibilityState;
            _localNumberTitle.Visibility = visibilityState;
            _callIcon.Visibility = visibilityState;
            _overseasNumberTitle.Visibility = visibilityState;
        }));
    }

    protected override void ReleaseAndroidReferences()
    {
        base.ReleaseAndroidReferences();

        // Each view is disposed and its field nulled, so later null-conditional calls skip it.
        _toolbar?.Dispose();
        _toolbar = null;

        _txtLocalNumber?.Dispose();
        _txtLocalNumber = null;

        _txtOverseasNumber?.Dispose();
        _txtOverseasNumber = null;

        _btnChat?.Dispose();
        _btnChat = null;

        _btnLocalNumber?.Dispose();
        _btnLocalNumber = null;

        _btnOverseasNumber?.Dispose();
        _btnOverseasNumber = null;
    }

    private void EvaluateToolbar()
    {
        // Does nothing unless the host is an AppCompatActivity.
        if (Activity is AppCompatActivity activity)
        {
            _toolbar?.SetNavigationIcon(Resource.Drawable.icon_back);
            _toolbar?.SetTitle(Resource.String.prefund_callout_contact_us_title);
            
            activity.SetSupportActionBar(_toolbar);
        }
    }

    private void OnToolbarNavigationClick(object? sender, Toolbar.NavigationClickEventArgs e)
    {
        NavigateBack();
    }

    private string Convert_LocalNumberTalkbackText(string value)
    {
        // Example: for number value v, the result is the local-number label formatted with v, then
        // a comma, then the pay-number label.
        return (string.IsNullOrEmpty(value) ? string.Empty : (string.Format(GetString(Resource.String.accessibility_contact_us_local_number_talkback_label), value) + "," + GetString(Resource.String.accessibility_contact_us_pay_number_pre_talkback_label)));
    }

    private string Convert_OverseasNumberTalkbackText(string value)
    {
        // Same shape as the local converter, but with the overseas label.
        return (string.IsNullOrEmpty(value) ? string.Empty : (string.Format(GetString(Resource.String.accessibility_contact_us_overseas_number_talkback_label), value) + "," + GetString(Resource.String.accessibility_contact_us_pay_number_pre_talkback_label)));
    }
}
