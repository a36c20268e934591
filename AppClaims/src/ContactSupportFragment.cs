/*
 * Shows a contact screen with local and overseas phone numbers and an optional messaging entry,
 * all driven by a ContactViewModel. OnCreateView caches the widgets and wires three clickable
 * rows: the messaging row runs the chat command, and the two number rows run the call command with
 * Outcome.First for local and Outcome.Second for overseas. AttachBindings copies the numbers into
 * text views and accessibility descriptions, and it shows or hides the messaging widgets according
 * to IsMessagingAlive. The toolbar's close icon and a back press both pop the fragment back stack.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace App.Claims;

public sealed partial class ContactSupportFragment : BaseFragment<ContactViewModel>, IBackPressHandler
{
    private Toolbar? _toolbar;
    private TextView? _title;
    private TextView? _message;
    private View? _contactUsLocalLayout;
    private View? _localNumberLayout;
    private View? _contactUsInternationalLayout;
    private TextView? _localNumberText;
    private TextView? _overseasNumberText;
    private View? _messagingButton;
    private Android.Widget.ImageView? _messagingIcon;

    public ContactSupportFragment()
    {
    }

    /// <summary>
    /// Only this constructor reports an error reason to the view model.
    /// </summary>
    public ContactSupportFragment(ErrorViewModel.ErrorReason errorReason) => ViewModel.ReportCallError(errorReason);

    public ContactSupportFragment(nint javaReference, JniHandleOwnership transfer)
        : base(javaReference, transfer)
    {
    }

    /// <summary>
    /// A back press behaves exactly like the toolbar's close icon.
    /// </summary>
    public void BackPressed()
    {
        this.NavigateBack();
    }

    public override View? OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
    {
        var view = inflater.Inflate(Resource.Layout.ContactLayout, container, false);
        _toolbar = view?.FindViewById<Toolbar>(Resource.Id.app_toolbar);
        _localNumberText = view?.FindViewById<TextView>(Resource.Id.local_number);
        _overseasNumberText = view?.FindViewById<TextView>(Resource.Id.overseas_number);
        _contactUsLocalLayout = view?.FindViewById<View>(Resource.Id.talk_to_us_clickable_view);
        _localNumberLayout = view?.FindViewById<View>(Resource.Id.local_number_clickable_view);
        _contactUsInternationalLayout = view?.FindViewById<View>(Resource.Id.overseas_number_clickable_view);
        _title = view?.FindViewById<TextView>(Resource.Id.talk_to_us_header);
        _message = view?.FindViewById<TextView>(Resource.Id.talk_to_us_subheader);
        _messagingButton = view?.FindViewById<View>(Resource.Id.talk_to_us_separator);
        _messagingIcon = view?.FindViewById<Android.Widget.ImageView>(Resource.Id.talk_to_us_icon);

        // All three rows log the same analytics widget constant; only the command and the outcome
        // argument differ.
        _contactUsLocalLayout?
            .SubscribeClick(AnalyticsConstants.Widget.CallLink_CpnPhoneNumber, ViewModel.ChatCommand);

        // The outcome argument tells the shared call command which number to dial.
        _localNumberLayout?
            .SubscribeClick(
                AnalyticsConstants.Widget.CallLink_CpnPhoneNumber,
                ViewModel.CallCommand,
                Outcome.First);

        _contactUsInternationalLayout?
            .SubscribeClick(
                AnalyticsConstants.Widget.CallLink_CpnPhoneNumber,
                ViewModel.CallCommand,
                Outcome.Second);

        return view;
    }

    public override void OnViewCreated(View view, Bundle? savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);
        // The screen name and the analytics parameters are set after the base call has run.
        this.ScreenName = StringTable2.Text021;
        this.ScreenParameters = ViewModel.AnalyticsContextData;
    }

    public override void OnActivityCreated(Bundle? savedInstanceState)
    {
        base.OnActivityCreated(savedInstanceState);

        // The toolbar is set up once the host activity exists; if the host is not an
        // AppCompatActivity, SetToolbar returns without setting an action bar.
        this.SetToolbar();
    }

    public override void OnResume()
    {
        base.OnResume();
        // Added on resume and removed on pause, so repeated resumes never stack handlers.
        _toolbar!.NavigationClick += this.OnNavigationClick;
    }

    public override void OnPause()
    {
        _toolbar!.NavigationClick -= this.OnNavigationClick;
        base.OnPause();
    }

    protected override void AttachBindings()
    {
        base.AttachBindings();

        // The raw number strings go straight into the visible text views.
        this.RegisterBinding<string, string>(BindingExtensions.BindPropertyPair<string, string>(this, () => ViewModel.LocalNumber, () => _localNumberText!.Text, ListStyle.Third, null, null));

        this.RegisterBinding<string, string>(BindingExtensions.BindPropertyPair<string, string>(this, () => ViewModel.OverseasNumber, () => _overseasNumberText!.Text, ListStyle.Third, null, null));

        // The same number also feeds the row's content description, but passed through
        // UpdateLocalNumberDescription, so accessibility services read a formatted phrase instead
        // of bare digits.
        this.RegisterBinding<string, string>(BindingExtensions.BindPropertyPair<string, string>(this, () => ViewModel.LocalNumber, () => _localNumberLayout!.ContentDescription, ListStyle.First, null, null)
            .Then(this.UpdateLocalNumberDescription));

        this.RegisterBinding<string, string>(BindingExtensions.BindPropertyPair<string, string>(this, () => ViewModel.OverseasNumber, () => _contactUsInternationalLayout!.ContentDescription, ListStyle.First, null, null)
            .Then(this.UpdateOverSeasNumberDescription));

        // A change in IsMessagingAlive runs UpdateMyBravavelMessengerLayout, which updates several
        // views together rather than binding a single property.
        this.RegisterBinding<bool, bool>(BindingExtensions.BindProperty<bool>(this, () => ViewModel.IsMessagingAlive, ListStyle.First, false, false)
            .ChangeTarget(this.UpdateMyBravavelMessengerLayout));
    }

    protected override void ReleaseAndroidReferences()
    {
        base.ReleaseAndroidReferences();
        _toolbar?.Dispose();
        _toolbar = null;
        _localNumberText?.Dispose();
        _localNumberText = null;
        _overseasNumberText?.Dispose();
        _overseasNumberText = null;
        _contactUsLocalLayout?.Dispose();
        _contactUsLocalLayout = null;
        _localNumberLayout?.Dispose();
        _localNumberLayout = null;
        _contactUsInternationalLayout?.Dispose();
        _contactUsInternationalLayout = null;
    }

    private void SetToolbar()
    {
        if (Activity is not AppCompatActivity appCompatActivity)
        {
            return;
        }

        _toolbar?.SetNavigationIcon(Resource.Drawable.ic_close);
        _toolbar?.SetTitle(2131951725);
        appCompatActivity.SetSupportActionBar(_toolbar);
    }

    private void OnNavigationClick(object? sender, Toolbar.NavigationClickEventArgs e)
    {
        this.NavigateBack();
    }

    private void UpdateMyBravavelMessengerLayout()
    {
        // All five messaging-related views share one state, and Gone removes them from the layout
        // instead of merely hiding them.
        var viewState = ViewModel.IsMessagingAlive ? ViewStates.Visible : ViewStates.Gone;

        _title!.Visibility = viewState;
        _message!.Visibility = viewState;
        _messagingButton!.Visibility = viewState;
        _messagingIcon!.Visibility = viewState;
        _contactUsLocalLayout!.Visibility = viewState;
    }

    private string UpdateOverSeasNumberDescription(string overseasNumber)
    {
        // A null or empty number gives an empty description. Otherwise the number is formatted
        // into one resource string, and a comma, a space and a second resource string are
        // appended: a number "123" yields the formatted text, then ", ", then the suffix.
        return string.IsNullOrEmpty(overseasNumber)
            ? string.Empty
            : string.Format(this.GetString(2131952045), overseasNumber) +
              ", " + this.GetString(2131951724);
    }

    private string UpdateLocalNumberDescription(string localNumber)
    {
        // Works like the overseas version but uses a different format string and the same suffix.
        return string.IsNullOrEmpty(localNumber)
            ? string.Empty
            : string.Format(this.GetString(2131952047), localNumber)
              + ", " + this.GetString(2131951724);
    }

    /// <summary>
    /// Does nothing when the fragment has no activity.
    /// </summary>
    private void NavigateBack() => this.Activity?.SupportFragmentManager.PopBackStack();
}
