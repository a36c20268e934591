namespace App.Claims
{
    /// <summary>
    /// The icon of a redirect section.
    /// </summary>
    public enum FormStep
    {
        Start,
        Verify,
        Close,
        Submit,
        Confirm,
        Complete,
    }
}
