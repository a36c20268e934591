/*
 * Drives a change-PIN form: it inflates the layout, wires the toolbar as the action bar with a
 * back arrow, and binds the existing, new and confirm PIN boxes to the view model. While the
 * fragment is resumed, the update button and two view-model events are hooked up, and the hooks
 * are removed again on pause. Errors reach the input layouts by two routes: view-model PIN results
 * and field validation. Tapping back, or a successful update, goes back through the activity.
 */
namespace App.Claims;

using Android.OS;
using Android.Views;
using Android.Widget;
using Bravavel.Mobile.MyBravavel.Droid;
using Google.Android.Material.TextField;

public class ChangePinFragment : FormFragment<SettingsChangePinViewModel>, IWizardButtonTitles, ITitleProvider, View.IOnClickListener
{
    public const string ChangePinTag = "settings.changepin";
    private TextInputLayout __existingPinLayout;
    private TextInputEditText __existingPinEditText;
    private TextInputLayout __newPinLayout;
    private TextInputEditText __newPinEditText;
    private TextInputLayout __confirmNewPinLayout;
    private TextInputEditText __confirmNewPinEditText;
    private AndroidX.AppCompat.Widget.Toolbar __toolBar;
    private Button updatePinButton;
#nullable disable
    public ChangePinFragment()
    {
    }
#nullable enable
    public ChangePinFragment(IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer)
      : base(handle, transfer)
    {
    }

