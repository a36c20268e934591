/*
 * Four modes numbered 0 to 3, with Default as 0 and therefore the default value.
 */
namespace App.Claims
{
    public enum ProviderSearchMode
    {
        Default,
        Primary,
        Secondary,
        Tertiary,
    }
}
