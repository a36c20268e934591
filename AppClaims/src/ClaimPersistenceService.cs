using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.GarvaRel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.Services.Claims;
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Claim Service for android.
    /// </summary>
    internal sealed class ClaimPersistenceService : ISavedClaimStore
    {
        /// <summary>
        /// Represents a asynchronous lock.
        /// </summary>
        private static readonly SemaphoreSlim FileLock = new SemaphoreSlim(1);

        /// <summary>
        /// Each dependency is resolved on first use, so building this service does not create the
        /// others.
        /// </summary>
        private readonly Lazy<IExceptionLogger> loggingServiceLazy;
        private readonly Lazy<ICipherService> encryptionServiceLazy;
        private readonly Lazy<IUserFeedbackService> alertServiceLazy;
        private readonly Lazy<INavigationService> navigationServiceLazy;
        private readonly Lazy<IAnalyticsService> analyticsServiceLazy;
        private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcherLazy;
        private readonly Lazy<IMembershipSession> membershipSessionLazy;
        private readonly string directoryPath;
        private long? membershipId;

        /// <summary>
        /// Initializes a new instance of the <see cref="ClaimPersistenceService"/> class
        /// </summary>
        /// <param name="specificConfigurationServiceLazy">To access application specific configuration value.</param>
        /// <param name="loggingServiceLazy">The logging service.</param>
        /// <param name="encryptionServiceLazy">The encryptionServiceLazy.</param>
        /// <param name="alertServiceLazy">An instance of <see cref="IUserFeedbackService"/></param>
        /// <param name="navigationServiceLazy">Navigation Service.</param>
        /// <param name="analyticsServiceLazy">An instance of <see cref="IAnalyticsService"/></param>
        /// <param name="mainThreadDispatcherLazy">An instance of <see cref="IMainThreadDispatcher"/></param>
        /// <param name="membershipSessionLazy">An instance of <see cref="IMembershipSession"/></param>
        public ClaimPersistenceService(
            Lazy<IAppPaths> specificConfigurationServiceLazy,
            Lazy<IExceptionLogger> loggingServiceLazy,
            Lazy<ICipherService> encryptionServiceLazy,
            Lazy<IUserFeedbackService> alertServiceLazy,
            Lazy<INavigationService> navigationServiceLazy,
            Lazy<IAnalyticsService> analyticsServiceLazy,
            Lazy<IMainThreadDispatcher> mainThreadDispatcherLazy,
            Lazy<IMembershipSession> membershipSessionLazy)
        {
            this.loggingServiceLazy = loggingServiceLazy;
            this.encryptionServiceLazy = encryptionServiceLazy;
            this.alertServiceLazy = alertServiceLazy;
            this.analyticsServiceLazy = analyticsServiceLazy;
            this.navigationServiceLazy = navigationServiceLazy;
            this.mainThreadDispatcherLazy = mainThreadDispatcherLazy;
            this.membershipSessionLazy = membershipSessionLazy;
            // The claim folder is read once here; later changes to the configured path are not
            // seen.
            this.directoryPath = specificConfigurationServiceLazy.Value.ClaimDirectoryPath;
        }

        /// <summary>
        /// Checks if there is any existing claim.
        /// </summary>
        /// <param name="membershipIdentifier">The currently used member Id.</param>
        /// <returns>An instance of <see cref="Task"/></returns>
        public async Task CheckExistingClaimAsync(long? membershipIdentifier)
        {
            // Stored before the read because both navigation targets pass this id.
            this.membershipId = membershipIdentifier;
            var restoreData = await this.GetSavedClaimDataAsync();

            // A null file, a null list and an empty list all lead to the details page instead of
            // the restore prompt.
            if (restoreData?.ClaimData?.Count > 0)
            {
                await this.DisplayRestoreClaimInformation(restoreData);
            }
            else
            {
                this.NavigateToDetailsPage();
            }
        }

        /// <summary>
        /// Retrieves the claim if any.
        /// </summary>
        /// <returns>An instance of <see cref="PersistentClaim"/></returns>
        public async Task<PersistentClaim> GetSavedClaimDataAsync()
        {
            try
            {
                // With no member id this is the folder path, which File.Exists reports as false,
                // so the method returns null.
                string filePath = this.GenerateFilePathForCurrentMember(this.directoryPath);

                // No saved claim is a normal case and gives null without logging.
                if (!File.Exists(filePath))
                {
                    return null;
                }

                using var inputStream = File.OpenRead(filePath);

                using Stream decrypted = await this.encryptionServiceLazy.Value.DecryptAsync(inputStream);
                using var reader = new StreamReader(decrypted);
                string josonContent = await reader.ReadToEndAsync();
                // The text must be JSON for PersistentClaim; malformed content lands in the
                // general catch and gives null.
                return JsonConvert.DeserializeObject<PersistentClaim>(josonContent);
            }
            catch (CryptographicException)
            {
                // A file that cannot be decrypted is deleted so the next check finds no claim
                // rather than failing again.
                await this.DeleteSavedClaimAsync();
            }
            catch (Exception exception)
            {
                await this.loggingServiceLazy.Value.LogHandledExceptionAsync(exception);
            }

            // Every failure path ends here with null, so callers cannot tell a missing claim from
            // a failed read.
            return null;
        }

        /// <summary>
        /// Saves claim data.
        /// </summary>
        /// <param name="claimData">An instance of <see cref="PersistentClaim"/></param>
        /// <returns>An instance of <see cref="Task"/></returns>
        public async Task SaveClaimAsync(PersistentClaim claimData)
        {
            bool isKeyCorruptError = false;

            try
            {
                try
                {
                    string filePath = this.GenerateFilePathForCurrentMember(this.directoryPath);
                    // One lock for all instances, so a save, a delete or a delete-all never run at
                    // the same time.
                    await FileLock.WaitAsync();

                    // The JSON is encrypted in memory first, so the file is created only once
                    // encryption has succeeded.
                    string claimJsonData = JsonConvert.SerializeObject(claimData);
                    using var ms = new MemoryStream();
                    using var sw = new StreamWriter(ms, System.Text.Encoding.UTF8);
                    await sw.WriteAsync(claimJsonData);
                    await sw.FlushAsync();

                    // Rewinds to the start so the cipher reads the whole buffer and not from the
                    // end.
                    ms.Seek(0, SeekOrigin.Begin);
                    using Stream encryptedStream = await this.encryptionServiceLazy.Value.EncryptAsync(ms);

                    // File.Create truncates any earlier claim, so each save fully replaces the
                    // previous one.
                    using var outputStream = File.Create(filePath);
                    await encryptedStream.CopyToAsync(outputStream);
                }
                catch (CryptographicException)
                {
                    // Only flagged here, because deleting takes the same lock, which this method
                    // is still holding.
                    isKeyCorruptError = true;
                }
                catch (Exception e)
                {
                    await this.loggingServiceLazy.Value.LogHandledExceptionAsync(e);
                }
            }
            finally
            {
                // Released before the delete below; SemaphoreSlim is not reentrant, so deleting
                // while holding it would wait forever.
                FileLock.Release();

                if (isKeyCorruptError)
                {
                    await this.DeleteSavedClaimAsync();
                }
            }
        }

        /// <summary>
        /// Delete saved claim.
        /// </summary>
        /// <returns>An instance of <see cref="Task"/></returns>
        public async Task DeleteSavedClaimAsync()
        {
            try
            {
                // Shares the lock with saving so a delete cannot race a file that is half written.
                await FileLock.WaitAsync();

                // Only the current member's file is removed; other members' claims stay.
                string filePath = this.GenerateFilePathForCurrentMember(this.directoryPath);
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }
            catch (Exception exception)
            {
                await this.loggingServiceLazy.Value.LogHandledExceptionAsync(exception);
            }
            finally
            {
                FileLock.Release();
            }
        }

        /// <summary>
        /// Delete all saved claims.
        /// </summary>
        /// <returns>An instance of <see cref="Task"/></returns>
        public async Task DeleteAllSavedClaimAsync()
        {
            try
            {
                await FileLock.WaitAsync();

                if (Directory.Exists(this.directoryPath))
                {
                    var directory = new DirectoryInfo(this.directoryPath);
                    // Recursive delete removes every member's claim file and the folder itself.
                    directory.Delete(true);
                }
            }
            catch (Exception exception)
            {
                await this.loggingServiceLazy.Value.LogHandledExceptionAsync(exception);
            }
            finally
            {
                FileLock.Release();
            }
        }

        private void NavigateToDetailsPage()
        {
            // The member id set by CheckExistingClaimAsync goes with the navigation, and may be
            // null.
            this.navigationServiceLazy.Value.NavigateTo("ClaimDetails", this.membershipId);
        }

        private void NavigateToClaimTileListPage()
        {
            this.navigationServiceLazy.Value.NavigateTo("ClaimTileList", this.membershipId);
        }

        private async Task DisplayRestoreClaimInformation(PersistentClaim claimData)
        {
            if (claimData is null)
            {
                return;
            }

            // The prompt is logged before it is shown, whatever choice follows.
            this.LogMessage(StringTable.Text143);

            string claimStartedDate = claimData.ClaimStartedDate.ToShortDateString();
            // A claim with no modality still gets a message, built from an empty name.
            string modality = claimData.ClaimStartedModality?.Name ?? string.Empty;
            string cleanModality = TextFormatter.PrefixWithArticle(modality, false);

            // The date and modality fill placeholders 0 and 1 of the message; abandon and continue
            // are handled by the two callbacks.
            await this.alertServiceLazy.Value.ShowMessage(
                string.Format(
                    AppResources.RestoreClaimDialogMessage, cleanModality, claimStartedDate),
                AppResources.RestoreClaimDialogTitle,
                AppResources.RestoreClaimDialogContinueText,
                AppResources.CancelButton,
                AppResources.RestoreClaimDialogAbandonText,
                this.AbandonSavedClaim,
                this.HandleRestoreClaimChoice);
        }

        private void LogMessage(string eventName)
        {
            // The page the user is on is sent as the only parameter of the event.
            string actionText = this.navigationServiceLazy.Value.CurrentPageKey;
            this.analyticsServiceLazy.Value.LogEvent(
                eventName, new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>()
                    {
                            new System.Collections.Generic.KeyValuePair<string, string>(StringTable.Text019, actionText),
                    },
                false,
                false);
        }

        /// <summary>
        /// Generates file path for current member.
        /// </summary>
        /// <param name="folderPath">The folder path.</param>
        /// <returns>The file path.</returns>
        private string GenerateFilePathForCurrentMember(string folderPath)
        {
            // Empty means no member or suffix was available to build a name from.
            string filePath = string.Empty;
            string fileName = string.Empty;

            IMembershipSession session = this.membershipSessionLazy.Value;
            long? memberId = session?.MembershipId;
            int? suffix = session?.Suffix;

            if (memberId is not null && suffix is not null)
            {
                // Id and suffix are joined with no separator, e.g. id 12345 and suffix 2 give
                // "claims_123452_secure.txt".
                fileName = "claims_" + memberId + suffix + "_secure.txt";
                filePath = Path.Combine(folderPath, fileName);
            }

            // An existing file is returned without touching the folder.
            if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
            {
                return filePath;
            }
            else if (string.IsNullOrEmpty(filePath) && memberId is null)
            {
                // With no member id, the folder itself is returned instead of a file.
                return folderPath;
            }

            string parentDirectoryPath = Path.GetDirectoryName(filePath);
            // The folder is created so a following File.Create does not fail on a missing
            // directory.
            if (!Directory.Exists(parentDirectoryPath))
            {
                Directory.CreateDirectory(parentDirectoryPath);
            }

            return filePath;
        }

        private void AbandonSavedClaim()
        {
            this.LogMessage(StringTable.Text145);

            this.alertServiceLazy.Value.ShowMessage(
                AppResources.RestoreClaimAbandonDialogMessage,
                AppResources.RestoreClaimDialogTitle,
                AppResources.Yes,
                AppResources.No,
                async isAbandonConfirmed =>
                {
                    // Yes deletes the claim and goes to the details page; No only logs, and the
                    // saved claim stays.
                    if (isAbandonConfirmed)
                    {
                        await this.DeleteSavedClaimAsync();
                        this.LogMessage(StringTable.Text147);
                        // Navigation is posted to the main thread and the returned task is not
                        // awaited.
                        _ = this.mainThreadDispatcherLazy.Value.InvokeOnMainThreadAsync(async () => this.NavigateToDetailsPage());
                    }
                    else
                    {
                        this.LogMessage(StringTable.Text148);
                    }
                });
        }

        private void HandleRestoreClaimChoice(bool isContinueSelected)
        {
            // Continue keeps the saved claim and opens the tile list; the other choice only logs.
            if (isContinueSelected)
            {
                this.LogMessage(StringTable.Text144);
                this.NavigateToClaimTileListPage();
            }
            else
            {
                this.LogMessage(StringTable.Text146);
            }
        }
    }
}
