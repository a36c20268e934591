/*
 * Supplies a title string on request.
 */
namespace App.Claims
{
    public interface ITitleProvider
    {
        string GetTitle();
    }
}
