/*
 * Resizes image files in place on Android and reads their size, EXIF rotation and validity. The
 * maxSize overload reads only the bounds and scales both sides by one factor to fit. It passes
 * that target to the width/height overload, which works on a worker thread. That overload copies
 * the file to a temp path, decodes the copy with subsampling, writes JPEG over the original and
 * deletes the copy. The returned path is the file's path after an optional rename.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace App.Claims
{
    /// <summary>
    /// Image resizer.
    /// </summary>
    public class ImageResizer : ImageServiceBase
    {
        private readonly System.Lazy<AppPathProvider> pathProvider;

        private readonly System.Lazy<FileService> fileService;

        /// <summary>
        /// Initializes a new instance of the <see cref="ImageResizer"/> class.
        /// </summary>
        /// <param name="pathProvider">Provider of the application paths used when resizing files.</param>
        /// <param name="fileService">File service used to rename files.</param>
        public ImageResizer(System.Lazy<AppPathProvider> pathProvider, System.Lazy<FileService> fileService)
            : base(fileService)
        {
            this.pathProvider = pathProvider;
            this.fileService = fileService;
        }

        /// <inheritdoc/>
        public override void GetImageAttributes(string filePath, out int rotation, out int width, out int height)
        {
            // Missing tags read as 0 for width and height and 1 for orientation. Only EXIF values
            // 6, 3 and 8 give a rotation; every other value, mirrored ones included, gives 0.
            int orientation = default;
            using (Android.Media.ExifInterface exif = new Android.Media.ExifInterface(filePath))
            {
                width = exif.GetAttributeInt(Android.Media.ExifInterface.TagImageWidth, 0);
                height = exif.GetAttributeInt(Android.Media.ExifInterface.TagImageLength, 0);
                orientation = exif.GetAttributeInt(Android.Media.ExifInterface.TagOrientation, 1);

                if (orientation == 6 /* Android.Media.Orientation.Rotate90 */)
                {
                    rotation = 90;
                    return;
                }

                if (orientation == 3 /* Android.Media.Orientation.Rotate180 */)
                {
                    rotation = 180;
                    return;
                }

                if (orientation == 8 /* Android.Media.Orientation.Rotate270 */)
                {
                    rotation = 270;
                    return;
                }

                rotation = 0;
            }
        }

        /// <inheritdoc/>
        public override Task<string> ResizeImageAsync(string filePath, int maxWidth, int maxHeight)
        {
            return Task.Run(() =>
            {
                string tempPath = string.Empty;
                Android.Graphics.Bitmap bitmap = null;

                // Returning before the try block means no temp file exists to clean up.
                if (string.IsNullOrEmpty(filePath))
                {
                    return string.Empty;
                }

                try
                {
                    string tempFolder = this.pathProvider.Value.MakeAbsolute(this.pathProvider.Value.TempFolder);
                    string tempName = Guid.NewGuid().ToString(ResourceStrings.GetString(32372)) ?? string.Empty;
                    tempPath = Path.Combine(tempFolder, tempName);
                    // The decode reads this copy, so the original can be truncated and rewritten
                    // below.
                    this.CopyFileIfExists(filePath, tempPath);

                    using (Android.Graphics.BitmapFactory.Options options = new Android.Graphics.BitmapFactory.Options { InJustDecodeBounds = true })
                    {
                        // With InJustDecodeBounds set, only the dimensions are filled in and no
                        // pixels are allocated.
                        Android.Graphics.BitmapFactory.DecodeFile(tempPath, options);
                        int width = options.OutWidth;
                        int height = options.OutHeight;
                        // Uses integer division and keeps the smaller ratio, so neither side is
                        // sampled below its limit. For example, 3000x2000 with limits 1000x1000
                        // gives ratios 3 and 2, so 2. Android rounds the sample size down to a
                        // power of two and treats values below 1 as 1.
                        int widthRatio = width / maxWidth;
                        int heightRatio = height / maxHeight;
                        int sampleSize = widthRatio < heightRatio ? widthRatio : heightRatio;

                        options.InSampleSize = sampleSize;
                        options.InJustDecodeBounds = false;
                        bitmap = Android.Graphics.BitmapFactory.DecodeFile(tempPath, options);

                        using (MemoryStream memoryStream = new MemoryStream())
                        {
                            // Encoding into memory first means the file is truncated only once the
                            // whole JPEG exists.
                            bitmap.Compress(Android.Graphics.Bitmap.CompressFormat.Jpeg, 80 /* Adjust quality if needed */, memoryStream);
                            // Create truncates an existing file, so no bytes past the new length
                            // stay in place.
                            using (FileStream fileStream = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
                            {
                                memoryStream.WriteTo(fileStream);
                                // Closing releases the FileShare.None handle before the rename
                                // below acts on the same path.
                                fileStream.Close();
                                // The extension, with one resource string removed and lowercased,
                                // is compared with a resource value. On a match, the file is
                                // renamed to its base name plus a resource suffix, and the
                                // returned path follows it.
                                if (Path.GetExtension(filePath).Replace(ResourceStrings.GetString(32434), string.Empty).ToLower().Equals(ResourceStrings.GetString(32573)))
                                {
                                    string newName = Path.Combine(Path.GetDirectoryName(filePath) ?? string.Empty, string.Concat(Path.GetFileNameWithoutExtension(filePath), ResourceStrings.GetString(32595)));
                                    this.fileService.Value.Rename(filePath, newName);
                                    filePath = newName;
                                }
                            }
                        }
                    }
                }
                finally
                {
                    // Runs on success or failure. Recycle frees the pixel memory at once instead
                    // of waiting for collection.
                    if (bitmap is not null)
                    {
                        bitmap.Recycle();
                        bitmap.Dispose();
                        bitmap = null;
                    }

                    // The temp copy is removed on every path once the try block has started.
                    this.DeleteFileIfExists(tempPath);
                }

                // The file is overwritten in place; its path changes only when it was renamed.
                return filePath;
            });
        }

        /// <inheritdoc/>
        public override async Task<string> ResizeImageAsync(string filePath, int maxSize)
        {
            try
            {
                using (Android.Graphics.BitmapFactory.Options options = new Android.Graphics.BitmapFactory.Options { InJustDecodeBounds = true })
                {
                    Android.Graphics.BitmapFactory.DecodeFile(filePath, options);
                    int width = options.OutWidth;
                    int height = options.OutHeight;

                    // Files already within the limit on both sides are returned without being
                    // rewritten.
                    if (width <= maxSize && height <= maxSize)
                    {
                        return filePath;
                    }

                    // One factor for both sides keeps the aspect ratio. For example, 4000x3000
                    // with maxSize 1000 gives 0.25 and 0.333, so 0.25 and a target of 1000x750.
                    float widthScale = (float)maxSize / width;
                    float heightScale = (float)maxSize / height;
                    float scale = Math.Min(widthScale, heightScale);
                    return await this.ResizeImageAsync(filePath, (int)(width * scale), (int)(height * scale)).ConfigureAwait(true);
                }
            }
            catch (Exception)
            {
                // Any failure, including one thrown inside the resize task and surfaced by the
                // await, returns the original path.
                return filePath;
            }
        }

        /// <inheritdoc/>
        public override bool IsValidImage(string filePath)
        {
            bool isValid = false;

            try
            {
                using (Android.Graphics.BitmapFactory.Options options = new Android.Graphics.BitmapFactory.Options { InJustDecodeBounds = true })
                {
                    Android.Graphics.BitmapFactory.DecodeFile(filePath, options);
                    int width = options.OutWidth;
                    int height = options.OutHeight;
                    // BitmapFactory sets both dimensions to -1 when the file cannot be decoded.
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
