/*
 * Holds a marketing subscription flag as a setting item, stored through SetProperty, under the
 * marketing-topics header category.
 */
namespace App.Claims;

public sealed class MarketingPreference : SettingItem
{
    private bool _isSubscribed;

    public bool IsSubscribed
    {
        get => _isSubscribed;
        set => SetProperty(ref _isSubscribed, value);
    }

    public override string Category => Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.CommPrefMarketingTopicsHeader;
}
