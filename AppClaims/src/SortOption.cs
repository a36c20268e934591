/*
 * Sort orders, from Ascending at zero to Oldest at 4.
 */
namespace App.Claims
{
    public enum SortOption
    {
        Ascending,
        Descending,
        Alphabetical,
        Newest,
        Oldest,
    }
}
