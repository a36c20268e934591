namespace App.Claims
{
    /// <summary>
    /// Names of the texts the screens label their views with.
    /// </summary>
    public enum TextId
    {
        inbox_sort_toggle,
    }
}
