namespace App.Claims
{
    public sealed partial class HomeScreenItem
    {
        private HomeScreenIcon? tileIcon;
        private HomeScreenIconType? badgeIcon;

        /// <summary>
        /// The other version's tile icon (its home items set it, its tile views read it).
        /// </summary>
        public HomeScreenIcon? TileIcon
        {
            get => this.tileIcon;
            set => this.SetProperty(ref this.tileIcon, value);
        }

        /// <summary>
        /// The other version's badge icon, which its tile views draw at the start of a tile.
        /// </summary>
        public HomeScreenIconType? BadgeIcon
        {
            get => this.badgeIcon;
            set => this.SetProperty(ref this.badgeIcon, value);
        }
    }
}
