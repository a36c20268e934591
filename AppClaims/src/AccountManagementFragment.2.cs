/*
 * Builds an Android account-management screen on top of an AccountSecurityViewModel: OnCreateView
 * inflates the layout, caches the toolbar, the three editable rows, the scroll view and two
 * buttons in fields, and fills three alert boxes with text. OnActivityCreated then installs the
 * toolbar as the support action bar and wires the rows and buttons to view-model commands, so it
 * depends on those fields having been set first. The started action and the banner flag go into
 * the instance-state bundle and are handed back to the view model on restore. A one-way binding on
 * ShowSuccessBanner shows or hides the email alert box and scrolls to it, and
 * ReleaseAndroidReferences disposes and clears every cached view.
 */
using System;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using Bravavel.Mobile.MyBravavel.Core.Services.AccountManagement;
using Bravavel.Mobile.MyBravavel.Droid;
using static Android.Views.ViewGroup;

using View = Android.Views.View;

namespace App.Claims;

/// <summary>
/// Fragment whose view-model type is fixed by the generic argument, so ViewModel is used here
/// without casts.
/// </summary>
public class AccountManagementFragment : ViewModelFragment2<AccountSecurityViewModel>
{
    private const string StartedActionIndexKey = "mybupa.account.management.current.action";
    private const string ShowSuccessBannerKey = "mybupa.account.management.success";

    private Android.Widget.ScrollView? scrollView;
    private Button? emailContactUsButton;
    private AndroidX.AppCompat.Widget.Toolbar? toolbar;
    private View? emailRow;
    private View? usernameRow;
    private View? phoneRow;
    /// <summary>
    /// Holds the email alert box found in InflateEmailAlertBox; CentringSuccessBanner toggles and
    /// scrolls to this same view.
    /// </summary>
    private View? successBanner;
    private Button? contactUsOnChatButton;

    /// <summary>
    /// Inflates without attaching to the container (false), as a fragment's view must be returned
    /// unattached.
    /// </summary>
    public override View OnCreateView(Android.Views.LayoutInflater inflater,
        ViewGroup? container,
        Android.OS.Bundle? savedInstanceState)
    {
        var view = inflater.Inflate(
            Resource.Layout.fragment_account_management_edit_fields, container, false);

        toolbar = view?.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
        emailRow = view?.FindViewById<View>(Resource.Id.account_management_edit_fields_email);
        usernameRow = view?.FindViewById<View>(Resource.Id.account_management_edit_fields_username);
        phoneRow = view?.FindViewById<View>(Resource.Id.account_management_edit_fields_phone);
        scrollView = view?.FindViewById<Android.Widget.ScrollView>(Resource.Id.account_management_edit_fields_scroll_view);

        // Each Inflate helper reads from the inflated view and tolerates a null view through
        // null-conditional lookups.
        InflateEmailAlertBox(view);
        InflateUsernameAlertBox(view);
        InflatePhoneAlertBox(view);

        return view;
    }

    public override void OnActivityCreated(Android.OS.Bundle? savedInstanceState)
    {
        base.OnActivityCreated(savedInstanceState);

        if (Activity is AppCompatActivity activity)
        {
            activity.Title = GetString(Ids.accountManagementEditTitle);
            activity.SetSupportActionBar(toolbar);

            toolbar?.SetNavigationIcon(Resource.Drawable.ic_back_arrow);
            toolbar?.SetNavigationContentDescription(Resource.String.back_button_content_description);
            activity.SupportActionBar?.SetDisplayShowTitleEnabled(true);
        }

        // The three rows share the same command and differ only in the AccountManageAction passed,
        // so each row starts its own change flow.
        BindingFactory2.SetActionWithExternalLinkBehaviour(usernameRow, ResourceStrings.GetString(16774), ViewModel.ChangeAccountManagement, AccountManageAction.UpdatePassword);
        BindingFactory2.SetActionWithExternalLinkBehaviour(emailRow, ResourceStrings.GetString(16774), ViewModel.ChangeAccountManagement, AccountManageAction.UpdateEmail);
        BindingFactory2.SetActionWithExternalLinkBehaviour(phoneRow, ResourceStrings.GetString(16774), ViewModel.ChangeAccountManagement, AccountManageAction.UpdateMobile);
        // Both contact buttons run NavigateToContactsCommand; if their helper found no button, a
        // null view is passed here.
        BindingFactory2.SetCommand(emailContactUsButton, ResourceStrings.GetString(16774), ViewModel.NavigateToContactsCommand);
        BindingFactory2.SetCommand(contactUsOnChatButton, ResourceStrings.GetString(16774), ViewModel.NavigateToContactsCommand);
    }

