/*
 * Runs a claim wizard as an Android activity. Each step is a fragment stacked into one content
 * frame, and the footer Next and Previous buttons, the toolbar close icon and the back key are all
 * routed to whichever fragment sits on top. A ClaimFlowService, resolved lazily from a shared
 * Autofac lifetime scope, holds the current flow and step index. On save, the step index, flow
 * name and button and title state go into the bundle. On restore, the flow is resumed, the
 * restored fragments are dropped and every step up to the saved index is pushed again. Click
 * handlers are attached in OnResume and detached in OnPause.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.CoordinatorLayout.Widget;
using Autofac;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Flows;
using Bravavel.Mobile.MyBravavel.Droid;
using Google.Android.Material.AppBar;
using Microsoft.Maui.ApplicationModel;
using Fragment = AndroidX.Fragment.App.Fragment;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace App.Claims;

/// <summary>
/// Locking to portrait and listing orientation and keyboard in ConfigurationChanges stops those
/// changes from recreating the activity; other configuration changes still go through save and
/// restore.
/// </summary>
[Activity(
    ScreenOrientation = ScreenOrientation.Portrait,
    ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden,
    WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateHidden)]

public class ContactsActivity : ResultTrackingActivity, IWizardHost
{
    /// <summary>
    /// Bundle keys written in OnSaveInstanceState and read back in OnRestoreInstanceState; both
    /// sides must use the same key.
    /// </summary>
    private const string FlowKey = "claim.current.flow";
    private const string StepIndexKey = "claim.current.stepindex";
    private const string TitleKey = "activity.title";

    private const string PrevButtonVisibilityKey = "prev.button.visibility";
    private const string NextButtonVisibilityKey = "next.button.visibility";
    private const string NextButtonTitleKey = "next.button.title";
    private const string PrevButtonTitleKey = "prev.button.title";

    /// <summary>
    /// Results carrying this request code finish the child activity and are not passed on to the
    /// current step.
    /// </summary>
    private const int ExternalRequestCode = 5000;

    private CollapsingToolbarLayout? _collapsingToolbarLayout;
    private AppBarLayout? _appBar;
    private Toolbar? _toolbar;
    private Android.Views.View? _headerView;
    private Button? _nextButton;
    private Button? _prevButton;
    private FrameLayout? _contentContainer;

    private ClaimFlowService? _claimFlowService;

    public Button NextButton
    {
        get
        {
            Button? view = this._nextButton;
            // A null lookup result is not cached, so an access before SetContentView just searches
            // again on the next call.
            if (view is null)
            {
                view = this._nextButton = FindViewById<Button>(Resource.Id.next_button);
            }
            return view!;
        }
    }
    /// <summary>
    /// Same button as PrevButton, exposed publicly.
    /// </summary>
    public Button PreviousButton => PrevButton;

    internal Button PrevButton
    {
        get
        {
            Button? view = this._prevButton;
            if (view is null)
            {
                view = this._prevButton = FindViewById<Button>(Resource.Id.prev_button);
            }
            return view!;
        }
    }
    private AppBarLayout AppBar
    {
        get
        {
            AppBarLayout? view = this._appBar;
            if (view is null)
            {
                view = this._appBar = FindViewById<AppBarLayout>(Resource.Id.appBar);
            }
            return view!;
        }
    }
    private Toolbar Toolbar
    {
        get
        {
            Toolbar? view = this._toolbar;
            if (view is null)
            {
                view = this._toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            }
            return view!;
        }
    }
    private CollapsingToolbarLayout CollapsingToolbarLayout
    {
        get
        {
            CollapsingToolbarLayout? view = this._collapsingToolbarLayout;
            if (view is null)
            {
                view = this._collapsingToolbarLayout = FindViewById<CollapsingToolbarLayout>(Resource.Id.collapsingToolbarLayout);
            }
            return view!;
        }
    }
    private FrameLayout ContentContainer
    {
        get
        {
            FrameLayout? view = this._contentContainer;
            if (view is null)
            {
                view = this._contentContainer = FindViewById<FrameLayout>(Resource.Id.toolbarContentContainer);
            }
            return view!;
        }
    }
    /// <summary>
    /// Read from LifetimeScopeHolder on every access; while it is null, the flow part of save and
    /// restore is skipped.
    /// </summary>
    private ILifetimeScope? LifetimeScope => LifetimeScopeHolder.LifetimeScope;

    /// <summary>
    /// Resolved once and then cached; if the scope is not available yet, this returns null and
    /// tries again on the next access.
    /// </summary>
    private ClaimFlowService? ViewModel
    {
        get
        {
            if (this._claimFlowService is null)
            {
                if (LifetimeScope is not null)
                {
                    this._claimFlowService = LifetimeScope.Resolve<ClaimFlowService>();
                }
            }
            return this._claimFlowService;
        }
    }

    /// <summary>
    /// Set for the whole of OnRestoreInstanceState, including across its awaits, and exposed
    /// through IsRestoring.
    /// </summary>
    private bool _isRestoring;

    public bool IsRestoring => this._isRestoring;

    public bool WaitingForCallbackOrResult => ResultReceived;

    /// <summary>
    /// The tag is the fragment's class name, so two steps of the same type share a tag. Every call
    /// adds a back stack entry, which GoBackAsync pops. ExecutePendingTransactions makes the new
    /// fragment the top one before this returns, so GetTopFragment sees it straight away.
    /// </summary>
    public void ShowFragment(Fragment fragment, bool animate)
    {
        var tag = fragment.GetType().Name;
        if (animate)
        {
            SupportFragmentManager.BeginTransaction()
                .SetCustomAnimations(
                    Resource.Animation.enter_from_right,
                    Resource.Animation.exit_to_left,
                    Resource.Animation.enter_from_left,
                    Resource.Animation.exit_to_right)
                .Replace(Resource.Id.content_frame, fragment, tag)
                .AddToBackStack(null)
                .Commit();
        }
        else
        {
            SupportFragmentManager.BeginTransaction()
                .Replace(Resource.Id.content_frame, fragment, tag)
                .AddToBackStack(null)
                .Commit();
        }

        SupportFragmentManager.ExecutePendingTransactions();
    }

    /// <summary>
    /// Pops synchronously; with an empty back stack nothing happens, and the returned task is
    /// already complete.
    /// </summary>
    public Task GoBackAsync()
    {
        SupportFragmentManager.PopBackStackImmediate();
        return Task.CompletedTask;
    }

    /// <summary>
    /// Clears any header content, collapses the app bar without animation, then sets scroll flags
    /// so the bar scrolls away and comes back collapsed. The flags are applied only when the parent
    /// params are AppBarLayout.LayoutParams.
    /// </summary>
    public void ShowClaimActionBar()
    {
        ContentContainer.RemoveAllViews();
        AppBar.SetExpanded(false, false);
        var layoutParams = CollapsingToolbarLayout.LayoutParameters as AppBarLayout.LayoutParams;
        if (layoutParams is not null)
        {
            layoutParams.ScrollFlags = AppBarLayout.LayoutParams.ScrollFlagScroll
                | AppBarLayout.LayoutParams.ScrollFlagExitUntilCollapsed
                | AppBarLayout.LayoutParams.ScrollFlagEnterAlwaysCollapsed;
        }
    }

    public void ShowNavigationButtons()
    {
        PrevButton.Visibility = ViewStates.Visible;
        // The Next label goes back to the default string resource, overriding any step-specific
        // text.
        NextButton.Text = GetString(Resource.String.next);
        NextButton.Visibility = ViewStates.Visible;
    }

    /// <summary>
    /// Next is left to the step: it is the footer button whose text and visibility the step's
    /// footer text sets.
    /// </summary>
    public void HideClaimActionBarButtons()
    {
        PrevButton.Visibility = ViewStates.Gone;
    }

    /// <summary>
    /// Results already reach the step through OnActivityResult, which hands them to the top
    /// fragment when it is an IActivityResultHandler.
    /// </summary>
    public void RegisterStep(IActivityResultHandler step)
    {
    }

    /// <summary>
    /// The base back handling is never called here, so the activity closes only if the step itself
    /// ends it.
    /// </summary>
    public override void OnBackPressed() => PopViewModelOrTriggerBackPress();

    public override void OnAttachFragment(Fragment fragment)
    {
        base.OnAttachFragment(fragment);
        // Each attached fragment that provides a non-empty title replaces the collapsing toolbar
        // title.
        UpdateToolbar(fragment);
    }

    public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
    {
        // The platform helper gets permission results before the base activity does.
        Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

        base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
    }

    protected override void OnActivityResult(int requestCode, Result resultCode, Intent? data)
    {
        base.OnActivityResult(requestCode, resultCode, data);

        if (requestCode == ExternalRequestCode)
        {
            FinishActivity(requestCode);
            return;
        }

        // Any other result goes to the top fragment if it implements IActivityResultHandler;
        // otherwise it is dropped.
        var handler = GetTopFragment() as IActivityResultHandler;
        if (handler is not null)
        {
            handler.OnActivityResult(requestCode, resultCode, data);
        }
    }

    protected override void OnCreate(Bundle? savedInstanceState)
    {
        base.OnCreate(savedInstanceState);

        // The secure flag blocks screenshots and hides the window contents in the recent-apps
        // preview.
        Window?.AddFlags(WindowManagerFlags.Secure);
        Window?.ClearFlags(WindowManagerFlags.Fullscreen);
        Platform.Init(this, savedInstanceState);

        SetContentView(Resource.Layout.activity_fragment);
        // Toolbar has to be looked up after SetContentView, otherwise FindViewById finds nothing.
        SetSupportActionBar(Toolbar);
        Toolbar.Title = string.Empty;
        Toolbar.SetNavigationIcon(Resource.Drawable.ic_clear_white_24dp);
        Toolbar.SetNavigationContentDescription(Resource.String.close);

        // Only a fresh start pushes the first fragment; after recreation, OnRestoreInstanceState
        // rebuilds the steps instead.
        if (savedInstanceState is null)
        {
            var stepFragment = new ClaimServiceFragment();
            ShowFragment(stepFragment, false);
        }
    }

    protected override void OnResume()
    {
        base.OnResume();

        NextButton.Click += NextButtonOnClick;
        PrevButton.Click += PrevButtonOnClick;
        Toolbar.NavigationClick += ToolbarNavigationClick;
    }

    protected override void OnPause()
    {
        NextButton.Click -= NextButtonOnClick;
        PrevButton.Click -= PrevButtonOnClick;
        Toolbar.NavigationClick -= ToolbarNavigationClick;
        base.OnPause();
    }

    protected override void OnDestroy()
    {
        // The AppBar getter may look the view up again here if it was never cached. The behavior
        // is disposed and cleared before its params, and the finally block disposes the params
        // even if disposing the behavior throws.
        if (AppBar is not null)
        {
            var appBarLayoutParams = _appBar!.LayoutParameters as CoordinatorLayout.LayoutParams;
            try
            {
                if (appBarLayoutParams?.Behavior is not null)
                {
                    appBarLayoutParams.Behavior.Dispose();
                    appBarLayoutParams.Behavior = null;
                }
            }
            finally
            {
                appBarLayoutParams?.Dispose();
            }
            _appBar?.Dispose();
            _appBar = null;
        }
        _nextButton?.Dispose();
        _nextButton = null;
        _prevButton?.Dispose();
        _prevButton = null;
        // The toolbar is detached as the action bar before it is disposed.
        SetSupportActionBar(null);
        _toolbar?.Dispose();
        _toolbar = null;
        _collapsingToolbarLayout?.Dispose();
        _collapsingToolbarLayout = null;
        _contentContainer?.Dispose();
        _contentContainer = null;
        _headerView?.Dispose();
        _headerView = null;
        base.OnDestroy();
    }

    protected override void OnSaveInstanceState(Bundle outState)
    {
        // ViewModel is dereferenced without a check on the assumption that a present scope can
        // resolve it. Only the flow name goes into the bundle; the flow's state is handed to the
        // service through SetSavedClaimData. A null flow name is written when there is no flow,
        // and restore treats that as nothing to resume.
        if (LifetimeScope is not null)
        {
            outState.PutInt(StepIndexKey, ViewModel!.CurrentStepIndex);
            if (ViewModel.CurrentFlow is not null)
            {
                var currentFlow = ViewModel.CurrentFlow;
                outState.PutString(FlowKey, currentFlow.FlowName);
                ViewModel.SetSavedClaimData(currentFlow.GetCurrentState());
            }
            else
            {
                outState.PutString(FlowKey, null);
            }
        }

        // Title and button state are saved whether or not a scope exists.
        outState.PutString(TitleKey, CollapsingToolbarLayout.Title);
        outState.PutString(NextButtonTitleKey, NextButton.Text);
        outState.PutInt(NextButtonVisibilityKey, (int)NextButton.Visibility);
        outState.PutString(PrevButtonTitleKey, PrevButton.Text);
        outState.PutInt(PrevButtonVisibilityKey, (int)PrevButton.Visibility);
        base.OnSaveInstanceState(outState);
    }

    /// <summary>
    /// Because this is async void, the framework's call returns at the first await and the rest
    /// runs later. The button state is restored from the bundle first so the footer looks right
    /// while the flow resumes.
    /// </summary>
    protected override async void OnRestoreInstanceState(Bundle savedInstanceState)
    {
        _isRestoring = true;
        base.OnRestoreInstanceState(savedInstanceState);

        var flow = savedInstanceState.GetString(FlowKey);
        CollapsingToolbarLayout.Title = savedInstanceState.GetString(TitleKey);
        NextButton.Text = savedInstanceState.GetString(NextButtonTitleKey);
        NextButton.Visibility = (ViewStates)savedInstanceState.GetInt(NextButtonVisibilityKey);
        PrevButton.Text = savedInstanceState.GetString(PrevButtonTitleKey);
        PrevButton.Visibility = (ViewStates)savedInstanceState.GetInt(PrevButtonVisibilityKey);

        if (LifetimeScope is not null && !string.IsNullOrEmpty(flow))
        {
            // The saved FlowName must match a ClaimFlowType member name; any other value makes
            // Enum.Parse throw.
            var claimFlowType = (ClaimFlowType)Enum.Parse(typeof(ClaimFlowType), flow);
            var stepIndex = savedInstanceState.GetInt(StepIndexKey);
            await ViewModel!.ResumeClaimAsync(LifetimeScope, claimFlowType, stepIndex);

            // The restored back stack is cleared first, so back never replays its transactions
            // over the rebuilt steps.
            SupportFragmentManager.PopBackStackImmediate(null, AndroidX.Fragment.App.FragmentManager.PopBackStackInclusive);
            // Fragments still present after the pop are removed synchronously, and state loss is
            // allowed because the activity may be mid-restore.
            foreach (var fragment in SupportFragmentManager.Fragments)
            {
                SupportFragmentManager.BeginTransaction().Remove(fragment).CommitNowAllowingStateLoss();
            }

            // A new root fragment is built around the resumed flow instance before the steps are
            // stacked on top of it.
            ShowFragment(new ClaimServiceFragment(ViewModel.FlowInstance), false);
            await ContinueFromLastStep(stepIndex);
        }

        _isRestoring = false;
    }

    /// <summary>
    /// Pushes steps 0 through stepIndex inclusive. For example, stepIndex 2 pushes steps 0, 1 and
    /// 2, so Previous walks back through them. A stepIndex at or beyond the step count makes
    /// steps[i] throw.
    /// </summary>
    private async Task ContinueFromLastStep(int stepIndex)
    {
        var steps = await ViewModel!.GetStepsAsync();
        for (var i = 0; i <= stepIndex; i++)
        {
            var step = steps[i];
            var fragment = await ViewModel.GetStepFragmentAsync(step);
            ShowFragment(fragment, false);
        }
    }

    private void PrevButtonOnClick(object? sender, EventArgs eventArgs) => PopViewModelOrTriggerBackPress();

    private void NextButtonOnClick(object? sender, EventArgs eventArgs)
    {
        // If the top fragment does not implement IWizardNavigationHandler, the click is ignored.
        var fragment = GetActiveStepFragment();
        if (fragment is null)
        {
            return;
        }

        fragment.OnNextPressed();
    }

    private IWizardNavigationHandler? GetActiveStepFragment()
    {
        var currentFragment = GetTopFragment();
        if (currentFragment is null)
        {
            return null;
        }

        return currentFragment as IWizardNavigationHandler;
    }

    public void UpdateToolbar(Fragment fragment)
    {
        // The getter can return null if the view cannot be found, for example before the layout is
        // set.
        if (CollapsingToolbarLayout is null)
        {
            return;
        }

        var title = fragment as IToolbarTitleProvider;
        if (title is not null)
        {
            var stringTitle = title.ToolbarTitle;
            // A null or empty title leaves the previous title in place.
            if (!string.IsNullOrEmpty(stringTitle))
            {
                CollapsingToolbarLayout.Title = stringTitle;
            }
        }
    }

    /// <summary>
    /// The top step is whichever fragment currently occupies content_frame.
    /// </summary>
    private Fragment? GetTopFragment() => SupportFragmentManager.FindFragmentById(Resource.Id.content_frame);

    /// <summary>
    /// Back, Previous and the toolbar close icon all end up here. An open overlay on the top
    /// fragment is hidden first and uses up the press; only otherwise does the step's OnPrevPressed
    /// run.
    /// </summary>
    private void PopViewModelOrTriggerBackPress()
    {
        var activeFragment = GetTopFragment() as IOverlayController;
        if (activeFragment is not null && activeFragment.IsShowingOverlay())
        {
            activeFragment.HideOverlay();
            return;
        }

        var fragment = GetActiveStepFragment();
        if (fragment is null)
        {
            return;
        }

        fragment.OnPrevPressed();
    }

    private void ToolbarNavigationClick(object? sender, Toolbar.NavigationClickEventArgs e) => PopViewModelOrTriggerBackPress();
}
