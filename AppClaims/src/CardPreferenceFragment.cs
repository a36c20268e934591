/*
 * Shows a screen where the user picks a digital or a plastic card and hands that choice to the
 * view model. Views are looked up once the layout is inflated, and the toolbar is installed as the
 * activity's action bar. Button and toolbar handlers are attached in OnResume and removed in
 * OnPause, so they exist only while the fragment is resumed. Every exit path, whether a preference
 * button, the toolbar arrow or the back key, passes GoBack to a view model command, and the
 * command decides when to call it. ReleaseAndroidReferences detaches the action bar and disposes
 * the views.
 */
using System;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Person;
using Android.Views;
using Android.OS;
using Bravavel.Mobile.MyBravavel.Droid;
namespace App.Claims {
public class CardPreferenceFragment : DismissibleFragmentBase<PreferenceViewModel>, IBackPressHandler, IFragmentOverlayPolicy {
private BottomButtonBar buttonBar;
private AndroidX.AppCompat.Widget.Toolbar toolbar;
			public CardPreferenceFragment() {}
			public CardPreferenceFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer){}

			/// <summary>
			/// Returns true only when the other fragment is a HomeMenuFragment; any other fragment
			/// type returns false.
			/// </summary>
			public bool CanShowFragmentOver(Fragment other, Android.App.Activity activity) => other is HomeMenuFragment;

			public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
			{
				var view = inflater.Inflate(Resource.Layout.DigitalCards, container, false);
				toolbar = view?.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
				buttonBar = view?.FindViewById<BottomButtonBar>(Resource.Id.arcView);
				return view;
			}

			public override void OnViewCreated(View view, Bundle? savedInstanceState)
			{
			base.OnViewCreated(view, savedInstanceState);
			SetUpToolBar(RequireActivity());
			}

			public override void OnResume() {
			base.OnResume();
			SetupBindings();
			}

			public override void OnPause() {
			ClearBindings();
			base.OnPause();
			}

			public void BackPressed()
			{
				// GoBack is passed as a callback, so the fragment leaves the screen only if
				// CloseCommand invokes it.
				ViewModel.CloseCommand.Execute(new Action(GoBack));
			}

			protected override void ReleaseAndroidReferences()
			{
				base.ReleaseAndroidReferences();
				if (Activity is AppCompatActivity activityCompat)
				{
					// Clears the action bar so that the activity no longer holds the toolbar that
					// is disposed below.
					activityCompat.SetSupportActionBar(null);
				}

				buttonBar?.Dispose();
				buttonBar = null;
				toolbar?.Dispose();
				toolbar = null;
			}

			private void SetUpToolBar(FragmentActivity activity)
			{
				if (activity is AppCompatActivity activityCompat)
				{
					toolbar?.SetNavigationIcon(Resource.Drawable.ic_arrow_left);
					toolbar?.SetTitle(Resource.String.DigitalCardFragment_Preference_Title);
					activityCompat.SetSupportActionBar(toolbar);
				}
			}

			private void SetupBindings()
			{
				// Each resume replaces both click commands, and ClearBindings sets them back to
				// null on pause.
				buttonBar.PrimaryClick = new ActionCommand(SetPreferedCard, false);
				buttonBar.SecondaryClick = new ActionCommand(SetPaperCard, false);
				// The += here is paired with the -= in ClearBindings, so repeated resume and pause
				// cycles never stack up duplicate handlers.
				toolbar.NavigationClick += OnNavigationClick;
			}

			private void ClearBindings()
			{
				buttonBar.PrimaryClick = null;
				buttonBar.SecondaryClick = null;

				toolbar.NavigationClick -= OnNavigationClick;
			}

			private void SetPreferedCard()
			{
				// The chosen preference and the GoBack callback travel together, so the view model
				// can close the screen once the change is handled.
				ViewModel.SetPreferenceCommand.Execute(new CardPreferenceChange(CardPreference.DigitalCard, GoBack));
			}

		    private void SetPaperCard()
		    {
		        ViewModel.SetPreferenceCommand.Execute(new CardPreferenceChange(CardPreference.PlasticCard, GoBack));
		    }
			private void OnNavigationClick(object? sender, EventArgs e)
			{
				ViewModel.CloseCommand.Execute(new Action(GoBack));
			}
			/// <summary>
			/// Returns without doing anything when the fragment is no longer attached to an
			/// activity.
			/// </summary>
			private void GoBack()
			{
				var fragmentManager = Activity?.SupportFragmentManager;
				if (fragmentManager is null)
				{
					return;
				}

				// Pops only this overlay's entry, and it runs immediately rather than being queued.
				fragmentManager.PopBackStackImmediate();
			}
			}
			}
