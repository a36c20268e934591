/*
 * Reports handled exceptions to App Center Crashes with one text attachment. LogCrashAsync makes
 * sure Initialise has run, then reads two stored attribute strings and takes a correlation id and
 * a request URI from the exception. It holds all four in instance fields and hands them to
 * TrackError through GetErrorAttachments, then clears them. The fields hold data for only one
 * report at a time, between gathering and clearing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Refit;

namespace App.Claims
{
  internal abstract class CrashReporterBase : ICrashReporter
  {
    /// <summary>
    /// The Lazy wrappers defer creating either store until LogCrashAsync first reads from it.
    /// </summary>
    private readonly Lazy<IStorageService> encryptedPreferences;
    private readonly Lazy<FallbackStoreFactory> enterpriseEncryptedPreferences;

    /// <summary>
    /// Per-report text pieces: LogCrashAsync fills them, GetErrorAttachments reads them and
    /// ClearAttachments resets them to null.
    /// </summary>
    private string customAttributesAttachment;
    private string defaultAttributesAttachment;
    private string apiLogsAttachment;
    private string requestUriAttachment;

    private bool isInitialised;

    public abstract void Initialise();

    protected CrashReporterBase(Lazy<IStorageService> encryptedPreferences, Lazy<FallbackStoreFactory> enterpriseEncryptedPreferences)
    {
      this.encryptedPreferences = encryptedPreferences;
      this.enterpriseEncryptedPreferences = enterpriseEncryptedPreferences;
    }

    public bool IsInitialised
    {
      get => this.isInitialised;
      set => this.isInitialised = value;
    }

    public async Task LogCrashAsync(Exception ex)
    {
      var isConfigured = this.IsInitialised;

      // The flag is not set here, so Initialise runs on every call until other code sets
      // IsInitialised.
      if (!isConfigured)
      {
        this.Initialise();
      }

      // Default attributes come from the factory-provided store and custom attributes from the
      // other store. Both reads finish before any attachment is built.
      this.defaultAttributesAttachment = await this.enterpriseEncryptedPreferences.Value.GetStringAsync(StorageKeys.CrashLoggerDefaultAttributes).ConfigureAwait(false);
      this.customAttributesAttachment = await this.encryptedPreferences.Value.GetStringAsync(StorageKeys.CrashLoggerCustomAttributes).ConfigureAwait(false);
      this.apiLogsAttachment = this.GetApiLastResponse(ex);
      this.requestUriAttachment = this.GetApiLastRequestUri(ex);

      // App Center invokes this callback to get attachments for reports. It reads the fields at
      // that moment, so once ClearAttachments has run it returns an attachment with empty text.
      Crashes.GetErrorAttachments = GetErrorAttachment;

      // The attachments for this error are built now, while the fields still hold this exception's
      // data. The null argument means no extra properties.
      Crashes.TrackError(ex, null, this.GetErrorAttachments());

      this.ClearAttachments();
    }

    private IEnumerable<ErrorAttachmentLog> GetErrorAttachment(Microsoft.AppCenter.Crashes.ErrorReport report)
    {
      var logs = GetErrorAttachments();

      return logs;
    }

    private void ClearAttachments()
    {
      this.defaultAttributesAttachment = null;
      this.customAttributesAttachment = null;
      this.apiLogsAttachment = null;
      this.requestUriAttachment = null;
    }

    /// <summary>
    /// Builds one text file from the non-empty pieces in a fixed order. For example, default "A"
    /// and custom "B" with nothing else give "A \nCustom Attributes: B \n". Any exception while
    /// building returns an empty array, so the error is still tracked without attachments.
    /// </summary>
    private ErrorAttachmentLog[] GetErrorAttachments()
    {
      try
      {
        var stringBuilder = new StringBuilder();

        if (!string.IsNullOrEmpty(this.defaultAttributesAttachment))
        {
          stringBuilder.Append($"{this.defaultAttributesAttachment} \n");
        }

        if (!string.IsNullOrEmpty(this.customAttributesAttachment))
        {
          stringBuilder.Append($"Custom Attributes: {this.customAttributesAttachment} \n");
        }

        if (!string.IsNullOrEmpty(this.apiLogsAttachment))
        {
          stringBuilder.Append($"API Last Responses: {this.apiLogsAttachment} \n");
        }

        if (!string.IsNullOrEmpty(this.requestUriAttachment))
        {
          stringBuilder.Append($"API Last RequestUri: {this.requestUriAttachment} \n");
        }

        return new[]
        {
          ErrorAttachmentLog.AttachmentWithText(stringBuilder.ToString(), "exception_data.txt")
        };
      }
      catch
      {
        return new ErrorAttachmentLog[0];
      }
    }

    private string GetApiLastResponse(Exception ex)
    {
      // Only exceptions carrying a correlation id contribute. Format "D" writes the Guid as 32 hex
      // digits in hyphenated groups.
      if (ex is IHasCorrelationId correlated)
      {
        return correlated.CorrelationId.ToString("D");
      }

      return string.Empty;
    }

    private string GetApiLastRequestUri(Exception ex)
    {
      // A non-Refit exception gives an empty string, and an ApiException without a Uri gives null.
      // Both are skipped when the attachment text is built.
      if (ex is ApiException apiException)
      {
        var requestUri = apiException?.Uri;
        return requestUri?.ToString();
      }

      return string.Empty;
    }
  }
}
