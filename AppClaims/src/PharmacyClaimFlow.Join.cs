namespace App.Claims
{
    // The running pharmacy search step reads the search mode as a PharmacySearchScope.
    internal sealed partial class PharmacyClaimFlow
    {
        PharmacySearchScope IPharmacySearchStep.SearchMode { get => (PharmacySearchScope)this.SearchMode; set => this.SearchMode = (SearchKind)value; }
    }
}
