/*
 * Lists three configuration sources: local, remote and account debit.
 */
namespace App.Claims
{
    public enum ConfigSource
    {
        Local,
        Remote,
        AccountDebit,
    }
}
