namespace App.Claims
{
    /// <summary>
    /// The context ProviderMapFragment2 clears when it lets its spinner adapters go.
    /// </summary>
    public partial class MembersSpinnerAdapter<T>
    {
        public Android.Content.Context Context { get; set; }
    }
}
