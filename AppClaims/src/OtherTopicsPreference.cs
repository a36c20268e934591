/*
 * Implements a yes/no communication-preference setting for other topics. Saving the chosen value
 * builds a CommunicationPreferences request with a single service setting named from Title and
 * typed by Id, then submits it through the lazily resolved contact-info client. An analytics event
 * for the chosen value is logged after every attempt, and a snackbar error appears only when the
 * submit throws. Equality and hashing use IsEnabled, Title, Description and Id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Resources;

namespace App.Claims;

public sealed class OtherTopicsPreference : SelectionSetting<bool>, IEquatable<OtherTopicsPreference>
{
    public const string OtherSettingKey = "settings.commspref.other";

    private bool _isEnabled;

    /// <summary>
    /// Each dependency resolves on its first Value access; the snackbar service, for example, is
    /// reached only after a failed submit.
    /// </summary>
    private readonly Lazy<IPersonContactInfo> _commsPrefServerClient;
    private readonly Lazy<IUserFeedbackService> _snackBarService;
    private readonly Lazy<IAnalyticsService> _uiEnrichmentService;
    private readonly Lazy<IMainThreadDispatcher> _networkStateService;

    public OtherTopicsPreference(
        Lazy<IPersonContactInfo> commsPrefServerClient,
        Lazy<IUserFeedbackService> snackBarService,
        Lazy<IAnalyticsService> uiEnrichmentService,
        Lazy<IMainThreadDispatcher> networkStateService)
    {
        _commsPrefServerClient = commsPrefServerClient;
        _snackBarService = snackBarService;
        _uiEnrichmentService = uiEnrichmentService;
        _networkStateService = networkStateService;

        // The setter is private and this is the class's only assignment, so IsEnabled stays true
        // once constructed.
        IsEnabled = true;
    }

    public bool IsEnabled
    {
        get => _isEnabled;
        private set => SetProperty(ref _isEnabled, value);
    }

    public override string Category => AppResources.CommPrefOtherTopicsHeader;

    /// <summary>
    /// A new two-element array is built on each access, with true listed before false.
    /// </summary>
    public override bool[] AvailableValues => new[] { true, false };

    public override string GetValueLabel(bool optIn)
    {
        // False maps to the No label and true to Yes.
        return optIn == false ? AppResources.No : AppResources.Yes;
    }

    protected override async Task SaveValueAsync(bool optIn)
    {
        var request = new CommunicationPreferences
        {
            ServiceCommunications = new ServiceCommunicationGroup()
            {
                ServiceSettings = new List<ServiceSetting>
                {
                    new()
                    {
                        SettingName = Title,
                        OptIn = optIn,
                        SettingType = Id
                    },
                },
            },
        };

        // Tracks whether the submit succeeded; any exception clears it.
        bool submitted = true;
        try
        {
            // Any exception is swallowed rather than rethrown, so the caller's task completes
            // normally even when the server rejects the request.
            await _commsPrefServerClient.Value.SubmitCommsPrefAsync(request);
        }
        catch (Exception)
        {
            submitted = false;
        }
        finally
        {
            // This runs in finally, so the event is logged even when the submit failed.
            SetOtherCommPrefEvent(optIn);
            if (!submitted)
            {
                _snackBarService.Value.ShowSnackBar(Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.GenericServerError, SnackBarStyle.Default);
            }
        }
    }

    private void SetOtherCommPrefEvent(bool optIn)
    {
        // One constant event type is used for opting in, and another replaces it for opting out.
        var type = StringTable.Text247;

        if (!optIn)
        {
            type = StringTable.Text248;
        }

        // The camel-cased title becomes the value of the event's single data pair.
        var title = TextFormatter.ToCamelCase(Title);

        var data = new List<KeyValuePair<string, string>>
        {
            new (StringTable.Text249, title),
        };

        _uiEnrichmentService.Value.LogEvent(type, data);
    }

    public bool Equals(OtherTopicsPreference? other)
    {
        if (other is null)
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // Without the reference shortcut, two distinct instances are equal only when all four of
        // these values match.
        return this.IsEnabled == other.IsEnabled &&
               this.Title == other.Title &&
               this.Description == other.Description &&
               this.Id == other.Id;
    }

    public override bool Equals(object? obj)
    {
        // Null, or any object whose runtime type differs, returns false before the cast.
        if (obj?.GetType() != this.GetType())
        {
            return false;
        }

        return Equals((OtherTopicsPreference)obj);
    }

    /// <summary>
    /// This hashes the same four members that Equals compares, so equal instances produce equal
    /// hashes.
    /// </summary>
    public override int GetHashCode() => HashCode.Combine(IsEnabled, Title, Description, Id);
}
