/*
 * Holds whether the user is subscribed to marketing, storing changes through the base SetProperty
 * helper, and reports its category heading from the localized app resources.
 */
namespace App.Claims
{
    public sealed class MarketingPreference : PreferenceItemBase
    {
        private bool isSubscribed;

        public bool IsSubscribed
        {
            get => this.isSubscribed;
            set => SetProperty(ref this.isSubscribed, value);
        }

        public override string Category
        {
            get => Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.CommPrefMarketingTopicsHeader;
        }
    }
}
