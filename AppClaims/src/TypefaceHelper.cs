/*
 * Replaces a static Typeface field, chosen by name, with a font loaded from the app's assets,
 * using Java reflection to reach the field even when it is not public; any failure is logged under
 * the FontsOverride tag and swallowed.
 */
using Android.Content;
using System;
using Java.Lang.Reflect;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace App.Claims
{
    public static class TypefaceHelper
    {
        public static void OverrideDefaultTypeface(Context context, string nameOfDefaultFont, string fontPath)
        {
            try
            {
                var defaultTypeface = Typeface.CreateFromAsset(context.Assets, fontPath);
                Java.Lang.Reflect.Field defaultFontField =
                    Java.Lang.Class.FromType(typeof(Typeface)).GetDeclaredField(nameOfDefaultFont);
                defaultFontField.Accessible = true;
                // The target is null because the field is static.
                defaultFontField.Set(null, defaultTypeface);
            }
            catch (System.Exception)
            {
                Android.Util.Log.Error("FontsOverride", "Can not set custom font " + fontPath + " instead of " + nameOfDefaultFont);
            }

        }
    }
}
