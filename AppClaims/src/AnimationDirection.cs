/*
 * Names the two directions an animation can run; Forward is zero, the default.
 */
namespace App.Claims
{
    public enum AnimationDirection
    {
        Forward,
        Backward,
    }
}