    public override void OnResume()
    {
        base.OnResume();

        // Subscribed here and removed in OnPause so the handler is attached once per resume; the
        // null-forgiving operator assumes OnCreateView found a toolbar.
        toolbar!.NavigationClick += OnNavigationClicked;

        // Runs the view model's resume command each time the fragment returns to the foreground.
        ViewModel.AppResumedCommand.Execute(null);
    }

    public override void OnPause()
    {
        toolbar!.NavigationClick -= OnNavigationClicked;

        base.OnPause();
    }

    public override void OnSaveInstanceState(Android.OS.Bundle outState)
    {
        base.OnSaveInstanceState(outState);

        // A nullable action is stored as its integer value, with -1 standing for no action, since
        // a bundle int cannot hold null.
        outState.PutInt(
            ResourceStrings.GetString(16944),
            ViewModel.StartedAction.HasValue ? (int)ViewModel.StartedAction.Value : -1);
        outState.PutBoolean(
            ResourceStrings.GetString(17320),
            ViewModel.ShowSuccessBanner);
    }

    public override void OnViewStateRestored(Android.OS.Bundle? savedInstanceState)
    {
        base.OnViewStateRestored(savedInstanceState);

        // A null bundle means a fresh start, so the view model keeps its current state.
        if (savedInstanceState == null)
        {
            return;
        }

        var showSuccessBanner = savedInstanceState.GetBoolean(
            ResourceStrings.GetString(17384),
            false);

        var index = savedInstanceState.GetInt(
            ResourceStrings.GetString(19630),
            -1);

        // Only a non-negative index becomes an action; for example a stored 2 is cast back to the
        // AccountManageAction whose value is 2, while -1 gives null.
        AccountManageAction? startedAction = index >= 0
            ? (AccountManageAction)index
            : null;

        ViewModel.SetAccountResult(startedAction, showSuccessBanner);
    }

    protected override void AttachBindings()
    {
        base.AttachBindings();

        // When ShowSuccessBanner changes, CentringSuccessBanner runs to update the banner's
        // visibility and scroll position.
        this.RegisterBinding<bool, bool>(
            BindingFactory.SetBinding(this, () => ViewModel.ShowSuccessBanner, BindingMode.OneWay, false, false)
                .WhenSourceChanges(CentringSuccessBanner));
    }

    protected override void ReleaseAndroidReferences()
    {
        base.ReleaseAndroidReferences();

        // Release the reference held by the Activity.
        if (Activity is AppCompatActivity activity)
        {
            // Cleared before the toolbar is disposed so the activity no longer points at a
            // disposed view.
            activity.SetSupportActionBar(null);
        }

        // Each cached view is disposed and then set to null, so a later lookup through these
        // fields sees null rather than a released object.
        toolbar?.Dispose();
        emailContactUsButton?.Dispose();
        toolbar = null;
        emailContactUsButton = null;
        emailRow?.Dispose();
        emailRow = null;
        usernameRow?.Dispose();
        usernameRow = null;
        phoneRow?.Dispose();
        phoneRow = null;
        successBanner?.Dispose();
        successBanner = null;
        contactUsOnChatButton?.Dispose();
        contactUsOnChatButton = null;
        scrollView?.Dispose();
        scrollView = null;
    }

    private void InflateUsernameAlertBox(View? view)
    {
        var usernameAlertBox = view?.FindViewById<ViewGroup>(Resource.Id.account_management_edit_fields_username_alert_box);
        if (usernameAlertBox?.LayoutParameters is MarginLayoutParams layoutParams)
        {
            // Falls back to a margin of 0 when no context or resources are reachable; the same
            // value is applied on all four sides.
            var horizontalMargin = view?.Context?.Resources?.GetDimensionPixelSize(Resource.Dimension.default_margin) ?? 0;
            layoutParams.SetMargins(horizontalMargin, horizontalMargin, horizontalMargin, horizontalMargin);
        }

        usernameAlertBox?.SetBackgroundResource(Resource.Drawable.alert_bg_for_android);

        var titleTextView = usernameAlertBox?.FindViewById<TextView>(Resource.Id.alert_box_section_name);
        // This button lives inside the username alert box and is stored for the contact binding
        // set in OnActivityCreated.
        contactUsOnChatButton = usernameAlertBox?.FindViewById<Button>(Resource.Id.alert_box_section_button);

        if (titleTextView != null)
        {
            titleTextView.Text = GetString(Ids.accountManagementEditUsernameTitle);
        }

        if (contactUsOnChatButton != null)
        {
            contactUsOnChatButton.Text = GetString(Ids.accountManagementEditResetPasswordToChange);
        }
    }

