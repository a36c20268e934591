using Android.Widget;
using System.Collections.Generic;
using System.IO;
using Microsoft.Maui.ApplicationModel;

namespace App.Claims
{
    /// <summary>
    /// Describes methods required to load image who are stored locally
    /// </summary>
    public class IconLoader : IIconLoader
    {
        /// <summary>
        /// The default icon
        /// </summary>
        private const string DefaultIcon = "Default";

        /// <summary>
        /// The main thread dispatcher.
        /// </summary>
        private readonly System.Lazy<IMainThreadDispatcher> mainThreadDispatcher;

        /// <summary>
        /// The icon file names by item kind.
        /// </summary>
        private static readonly IDictionary<SupportedItemKind, string> IconFileNames = new Dictionary<SupportedItemKind, string>
        {
            { SupportedItemKind.Item1, StringTable3.GetString(24954) },
            { SupportedItemKind.Item2, StringTable3.GetString(24907) },
            { SupportedItemKind.Item3, StringTable3.GetString(24924) },
            { SupportedItemKind.Item4, StringTable3.GetString(24845) },
            { SupportedItemKind.Item5, StringTable3.GetString(24645) },
            { SupportedItemKind.Item6, StringTable3.GetString(24656) },
            { SupportedItemKind.Item7, StringTable3.GetString(24615) },
            { SupportedItemKind.Item8, StringTable3.GetString(25516) },
            { SupportedItemKind.Item9, StringTable3.GetString(25532) },
            { SupportedItemKind.Item10, StringTable3.GetString(25477) },
            { SupportedItemKind.Item11, StringTable3.GetString(25443) },
            { SupportedItemKind.Item12, StringTable3.GetString(25470) },
            { SupportedItemKind.Item13, StringTable3.GetString(24907) },
            { SupportedItemKind.Item14, StringTable3.GetString(25420) },
            { SupportedItemKind.Item15, StringTable3.GetString(25438) },
            { SupportedItemKind.Item16, StringTable3.GetString(25386) },
            { SupportedItemKind.Item17, StringTable3.GetString(25380) },
            { SupportedItemKind.Item18, StringTable3.GetString(25396) },
            { SupportedItemKind.Item19, StringTable3.GetString(25368) },
            { SupportedItemKind.Item20, StringTable3.GetString(25323) },
            { SupportedItemKind.Item21, StringTable3.GetString(25338) },
            { SupportedItemKind.Item24, StringTable3.GetString(25292) },
            { SupportedItemKind.Item22, StringTable3.GetString(25301) },
            { SupportedItemKind.Item23, StringTable3.GetString(25272) },
            { SupportedItemKind.Item25, StringTable3.GetString(25222) },
            { SupportedItemKind.Item26, StringTable3.GetString(25470) }
        };

        /// <summary>
        /// Initializes a new instance of the <see
        /// cref="IconLoader"/> class.
        /// </summary>
        /// <param name="mainThreadDispatcher"> Main thread dispatcher. </param>
        public IconLoader(System.Lazy<IMainThreadDispatcher> mainThreadDispatcher)
        {
            this.mainThreadDispatcher = mainThreadDispatcher;
        }

        /// <summary>
        /// Loads the icon into.
        /// </summary>
        /// <param name="iconType">Type of the icon.</param>
        /// <param name="imageView">The image view.</param>
        public void LoadIconInto(ExtrasCategory iconType, ImageView imageView)
        {
            SupportedItemKind contactType = GetKindForCategory(iconType);
            this.LoadIconInto(contactType, imageView);
        }

        /// <summary>
        /// Loads the icon into.
        /// </summary>
        /// <param name="socialType">Type of the social.</param>
        /// <param name="imageView">The image view.</param>
        public void LoadIconInto(ExtrasGroup socialType, ImageView imageView)
        {
            SupportedItemKind contactType = GetKindForGroup(socialType);
            this.LoadIconInto(contactType, imageView);
        }

