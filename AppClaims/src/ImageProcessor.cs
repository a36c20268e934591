/*
 * Reads image metadata, checks whether a file decodes as an image, and shrinks images on disk for
 * Android. The two-argument resize turns one size limit into a target width and height that keep
 * the aspect ratio, then calls the three-argument resize. That method works on a temporary copy
 * and writes the smaller JPEG over the original file. Both resize methods return the path the
 * caller should use afterwards. The application paths and file system are lazy, so they are only
 * resolved when a resize first needs them.
 */
using Android.Graphics;
using Android.Media;
using System;
using System.IO;
using System.Threading.Tasks;
using Path = System.IO.Path;

namespace App.Claims
{
    /// <summary>
    /// Image manager class for Android.
    /// </summary>
    /// <seealso cref="ImageFileService" />
    public class ImageProcessor : ImageFileService
    {
        /// <summary>
        /// The application paths.
        /// </summary>
        private readonly System.Lazy<IAppPaths> paths;

        /// <summary>
        /// The file management.
        /// </summary>
        private readonly System.Lazy<IFileSystem> fileManagement;

        /// <summary>
        /// Initializes a new instance of the <see cref="ImageProcessor"/> class.
        /// </summary>
        /// <param name="paths"> Paths. </param>
        /// <param name="fileManagement"> File Management. </param>
        public ImageProcessor(Lazy<IAppPaths> paths, Lazy<IFileSystem> fileManagement)
            : base(fileManagement)
        {
            // The same lazy file system also goes to the base constructor, so this class and its
            // base share one instance.
            this.paths = paths;
            this.fileManagement = fileManagement;
        }

        /// <summary>
        /// Gets the image attributes.
        /// </summary>
        /// <param name="path"> Path. </param>
        /// <param name="angle"> Image rotation angle. </param>
        /// <param name="height"> Image height. </param>
        /// <param name="width"> Image width. </param>
        public override void GetImageAttributes(string path, out int angle, out int height, out int width)
        {
            using (ExifInterface determineImageInformation = new ExifInterface(path))
            {
                // A missing width or height attribute gives 0, so callers must treat 0 as
                // "unknown", not as an empty image.
                height = determineImageInformation.GetAttributeInt(StringTable3.GetString(25037), 0);
                width = determineImageInformation.GetAttributeInt(StringTable3.GetString(25050), 0);
                // A missing orientation attribute defaults to 1, which falls through to an angle
                // of 0 below.
                int orient = determineImageInformation.GetAttributeInt(StringTable3.GetString(25006), 1);

                // These are the EXIF orientation values for rotated images: 6 means 90 degrees, 3
                // means 180 and 8 means 270.
                if (orient == 6)
                {
                    angle = 90;
                    return;
                }

                if (orient == 3)
                {
                    angle = 180;
                    return;
                }

                if (orient == 8)
                {
                    angle = 270;
                    return;
                }

                // Any other orientation value, including mirrored ones, is reported as no
                // rotation.
                angle = 0;
            }
        }

