namespace App.Claims
{
#pragma warning disable SA1602 // Enumeration items should be documented
    /// <summary>
    /// Selection state of an item.
    /// </summary>
    public enum ItemSelection
    {
        /// <summary>
        /// Unselected is 0, so default(ItemSelection) means not selected.
        /// </summary>
        Unselected,
        Selected,
    }
}
