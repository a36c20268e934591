/*
 * Tells whether an animation applies to an entering or an exiting element.
 */
namespace App.Claims
{
    public enum AnimationTarget
    {
        Enter,
        Exit,
    }
}
