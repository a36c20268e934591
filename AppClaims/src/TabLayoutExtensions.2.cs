/*
 * Replaces each tab's label in a Material TabLayout with a centred TextView styled from app
 * resources. SetTabTitlesFromResources resolves string ids and delegates to SetTabTitles, which
 * pairs titles with tabs by position.
 */
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Bravavel.Mobile.MyBravavel.Droid;
using Google.Android.Material.Tabs;

namespace App.Claims
{
    public static class TabLayoutExtensions
    {
        /// <summary>
        /// Falls back to the application context when the view has no context.
        /// </summary>
        private static Context GetCurrentContext(View view)
        {
            var context = view.Context;
            if (context == null)
                context = Android.App.Application.Context;
            return context;
        }

        public static void SetTabTitlesFromResources(this TabLayout tabLayout, params int[] titleIds)
        {
            if (tabLayout == null || titleIds == null) return;

            // Evaluated lazily, so the strings are resolved when ToArray runs.
            var titles = titleIds.Select(titleId => GetCurrentContext(tabLayout).GetString(titleId));

            tabLayout.SetTabTitles(titles.ToArray());
        }

        public static void SetTabTitles(this TabLayout tabLayout, params string[] titles)
        {
            if (tabLayout == null || titles == null) return;

            for (var i = 0; i < titles.Length; i++)
            {
                // Null when i is past the last tab. The TextView is then built but not attached,
                // so extra titles are ignored, and with fewer titles the later tabs keep their
                // labels.
                var tab = tabLayout.GetTabAt(i);
                var title = titles[i];

                var textView = new TextView(GetCurrentContext(tabLayout))
                {
                    Text = title,
                    TextAlignment = Android.Views.TextAlignment.Center,
                    Gravity = GravityFlags.CenterVertical
                };

                textView.SetTextAppearance(Resource.Style.TabLayout_Item_TextAppearance);
                textView.SetTextColor(new Color(ContextCompat.GetColor(GetCurrentContext(tabLayout), Resource.Color.bravavelHealthTextPrimaryDark)));
                // With no Resources available the minimum height falls back to 0.
                var tabHeight = GetCurrentContext(tabLayout).Resources?.GetDimensionPixelSize(Resource.Dimension.tabLayoutHeaderHeight) ?? 0;
                textView.SetMinHeight(tabHeight);

                if (tab != null)
                    tab.SetCustomView(textView);

                // Sets the accessibility description to the same title text.
                if (tab != null)
                    tab.SetContentDescription(title);
            }
        }
    }
}
