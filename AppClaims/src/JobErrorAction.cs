/*
 * What to do after a job fails; Retry is zero, the default.
 */
namespace App.Claims
{
    public enum JobErrorAction
    {
        Retry,
        Discard,
        Defer,
    }
}
