/*
 * Wraps a TextView in a RecyclerView view holder; the only public way to build one is
 * CreateHeaderView, which creates a centred caption-style header showing the no-exercise message.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Bravavel.Mobile.MyBravavel.Droid;

namespace App.Claims
{
    public class TextViewHolder : RecyclerView.ViewHolder
    {
        /// <summary>
        /// Private so that callers go through CreateHeaderView; the IntPtr constructor is for the
        /// runtime.
        /// </summary>
        private TextViewHolder(View itemView)
            : base(itemView)
        {
        }

        public TextViewHolder(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public static TextViewHolder CreateHeaderView(
            Context context)
        {
            var tv = new TextView(context)
            {
                TextAlignment = Android.Views.TextAlignment.Center,
                Gravity = GravityFlags.CenterVertical,
                Text = context.GetString(Resource.String.health_path_exercise_no_exercise)
            };
            tv.SetTextAppearance(Resource.Style.TextAppearance_Bravavel_Caption);
            // Horizontal padding is a fixed 50dp converted to pixels, while vertical padding comes
            // from the margin dimension resource.
            var padding = (int)DisplayExtensions.DpToPixels(50f);
            var verticalPadding = context.Resources.GetDimensionPixelSize(Resource.Dimension.margin);
            tv.SetPadding(padding, verticalPadding, padding, verticalPadding);
            return new TextViewHolder(tv);
        }
    }
}
