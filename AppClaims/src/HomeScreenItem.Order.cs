namespace App.Claims
{
    public sealed partial class HomeScreenItem
    {
        /// <summary>
        /// The card's place on the home screen; cards without one sort first.
        /// </summary>
        public HomeScreenOrder? OrderSequence { get; set; }
    }
}
