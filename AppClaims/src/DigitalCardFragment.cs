/*
 * Shows a toggle for using a digital card and keeps the card preference in sync with a view model.
 * The starting preference is read from the launching intent through a parameter store on first
 * creation, or from JSON stored in the saved-state bundle on recreation, and is then pushed into
 * the view model. Bindings tie the view model's flags to the switch and to visibility callbacks
 * that show or hide explanatory text, a divider and a login group. A user tap on the switch marks
 * the preference as set and starts an unawaited background save.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.ConstraintLayout.Widget;
using Autofac;
using Bravavel.Mobile.MyBravavel.Droid;
using Bravavel.Mobile.MyBravavel.Droid.Utility;
using Newtonsoft.Json;

namespace App.Claims
{
    public class DigitalCardFragment : BaseFragment<DigitalCardSettingsViewModel>, ITitleProvider
    {
        /// <summary>
        /// Bundle key under which OnSaveInstanceState stores the preference as JSON and
        /// InitialiseCardPreference reads it back.
        /// </summary>
        private const string DigitalCardPreferenceParameterKey = "digicard.key";
        private readonly Lazy<IParameterStore> parameterStore;

        private AndroidX.AppCompat.Widget.Toolbar toolbar;
        private TextView selecteTextView;
        private Switch digitalCardSwitch;
        private TextView digitalCardNeedInternetTextView;
        private TextView ghAppQueueDescriptionTextView;
        private View divider;
        private ConstraintLayout loginGroup;
        private Button learnMoreButton;

        /// <summary>
        /// Null until InitialiseCardPreference loads a value; every method that uses it checks for
        /// null first.
        /// </summary>
        private DigitalCardPreferences digitalCardPreferenceParameter;

        public DigitalCardFragment()
        {
            this.parameterStore = new Lazy<IParameterStore>(() => ContainerBootstrap.Container.Resolve<IParameterStore>());
        }

        public DigitalCardFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer)
        {
            this.parameterStore = new Lazy<IParameterStore>(() => ContainerBootstrap.Container.Resolve<IParameterStore>());
        }

        public override View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            this.ScreenName = StringTable2.Text084;
            var view = inflater.Inflate(Resource.Layout.fragment_digital_card_preference, container, false);
            this.toolbar = view?.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(DroidConstants.NoCoverageDetailsToolbar);
            this.selecteTextView = view?.FindViewById<TextView>(DroidConstants.TextViewSelecte);
            this.digitalCardSwitch = view?.FindViewById<Switch>(DroidConstants.SwitchDigitalCard);
            this.ghAppQueueDescriptionTextView = view?.FindViewById<TextView>(DroidConstants.GhAppQueueDescriptionTxtView);
            this.digitalCardNeedInternetTextView = view?.FindViewById<TextView>(DroidConstants.DigitalCardNeedInternetTextView);
            this.divider = view?.FindViewById<View>(DroidConstants.Divider);
            this.loginGroup = view?.FindViewById<ConstraintLayout>(DroidConstants.LoginGroup);
            this.learnMoreButton = view?.FindViewById<Button>(DroidConstants.LearnMoreButton);
            return view;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            if (this.Activity is AppCompatActivity appCompatActivity)
            {
                this.Activity.Title = GetString(Resource.String.cardPreference_toolbarTitle);
                appCompatActivity.SetSupportActionBar(this.toolbar);
                var actionBar = appCompatActivity.SupportActionBar;
                actionBar?.SetDisplayShowTitleEnabled(true);
            }
            this.toolbar.SetNavigationIcon(Resource.Drawable.ic_arrow_left);
            this.toolbar.SetNavigationContentDescription(Resource.String.content_description_back_button);
            this.toolbar.SetCollapsible(false);
            // Preferences are loaded last, after the toolbar and the learn-more command are set
            // up.
            this.learnMoreButton.SetCommand(ViewModel.LearnMoreCardCommand);
            InitialiseCardPreference(savedInstanceState);
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            if (this.digitalCardPreferenceParameter != null)
            {
                // Copies the switch's current state into the preference object so the saved JSON
                // matches what the user sees.
                this.digitalCardPreferenceParameter.DigitalCardUsed = this.digitalCardSwitch.Checked;
            }
            // A null preference serializes to the JSON text "null"; on restore that string is
            // non-empty but deserializes back to null, so the field stays unset.
            outState.PutString(DigitalCardPreferenceParameterKey, JsonConvert.SerializeObject(this.digitalCardPreferenceParameter));
            base.OnSaveInstanceState(outState);
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            this.toolbar = null;
        }

        public override void OnResume()
        {
            base.OnResume();

            this.digitalCardSwitch.Click += OnDigitalCardSwitchClicked;
            if (this.digitalCardPreferenceParameter != null)
            {
                // Set on resume both on the stored preference and, below, on the view model.
                this.digitalCardPreferenceParameter.DigitalSwitchChanged = true;
            }
            this.toolbar.NavigationClick += OnToolBarNavigationClicked;
            this.ViewModel.DigitalSwitchChanged = true;
        }

        public override void OnPause()
        {
            this.digitalCardSwitch.Click -= OnDigitalCardSwitchClicked;
            this.toolbar.NavigationClick -= OnToolBarNavigationClicked;
            base.OnPause();
        }

        public string GetTitle() => GetString(Resource.String.cardPreference_toolbarTitle);

        protected override void AttachBindings()
        {
            base.AttachBindings();
            // A change to DigitalCardUsed reruns DrawablesOpacity1, a change to
            // HasCardPreferenceSet reruns DisplaySwitchStates, and the third binding pairs
            // DigitalCardUsed with the switch's Checked state.
            this.RegisterBinding<bool, bool>(
                BindingExtensions.BindProperty<bool>(this, () => this.ViewModel.DigitalCardUsed, ListStyle.First, false, false)
                    .WithCallback(this.DrawablesOpacity1));
            this.RegisterBinding<bool, bool>(
                BindingExtensions.BindProperty<bool>(this, () => this.ViewModel.HasCardPreferenceSet, ListStyle.First, false, false)
                    .WithCallback(this.DisplaySwitchStates));
            this.RegisterBinding<bool, bool>(
                BindingExtensions.BindPropertyPair<bool, bool>(this, () => this.ViewModel.DigitalCardUsed, () => this.digitalCardSwitch.Checked, ListStyle.Third, false, false));
        }

        protected override void ReleaseAndroidReferences()
        {
            base.ReleaseAndroidReferences();
            this.toolbar?.Dispose();
            this.toolbar = null;

            this.selecteTextView?.Dispose();
            this.selecteTextView = null;

            this.digitalCardSwitch?.Dispose();
            this.digitalCardSwitch = null;

            this.digitalCardNeedInternetTextView?.Dispose();
            this.digitalCardNeedInternetTextView = null;

            this.ghAppQueueDescriptionTextView?.Dispose();
            this.ghAppQueueDescriptionTextView = null;

            this.divider?.Dispose();
            this.divider = null;

            this.loginGroup?.Dispose();
            this.loginGroup = null;

            this.learnMoreButton?.Dispose();
            this.learnMoreButton = null;
        }

        private void OnDigitalCardSwitchClicked(object sender, EventArgs e)
        {
            // Any user tap counts as a preference choice, so the prompt shown by
            // DisplaySwitchStates is hidden from now on.
            ViewModel.HasCardPreferenceSet = true;
            ViewModel.DigitalCardUsed = digitalCardSwitch.Checked;
            // The save runs on the thread pool and is not awaited, so the handler returns at once
            // and the accessibility announcement is not delayed by it.
            _ = Task.Run(UpdateSwitchValueAsync).ConfigureAwait(false);
            digitalCardSwitch.AnnounceForAccessibility(this.Activity?.GetString(Resource.String.card_preference_save_notification_text));
        }

        private void InitialiseCardPreference(Bundle savedInstanceState)
        {
            Intent intent = (Activity as Activity)?.Intent;

            // Only a first creation with an intent reads from the parameter store; every other
            // case, including a null bundle with no intent, falls to the saved-state branch, where
            // a null bundle gives null JSON and nothing is loaded.
            if (savedInstanceState == null && intent != null)
            {
                try
                {
                    // A missing or malformed parameter ends in one of the swallowed exceptions and
                    // leaves the field null, so the view model keeps its own defaults.
                    this.digitalCardPreferenceParameter = this.parameterStore.Value.GetAndRemoveParameter<DigitalCardPreferences>(intent);
                }
                catch (NullReferenceException)
                {
                }
                catch (JsonException)
                {
                }
            }
            else
            {
                try
                {
                    var jsonData = savedInstanceState?.GetString(DigitalCardPreferenceParameterKey);

                    if (!string.IsNullOrEmpty(jsonData))
                    {
                        this.digitalCardPreferenceParameter = JsonConvert.DeserializeObject<DigitalCardPreferences>(jsonData);
                    }
                }
                catch (Java.Lang.IllegalStateException)
                {
                }
                catch (JsonException)
                {
                }
            }

            if (this.digitalCardPreferenceParameter != null)
            {
                // Skipped when nothing could be loaded from either source.
                this.ViewModel.ApplyPreferences(this.digitalCardPreferenceParameter);
            }
        }

        private void OnToolBarNavigationClicked(object sender, AndroidX.AppCompat.Widget.Toolbar.NavigationClickEventArgs e)
        {
            Activity activity = this.Activity;
            // The toolbar arrow reuses the activity's own back handling rather than popping the
            // fragment here.
            activity?.OnBackPressed();
        }

        private void DisplaySwitchStates()
        {
            // With HasCardPreferenceSet true and DigitalCardUsed false, this hides the prompt,
            // hides the internet notice and shows the queue description; with both true only the
            // internet notice of the three remains.
            this.selecteTextView.Visibility = this.ViewModel.HasCardPreferenceSet ? ViewStates.Gone : ViewStates.Visible;
            this.digitalCardNeedInternetTextView.Visibility = this.ViewModel.HasCardPreferenceSet && this.ViewModel.DigitalCardUsed ? ViewStates.Visible : ViewStates.Gone;
            this.ghAppQueueDescriptionTextView.Visibility = this.ViewModel.HasCardPreferenceSet && !this.ViewModel.DigitalCardUsed ? ViewStates.Visible : ViewStates.Gone;
        }

        private void DrawablesOpacity1()
        {
            // Repeats the two text rules from DisplaySwitchStates so they also update when only
            // DigitalCardUsed changes.
            this.digitalCardNeedInternetTextView.Visibility = this.ViewModel.HasCardPreferenceSet && this.ViewModel.DigitalCardUsed ? ViewStates.Visible : ViewStates.Gone;
            this.ghAppQueueDescriptionTextView.Visibility = this.ViewModel.HasCardPreferenceSet && !this.ViewModel.DigitalCardUsed ? ViewStates.Visible : ViewStates.Gone;
            // Divider and login group are shown only while the digital card is not in use.
            this.divider.Visibility = this.ViewModel.DigitalCardUsed ? ViewStates.Gone : ViewStates.Visible;
            this.loginGroup.Visibility = this.ViewModel.DigitalCardUsed ? ViewStates.Gone : ViewStates.Visible;
        }

        private async Task UpdateSwitchValueAsync()
        {
            // Passes the switch's current Checked state together with true to the view model's
            // save.
            await this.ViewModel.ApplyCardPreferenceAsync(this.digitalCardSwitch.Checked, true);
        }
    }
}