        /// <summary>
        /// Loads the icon into.
        /// </summary>
        /// <param name="iconType">Type of the icon.</param>
        /// <param name="imageView">The image view.</param>
        public void LoadIconInto(SupportedItemKind iconType, ImageView imageView)
        {
            string iconName = StringTable3.GetString(25046);
            if (IconFileNames.ContainsKey(iconType))
            {
                iconName = iconType.ToString();
            }

            this.LoadIconInto(iconName, imageView);
        }

        /// <summary>
        /// Loads the icon into.
        /// </summary>
        /// <param name="iconName">Name of the icon.</param>
        /// <param name="imageView">The image view.</param>
        public void LoadIconInto(string iconName, ImageView imageView)
        {
            try
            {
                // Asset access needs an activity; without one no icon is shown and no error is
                // raised.
                var activity = Platform.CurrentActivity;
                if (ReferenceEquals(activity, null))
                {
                    return;
                }

                // The name is parsed as an item kind and mapped to a file name; unknown names use
                // the default kind, and an empty result means nothing is loaded.
                string imageLocation = GetIconFileName(iconName);
                if (string.IsNullOrEmpty(imageLocation))
                {
                    return;
                }

                string fileToLoad = GetAssetPath(imageLocation);
                // The using block disposes the asset stream after decoding, before the bitmap is
                // handed to the main thread.
                using (Stream imageStream = activity.Assets?.Open(fileToLoad))
                {
                    if (ReferenceEquals(imageStream, null))
                    {
                        return;
                    }

                    Android.Graphics.Bitmap bitmap = Android.Graphics.BitmapFactory.DecodeStream(imageStream);
                    // Views may only be changed on the UI thread, so the decoded bitmap is posted
                    // there; decoding itself stays on the calling thread.
                    this.mainThreadDispatcher.Value.BeginInvokeOnMainThread(() => imageView.SetImageBitmap(bitmap));
                }
            }
            catch (IOException)
            {
                // Failed to bind image
            }
        }

        /// <summary>
        /// Gets the item kind for the specified category.
        /// </summary>
        /// <param name="iconType">Type of the icon.</param>
        /// <returns>The item kind.</returns>
        private SupportedItemKind GetKindForCategory(ExtrasCategory iconType)
        {
            // Categories absent from the lookup get Item3 as their kind.
            SupportedItemKind type = SupportedItemKind.Item3;
            if (CategoryLookup.ProfessionCategories.TryGetValue(iconType, out SupportedItemKind mapped))
            {
                type = mapped;
            }

            return type;
        }

        /// <summary>
        /// Gets the item kind for the specified group.
        /// </summary>
        /// <param name="socialType">Type of the social.</param>
        /// <returns>The item kind.</returns>
        private SupportedItemKind GetKindForGroup(ExtrasGroup socialType)
        {
            // Groups absent from the lookup also get Item3 as their kind.
            SupportedItemKind type = SupportedItemKind.Item3;
            if (CategoryLookup.ServiceCategories.TryGetValue(socialType, out SupportedItemKind mapped))
            {
                type = mapped;
            }

            return type;
        }

        /// <summary>
        /// Gets the asset path of an icon file.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <returns>The asset path.</returns>
        private string GetAssetPath(string filename)
        {
            // The asset path is a fixed folder joined to the file name plus a fixed suffix.
            return Path.Combine(StringTable3.GetString(25018), filename + StringTable3.GetString(24973));
        }

        /// <summary>
        /// Gets the icon file name for the specified icon name.
        /// </summary>
        /// <param name="iconName">Name of the icon.</param>
        /// <returns>The icon file name.</returns>
        private string GetIconFileName(string iconName)
        {
            // Parsing ignores case, so names differing only in letter case map to the same kind.
            if (System.Enum.TryParse(iconName, true, out SupportedItemKind contactType))
            {
                if (IconFileNames.TryGetValue(contactType, out string value))
                {
                    return value;
                }
            }

            // The fallback name is parsed to a kind as well; if that fails or has no entry, an
            // empty string is returned.
            if (System.Enum.TryParse(StringTable3.GetString(24930), true, out SupportedItemKind defaultType))
            {
                if (IconFileNames.TryGetValue(defaultType, out string defaultValue))
                {
                    return defaultValue;
                }
            }

            return string.Empty;
        }
    }
}
