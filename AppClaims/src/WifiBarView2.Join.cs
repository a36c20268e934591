namespace App.Claims
{
    public partial class WifiBarView2
    {
        /// <summary>
        /// The other version's name of <see cref="ActiveCount"/> (WifiBarView.cs): bars below it are filled.
        /// </summary>
        public int ActiveBarIndex
        {
            get => this.ActiveCount;
            set => this.ActiveCount = value;
        }
    }
}
