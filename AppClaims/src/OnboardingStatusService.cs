/*
 * Tracks two independent onboarding flags, first run and initial onboarding, as booleans in a key
 * store. The store is resolved through Lazy only on first use. This class only ever sets either
 * flag to true and never clears it.
 */
#region using

using System;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;

#endregion

namespace App.Claims;

internal sealed class OnboardingStatusService : IOnboardingStatus {
  private const string FirstRunKey = "garvarel.firstrun.V2";
  private const string InitialOnboardKey = "garvarel.initialonboard.V2";

  private readonly Lazy<IInsecureKeyStore>
    keyStore;

  public OnboardingStatusService(
    Lazy<IInsecureKeyStore> insecureKeyStore) {
    this.keyStore = insecureKeyStore;
  }

  public async Task<bool> HasCompletedAsync() {
    // A key that was never saved reads as null, which counts as not completed, so a fresh install
    // returns false.
    var value =
      await ((IDataStore)this.keyStore.Value).
      GetBoolAsync(FirstRunKey);
    return value.HasValue && value.Value;
  }

  public async Task<bool> HasInitialOnboardedAsync() {
    var value =
      await ((IDataStore)this.keyStore.Value).
      GetBoolAsync(InitialOnboardKey);
    return value.HasValue && value.Value;
  }

  public async Task CompleteAsync() {
    // Sets only the first-run flag; the initial-onboard flag is set separately.
    await ((IDataStore)this.keyStore.Value).
      SaveBoolAsync(FirstRunKey, true);
  }

  public async Task SetInitialOnboardCompleteAsync() {
    await ((IDataStore)this.keyStore.Value).
      SaveBoolAsync(InitialOnboardKey, true);
  }
}
