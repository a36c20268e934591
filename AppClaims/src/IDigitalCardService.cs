using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Person;

namespace App.Claims
{
    /// <summary>
    /// Contract for the membership card feature. It extends IDisposable, so whoever resolves an
    /// instance owns it and must dispose it. Feature state and install state are queried
    /// separately: the feature can be on while no card is installed. SetCardPreferenceAsync takes a
    /// nullable preference, and GetCardPreferenceAsync returns null when no data is available, so a
    /// missing preference is a valid state that callers must handle. Install and Refresh each have
    /// two overloads, one without a token and one with a CancellationToken.
    /// </summary>
    public interface IDigitalCardService : IDisposable
    {
        /// <summary>
        /// Returns whether the Digital Card feature is enabled.
        /// </summary>
        /// <returns> True if the Digital Card is enabled. </returns>
        Task<bool> IsDigitalCardFeatureOnAsync();

        /// <summary>
        /// Returns whether the Digital Card marker file is installed, i.e. opted-in.
        /// </summary>
        /// <returns> True if the Digital Card marker file is installed. </returns>
        Task<bool> IsDigitalCardInstalledAsync();

        /// <summary>
        /// Returns whether the opt-in or opt-out dialog needs to be presented.
        /// </summary>
        /// <returns> An awaitable task. </returns>
        Task<bool> ShouldRequestCardPreferenceAsync();

        /// <summary>
        /// Returns user's card preference from person details profile API.
        /// </summary>
        /// <returns>
        /// The awaitable task returning preference set by the user, or null if data is not available.
        /// </returns>
        Task<CardPreference?> GetCardPreferenceAsync();

        /// <summary>
        /// Sets the card preference on the user profile API end.
        /// </summary>
        /// <param name="preference"> The choice the user has made. </param>
        /// <returns> An awaitable task. </returns>
        Task SetCardPreferenceAsync(CardPreference? preference);

        /// <summary>
        /// Opens the digital card.
        /// </summary>
        /// <param name="showSending"> If true, shows sending dialog during opening the card. </param>
        /// <param name="showFailureDialog"> If true, shows error dialog when failed to open digital card. </param>
        /// <returns> An awaitable task. </returns>
        Task OpenDigitalCardAsync(bool showSending, bool showFailureDialog = true);

        /// <summary>
        /// Installs the digital card.
        /// </summary>
        /// <returns> An awaitable task. </returns>
        Task InstallDigitalCardAsync();

        /// <summary>
        /// Installs the digital card.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns> An awaitable task. </returns>
        Task InstallDigitalCardAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Updates the digital card(s).
        /// </summary>
        /// <returns> An awaitable task. </returns>
        Task RefreshAsync();

        /// <summary>
        /// Updates the digital card(s).
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>An awaitable task.</returns>
        Task RefreshAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Returns all digital cards.
        /// </summary>
        /// <returns>
        /// A list of digital cards.
        /// </returns>
        Task<List<DigitalCard3>> GetAllDigitalCardsAsync();

        /// <summary>
        /// Sets the default card.
        /// </summary>
        /// <param name="digitalCard"> The card to be set. </param>
        /// <returns> An awaitable task. </returns>
        Task SetDefaultCardAsync(DigitalCard3 digitalCard);

        /// <summary>
        /// Returns the default digital card.
        /// </summary>
        /// <returns> The default digital card. </returns>
        Task<DigitalCard3> GetDefaultCardAsync();
    }
}
