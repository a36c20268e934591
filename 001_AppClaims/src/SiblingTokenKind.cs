namespace App.Claims
{
    internal enum SiblingTokenKind
    {
        Primary,
        Secondary,
        Tertiary,
        Loyalty = Tertiary,
    }
}
