/*
 * Exposes the title string to show in a toolbar.
 */
namespace App.Claims
{
    public interface IToolbarTitled
    {
        string ToolbarTitle { get; }
    }
}
