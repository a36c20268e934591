/*
 * Button appearance variants, from Primary at zero to Link at 3.
 */
namespace App.Claims
{
    public enum ButtonVariant
    {
        Primary,
        Secondary,
        Tertiary,
        Link,
    }
}
