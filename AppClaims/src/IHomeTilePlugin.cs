/*
 * Base home tile plugin exposing only a title; the Android variant adds views.
 */
namespace Bravavel.Mobile.Features.Shared.Plugin.Interfaces
{
    public interface IHomeTilePlugin
    {
        string Title { get; }
    }
}
