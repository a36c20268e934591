/*
 * Primary, Secondary and Tertiary are 0 to 2, with aliases; Option4 follows Option3 (2), so it
 * equals 3.
 */
namespace App.Claims
{
    public enum SiblingTokenKind
    {
        Primary,
        Secondary,
        Tertiary,
        Loyalty = Tertiary,
        Option1 = Primary,
        Option2 = Secondary,
        Option3 = Tertiary,
        Option4,
    }
}
