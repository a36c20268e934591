namespace App.Claims
{
    public enum SiblingTokenKind
    {
        Primary,
        Secondary,
        Tertiary,
        Loyalty = Tertiary,
        Option4,
    }
}
