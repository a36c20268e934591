namespace App.Claims
{
    public partial class DropDownSpinner2
    {
        /// <summary>
        /// The other version's name (DropDownSpinner2.2.cs) of <see cref="ShowIcon"/>: whether the drop-down arrow shows.
        /// </summary>
        public bool ShowArrow
        {
            set => this.ShowIcon = value;
        }
    }
}
