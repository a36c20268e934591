using Android.Graphics;

namespace App.Claims
{
    /// <summary>
    /// The name other screens give <see cref="LineItemDecoration"/>, with the alignment as an <see cref="AnimationTarget"/>.
    /// </summary>
    public class ItemSpacingDecoration : LineItemDecoration
    {
        public ItemSpacingDecoration(Color color, float height, float dividerStartMargin, float dividerEndMargin, AnimationTarget dividerItemAlignment)
            : base(color, height, dividerStartMargin, dividerEndMargin, (PopDirection)dividerItemAlignment)
        {
        }
    }
}
