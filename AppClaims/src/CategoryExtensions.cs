namespace App.Claims
{
    /// <summary>
    /// Extension method for cover types.
    /// </summary>
    public static class CategoryExtensions
    {
        /// <summary>
        /// Converts a cover type to its card style.
        /// </summary>
        /// <param name="coverType">Cover type.</param>
        /// <returns>Indicates card style.</returns>
        public static CardStyle ToCategory(this CoverType coverType)
        {
            // Combined and Premium share the Tinted style, and Extras and Basic share Outlined.
            // Any value not listed, including ones added later, gets Solid.
            switch (coverType)
            {
                case CoverType.Other:
                    return CardStyle.Flat;
                case CoverType.Ancillary:
                    return CardStyle.Elevated;
                case CoverType.Combined:
                case CoverType.Premium:
                    return CardStyle.Tinted;
                case CoverType.Extras:
                case CoverType.Basic:
                    return CardStyle.Outlined;
                default:
                    return CardStyle.Solid;
            }
        }
    }
}
