namespace App.Claims
{
    using Android.Content;
    using Android.Database;
    using Uri = Android.Net.Uri;

    /// <summary>
    /// The URI extensions.
    /// </summary>
    public static class UriExtensions
    {
        /// <summary>
        /// Returns a path from a content URI.
        /// It will only work for some URIs, that have paths accessible via this way.
        /// Here is some info https://stackoverflow.com/questions/48169458/from-the-uri-get-the-file-path-in-android.
        /// </summary>
        /// <param name="uri">The content URI.</param>
        /// <param name="context">The app context.</param>
        /// <returns>URI path or if not - last segment.</returns>
        public static string GetFileName(this Uri uri, Context context)
        {
            // Only the Data column is requested; many content providers do not supply it, and then
            // the column value is null or empty.
            string[] projection = { Android.Provider.MediaStore.Images.Media.InterfaceConsts.Data };
            ICursor cursor = context.ContentResolver.Query(uri, projection, null, null, null);

            string path = "";
            if (cursor != null)
            {
                try
                {
                    // An empty cursor leaves the path empty, and the last segment is returned.
                    if (cursor.MoveToFirst())
                    {
                        path = cursor.GetString(0);
                    }
                }
                finally
                {
                    // The cursor is closed even when reading throws.
                    cursor.Close();
                }
            }

            // The last segment is used when the query returns no cursor or no usable path.
            return string.IsNullOrEmpty(path) ? uri.LastPathSegment : path;
        }
    }
}
