/*
 * Loads a claim category's icon from the app's Android assets into an ImageView. A
 * DetailedCategory or ProfessionCategory is first mapped to an Icons value through
 * CategoryMappings, with Icons.Default as the fallback. That value becomes a name, which the
 * string overload parses back to an Icons value and looks up in the shared static IconFiles table
 * to get a file name. The asset is then opened and decoded, and only the SetImageBitmap call is
 * posted to the main thread. If there is no activity, no file name or no asset stream, the view is
 * left unchanged.
 */
using System;
using System.Collections.Generic;

namespace App.Claims
{
    /// <summary>
    /// Utility class that helps in loading icons.
    /// </summary>
    public class IconLoader : IIconLoader
    {
        private const string DefaultIconName = "Default";

        /// <summary>
        /// Filled from resource strings once, when the type is first used. Dental and Orthodontics
        /// share a resource entry, as do Hearing and HearingAids, so each pair loads the same file.
        /// An icon missing here falls through to the default lookup in GetIconFileName.
        /// </summary>
        private static readonly IDictionary<Icons, string> IconFiles = new Dictionary<Icons, string>
        {
            { Icons.General, ResourceStrings.GetString(30791) },
            { Icons.Dental, ResourceStrings.GetString(30806) },
            { Icons.Default, ResourceStrings.GetString(30813) },
            { Icons.Optical, ResourceStrings.GetString(30915) },
            { Icons.Physiotherapy, ResourceStrings.GetString(31006) },
            { Icons.Chiropractic, ResourceStrings.GetString(31019) },
            { Icons.Podiatry, ResourceStrings.GetString(31032) },
            { Icons.Psychology, ResourceStrings.GetString(31049) },
            { Icons.Hospital, ResourceStrings.GetString(31065) },
            { Icons.Pharmacy, ResourceStrings.GetString(31088) },
            { Icons.Ambulance, ResourceStrings.GetString(31409) },
            { Icons.Hearing, ResourceStrings.GetString(31654) },
            { Icons.Orthodontics, ResourceStrings.GetString(30806) },
            { Icons.Dietetics, ResourceStrings.GetString(31721) },
            { Icons.Osteopathy, ResourceStrings.GetString(31739) },
            { Icons.Acupuncture, ResourceStrings.GetString(1031) },
            { Icons.Massage, ResourceStrings.GetString(1041) },
            { Icons.SpeechTherapy, ResourceStrings.GetString(1099) },
            { Icons.OccupationalTherapy, ResourceStrings.GetString(1155) },
            { Icons.Pregnancy, ResourceStrings.GetString(1164) },
            { Icons.Exercise, ResourceStrings.GetString(1259) },
            { Icons.Nutrition, ResourceStrings.GetString(1273) },
            { Icons.Medical, ResourceStrings.GetString(1296) },
            { Icons.Surgery, ResourceStrings.GetString(1317) },
            { Icons.Vaccination, ResourceStrings.GetString(1347) },
            { Icons.HearingAids, ResourceStrings.GetString(31654) },
        };

        /// <summary>
        /// Value is first read only after a bitmap has been decoded, so building this class does
        /// not resolve the dispatcher.
        /// </summary>
        private readonly System.Lazy<IMainThreadDispatcher> mainThreadDispatcher;

        /// <summary>
        /// Initializes a new instance of the <see cref="IconLoader"/> class.
        /// </summary>
        /// <param name="mainThreadDispatcher">Dispatcher used to update views on the main thread.</param>
        public IconLoader(System.Lazy<IMainThreadDispatcher> mainThreadDispatcher)
        {
            this.mainThreadDispatcher = mainThreadDispatcher;
        }

        /// <inheritdoc/>
        public void LoadIconInto(DetailedCategory category, Android.Widget.ImageView imageView)
        {
            Icons icon = this.GetIcon(category);
            this.LoadIconInto(icon, imageView);
        }

        /// <inheritdoc/>
        public void LoadIconInto(ProfessionCategory category, Android.Widget.ImageView imageView)
        {
            Icons icon = this.GetIcon(category);
            this.LoadIconInto(icon, imageView);
        }

        /// <inheritdoc/>
        public void LoadIconInto(Icons icon, Android.Widget.ImageView imageView)
        {
            // This resource string is passed on when the icon has no IconFiles entry.
            // GetIconFileName then either parses it or uses its own default.
            string iconName = ResourceStrings.GetString(30730);

            if (IconFiles.ContainsKey(icon))
            {
                iconName = icon.ToString();
            }

            // The enum member name is passed on as the icon name, so the string overload is able to
            // resolve it.
            this.LoadIconInto(iconName, imageView);
        }

        /// <inheritdoc/>
        public void LoadIconInto(string iconName, Android.Widget.ImageView imageView)
        {
            try
            {
                // When no activity is current, the method returns and the view keeps its image.
                Android.App.Activity activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;

                if (activity is null)
                {
                    return;
                }

                string fileName = this.GetIconFileName(iconName);

                // An empty name means neither the requested icon nor the default resolved to a
                // file.
                if (string.IsNullOrEmpty(fileName))
                {
                    return;
                }

                string assetPath = this.GetAssetPath(fileName);

                // If Assets is null, the null-conditional yields a null stream; using accepts
                // null, and the check below returns.
                using (System.IO.Stream stream = activity.Assets?.Open(assetPath))
                {
                    if (stream is null)
                    {
                        return;
                    }

                    // Decoding runs on the calling thread and completes before the stream is
                    // disposed. Only the view update is queued to the main thread, with the bitmap
                    // captured.
                    Android.Graphics.Bitmap bitmap = Android.Graphics.BitmapFactory.DecodeStream(stream);
                    this.mainThreadDispatcher.Value.BeginInvokeOnMainThread(() => imageView.SetImageBitmap(bitmap));
                }
            }
            catch (System.IO.IOException)
            {
            }
        }

        /// <summary>
        /// Any category missing from the profession table maps to Icons.Default.
        /// </summary>
        private Icons GetIcon(ProfessionCategory category)
        {
            Icons icon = Icons.Default;

            if (CategoryMappings.CategoryGroups.TryGetValue(category, out Icons mappedIcon))
            {
                icon = mappedIcon;
            }

            return icon;
        }

        /// <summary>
        /// Does the same lookup against the detailed-category table, with the same Icons.Default
        /// fallback.
        /// </summary>
        private Icons GetIcon(DetailedCategory category)
        {
            Icons icon = Icons.Default;

            if (CategoryMappings.DetailedCategoryGroups.TryGetValue(category, out Icons mappedIcon))
            {
                icon = mappedIcon;
            }

            return icon;
        }

        private string GetAssetPath(string fileName)
        {
            // A file name F becomes the resource folder combined with F plus a resource suffix.
            return System.IO.Path.Combine(ResourceStrings.GetString(30759), fileName + ResourceStrings.GetString(30778));
        }

        private string GetIconFileName(string iconName)
        {
            // Parsing ignores case, so "dental" also gives Icons.Dental. Enum.TryParse also
            // accepts numeric strings, matching by underlying value.
            if (Enum.TryParse<Icons>(iconName, true, out Icons icon))
            {
                if (IconFiles.TryGetValue(icon, out string fileName))
                {
                    return fileName;
                }
            }

            // The default name goes through the same parse and lookup; if either fails, the empty
            // result makes the caller skip loading.
            if (Enum.TryParse<Icons>(ResourceStrings.GetString(30783), true, out Icons defaultIcon))
            {
                if (IconFiles.TryGetValue(defaultIcon, out string defaultFileName))
                {
                    return defaultFileName;
                }
            }

            return string.Empty;
        }
    }
}
