// Stands in for members of Android's graphics classes that the sign-in, onboarding and lock screens call.
namespace Android.Graphics.Drawables
{
    public abstract partial class Drawable
    {
        public ColorFilter ColorFilter { get; private set; }

        public void SetColorFilter(ColorFilter colorFilter) => ColorFilter = colorFilter;
    }
}
