/*
 * Models the essential-topics contact preference as a choice between email and postal.
 * SetInitialValue swaps a disabled choice for the first enabled one without saving, while user
 * changes through the inherited Value setter trigger SaveValueAsync on a background task. Saving
 * submits a one-topic payload built from Title, Id and the chosen value, logs an analytics event
 * whatever the outcome and shows a snack bar on failure.
 */
namespace App.Claims;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Person;
using Bravavel.Mobile.GarvaRel.Core.Resources;
using CommunityToolkit.Mvvm.Input;
using Refit;

public sealed class CommPrefEssentialSetting : SelectionSetting<CommPrefContactType?>
{
    public const string EssentialKey = "settings.commspref.essential";

    /// <summary>
    /// Lazy defers creating each service until its Value is first read.
    /// </summary>
    private readonly Lazy<IPersonContactInfo> peopleApi;
    private readonly Lazy<IUserFeedbackService> standardSnackBar;
    private readonly Lazy<IAnalyticsService> loggingService;
    private readonly Lazy<INavigationService> navigationService;
    private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;
    private RelayCommand goToUpdateContactsCommand;
    /// <summary>
    /// Must be set before SetInitialValue runs, since that method and IsValueEnabled both read it.
    /// </summary>
    private CommPrefContactType?[] disabledValues;

    public CommPrefEssentialSetting(
        Lazy<IPersonContactInfo> peopleApi,
        Lazy<IUserFeedbackService> standardSnackBar,
        Lazy<IAnalyticsService> loggingService,
        Lazy<INavigationService> navigationService,
        Lazy<IMainThreadDispatcher> mainThreadDispatcher)
    {
        this.peopleApi = peopleApi;
        this.standardSnackBar = standardSnackBar;
        this.loggingService = loggingService;
        this.navigationService = navigationService;
        this.mainThreadDispatcher = mainThreadDispatcher;
    }

    /// <summary>
    /// Turns off the base constructor's preselection, so Value stays null until SetInitialValue
    /// supplies one.
    /// </summary>
    protected override bool PreSelectFirstOption => false;

    public override string Category => AppResources.CommPrefEssentialTopicsHeader;

    public CommPrefContactType?[] DisabledValues
    {
        get => this.disabledValues;
        set => this.disabledValues = value;
    }

    /// <summary>
    /// Order matters: FirstOrDefault in SetInitialValue prefers Email over Postal when both are
    /// enabled.
    /// </summary>
    public override CommPrefContactType?[] AvailableValues =>
        new CommPrefContactType?[]
        {
            CommPrefContactType.Email,
            CommPrefContactType.Postal,
        };

    public RelayCommand GoToUpdateContactsCommand =>
        this.goToUpdateContactsCommand ??= new RelayCommand(this.ExecuteGoToUpdateContactsCommand);

    /// <summary>
    /// Only Postal maps to the postal label; null and Email both give the email label.
    /// </summary>
    public override string GetValueLabel(CommPrefContactType? value)
    {
        return !value.HasValue || value.Value != CommPrefContactType.Postal
            ? AppResources.CommPrefMethodEmail
            : AppResources.CommPrefMethodPostal;
    }

    public override void SetInitialValue(CommPrefContactType? value)
    {
        if (!value.HasValue)
        {
            return;
        }

        // Example: with Postal disabled, an initial Postal becomes Email; with both disabled,
        // FirstOrDefault yields null and the recursive call returns at the null check.
        if (this.DisabledValues.Contains(value.Value))
        {
            CommPrefContactType? firstEnabledValue =
                    this.AvailableValues.FirstOrDefault(this.IsValueEnabled);

            this.SetInitialValue(firstEnabledValue);
            return;
        }

        // The base stores the value without using the Value setter, so nothing is saved.
        base.SetInitialValue(value);
    }

    /// <summary>
    /// Runs on a background task started by the Value setter, so any exception is caught here
    /// rather than left unobserved.
    /// </summary>
    protected override async Task SaveValueAsync(CommPrefContactType? value)
    {
        bool success = true;

        try
        {
            // int.Parse of Id sits inside try, so a non-numeric Id ends as a failed save with a
            // snack bar rather than a thrown exception.
            CommunicationPreferences apiModel = new CommunicationPreferences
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

            await this.peopleApi.Value.SubmitCommsPrefAsync(apiModel);
        }
        catch (Exception)
        {
            success = false;
        }
        finally
        {
            // In finally, so the event is logged for successful and failed submissions alike.
            this.LogEvent(value);

            if (!success)
            {
                // The user sees a generic message, and the local value is not rolled back.
                this.standardSnackBar.Value.ShowSnackBar(AppResources.GenericServerError, SnackBarStyle.Default, null, null, false);
            }
        }
    }

    private void LogEvent(CommPrefContactType? value)
    {
        string attributeKey = TextFormatter.ToCamelCase(this.Title);

        // A null value is logged as an empty string, since ToString on an empty nullable returns
        // that.
        List<KeyValuePair<string, string>> attributeLogs = new List<KeyValuePair<string, string>>
        {
            new KeyValuePair<string, string>(StringTable.Text249, attributeKey),
            new KeyValuePair<string, string>(StringTable.Text019, value.ToString()),
        };

        this.loggingService.Value.LogEvent(StringTable.Text243, attributeLogs, false, false, null);
    }

    private void ExecuteGoToUpdateContactsCommand()
    {
        this.navigationService.Value.NavigateTo("commsprefform");
    }

    private bool IsValueEnabled(CommPrefContactType? value) => !this.DisabledValues.Contains(value);
}
