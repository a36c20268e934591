/*
 * Defines preference list items: a titled base with change notification, a generic single-choice
 * preference, and an essential-communications preference offering email or postal contact. A
 * stored choice is loaded through SetInitialValue, which updates Value without saving. A user
 * change goes through the Value setter, which starts SaveValueAsync in the background. The
 * essential preference swaps a disabled method for the first enabled one, submits the choice to
 * the preferences API, logs an analytics event and shows an error dialog if submission fails.
 */
namespace App.Claims;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Person;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using CommunityToolkit.Mvvm.Input;

public abstract class PreferenceItemBase : DeactivatableBase
{
    private string title;

    private string description;

    /// <summary>
    /// Never assigned here, so Category returns null unless a subclass overrides it.
    /// </summary>
    private readonly string category;

    protected PreferenceItemBase()
    {
    }

    public string Id { get; set; }

    public virtual string Category => this.category;

    public string Title
    {
        get => this.title;
        set => this.SetProperty(ref this.title, value, nameof(this.Title));
    }

    public string Description
    {
        get => this.description;
        set => this.SetProperty(ref this.description, value, nameof(this.Description));
    }
}

public abstract class ChoicePreference<T> : PreferenceItemBase
{
    private T commPrefType;

    /// <summary>
    /// This runs before any subclass constructor body, so the virtual PreSelectFirstOption and
    /// AvailableValues already use subclass overrides while subclass fields are still unassigned.
    /// </summary>
    protected ChoicePreference()
    {
        if (!this.PreSelectFirstOption)
        {
            return;
        }

        var values = this.AvailableValues;
        // Pre-selection happens only when there are options and no value is set yet.
        if (values is { Length: > 0 } && this.Value == null)
        {
            this.SetInitialValue(this.AvailableValues.First());
        }
    }

    public abstract T[] AvailableValues { get; }

    public abstract string GetValueLabel(T contactType);

    /// <summary>
    /// Sets the backing field directly and raises the change notification itself, so a loaded value
    /// is shown without triggering SaveValueAsync.
    /// </summary>
    public virtual void SetInitialValue(T initialValue)
    {
        this.commPrefType = initialValue;

        this.OnPropertyChanged(nameof(this.Value));
    }

    protected abstract Task SaveValueAsync(T value);

    /// <summary>
    /// The field initializer runs before the base constructor body, so the default of true is
    /// already set when the constructor reads PreSelectFirstOption.
    /// </summary>
    private readonly bool preSelectFirstOption = true;

    public T Value
    {
        get => this.commPrefType;
        set
        {
            // SetProperty returns false when the value is unchanged, so setting the same choice
            // again does not save.
            if (this.SetProperty(ref this.commPrefType, value, nameof(this.Value)))
            {
                // Fire-and-forget on the thread pool: the setter returns immediately, and
                // SaveValueAsync handles its own failures.
                _ = Task.Run(() => this.SaveValueAsync(value));
            }
        }
    }

    protected virtual bool PreSelectFirstOption => this.preSelectFirstOption;
}

public sealed class
    EssentialContactPreference : ChoicePreference<CommPrefContactType?>
{
    public const string EssentialSettingKey = "settings.commspref.essential";

    private readonly Lazy<IContactDetails> commsPrefApi;

    private readonly Lazy<IExtendedDialogService> dialogService;

    private readonly Lazy<IAnalyticsTracker> tealiumService;

    private readonly Lazy<NavigationService> navigationService;

    private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;

    private RelayCommand goToUpdateContactsCommand;

    private CommPrefContactType?[] disabledValues;

    public EssentialContactPreference(
        Lazy<IContactDetails> commsPrefApi,
        Lazy<IExtendedDialogService> dialogService,
        Lazy<IAnalyticsTracker> tealiumService,
        Lazy<NavigationService> navigationService,
        Lazy<IMainThreadDispatcher> mainThreadDispatcher)
    {
        this.commsPrefApi = commsPrefApi;
        this.dialogService = dialogService;
        this.tealiumService = tealiumService;
        this.navigationService = navigationService;
        this.mainThreadDispatcher = mainThreadDispatcher;
    }

    /// <summary>
    /// Turns off pre-selection, so the constructor never touches the lazy dependencies or
    /// DisabledValues.
    /// </summary>
    protected override bool PreSelectFirstOption => false;

    public override string Category => AppResources.CommPrefEssentialTopicsHeader;

    public CommPrefContactType?[] DisabledValues
    {
        get => this.disabledValues;
        set => this.disabledValues = value;
    }

    public override CommPrefContactType?[] AvailableValues =>
        new CommPrefContactType?[]
        {
            CommPrefContactType.Email, CommPrefContactType.Postal,
        };

    public RelayCommand GoToUpdateContactsCommand
    {
        get
        {
            return this.goToUpdateContactsCommand ??=
                new RelayCommand(this.NavigateToUpdateContacts);
        }
    }

    /// <summary>
    /// Anything that is not Postal, including null, is labelled as email.
    /// </summary>
    public override string GetValueLabel(CommPrefContactType? contactType) =>
        contactType is CommPrefContactType.Postal
            ? AppResources.CommPrefMethodPostal
            : AppResources.CommPrefMethodEmail;

    public override void SetInitialValue(CommPrefContactType? initialValue)
    {
        if (initialValue == null)
        {
            return;
        }

        // DisabledValues must be assigned before this is called. For example, with Email disabled,
        // an initial Email becomes Postal.
        if (this.DisabledValues.Contains(initialValue.Value))
        {
            // If every option is disabled, FirstOrDefault yields null and the recursive call stops
            // at the null check, leaving Value unchanged.
            this.SetInitialValue(this.AvailableValues.FirstOrDefault(this.IsNotDisabled));
            return;
        }

        base.SetInitialValue(initialValue);
    }

    protected override async Task SaveValueAsync(CommPrefContactType? value)
    {
        var successful = true;

        try
        {
            var request =
                new CommunicationPreferences
                {
                    EssentialInformation = new List<CommunicationTopic>
                    {
                        new CommunicationTopic
                        {
                            TopicName = this.Title,
                            ContactPreference = value,
                            OptIn = true,
                            TopicId = int.Parse(this.Id),
                        },
                    },
                };

            await this.commsPrefApi.Value.SubmitCommsPrefAsync(request);
        }
        catch (Exception)
        {
            successful = false;
        }
        finally
        {
            // Logged in finally, so the analytics event records the attempted value whether or not
            // the submission succeeded.
            this.LogCommunicationMethodUpdateEvent(value);

            if (!successful)
            {
                IDialogService dialog = this.dialogService.Value;
                await dialog.ShowMessage(
                    AppResources.ConnectionErrorDescription,
                    AppResources.ConnectionErrorTitle,
                    AppResources.OkButton,
                    default(Action));
            }
        }
    }

    private void LogCommunicationMethodUpdateEvent(
        CommPrefContactType? updatedValue)
    {
        var cardTitle = PhoneFormatter.ToCamelCase(this.Title);

        var trackData =
            new List<KeyValuePair<string, string>>
            {
                new(AnalyticsEvents.CardTitle, cardTitle),
                new(AnalyticsEvents.CardAction, updatedValue.ToString()),
            };

        this.tealiumService.Value.LogEvent(AnalyticsEvents.CardSelectedEvent,
            trackData, false, false, null);
    }

    private void NavigateToUpdateContacts()
    {
        this.navigationService.Value.NavigateTo("contactmethods");
    }

    private bool IsNotDisabled(CommPrefContactType? contactType) =>
        !this.DisabledValues.Contains(contactType);
}