    public override global::Android.Views.View? OnCreateView(
      LayoutInflater inflater,
      ViewGroup? container,
      Bundle? savedInstanceState)
    {
      this.ScreenName = StringTable2.Text054;
      // The null root means no parent layout parameters are applied; the inflated root itself is
      // returned and searched for the child views.
      View view = inflater.Inflate(Resource.Layout.fragment_onboarding_change_pin, null);
      this.__existingPinEditText = view.FindViewById<TextInputEditText>(Resource.Id.existing_pin_edit_text);
      this.__existingPinLayout = view.FindViewById<TextInputLayout>(Resource.Id.existing_pin_text_input_);
      // The null-forgiving operator asserts that the fragment is attached, since the title is set
      // directly on the activity.
      this.Activity!.Title = this.GetString(Resource.String.onboarding_change_pin_title);
      this.updatePinButton = view.FindViewById<Button>(Resource.Id.updatePinButton);
      this.__newPinEditText = view.FindViewById<TextInputEditText>(Resource.Id.new_pin);
      this.__newPinLayout = view.FindViewById<TextInputLayout>(Resource.Id.new_pin_text_input_);
      this.__confirmNewPinEditText = view.FindViewById<TextInputEditText>(Resource.Id.confirm_new_pin);
      this.__confirmNewPinLayout = view.FindViewById<TextInputLayout>(Resource.Id.confirm_new_pin_text_input_);
      this.__toolBar = view.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar)!;
      // The action bar is only replaced when the host is an AppCompat activity; other hosts keep
      // the toolbar as a plain view.
      if (this.Activity as AndroidX.AppCompat.App.AppCompatActivity != null)
        ((AndroidX.AppCompat.App.AppCompatActivity) this.Activity).SetSupportActionBar(this.__toolBar);
      this.__toolBar.SetNavigationIcon(Resource.Drawable.vector_arrow_back);
      // The fragment is the navigation listener, so the back arrow runs OnClick.
      this.__toolBar.SetNavigationOnClickListener(this);
      this.__toolBar.SetNavigationContentDescription(Resource.String.accessibility_back_button_content_description);
      this.__toolBar.SetCollapsible(false);
      if (this.Activity as AndroidX.AppCompat.App.AppCompatActivity != null)
        ((AndroidX.AppCompat.App.AppCompatActivity) this.Activity).SupportActionBar.SetDisplayShowTitleEnabled(true);
      return view;
    }

    /// <summary>
    /// Serves both the toolbar back arrow and a successful update, and ignores v. The cast is
    /// unchecked, so a host that is not an AppCompat activity throws here.
    /// </summary>
    public void OnClick(View? v) => ((AndroidX.AppCompat.App.AppCompatActivity) this.Activity).OnBackPressed();

    /// <summary>
    /// Disposes each widget wrapper held by the fragment and clears the field. The null checks make
    /// it skip any field already cleared, for example by OnDestroyView.
    /// </summary>
    protected override void ReleaseAndroidReferences()
    {
      base.ReleaseAndroidReferences();
      if (this.__existingPinLayout != null)
      {
        this.__existingPinLayout.Dispose();
        this.__existingPinLayout = null;
      }
      if (this.__existingPinEditText != null)
      {
        this.__existingPinEditText.Dispose();
        this.__existingPinEditText = null;
      }
      if (this.__newPinLayout != null)
      {
        this.__newPinLayout.Dispose();
        this.__newPinLayout = null;
      }
      if (this.__newPinEditText != null)
      {
        this.__newPinEditText.Dispose();
        this.__newPinEditText = null;
      }
      if (this.__confirmNewPinLayout != null)
      {
        this.__confirmNewPinLayout.Dispose();
        this.__confirmNewPinLayout = null;
      }
      if (this.__confirmNewPinEditText != null)
      {
        this.__confirmNewPinEditText.Dispose();
        this.__confirmNewPinEditText = null;
      }
      if (this.__toolBar != null)
      {
        this.__toolBar.Dispose();
        this.__toolBar = null;
      }
      if (this.updatePinButton == null)
        return;
      this.updatePinButton.Dispose();
      this.updatePinButton = null;
    }

    /// <summary>
    /// Only drops the references without disposing them, so the destroyed view is no longer
    /// reachable from the fragment.
    /// </summary>
    public override void OnDestroyView()
    {
      base.OnDestroyView();
      this.__newPinLayout = null;
      this.__confirmNewPinEditText = null;
      this.__confirmNewPinLayout = null;
      this.__existingPinLayout = null;
      this.updatePinButton = null;
      this.__toolBar = null;
      this.__existingPinEditText = null;
      this.__newPinEditText = null;
    }

    public string GetNextButtonTitle() => this.GetString(Resource.String.onboarding_continue_button_title);

    public string GetPreviousButtonTitle() => string.Empty;

    /// <summary>
    /// Subscriptions are added here and removed in OnPause, so repeated resume/pause cycles never
    /// stack duplicate handlers.
    /// </summary>
    public override void OnResume()
    {
      base.OnResume();
      this.updatePinButton.Click += new global::System.EventHandler(this.__onClickChangePinCommand);
      this.ViewModel.MessageRaised += new global::System.EventHandler<PinResultEventArgs>(this.__showPinErrorHandlerditor);
      this.ViewModel.ClearRequested += new global::System.EventHandler(this.__invalidPinEventHandlerEditor);
    }

    public override void OnPause()
    {
      base.OnPause();
      // Removal works with a new delegate because delegates compare equal when target and method
      // match.
      this.ViewModel.MessageRaised -= new global::System.EventHandler<PinResultEventArgs>(this.__showPinErrorHandlerditor);
      this.updatePinButton.Click -= new global::System.EventHandler(this.__onClickChangePinCommand);
      this.ViewModel.ClearRequested -= new global::System.EventHandler(this.__invalidPinEventHandlerEditor);
    }

    /// <summary>
    /// Runs on the view model's ClearRequested event and clears the error text on all three
    /// layouts.
    /// </summary>
    private void __invalidPinEventHandlerEditor(object? sender, EventArgs e)
    {
      this.__existingPinLayout.Error = null;
      this.__newPinLayout.Error = null;
      this.__confirmNewPinLayout.Error = null;
    }

    /// <summary>
    /// The command receives the callback itself as its parameter, so the view model can report the
    /// outcome through __showPinErrorHandlerPin.
    /// </summary>
    private void __onClickChangePinCommand(object? sender, EventArgs e)
    {
      Action<bool> executionHandler = new Action<bool>(this.__showPinErrorHandlerPin);
      this.ViewModel.UpdatePinCommand.Execute((object) executionHandler);
    }

    /// <summary>
    /// A failed update is ignored here. Only success closes the screen, by reusing the
    /// back-navigation path in OnClick.
    /// </summary>
    private void __showPinErrorHandlerPin(bool isSuccess)
    {
      if (!isSuccess)
        return;
      this.OnClick(this.updatePinButton);
    }

    /// <summary>
    /// YesNoChoice.First puts the result on the existing-PIN field. Any other value puts it on the
    /// new-PIN field, so the confirm field never gets a message by this route. The error is cleared
    /// on success, and focus moves to that field either way.
    /// </summary>
    private void __showPinErrorHandlerditor(object? sender, PinResultEventArgs pinResult)
    {
      if (pinResult.PinType == YesNoChoice.First)
      {
        this.__existingPinLayout.Error = pinResult.Success ? null : pinResult.Message;
        this.WatchLayoutChanges(pinResult.Success, true, this.__existingPinLayout);
        this.__existingPinEditText.RequestFocus();
      }
      else
      {
        this.__newPinLayout.Error = pinResult.Success ? null : pinResult.Message;
        this.WatchLayoutChanges(pinResult.Success, true, this.__newPinLayout);
        this.__newPinEditText.RequestFocus();
      }
    }

    /// <summary>
    /// Matches fieldName against localized accessibility strings to pick the layout. A name
    /// matching none of the three leaves every layout unchanged. Unlike the event path, the edit
    /// text rather than the layout is handed to WatchLayoutChanges.
    /// </summary>
    protected override void OnFieldValidated(
      string? fieldName,
      string errorMessage,
      bool isErrorVisible,
      ref bool isValid)
    {
      if (fieldName == AccessibilityHelper.GetResourceString(Resource.String.accessibility_change_pin_existing_pin_text_input_text))
      {
        this.__existingPinLayout.Error = isValid ? null : errorMessage;
        this.WatchLayoutChanges(isValid, isErrorVisible, this.__existingPinEditText);
      }
      else if (fieldName == AccessibilityHelper.GetResourceString(Resource.String.accessibility_change_pin_new_pin_text_input_text))
      {
        this.__newPinLayout.Error = isValid ? null : errorMessage;
        this.WatchLayoutChanges(isValid, isErrorVisible, this.__newPinEditText);
      }
      else
      {
        if (!(fieldName == AccessibilityHelper.GetResourceString(Resource.String.accessibility_change_pin_confirm_button_content_description)))
          return;
        this.__confirmNewPinLayout.Error = isValid ? null : errorMessage;
        this.WatchLayoutChanges(isValid, isErrorVisible, this.__confirmNewPinEditText);
      }
    }

    protected override void AttachBindings()
    {
      // Each PIN box's Text is bound to its view-model property with the same ListStyle.Fourth
      // mode, and each binding is registered with the fragment.
      this.RegisterBinding<string, string>(BindingFactory.SetBinding<string, string>(this, (global::System.Linq.Expressions.Expression<global::System.Func<string>>) (() => this.ViewModel.ExistingPin), (global::System.Linq.Expressions.Expression<global::System.Func<string>>) (() => this.__existingPinEditText.Text), ListStyle.Fourth, null, null));
      this.RegisterBinding<string, string>(BindingFactory.SetBinding<string, string>(this, (global::System.Linq.Expressions.Expression<global::System.Func<string>>) (() => this.ViewModel.NewPin), (global::System.Linq.Expressions.Expression<global::System.Func<string>>) (() => this.__newPinEditText.Text), ListStyle.Fourth, null, null));
      this.RegisterBinding<string, string>(BindingFactory.SetBinding<string, string>(this, (global::System.Linq.Expressions.Expression<global::System.Func<string>>) (() => this.ViewModel.ConfirmNewPin), (global::System.Linq.Expressions.Expression<global::System.Func<string>>) (() => this.__confirmNewPinEditText.Text), ListStyle.Fourth, null, null));
    }

    public string GetTitle() => this.GetString(Resource.String.onboarding_change_pin_title);
}
