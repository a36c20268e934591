/*
 * Three kinds of banner message: persistent, arrears and service alert.
 */
namespace App.Claims
{
    public enum BannerMessageKind
    {
        Persistent,
        Arrears,
        ServiceAlert,
    }
}