    private void InflateEmailAlertBox(View? view)
    {
        // The email alert box doubles as the success banner; if it is missing, none of its
        // children or its contact button are set up.
        successBanner = view?.FindViewById<View>(Resource.Id.account_management_edit_fields_email_alert_box);

        if(successBanner == null) return;

        var layoutParams = successBanner?.LayoutParameters as MarginLayoutParams;

        if (layoutParams != null)
        {
            var horizontalMargin = view?.Context?.Resources?.GetDimensionPixelSize(Resource.Dimension.default_margin) ?? 0;
            // Keeps the layout's own top margin and overrides only the left, right and bottom
            // margins.
            var topMargin = layoutParams.TopMargin;
            layoutParams.SetMargins(horizontalMargin, topMargin, horizontalMargin, horizontalMargin);
        }

        successBanner?.SetBackgroundResource(Resource.Drawable.alert_bg_for_android);

        var emailContactUsAlertBox = successBanner?.FindViewById<ImageView>(Resource.Id.alert_box_success_banner_icon);
        var titleEmailContactUsTextView = successBanner?.FindViewById<TextView>(Resource.Id.alert_box_success_banner_title);
        var descriptionEmailContactUsTextView = successBanner?.FindViewById<TextView>(Resource.Id.alert_box_section_name);
        emailContactUsAlertBox?.SetImageResource(Resource.Drawable.ic_email_contact_banner);

        if (titleEmailContactUsTextView != null)
        {
            titleEmailContactUsTextView.Text = GetString(Ids.editEmailContactUsBanner);
        }

        if (descriptionEmailContactUsTextView != null)
        {
            descriptionEmailContactUsTextView.Text = GetString(Ids.editEmailContactUsBannerMessage);
        }

        // Stored in a field so OnActivityCreated can bind it and ReleaseAndroidReferences can
        // dispose it.
        emailContactUsButton = successBanner?.FindViewById<Button>(Resource.Id.alert_box_section_button);
        if (emailContactUsButton != null)
        {
            emailContactUsButton.Text = GetString(Ids.accountManagementEditContactUsSuccessBannerContactUs);
        }
    }

    private void InflatePhoneAlertBox(View? view)
    {
        // Only the section title is set for the phone box; its margins and background are left as
        // inflated.
        var phoneAlertBox = view?.FindViewById<ViewGroup>(Resource.Id.account_management_edit_fields_phone_alert_box);

        var titleTextView = phoneAlertBox?.FindViewById<TextView>(Resource.Id.alert_box_section_name);

        if (titleTextView != null)
        {
            titleTextView.Text = GetString(Ids.accountManagementEditPhoneTitle);
        }
    }

    private void OnNavigationClicked(object? sender, AndroidX.AppCompat.Widget.Toolbar.NavigationClickEventArgs e)
    {
        // Returns quietly when the fragment is detached and has no activity.
        var activity = (Android.App.Activity?)Activity;
        if (activity == null) return;

        // Delegates toolbar back navigation to the activity's back handling.
        activity.OnBackPressed();
    }

    private void CentringSuccessBanner()
    {
        if (successBanner == null)
        {
            return;
        }

        // Visibility follows the flag: Gone removes the banner from layout, and no scrolling
        // happens when it is hidden.
        successBanner.Visibility = ViewModel.ShowSuccessBanner ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
        if (!ViewModel.ShowSuccessBanner)
        {
            return;
        }

        var location = new int[2];
        // Reads the banner's position in the window; index 1 holds its vertical coordinate.
        successBanner.GetLocationInWindow(location);

        // Scrolls vertically to that coordinate, clamped at 0, so for example a position of -40
        // scrolls to the top.
        scrollView?.SmoothScrollTo(0, Java.Lang.Math.Max(0, location[1]));
    }
}
