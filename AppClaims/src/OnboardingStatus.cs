/*
 * Tracks two persisted onboarding flags, first run complete and initial onboarding complete, by
 * reading and writing booleans through the lazily resolved IEventPublisher.
 */
using System;
using System.Threading.Tasks;

#nullable enable

namespace App.Claims
{
    internal sealed class OnboardingStatus : IOnboardingService
    {
        /// <summary>
        /// Both keys carry a V2 suffix; changing either string makes flags saved under the old key
        /// unreachable, so they read as false.
        /// </summary>
        private const string FirstRunBoolKey = "mybupa.firstrun.V2";
        private const string InitialOnboardKey = "mybupa.initialonboard.V2";
        /// <summary>
        /// Lazy defers resolving the repository until the first flag is read or written.
        /// </summary>
        private readonly Lazy<IEventPublisher> _localConfigRepository;

        public OnboardingStatus(Lazy<IEventPublisher> localConfigRepository)
        {
            _localConfigRepository = localConfigRepository;
        }

        public async Task<bool> HasCompletedAsync()
        {
            var result = await _localConfigRepository.Value.GetBoolAsync(FirstRunBoolKey);
            // A flag never saved comes back null and counts as not completed.
            return result != null && result.Value;
        }

        public async Task<bool> HasInitialOnboardedAsync()
        {
            var result = await _localConfigRepository.Value.GetBoolAsync(InitialOnboardKey);
            return result != null && result.Value;
        }

        public async Task CompleteAsync()
        {
            // This class only ever writes true, never false, to either flag.
            await _localConfigRepository.Value.SaveBoolAsync(FirstRunBoolKey, true);
        }

        public async Task SetInitialOnboardCompleteAsync()
        {
            await _localConfigRepository.Value.SaveBoolAsync(InitialOnboardKey, true);
        }
    }
}
