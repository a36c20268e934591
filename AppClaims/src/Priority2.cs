namespace App.Claims
{
    /// <summary>
    /// Style of a bottom button bar.
    /// </summary>
    public enum Priority2
    {
        Lowest,
        Low,
        Normal,
        High,
        Highest,
        Option1 = Lowest,
        Option2 = Low,
        Option3 = Normal,
        Option4 = High,
        Option5 = Highest,
    }
}
