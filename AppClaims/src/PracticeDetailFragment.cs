/*
 * Shows one medical practice: its name, address, the view model's Duration, phone number, web
 * link, partnership badge and explanatory text, the names of the providers in the practice, and a
 * static map with a single marker. OnCreateView looks up the views. OnActivityCreated wires clicks
 * to view-model commands and sets up the provider list adapter. The bindings in AttachBindings
 * fill the views, and most visibilities come from whether a string is empty. The marker is drawn
 * by OnMapReady or by the Practice-change binding, whichever finds both the map and a practice
 * location; isMapLoaded stops a second drawing. While the fragment is resumed, a global layout
 * listener sizes the map and lifts the directions button, and ReleaseAndroidReferences disposes
 * the held views and the map.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Bravavel.Mobile.MyBravavel.Core.Model;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider;
using Google.Android.Material.FloatingActionButton;

namespace App.Claims;

public class PracticeDetailFragment : BaseFragment<ProviderDetailsViewModel>, ViewTreeObserver.IOnGlobalLayoutListener, IOnMapReadyCallback
{
    /// <summary>
    /// Bundle key under which OnSaveInstanceState stores the provider list's layout manager state,
    /// and from which OnActivityCreated reads it back.
    /// </summary>
    private const string KeyForLayoutManagerState = "KeyForLayoutManagerState";

    [SuppressMessage("Style", "IDE0044:Add readonly modifier", Justification = "Mvvmcross")]
    private SupportMapFragment mapFragment;

    [SuppressMessage("Style", "IDE0044:Add readonly modifier", Justification = "Mvvmcross")]
    private ScrollView scrollView;

    [SuppressMessage("Style", "IDE0044:Add readonly modifier", Justification = "Mvvmcross")]
    private FloatingActionButton fabGetDirection;

    [SuppressMessage("Style", "IDE0044:Add readonly modifier", Justification = "Mvvmcross")]
    private TextView practiceNameTextView;

    [SuppressMessage("Style", "IDE0044:Add readonly modifier", Justification = "Mvvmcross")]
    private TextView providerTitleTextView;

    [SuppressMessage("Style", "IDE0044:Add readonly modifier", Justification = "Mvvmcross")]
    private TextView partnershipInfoTextView;

    [SuppressMessage("Style", "IDE0044:Add readonly modifier", Justification = "Mvvmcross")]
    private View dividerView;

    [SuppressMessage("Style", "IDE0044:Add readonly modifier", Justification = "Mvvmcross")]
    private RecyclerView providerRecyclerView;

    [SuppressMessage("Style", "IDE0044:Add readonly modifier", Justification = "Mvvmcross")]
    private ImageView toCopyImageView;

    [SuppressMessage("Style", "IDE0044:Add readonly modifier", Justification = "Mvvmcross")]
    private TextView practiceAddressTextView;

    [SuppressMessage("Style", "IDE0044:Add readonly modifier", Justification = "Mvvmcross")]
    private TextView practiceDistanceTextView;

    [SuppressMessage("Style", "IDE0044:Add readonly modifier", Justification = "Mvvmcross")]
    private TextView practiceNoteTextView;

    [SuppressMessage("Style", "IDE0044:Add readonly modifier", Justification = "Mvvmcross")]
    private TextView practicePhoneNumberTextView;

    [SuppressMessage("Style", "IDE0044:Add readonly modifier", Justification = "Mvvmcross")]
    private TextView practiceCallTextView;

    [SuppressMessage("Style", "IDE0044:Add readonly modifier", Justification = "Mvvmcross")]
    private TextView practiceWebTextView;

    [SuppressMessage("Style", "IDE0044:Add readonly modifier", Justification = "Mvvmcross")]
    private TextView practiceAdditionalInfoTextView;

    [SuppressMessage("Style", "IDE0044:Add readonly modifier", Justification = "Mvvmcross")]
    private View separatorLineView;

    [SuppressMessage("Style", "IDE0044:Add readonly modifier", Justification = "Mvvmcross")]
    private ImageView callImageView;

    [SuppressMessage("Style", "IDE0044:Add readonly modifier", Justification = "Mvvmcross")]
    private View cardView;

    /// <summary>
    /// Map delivered to OnMapReady. It stays null until then, and UpdateGoogleMapOnPracticeChange
    /// checks for that before drawing.
    /// </summary>
    [SuppressMessage("Style", "IDE0044:Add readonly modifier", Justification = "Mvvmcross")]
    private GoogleMap googleMap;

    /// <summary>
    /// Set once a marker has been placed by OnMapReady or UpdateGoogleMapOnPracticeChange. Both
    /// return early while it is true, so later practice changes do not redraw the map. Only
    /// ReleaseAndroidReferences clears it, together with googleMap.
    /// </summary>
    [SuppressMessage("Style", "IDE0044:Add readonly modifier", Justification = "Mvvmcross")]
    private bool isMapLoaded;

    /// <summary>
    /// Public parameterless constructor, which Android uses to recreate the fragment, for example
    /// after a configuration change.
    /// </summary>
    public PracticeDetailFragment()
    {
    }

    /// <summary>
    /// Used by the .NET for Android runtime to wrap an existing Java instance; the handle and its
    /// ownership are passed straight to the base.
    /// </summary>
    public PracticeDetailFragment(IntPtr javaReference, JniHandleOwnership transfer)
        : base(javaReference, transfer)
    {
    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
        // Inflated with a null parent, so the root view gets no layout parameters derived from the
        // container.
        var view = inflater.Inflate(Resource.Layout.fragment_profile_practice_detail, null);

        // If inflation yields nothing, the fragment has no view and none of the view fields below
        // are assigned.
        if (view is null)
        {
            return default;
        }

        scrollView = view.FindViewById<ScrollView>(Resource.Id.scroll_view);
        // The map is a child fragment, so it is found through the child fragment manager rather
        // than the view tree. The as-cast gives null if the fragment is missing or of another
        // type.
        mapFragment = ChildFragmentManager.FindFragmentById(Resource.Id.p_map_container) as SupportMapFragment;
        fabGetDirection = view.FindViewById<FloatingActionButton>(Resource.Id.button_get_directions);
        providerTitleTextView = view.FindViewById<TextView>(Resource.Id.provider_title_textview);
        if (providerTitleTextView != null)
        {
            // The text appearance is applied first because a style can carry its own text colour;
            // the white set next overrides it.
            providerTitleTextView.SetTextAppearance(Resource.Style.listDescriptionText);
            providerTitleTextView.SetTextColor(Android.Graphics.Color.White);
        }

        partnershipInfoTextView = view.FindViewById<TextView>(Resource.Id.practice_partnership_info_textview);
        dividerView = view.FindViewById<View>(Resource.Id.dividerView);
        providerRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.practice_doctor_recycler_view);
        toCopyImageView = view.FindViewById<ImageView>(Resource.Id.practice_copy_image_view);
        practiceNameTextView = view.FindViewById<TextView>(Resource.Id.practice_name_textview);
        practiceDistanceTextView = view.FindViewById<TextView>(Resource.Id.practice_distance_textview);
        practiceAddressTextView = view.FindViewById<TextView>(Resource.Id.practice_address_textview);
        practicePhoneNumberTextView = view.FindViewById<TextView>(Resource.Id.practice_phone_number_textview);
        practiceCallTextView = view.FindViewById<TextView>(Resource.Id.practice_phone_number_textview);
        practiceNoteTextView = view.FindViewById<TextView>(Resource.Id.practice_note_textview);
        practiceAdditionalInfoTextView = view.FindViewById<TextView>(Resource.Id.practice_additional_info_textview);
        practiceWebTextView = view.FindViewById<TextView>(Resource.Id.practice_web_textview);
        cardView = view.FindViewById<View>(Resource.Id.practioner_details_layout);
        callImageView = view.FindViewById<ImageView>(Resource.Id.practice_call_image_view);
        separatorLineView = view.FindViewById<View>(Resource.Id.practice_separator_line_view);

        return view;
    }

    public override void OnResume()
    {
        base.OnResume();
        // View is the root returned from OnCreateView; without a tree observer, no listener is
        // added.
        var viewTreeObserver = View.ViewTreeObserver;
        if (viewTreeObserver == null)
        {
            return;
        }

        // Registered here and removed in OnPause, so OnGlobalLayout only runs while the fragment
        // is resumed.
        viewTreeObserver.AddOnGlobalLayoutListener(this);
    }

    public override void OnPause()
    {
        base.OnPause();
        var viewTreeObserver = View.ViewTreeObserver;
        if (viewTreeObserver == null)
        {
            return;
        }

        // Removing the same instance that OnResume added stops layout callbacks into a paused
        // fragment.
        viewTreeObserver.RemoveOnGlobalLayoutListener(this);
    }

    public override void OnActivityCreated(Bundle savedInstanceState)
    {
        base.OnActivityCreated(savedInstanceState);

        // Clicks on the phone number, the directions button and the web link each run their
        // view-model command.
        BindingFactory.SetCommand(practicePhoneNumberTextView, nameof(View.Click), ViewModel.CallProviderCommand);
        BindingFactory.SetCommand(fabGetDirection, nameof(View.Click), ViewModel.NavigateCommand);
        BindingFactory.SetCommand(practiceWebTextView, nameof(View.Click), ViewModel.ShowWebPageCommand);
        // The underline flag is OR-ed into the existing paint flags, so the other flags stay set.
        practiceWebTextView.PaintFlags |= PaintFlags.UnderlineText;

        // Made visible here; the ProvidersInPractice binding in AttachBindings still switches it
        // to Gone when that list is null.
        providerRecyclerView.Visibility = ViewStates.Visible;

        // Requests the map asynchronously. OnMapReady is called later and may run before or after
        // the Practice binding has fired.
        mapFragment.GetMapAsync(this);

        providerRecyclerView.SetLayoutManager(new LinearLayoutManager(Activity));
        providerRecyclerView.OverScrollMode = OverScrollMode.Never;

        // The adapter is only created when the provider list exists. With a null list, the
        // recycler view has a layout manager but no adapter.
        if (ViewModel.ProviderParameter?.ProvidersInPractice != null)
        {
            // Each provider entry is a string. OnProvidersItemCreateViewHolder builds the row and
            // OnProvidersItemBinding writes the string into it.
            BindingRecyclerAdapter<string, RecyclerView.ViewHolder> adapter = BindingExtensions.BindRecyclerView<string, RecyclerView.ViewHolder>(
                                                                                            ViewModel.ProviderParameter.ProvidersInPractice,
                                                                                            OnProvidersItemBinding,
                                                                                            OnProvidersItemCreateViewHolder,
                                                                                            null);
            providerRecyclerView.SetAdapter(adapter);
        }

        // A first creation has no saved scroll position to restore.
        if (savedInstanceState == null)
        {
            return;
        }

        // GetParcelable gives null when the key was never stored, and the as-cast also gives null
        // for any value that is not parcelable.
        var layoutState = savedInstanceState.GetParcelable(KeyForLayoutManagerState) as IParcelable;

        // Restored only after the layout manager and adapter are in place, because the saved state
        // belongs to this layout manager.
        providerRecyclerView.GetLayoutManager().OnRestoreInstanceState(layoutState);
    }

    public override void OnSaveInstanceState(Bundle outState)
    {
        base.OnSaveInstanceState(outState);
        // Saves the provider list's scroll state so that OnActivityCreated can restore it after
        // the fragment is recreated.
        outState.PutParcelable(KeyForLayoutManagerState, providerRecyclerView.GetLayoutManager().OnSaveInstanceState());
    }

    public void OnGlobalLayout()
    {
        int min;

        int p_viewHeight = View.Height;

        var parentView = Activity.FindViewById<View>(Resource.Id.pvw_scrollparent);

        // The map height only changes when the activity's scroll parent exists and has margin
        // layout parameters; otherwise only the button step below runs.
        if (parentView?.LayoutParameters is ViewGroup.MarginLayoutParams marginLayoutParams)
        {
            int p_parentViewHeight = parentView.Bottom - marginLayoutParams.BottomMargin;
            // The map gets at least a third of this fragment's height, and more when the fragment
            // is taller than the parent's usable height. Example: View.Height 1800, parent Bottom
            // 1500 and bottom margin 100 give 1400; 1800 - 1400 = 400 and 1800 / 3 = 600, so the
            // map is 600 pixels high. The division truncates.
            min = Math.Max(p_viewHeight / 3, p_viewHeight - p_parentViewHeight);

            ViewGroup.LayoutParams layoutParams = mapFragment.View.LayoutParameters;
            if (layoutParams != null)
            {
                layoutParams.Height = min;
                // Assigning the parameters back is what makes the map view take the new height.
                mapFragment.View.LayoutParameters = layoutParams;
            }
        }

        int imageHeight = fabGetDirection.Height;

        if (fabGetDirection.LayoutParameters is ViewGroup.MarginLayoutParams fabMarginLayoutParams)
        {
            // A negative top margin of half the button's own height pulls it upward, so half of it
            // overlaps whatever sits above. Example: a height of 168 gives -84, and 169 also gives
            // -84, because integer division truncates toward zero.
            fabMarginLayoutParams.TopMargin = -imageHeight / 2;
            fabGetDirection.LayoutParameters = fabMarginLayoutParams;
        }
    }

    public void OnMapReady(GoogleMap map)
    {
        googleMap = map;

        // Controls and gestures are switched off before the data check, so the map is a
        // non-interactive preview even when no marker is drawn.
        googleMap.UiSettings.MyLocationButtonEnabled = false;
        googleMap.UiSettings.ZoomControlsEnabled = false;
        googleMap.UiSettings.CompassEnabled = false;
        googleMap.UiSettings.SetAllGesturesEnabled(false);
        googleMap.SetIndoorEnabled(false);

        // With no practice or no location, isMapLoaded stays false, so the Practice binding can
        // still draw once the data arrives. If that binding has already drawn, nothing is drawn
        // again here.
        if (ViewModel.ProviderParameter?.Practice is null ||
            ViewModel.ProviderParameter?.Practice?.Location is null ||
            isMapLoaded)
        {
            return;
        }

        LatLng latLng = new LatLng(ViewModel.ProviderParameter.Practice.Location.Latitude, ViewModel.ProviderParameter.Practice.Location.Longitude);

        MarkerOptions markerOptions = new MarkerOptions().SetPosition(latLng)
                                        .SetTitle(ViewModel.ProviderParameter.Practice.Name)
                                        .SetSnippet(ViewModel.ProviderParameter.Practice.Address);

        // Sets the icon and anchor on the options, so it has to run before AddMarker uses them.
        AddPOIPractitionerMarkerCluster(ViewModel.ProviderParameter.Practice, markerOptions);
        googleMap.AddMarker(markerOptions);
        isMapLoaded = true;

        // Centres the camera on the marker at street-level zoom 18 with no animation.
        CameraUpdate cameraUpdate = CameraUpdateFactory.NewLatLngZoom(latLng, 18);

        googleMap.MoveCamera(cameraUpdate);
    }

    /// <summary>
    /// Each Java-backed field that is set is disposed and then nulled, so a repeated call skips
    /// what has already been released.
    /// </summary>
    protected override void ReleaseAndroidReferences()
    {
        if (mapFragment is not null)
        {
            mapFragment.Dispose();
            mapFragment = null;
        }

        if (scrollView is not null)
        {
            scrollView.Dispose();
            scrollView = null;
        }

        if (fabGetDirection is not null)
        {
            fabGetDirection.Dispose();
            fabGetDirection = null;
        }

        if (practiceNameTextView is not null)
        {
            practiceNameTextView.Dispose();
            practiceNameTextView = null;
        }

        if (practiceDistanceTextView is not null)
        {
            practiceDistanceTextView.Dispose();
            practiceDistanceTextView = null;
        }

        if (practiceAddressTextView is not null)
        {
            practiceAddressTextView.Dispose();
            practiceAddressTextView = null;
        }

        if (practicePhoneNumberTextView is not null)
        {
            practicePhoneNumberTextView.Dispose();
            practicePhoneNumberTextView = null;
        }

        if (practiceCallTextView is not null)
        {
            practiceCallTextView.Dispose();
            practiceCallTextView = null;
        }

        if (practiceNoteTextView is not null)
        {
            practiceNoteTextView.Dispose();
            practiceNoteTextView = null;
        }

        if (practiceWebTextView is not null)
        {
            practiceWebTextView.Dispose();
            practiceWebTextView = null;
        }

        if (separatorLineView is not null)
        {
            separatorLineView.Dispose();
            separatorLineView = null;
        }

        if (callImageView is not null)
        {
            callImageView.Dispose();
            callImageView = null;
        }

        if (cardView is not null)
        {
            cardView.Dispose();
            cardView = null;
        }

        if (googleMap is not null)
        {
            googleMap.Dispose();
            googleMap = null;
            // Clearing isMapLoaded along with the map means the next map delivered to OnMapReady
            // gets its marker drawn again.
            isMapLoaded = false;
        }

        if (providerTitleTextView is not null)
        {
            providerTitleTextView.Dispose();
            providerTitleTextView = null;
        }

        if (partnershipInfoTextView is not null)
        {
            // The spans added through SetSpannableHyperlink are removed before the text view
            // itself is disposed.
            SpannableTextExtensions.RemoveClickableSpans(partnershipInfoTextView);
            partnershipInfoTextView.Dispose();
            partnershipInfoTextView = null;
        }

        if (providerRecyclerView is not null)
        {
            providerRecyclerView.Dispose();
            providerRecyclerView = null;
        }

        if (toCopyImageView is not null)
        {
            toCopyImageView.Dispose();
            toCopyImageView = null;
        }

        // The base cleanup runs last, after this fragment has released its own references.
        base.ReleaseAndroidReferences();
    }

    /// <summary>
    /// Registers every view binding. Most converters map a non-empty string to Visible and a null
    /// or empty one to Gone. Example: a practice whose Web is empty hides both practiceWebTextView
    /// and cardView.
    /// </summary>
    protected override void AttachBindings()
    {
        RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.ProviderParameter.Practice, () => practiceNameTextView.Text, ListStyle.Third, null, null).ConvertSourceToTarget(practice => practice.Name));
        // Duration fills the distance text view, and the two bindings below also use it to control
        // visibility.
        RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.Duration, () => practiceDistanceTextView.Text, ListStyle.Third, null, null));
        RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.ProviderParameter.Practice, () => practiceAddressTextView.Text, ListStyle.Third, null, null).ConvertSourceToTarget(practice => practice.Address));
        RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.ProviderParameter.Practice, () => practicePhoneNumberTextView.Text, ListStyle.Third, null, null).ConvertSourceToTarget(practice => practice.PhoneNumber));
        RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.ProviderParameter.Practice, () => practiceNoteTextView.Text, ListStyle.Third, null, null).ConvertSourceToTarget(practice => practice.Attributes));
        // The note is hidden when the practice's Attributes are null or empty.
        RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.ProviderParameter.Practice, () => practiceNoteTextView.Visibility, ListStyle.Third, null, null).ConvertSourceToTarget(practice => !string.IsNullOrEmpty(practice.Attributes) ? ViewStates.Visible : ViewStates.Gone));
        RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.Duration, () => practiceDistanceTextView.Visibility, ListStyle.Third, null, null).ConvertSourceToTarget(duration => !string.IsNullOrEmpty(duration) ? ViewStates.Visible : ViewStates.Gone));
        // The separator follows the distance text: both are shown only when Duration is non-empty.
        RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.Duration, () => separatorLineView.Visibility, ListStyle.Third, null, null).ConvertSourceToTarget(duration => !string.IsNullOrEmpty(duration) ? ViewStates.Visible : ViewStates.Gone));
        // Bound directly to PhoneNumber, so the call icon and the number hide together when the
        // practice has no number.
        RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.ProviderParameter.Practice.PhoneNumber, () => callImageView.Visibility, ListStyle.Third, null, null).ConvertSourceToTarget(phoneNumber => !string.IsNullOrEmpty(phoneNumber) ? ViewStates.Visible : ViewStates.Gone));
        RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.ProviderParameter.Practice.PhoneNumber, () => practicePhoneNumberTextView.Visibility, ListStyle.Third, null, null).ConvertSourceToTarget(phoneNumber => !string.IsNullOrEmpty(phoneNumber) ? ViewStates.Visible : ViewStates.Gone));
        // Runs UpdateGoogleMapOnPracticeChange on each Practice change; that method only draws
        // once the map exists and while no marker has been drawn.
        RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.ProviderParameter.Practice, ListStyle.First, null, null).WhenSourceChanges(UpdateGoogleMapOnPracticeChange));
        RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.ProviderParameter.Practice, () => practiceWebTextView.Text, ListStyle.Third, null, null).ConvertSourceToTarget(practice => practice.Web));
        RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.ProviderParameter.Practice, () => practiceWebTextView.Visibility, ListStyle.Third, null, null).ConvertSourceToTarget(practice => !string.IsNullOrEmpty(practice.Web) ? ViewStates.Visible : ViewStates.Gone));
        // The card uses the same Web test as the web link, so it appears only for practices with a
        // web address.
        RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.ProviderParameter.Practice, () => cardView.Visibility, ListStyle.Third, null, null).ConvertSourceToTarget(practice => !string.IsNullOrEmpty(practice.Web) ? ViewStates.Visible : ViewStates.Gone));
        RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.ProviderParameter.Practice, () => practiceAdditionalInfoTextView.Text, ListStyle.Third, null, null).ConvertSourceToTarget(practice => practice.AdditionalInfo));
        RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.ProviderParameter.Practice, () => practiceAdditionalInfoTextView.Visibility, ListStyle.Third, null, null).ConvertSourceToTarget(practice => !string.IsNullOrEmpty(practice.AdditionalInfo) ? ViewStates.Visible : ViewStates.Gone));
        RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.ProviderParameter.Practice, () => providerTitleTextView.Visibility, ListStyle.Third, null, null).ConvertSourceToTarget(GetPartnershipTypeRowVisible));
        RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.ProviderParameter.Practice, () => partnershipInfoTextView.Visibility, ListStyle.Third, null, null).ConvertSourceToTarget(GetPartnershipTypeCardViewVisibility));
        // The divider is shown only for Platinum and Partner, while the badge row covers all four
        // types that GetProviderType accepts.
        RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.ProviderParameter.Practice, () => dividerView.Visibility, ListStyle.Third, null, null).ConvertSourceToTarget(practice => practice.Type == PartnershipType.MembersFirstPlatinum || practice.Type == PartnershipType.Partner ? ViewStates.Visible : ViewStates.Gone));
        RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.ProviderParameter.Practice, () => providerTitleTextView.Text, ListStyle.Third, null, null).ConvertSourceToTarget(GetPartnershipTypeText));
        // Rebuilds the partnership info text and its link each time Practice changes.
        RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.ProviderParameter.Practice, ListStyle.First, null, null).WhenSourceChanges(UpdatePracticeDetailsOnChange));
        // The badge background is a rounded shape coloured by partnership type, and it is
        // transparent for other types.
        RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.ProviderParameter.Practice, () => providerTitleTextView.Background, ListStyle.First, null, null).ConvertSourceToTarget(GetBackgroundColor));
        // Invisible rather than Gone keeps the map's space in the layout when the practice has no
        // location.
        RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.ProviderParameter.Practice, () => mapFragment.View.Visibility, ListStyle.Third, null, null).ConvertSourceToTarget(practice => practice?.Location != null ? ViewStates.Visible : ViewStates.Invisible));
        RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.ProviderParameter.ProvidersInPractice, () => providerRecyclerView.Visibility, ListStyle.Third, null, null).ConvertSourceToTarget(items => items != null ? ViewStates.Visible : ViewStates.Gone));
        // The copy icon follows the provider list: both hide only when ProvidersInPractice is
        // null, not when it is empty.
        RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.ProviderParameter.ProvidersInPractice, () => toCopyImageView.Visibility, ListStyle.Third, null, null).ConvertSourceToTarget(items => items != null ? ViewStates.Visible : ViewStates.Gone));
    }

    private RecyclerView.ViewHolder OnProvidersItemCreateViewHolder(ViewGroup parent, int type)
    {
        LayoutInflater layoutInflater = LayoutInflater.FromContext(parent.Context);

        // Inflated against the parent with attachToRoot false, so the row gets the RecyclerView's
        // layout parameters and the RecyclerView attaches it itself.
        var view = layoutInflater?.Inflate(Resource.Layout.row_practice_provider, parent, false);

        return new ChoiceViewHolder(view);
    }

    private void OnProvidersItemBinding(RecyclerView.ViewHolder viewHolder, string boundDataContext, int position)
    {
        // Rows are expected to be ChoiceViewHolder instances whose item view is a TextView; a row
        // of any other shape is left unchanged.
        if (viewHolder is not ChoiceViewHolder providerHolder)
        {
            return;
        }

        if (providerHolder.ItemView is not TextView providerTextView)
        {
            return;
        }

        providerTextView.Text = boundDataContext;
    }

    /// <summary>
    /// True for the four partnership types that get a badge and info text; every other value
    /// returns false.
    /// </summary>
    private bool GetProviderType(PartnershipType partnershipTypeSelection)
    {
        switch (partnershipTypeSelection)
        {
            case PartnershipType.Partner:
            case PartnershipType.MembersFirst:
            case PartnershipType.MembersFirstPlatinum:
            case PartnershipType.MembersFirstUltimate:
                return true;
        }

        return false;
    }

    /// <summary>
    /// Picks a colour resource per partnership type. A null practice or any other type keeps
    /// Transparent, so the badge background shows nothing.
    /// </summary>
    private Drawable GetBackgroundColor(Practice practice)
    {
        var color = Android.Graphics.Color.Transparent;

        if (practice is not null)
        {
            var partnershipType = practice.Type;

            switch (partnershipType)
            {
                case PartnershipType.MembersFirstPlatinum:
                    color = new Android.Graphics.Color(ContextCompat.GetColor(Activity, Resource.Color.BravavelDarkBlue));
                    break;
                case PartnershipType.Partner:
                    color = new Android.Graphics.Color(ContextCompat.GetColor(Activity, Resource.Color.BravavelGreen));
                    break;
                case PartnershipType.MembersFirst:
                    color = new Android.Graphics.Color(ContextCompat.GetColor(Activity, Resource.Color.BravavelBlue));
                    break;
                case PartnershipType.MembersFirstUltimate:
                    color = new Android.Graphics.Color(ContextCompat.GetColor(Activity, Resource.Color.BravavelDarkGreen));
                    break;
            }
        }

        var shape = new GradientDrawable();
        // The large corner radius of 200 rounds the badge ends.
        shape.SetCornerRadius(200f);
        // The cast packs the colour into the ARGB int that SetColor takes.
        shape.SetColor((int)color);
        return shape;
    }

    /// <summary>
    /// Returns the badge label for the practice type, or an empty string for a null practice or any
    /// type not listed.
    /// </summary>
    private string GetPartnershipTypeText(Practice practice)
    {
        if (practice is null)
        {
            return string.Empty;
        }

        var partnershipType = practice.Type;

        switch (partnershipType)
        {
            case PartnershipType.MembersFirstPlatinum:
                return GetString(Resource.String.tag_membersFirstPlatinum);
            case PartnershipType.Partner:
                return GetString(Resource.String.find_provider_boobking_now_tag);
            case PartnershipType.MembersFirst:
                return GetString(Resource.String.tag_membersFirst);
            case PartnershipType.MembersFirstUltimate:
                return GetString(Resource.String.tag_membersFirstUltimate);
        }

        return string.Empty;
    }

    /// <summary>
    /// Fills partnershipInfoTextView for the practice type. The old clickable spans are removed
    /// first, so a link from an earlier practice does not stay when the type changes or the
    /// practice becomes null.
    /// </summary>
    private void SetPartnershipTypeTitleText(Practice practice)
    {
        SpannableTextExtensions.RemoveClickableSpans(partnershipInfoTextView);
        if (practice is null)
        {
            return;
        }

        var partnershipType = practice.Type;

        switch (partnershipType)
        {
            case PartnershipType.MembersFirstPlatinum:
                var info = GetString(Resource.String.more_info_members_first);
                partnershipInfoTextView.Text = GetString(Resource.String.membership_medical_benefits_summary_label);
                SetSpannableHyperlink(info, OnLinkClick);
                break;

            case PartnershipType.Partner:
                var bookInfo = GetString(Resource.String.medical_partner_des);
                partnershipInfoTextView.Text = GetString(Resource.String.medical_partner);
                SetSpannableHyperlink(bookInfo, OnLinkClick);
                // Partner returns where the other cases break; nothing follows the switch, so both
                // end the method in the same way.
                return;

            case PartnershipType.MembersFirst:
                // The MembersFirst text depends on the provider type in the view model's search
                // criteria, not on the practice.
                SetProviderAdditionalData(ViewModel.ProviderParameter);
                break;

            case PartnershipType.MembersFirstUltimate:
                var moreInfoFirstUltimate = GetString(Resource.String.more_info_members_first_ultimate);
                partnershipInfoTextView.Text = GetString(Resource.String.membership_products_extra_benefits_summary_label);
                SetSpannableHyperlink(moreInfoFirstUltimate, OnLinkClick);
                break;

            default:
                // Any other partnership type gets empty info text.
                partnershipInfoTextView.Text = string.Empty;
                return;
        }
    }

    /// <summary>
    /// Sets the label and link for the listed provider types. For any other ProviderType, the text
    /// view keeps whatever text it had, but its spans were already removed by the caller.
    /// </summary>
    private void SetProviderAdditionalData(ProviderSearchCriteria provider)
    {
        var moreInfoMemberFirst = string.Empty;
        switch (provider.Type)
        {
            case ProviderType.Chiropractor:
            case ProviderType.Dentist:
            case ProviderType.Podiatry:
            case ProviderType.Physiotherapist:
                moreInfoMemberFirst = GetString(Resource.String.more_info_members_first_short);
                partnershipInfoTextView.Text = GetString(Resource.String.membership_extras_benefits_summary_label);
                SetSpannableHyperlink(moreInfoMemberFirst, OnLinkClick);
                break;
            case ProviderType.Optical:
                moreInfoMemberFirst = GetString(Resource.String.more_info_members_first_with_glasses);
                partnershipInfoTextView.Text = GetString(Resource.String.membership_extras_benefits_summary_label_with_glasses);
                SetSpannableHyperlink(moreInfoMemberFirst, OnLinkClick);
                break;
        }
    }

    /// <summary>
    /// Applies the HTML to partnershipInfoTextView, with its link coloured BravavelBlue and wired
    /// to the callback.
    /// </summary>
    private void SetSpannableHyperlink(string html, System.Action onLinkClick)
    {
        var linkColour = new Android.Graphics.Color(ContextCompat.GetColor(Activity, Resource.Color.BravavelBlue));
        SpannableTextExtensions.SetHtmlWithClickableLink(partnershipInfoTextView, html, linkColour, onLinkClick, string.Empty);
    }

    /// <summary>
    /// Runs the partnership info command with a null parameter.
    /// </summary>
    private void OnLinkClick()
    {
        ViewModel.ShowPartnershipInfoCommand.Execute(null);
    }

    /// <summary>
    /// Sets the icon and the anchor, the point of the icon placed on the map position, as fractions
    /// of its width and height. Example: (0.28, 1) puts the position 28% in from the icon's left
    /// edge, at its bottom. Platinum and Partner use their own pairs because they get their own
    /// icons.
    /// </summary>
    private void AddPOIPractitionerMarkerCluster(Practice practice, MarkerOptions markerOptions)
    {
        var icon = GetIconDescriptorForProvider(practice.Type);

        switch (practice.Type)
        {
            case PartnershipType.MembersFirstPlatinum:
                markerOptions.SetIcon(icon);
                markerOptions.Anchor(0.44f, 0.72f);
                break;
            case PartnershipType.Partner:
                markerOptions.SetIcon(icon);
                markerOptions.Anchor(0.46f, 0.62f);
                break;
            default:
                markerOptions.SetIcon(icon);
                markerOptions.Anchor(0.28f, 1f);
                break;
        }
    }

    private BitmapDescriptor GetIconDescriptorForProvider(PartnershipType providerPartnershipType)
    {
        // The default icon covers every type except Platinum and Partner, which get dedicated
        // icons below.
        var drawableResourceId = Resource.Drawable.map_icon_none;
        switch (providerPartnershipType)
        {
            case PartnershipType.MembersFirstPlatinum:
                drawableResourceId = Resource.Drawable.map_icon_members_first;
                break;
            case PartnershipType.Partner:
                drawableResourceId = Resource.Drawable.map_icon_partner;
                break;
        }

        return BitmapDescriptorFactory.FromResource(drawableResourceId);
    }

    /// <summary>
    /// Draws the marker only when the map exists and no marker has been drawn yet. Clear removes
    /// anything already on the map before the new marker is added.
    /// </summary>
    private void UpdateGoogleMapOnPracticeChange()
    {
        if (googleMap == null || isMapLoaded)
        {
            return;
        }

        if (ViewModel.ProviderParameter is null ||
           ViewModel.ProviderParameter?.Practice is null ||
           ViewModel.ProviderParameter?.Practice?.Location is null)
        {
            return;
        }

        googleMap.Clear();

        LatLng latLng = new LatLng(ViewModel.ProviderParameter.Practice.Location.Latitude, ViewModel.ProviderParameter.Practice.Location.Longitude);

        MarkerOptions markerOptions = new MarkerOptions().SetPosition(latLng)
                                        .SetTitle(ViewModel.ProviderParameter.Practice.Name)
                                        .SetSnippet(ViewModel.ProviderParameter.Practice.Address);

        AddPOIPractitionerMarkerCluster(ViewModel.ProviderParameter.Practice, markerOptions);
        googleMap.AddMarker(markerOptions);
        isMapLoaded = true;

        CameraUpdate cameraUpdate = CameraUpdateFactory.NewLatLngZoom(latLng, 18);

        googleMap.MoveCamera(cameraUpdate);
    }

    /// <summary>
    /// Shown for the four partnership types that GetProviderType accepts, and Gone for any other.
    /// </summary>
    private ViewStates GetPartnershipTypeRowVisible(Practice practice)
    {
        return GetProviderType(practice.Type) ? ViewStates.Visible : ViewStates.Gone;
    }

    /// <summary>
    /// Uses the same test as the badge row, so the info text and the badge appear together.
    /// </summary>
    private ViewStates GetPartnershipTypeCardViewVisibility(Practice practice)
    {
        return GetProviderType(practice.Type) ? ViewStates.Visible : ViewStates.Gone;
    }

    /// <summary>
    /// Called from the Practice binding; it passes the current practice, which
    /// SetPartnershipTypeTitleText handles even when it is null.
    /// </summary>
    private void UpdatePracticeDetailsOnChange()
    {
        SetPartnershipTypeTitleText(ViewModel.ProviderParameter.Practice);
    }
}
