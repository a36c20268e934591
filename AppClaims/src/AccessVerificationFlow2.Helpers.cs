/*
 * Private helpers for an access-verification flow: one checks a request's session id and completes
 * verification through the identity API, one stores a session as a JSON string in the secure key
 * store, and one writes log events through the navigation service. A static service URI and a
 * small read-only wrapper around an array of Policy2 records complete the class.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.User;
using Newtonsoft.Json;

namespace App.Claims
{
    public abstract partial class AccessVerificationFlow2 : PolicyService, IDisposable, CacheSettings
    {
        /// <summary>
        /// Performs access token verification.
        /// </summary>
        /// <param name="accessVerificationInfo">The access verification info.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The verification status.</returns>
        private async Task<AccessVerificationStatus> VerifyAccessAsync(AccessRequest accessVerificationInfo, CancellationToken cancellationToken)
        {
            // A null request or empty session id returns Error without calling the identity API.
            if (accessVerificationInfo == null || string.IsNullOrEmpty(accessVerificationInfo.SessionId))
            {
                return AccessVerificationStatus.Error;
            }

            return await identityApi.Value.CompleteAccessVerificationAsync(accessVerificationInfo.SessionId, cancellationToken);
        }

        private System.Threading.Tasks.Task SaveUserAsync(Policy2 session)
        {
            // The whole session is serialized with Json.NET and saved under a key read from
            // resource strings.
            return ((IDataStore)secureKeyStore.Value).SaveStringAsync(ResourceStrings.GetString(62392), JsonConvert.SerializeObject(session));
        }

        private void LogMessage(string message, bool isError = false)
        {
            navigationService.Value.LogEvent(message, null, isError, false, null);
        }

        /// <summary>
        /// Built once when the type initializes, by formatting one resource string with another.
        /// </summary>
        protected static readonly Uri ServiceUri = new Uri(string.Format(ResourceStrings.GetString(62438), ResourceStrings.GetString(62453)));

        /// <summary>
        /// Users returns the stored array itself rather than a copy.
        /// </summary>
        public class UserListHolder
        {
            private readonly Policy2[] users;

            public UserListHolder(Policy2[] users)
            {
                this.users = users;
            }

            public Policy2[] Users
            {
                get
                {
                    return users;
                }
            }
        }
    }
}
