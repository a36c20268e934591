namespace App.Claims
{
    /// <summary>
    /// The other version's page title on this running address base, whose OnActivityCreated sets the
    /// activity title from the view model.
    /// </summary>
    public partial class AddressLookupFragment
    {
        private string ToolbarTitle { get; set; }
    }
}
