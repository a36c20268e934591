/*
 * Reasons a deletion happened; IContactDetails.DeleteAsync takes one.
 */
namespace App.Claims
{
    public enum DeleteReason
    {
        UserRequested = 0,
        Expired = 1,
        Superseded = 2,
        Failed = 3,
    }
}
