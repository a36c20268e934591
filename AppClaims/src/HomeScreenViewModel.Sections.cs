/*
 * Home screen actions: two event handlers copy values from their event arguments into view model
 * properties, and the navigation methods pass a route string looked up in StringTable3 to the
 * lazily created claims service. Connected care picks a URL from the cover item and hands it to
 * OpenExternalUrl. The remaining methods share the membership number or log analytics events, and
 * return early when their precondition is not met.
 */
using System;
using System.Collections.Generic;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;

namespace App.Claims;
public partial class HomeScreenViewModel
{
    void OnNearestCentreChanged(object sender, CentreHolder args)
    {
        NearestBravavelCentre = args.Centre;
    }

    void OnRecentProviderChanged(object sender, TextWrapper args)
    {
        RecentProvider = args.Text;
    }

    void OpenFirstSection()
    {
        ClaimsServiceLazy.Value.NavigateTo(
            StringTable3.GetString(44085));
    }

    void OpenSecondSection()
    {
        ClaimsServiceLazy.Value
            .NavigateTo(StringTable3.GetString(44032), this);
    }

    void OpenThirdSection()
    {
        ClaimsServiceLazy.Value.NavigateTo(StringTable3.GetString(44055));
    }

    void OpenFourthSection()
    {
        ClaimsServiceLazy.Value.NavigateTo(StringTable3.GetString(45047));
    }

    void OpenFifthSection()
    {
        ClaimsServiceLazy.Value.NavigateTo(StringTable3.GetString(44992));
    }

    void OpenSixthSection()
    {
        ClaimsServiceLazy.Value
            .NavigateTo(StringTable3.GetString(45021));
    }

    void OpenSeventhSection()
    {
        ClaimsServiceLazy.Value
            .NavigateTo(StringTable3.GetString(45015));
    }

    void OpenEighthSection()
    {
        ClaimsServiceLazy.Value
            .NavigateTo(StringTable3.GetString(44989));
    }

    void OpenNinthSection()
    {
        ClaimsServiceLazy.Value
            .NavigateTo(StringTable3.GetString(44943));
    }

    void OpenConnectedCare()
    {
        // The event is logged before the URL is resolved, so it is recorded even when no page
        // opens.
        analyticsService.Value.LogEvent(StringTable.Text153, BuildAnalyticsParameters(), false, true, null);
        var item = CoverStartLazy.Value.GetDomesticGpConnectedCareItem();
        var url = string.Empty;
        // The URL is kept only for a domestic or international GP item; any other case leaves it
        // empty, which does not parse as an absolute URI.
        if (item != null &&
            item.ConnectedCareType is { } careType &&
            (careType == ConnectedCareType.DomesticGp || careType == ConnectedCareType.InternationalGp))
        {
            url = item.ConnectedCareUrl;
        }
        OpenExternalUrl(url);
    }

    void OpenExternalUrl(string url)
    {
        // A null URL does nothing, and TryCreate below also skips relative or malformed strings,
        // so no page opens.
        if ((url == null ? 1 : 0) == 0)
        {
            if (Uri.TryCreate(url, UriKind.Absolute, out var uri))
            {
                DetailsServiceLazy.Value.ShowWebPage(uri, true);
            }
        }
    }

    void OpenTenthSection()
    {
        ClaimsServiceLazy.Value.NavigateTo(StringTable3.GetString(44842));
    }

    void OpenCardAndLogShare()
    {
        ClaimsServiceLazy.Value.NavigateTo(StringTable3.GetString(44833));
        // Navigation runs first, then the share event is logged with no parameters.
        LogAnalyticsEvent(StringTable.Text067, System.Array.Empty<KeyValuePair<string, string>>());
    }

    void LogCardViewed()
    {
        LogAnalyticsEvent(StringTable.Text073, System.Array.Empty<KeyValuePair<string, string>>());
    }

    void ShareMembershipNumber()
    {
        // Without a membership number nothing is shared and nothing is logged.
        if ((MembershipNumber.HasValue ? 1 : 0) == 0)
        {
            return;
        }

        // The number is formatted with a format string taken from StringTable3.
        DetailsServiceLazy.Value.ShowShareSheet(MembershipNumber.Value.ToString(StringTable3.GetString(44849)));
        LogAnalyticsEvent(StringTable.Text074, null);
    }

    void LogArrearsNotice()
    {
        // The arrears event is logged only while the member is in arrears.
        if ((IsInArrears ? 1 : 0) == 0)
        {
            return;
        }

        analyticsService.Value.LogEvent(StringTable.Text068, null, false, false, null);
    }
}
