/*
 * Renders each page of a PDF, supplied as a stream, into a PNG image held in memory and keyed by
 * zero-based page number. LoadPagesAsync copies the input to a uniquely named file in a dedicated
 * temp subfolder, opens that file read-only as a ParcelFileDescriptor and hands it to the Android
 * PdfRenderer, which draws each page onto a bitmap that is then compressed into a MemoryStream.
 * The temp folder is deleted after every load, whether it succeeds or throws. Page streams from
 * earlier loads are disposed at the start of each load and on Reset, and the indexer returns
 * Stream.Null for any page it does not hold.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Android.Graphics.Pdf;
using Android.OS;
using Autofac;
using DroidPdfRenderer = Android.Graphics.Pdf.PdfRenderer;

namespace App.Claims
{
    /// <summary>
    /// Android PDF Renderer wrapper
    /// </summary>
    public class PdfPageCache
    {
        /// <summary>
        /// Whole subfolder is deleted and recreated on every load, so nothing else should be stored
        /// in it.
        /// </summary>
        private const string TempPdfFolder = "Pdf-Temp";
        /// <summary>
        /// Resolved from the container on first use, so the container only needs to be ready by the
        /// first load or Reset, not at construction.
        /// </summary>
        private readonly Lazy<AppPathProvider> filesystem;
        /// <summary>
        /// Owns the page streams; ClearPages disposes them before dropping them.
        /// </summary>
        private readonly Dictionary<int, Stream> pdfPagesDictionary;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfPageCache"/> class.
        /// </summary>
        public PdfPageCache()
        {
            this.filesystem = new Lazy<AppPathProvider>(() => ContainerSetup.Container.Resolve<AppPathProvider>());
            this.pdfPagesDictionary = new Dictionary<int, Stream>();
        }

        /// <summary>
        /// Gets the pages count.
        /// </summary>
        public int PageCount { get; private set; }

        /// <summary>
        /// Indexer to get page by number.
        /// </summary>
        /// <param name="key">Index of the Page</param>
        /// <returns>Stream holding the rendered page image</returns>
        public Stream this[int key]
        {
            get
            {
                // With PageCount 3, keys 3 and -1 both return Stream.Null.
                if (this.PageCount <= key || key < 0)
                {
                    return Stream.Null;
                }

                // An in-range key can still be absent, for example after Reset, which clears the
                // pages but leaves PageCount unchanged.
                if (this.pdfPagesDictionary.TryGetValue(key, out var page))
                {
                    return page;
                }

                return Stream.Null;
            }
        }

        /// <summary>
        /// Loads the PDF file from the stream and renders its pages to Bitmap accordingly.
        /// </summary>
        /// <param name="pdfDataStream">Stream for the PDF file</param>
        /// <returns>bool whether the load operation was successful</returns>
        public async Task<bool> LoadPagesAsync(Stream pdfDataStream)
        {
            // Zeroed first so that a load failing before the renderer opens reports no pages
            // through the indexer.
            this.PageCount = 0;
            this.ClearPages();
            ParcelFileDescriptor outPdfFile = null;
            try
            {
                outPdfFile = await this.WriteToPipeAsync(pdfDataStream);
                await this.ReadPagesAsync(outPdfFile);
                // A PDF with zero pages yields false.
                return this.PageCount > 0;
            }
            finally
            {
                // The descriptor is disposed before its file's folder is deleted, and both run
                // even when reading throws.
                outPdfFile?.Dispose();
                this.DeleteTempFolder();
            }
        }

        /// <summary>
        /// Completely removes all page contents.
        /// </summary>
        public void Reset()
        {
            this.DeleteTempFolder();
            this.ClearPages();
        }

        private void ClearPages()
        {
            foreach (var stream in this.pdfPagesDictionary.Values)
            {
                stream.Dispose();
            }

            this.pdfPagesDictionary.Clear();
        }

        private async Task<ParcelFileDescriptor> WriteToPipeAsync(Stream streamToWrite)
        {
            var tmpPath = await this.CopyStreamToTmpAsync(streamToWrite);
            // The renderer reads from a file descriptor, which is why the stream is first written
            // out as a file.
            return ParcelFileDescriptor.Open(new Java.IO.File(tmpPath), ParcelFileMode.ReadOnly);
        }

        private async Task ReadPagesAsync(ParcelFileDescriptor streamToReadFrom)
        {
            DroidPdfRenderer renderer = null;
            try
            {
                renderer = new DroidPdfRenderer(streamToReadFrom);

                // Set before the loop, so if rendering throws midway, the pages not yet stored
                // still read as Stream.Null.
                this.PageCount = renderer.PageCount;
                for (var currentPage = 0; currentPage < this.PageCount; currentPage++)
                {
                    var currentStream = renderer.OpenPage(currentPage);
                    var bitmapStream = await this.RenderPageToStreamAsync(currentStream);
                    // The dictionary was cleared at the start of the load, so each key is added
                    // once.
                    this.pdfPagesDictionary.TryAdd(currentPage, bitmapStream);
                }
            }
            finally
            {
                renderer?.Close();
                renderer?.Dispose();
            }
        }

        private async Task<string> CopyStreamToTmpAsync(Stream stream)
        {
            // A non-seekable stream is copied from wherever its position currently is.
            if (stream.CanSeek)
            {
                stream.Seek(0, SeekOrigin.Begin);
            }

            var tmpPath = this.GetTempFolderAsync();
            var tmpDirectory = new DirectoryInfo(tmpPath);
            // Removing leftovers here means at most one temp PDF exists at a time.
            if (tmpDirectory.Exists)
            {
                tmpDirectory.Delete(true);
            }

            tmpDirectory.Create();

            var guid = Guid.NewGuid();
            // Format "N" gives 32 hex digits with no hyphens.
            var fileName = guid.ToString("N");
            var destinationFileName = Path.Combine(tmpPath, fileName);
            using var destination = File.OpenWrite(destinationFileName);
            await stream.CopyToAsync(destination);
            // Closing flushes the file before its path is reopened for reading.
            destination.Close();
            return destinationFileName;
        }

        private async Task<Stream> RenderPageToStreamAsync(DroidPdfRenderer.Page page)
        {
            // A null page is stored as Stream.Null for that index.
            if (page is null)
            {
                return Stream.Null;
            }

            var bitmapStream = new MemoryStream();

            // ARGB_8888 uses four bytes per pixel, so a 612 by 792 page needs about 1.9 MB before
            // compression.
            using (Android.Graphics.Bitmap pdfPage = Android.Graphics.Bitmap.CreateBitmap(page.Width, page.Height, Android.Graphics.Bitmap.Config.Argb8888))
            {
                using (var canvas = new Android.Graphics.Canvas(pdfPage))
                {
                    // White fill first, because rendering draws over the bitmap's existing
                    // content.
                    canvas.DrawColor(Android.Graphics.Color.White);
                    canvas.DrawBitmap(pdfPage, 0, 0, null);
                    page.Render(pdfPage, null, null, PdfRenderMode.ForDisplay);
                    // Android's renderer allows one open page at a time, so each page is closed
                    // before the next OpenPage.
                    page.Close();

                    await pdfPage.CompressAsync(Android.Graphics.Bitmap.CompressFormat.Png, 50, bitmapStream);
                }
            }

            return bitmapStream;
        }

        private string GetTempFolderAsync()
        {
            // The provider's temp folder is made absolute before the subfolder name is appended.
            return Path.Combine(this.filesystem.Value.MakeAbsolute(this.filesystem.Value.TempFolder), TempPdfFolder);
        }

        private void DeleteTempFolder()
        {
            DirectoryInfo org = new DirectoryInfo(this.GetTempFolderAsync());
            if (org.Exists)
            {
                org.Delete(true);
            }
        }
    }
}
