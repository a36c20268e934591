/*
 * Whether a panel is collapsed, the zero default, or expanded.
 */
namespace App.Claims
{
    public enum PanelState
    {
        Collapsed,
        Expanded
    }
}
