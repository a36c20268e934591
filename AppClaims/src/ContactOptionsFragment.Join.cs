using System.Collections.Generic;

namespace App.Claims;

internal sealed partial class ContactOptionsFragment
{
    /// <summary>
    /// The analytics context of the screen, taken from the view model when the view is created.
    /// </summary>
    private List<KeyValuePair<string, string>> AnalyticsContextData { get; set; }

    /// <summary>
    /// Leaves the screen, as the running contact screen (<see cref="ContactSupportFragment"/>) does.
    /// </summary>
    private void NavigateBack() => this.Activity?.SupportFragmentManager.PopBackStack();
}
