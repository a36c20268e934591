/*
 * Supplies home page banner messages through a cache: GetMessagesAsync asks the cache service for
 * the fixed key and passes FetchMessagesAsync as the loader. The loader reads the session's
 * membership id and suffix and calls the membership API with both. The three dependencies are
 * Lazy, so each is created only on the first read of its Value.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;

namespace App.Claims
{
    internal sealed class MessageService : IMessageRepository
    {
        private readonly Lazy<ICacheService2> cacheServiceLazy;
        private readonly Lazy<IMembershipApi> membershipApiLazy;
        private readonly Lazy<IMembershipSession> membershipSessionLazy;

        public MessageService(
            Lazy<ICacheService2> cacheServiceLazy,
            Lazy<IMembershipApi> membershipApiLazy,
            Lazy<IMembershipSession> membershipSessionLazy)
        {
            this.cacheServiceLazy = cacheServiceLazy;
            this.membershipApiLazy = membershipApiLazy;
            this.membershipSessionLazy = membershipSessionLazy;
        }

        public Task<IList<AppNotification>> GetMessagesAsync()
        {
            // Uses CancellationToken.None, so this overload cannot be cancelled.
            return GetMessagesAsync(CancellationToken.None);
        }

        public async Task<IList<AppNotification>> GetMessagesAsync(CancellationToken cancellationToken)
        {
            return await this.cacheServiceLazy.Value.GetAsync<IList<AppNotification>>("CMSHomePage:GroupInfo", this.FetchMessagesAsync, cancellationToken);
        }

        private async Task<IList<AppNotification>> FetchMessagesAsync(CancellationToken cancellationToken)
        {
            var membershipId = this.membershipSessionLazy.Value.MembershipId;
            var membershipSuffix = this.membershipSessionLazy.Value.Suffix;

            // If either value is missing, null is returned without calling the API; an id of 12
            // with a null suffix yields null.
            if (membershipId is null || membershipSuffix is null)
            {
                return null;
            }

            return await this.membershipApiLazy.Value.GetHomePageMessagesAsync(membershipId.Value, membershipSuffix.Value, cancellationToken);
        }
    }
}
