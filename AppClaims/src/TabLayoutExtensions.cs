namespace App.Claims;

using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Google.Android.Material.Tabs;
using System.Linq;

public static class TabLayoutExtensions
{
    public static void SetTabTitlesFromResources(this TabLayout? tabLayout, params int[] resourceId) => tabLayout.SetTabTitles(resourceId);

    /// <summary>
    ///     Public API for adding string[] to tabLayout.
    /// </summary>
    /// <param name="tabLayout">TabLayout view</param>
    /// <param name="resourceId">resource Ids representing text to add to tabs</param>
    public static void SetTabTitles(this TabLayout? tabLayout, params int[] resourceId)
    {
        if (tabLayout == null || resourceId == null)
        {
            return;
        }

        // Every id is resolved through the view's context, or the application context if the view
        // has none.
        System.Collections.Generic.IEnumerable<string> titles = resourceId.Select(id => GetContext(tabLayout).GetString(id));
        SetTabLabels(tabLayout, titles.ToArray());
    }

    /// <summary>
    ///     Public API for adding string[] to tabLayout.
    /// </summary>
    /// <param name="tabLayout">TabLayout view</param>
    /// <param name="data">text to add to tabs</param>
    public static void SetTabLabels(this TabLayout? tabLayout, params string[]? data)
    {
        if (tabLayout == null || data == null)
        {
            return;
        }

        // Labels are matched to tabs by position; a missing tab is skipped, and extra tabs keep
        // their current views.
        for (int i = 0; i < data.Length; i++)
        {
            TabLayout.Tab? tab = tabLayout.GetTabAt(i);
            string label = data[i];
            Android.Widget.TextView textView = new(GetContext(tabLayout))
            {
                Text = label,
                TextAlignment = Android.Views.TextAlignment.Center,
                Gravity = Android.Views.GravityFlags.CenterVertical
            };
            // A fixed style resource id is applied to the text before its colour is set.
            textView.SetTextAppearance(2132017560);

            textView.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(GetContext(tabLayout), Bravavel.Mobile.MyBravavel.Droid.Resource.Color.color_typhoon_16)));
            Android.Content.Res.Resources? resources = GetContext(tabLayout).Resources;

            // Without Resources, the minimum height falls back to 0.
            int minHeight = resources == null ? 0 : resources.GetDimensionPixelSize(Bravavel.Mobile.MyBravavel.Droid.Resource.Dimension.dimen_48dp);
            textView.SetMinHeight(minHeight);

            tab?.SetCustomView(textView);
            tab?.SetContentDescription(label);
        }
    }

    /// <summary>
    /// Gets the context from the view, or app context if the view context is not set.
    /// </summary>
    /// <param name="view">View for context</param>
    /// <returns>Context of the view, or the application context.</returns>
    private static Context GetContext(Android.Views.View view)
    {
        Context context = view.Context;

        if (context == null)
        {
            // Falls back to the application context when the view has no context.
            context = Android.App.Application.Context;
        }

        return context;
    }
}
