namespace App.Claims
{
    /// <summary>
    /// The product sheet of a cover: Ascending is the hospital sheet, Descending the extras sheet.
    /// </summary>
    public enum SortOrder2
    {
        Ascending,
        Descending,
        Hospital = Ascending,
        Option1 = Ascending,
        Option2 = Descending,
    }
}
