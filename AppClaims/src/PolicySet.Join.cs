namespace App.Claims
{
    /// <summary>
    /// PolicySet under the names AccessVerificationFlow2 (as VerificationResult) reads it by.
    /// </summary>
    public sealed partial class PolicySet
    {
        public bool IsComplete => this.HasActivePolicy;

        public Bravavel.Mobile.MyBravavel.Core.Networking.Models.User.AccessVerificationStatus? Status => this.VerificationStatus;
    }
}