        /// <summary>
        /// Resize the image File.
        /// </summary>
        /// <param name="path"> Image path. </param>
        /// <param name="maxWidth"> Maximum required width. </param>
        /// <param name="maxHeight"> Maximum required Height. </param>
        /// <returns> Task of string. </returns>
        public async override Task<string> ResizeImageAsync(string path, int maxWidth, int maxHeight)
        {
            // The decode and compress work runs on a thread-pool thread; an empty path returns an
            // empty string without touching the disk.
            return await Task.Run(() =>
            {
                Bitmap bitmap = null;
                string outputPath = "";
                if (string.IsNullOrEmpty(path))
                {
                    return string.Empty;
                }

                try
                {
                    string temporaryPath = this.paths.Value.MakeAbsolute(this.paths.Value.TempFolder);
                    // A new GUID names the temporary copy, so two resizes running at once never
                    // share a scratch file.
                    string pTemp = Guid.NewGuid().ToString(StringTable3.GetString(7727)) ?? string.Empty;
                    outputPath = Path.Combine(temporaryPath, pTemp);

                    CopyFileIfExists(path, outputPath);

                    // The first decode reads only the bounds, so no pixel memory is allocated to
                    // find the source size.
                    using (BitmapFactory.Options options = new BitmapFactory.Options
                    {
                        InJustDecodeBounds = true,
                    })
                    {
                        BitmapFactory.DecodeFile(outputPath, options);
                        int width = options.OutWidth;
                        int height = options.OutHeight;
                        // Integer division means maxWidth and maxHeight must be nonzero. For
                        // example, 4000x3000 with limits 1000x1000 gives ratios 4 and 3, and the
                        // smaller value, 3, is used. Choosing the smaller ratio keeps the decoded
                        // image at or above both limits.
                        int widthRatio = width / maxWidth;
                        int heightRatio = height / maxHeight;
                        int sampleSize = widthRatio < heightRatio ? widthRatio : heightRatio;

                        options.InSampleSize = sampleSize;
                        options.InJustDecodeBounds = false;

                        // The second decode reads the pixels from the temporary copy at the chosen
                        // sample size.
                        bitmap = BitmapFactory.DecodeFile(outputPath, options);
                        using (MemoryStream memory = new MemoryStream())
                        {
                            bitmap.Compress(Bitmap.CompressFormat.Jpeg, 80, memory);
                            // FileMode.Create truncates the original file, so the JPEG at quality
                            // 80 fully replaces its old content.
                            using (FileStream fileWhereRealImageIs = new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
                            {
                                memory.WriteTo(fileWhereRealImageIs);
                                fileWhereRealImageIs.Close();

                                // If the extension check fails, the file is renamed to the same
                                // base name with a new suffix, and that new path is returned.
                                bool imageIsJpeg = Path.GetExtension(path).Replace(StringTable3.GetString(7725), string.Empty).ToLower().Equals(StringTable3.GetString(7715));
                                if (!imageIsJpeg)
                                {
                                    string updatedPath = Path.Combine(Path.GetDirectoryName(path) ?? string.Empty, Path.GetFileNameWithoutExtension(path) + StringTable3.GetString(7719));
                                    this.fileManagement.Value.Rename(path, updatedPath);
                                    path = updatedPath;
                                }
                            }
                        }
                    }
                }
                finally
                {
                    // The bitmap is recycled and the temporary copy deleted even when decoding or
                    // writing throws; the exception still reaches the caller through the task.
                    if (!ReferenceEquals(bitmap, null))
                    {
                        bitmap.Recycle();
                        bitmap.Dispose();
                        bitmap = null;
                    }

                    DeleteFileIfExists(outputPath);
                }

                return path;
            });
        }

        /// <summary>
        /// Resize then image file.
        /// </summary>
        /// <param name="path"> Image path. </param>
        /// <param name="maxSize"> Maximum required image size. </param>
        /// <returns> Task of string. </returns>
        public async override Task<string> ResizeImageAsync(string path, int maxSize)
        {
            string result = path;
            try
            {
                using (BitmapFactory.Options options = new BitmapFactory.Options
                {
                    InJustDecodeBounds = true,
                })
                {
                    BitmapFactory.DecodeFile(path, options);
                    int width = options.OutWidth;
                    int height = options.OutHeight;
                    // Images that already fit within maxSize on both sides are left untouched and
                    // keep their path.
                    if (width > maxSize || height > maxSize)
                    {
                        float widthRatio = maxSize / (float)width;
                        float heightRatio = maxSize / (float)height;
                        // The smaller scale keeps the aspect ratio. For example, 4000x3000 with
                        // maxSize 1000 gives 0.25 and 0.333, so the target is 1000x750.
                        float number = Math.Min(widthRatio, heightRatio);
                        result = await ResizeImageAsync(path, (int)(width * number), (int)(height * number));
                    }
                    else
                    {
                        result = path;
                    }
                }
            }
            catch (Exception)
            {
                // Any failure, including one from the inner resize, falls back to the original
                // path, so callers never get an exception from this overload.
                result = path;
            }

            return result;
        }

        /// <summary>
        /// Determines whether [is valid image] [the specified path].
        /// </summary>
        /// <param name="path"> The path.</param>
        /// <returns> bool of check result. </returns>
        public override bool IsValidImage(string path)
        {
            bool isValid = false;
            try
            {
                using (BitmapFactory.Options options = new BitmapFactory.Options
                {
                    InJustDecodeBounds = true,
                })
                {
                    BitmapFactory.DecodeFile(path, options);
                    int width = options.OutWidth;
                    int height = options.OutHeight;
                    // A bounds decode reports -1 for width and height when the file cannot be
                    // decoded, so only a readable image counts as valid.
                    isValid = width != -1 && height != -1;
                }
            }
            catch (Exception)
            {
                isValid = false;
            }

            return isValid;
        }
    }
}
