/*
 * Shows a layout with a bottom button bar whose primary action runs the ForceLogoutViewModel's
 * continue command, and starts the view model's fetch once the activity is created.
 */
using System;
using Android.Views;
using Autofac;
using CommunityToolkit.Mvvm.Input;
using AndroidX.Fragment.App;

namespace App.Claims;

public class SetupFragment : BaseFragment<ForceLogoutViewModel>, IBackPressHandler, IFragmentOverlayPolicy
{
    private BottomButtonBar? bottomButtonBar;
    public SetupFragment()
    {
    }
    public SetupFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
    {
    }

    /// <summary>
    /// Any fragment except another SetupFragment may be shown over this one, so this screen is not
    /// stacked on itself.
    /// </summary>
    public bool CanShowFragmentOver(AndroidX.Fragment.App.Fragment localFragment, Android.App.Activity newActivity)
    {
        return !(localFragment is SetupFragment);
    }

    public override View? OnCreateView(LayoutInflater? inflater, ViewGroup? container, Android.OS.Bundle? savedInstanceState)
    {
        var view = inflater?.Inflate(Resource.Layout.ForceLogoutLayout, container, false);
        // The bar is looked up during inflation and kept until ReleaseAndroidReferences disposes
        // it.
        this.bottomButtonBar = view?.FindViewById<BottomButtonBar>(Resource.Id.bottom_button_bar);
        return view;
    }

    public override void OnActivityCreated(Android.OS.Bundle? savedInstanceState)
    {
        base.OnActivityCreated(savedInstanceState);
        // The button is wired in OnActivityCreated, after OnCreateView has set bottomButtonBar.
        this.SetupContinueButton();
        ViewModel.StartFetchAndLog();
    }

    public void BackPressed()
    {
    }

    private void SetupContinueButton()
    {
        this.bottomButtonBar.PrimaryClick = new ActionCommand(OnContinueClicked, false);
    }

    private void OnContinueClicked()
    {
       // Clicks are forwarded to the view model's command with no parameter.
       ViewModel.ContinueCommand.Execute(null);
    }

    protected override void ReleaseAndroidReferences()
    {
        base.ReleaseAndroidReferences();
        this.bottomButtonBar?.Dispose();
        this.bottomButtonBar = null;
    }
}
