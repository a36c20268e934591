/*
 * Builds fragments by position, and Count gives how many positions exist.
 */
namespace App.Claims
{
    public interface IFragmentFactory
    {
        int Count { get; }
        AndroidX.Fragment.App.Fragment Build(int position);
    }
}
