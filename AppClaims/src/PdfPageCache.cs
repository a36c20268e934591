/*
 * Renders every page of a PDF stream into an in-memory PNG stream, cached by zero-based page
 * index. LoadDocumentAsync resets the cache, copies the input to a uniquely named file in a temp
 * folder, opens that file read-only through a ParcelFileDescriptor, and has PdfRenderer render the
 * pages in order. The descriptor and the temp folder are removed afterwards, even when a step
 * throws. The indexer hands out the cached streams, and ClearCache disposes them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Graphics.Pdf;
using Android.OS;
using Autofac;

namespace App.Claims
{
    [SuppressMessage(category: "Usage", checkId: "CA1001:Types that own disposable fields should be disposable", Justification = "Does not implement IDisposable. Abstraction over file system to manage PDF file.")]
    public class PdfPageCache
    {
        private const string _tempFolderPath = "Pdf-Temp";
        /// <summary>
        /// Resolved on first use, so the container only has to be ready once a path is needed, not
        /// when the constructor runs.
        /// </summary>
        private readonly Lazy<IAppPaths> _documentService;

        /// <summary>
        /// Holds one rendered PNG stream per page index; the streams are disposed by CloseStreams.
        /// </summary>
        private readonly Dictionary<int, Stream> _stream = new Dictionary<int, Stream>();
        private int _pageCount;

        public PdfPageCache()
        {
            _documentService = new Lazy<IAppPaths>(() => ContainerBootstrap.Container.Resolve<IAppPaths>());
        }

        public int PageCount
        {
            get
            {
                return _pageCount;
            }

            private set
            {
                _pageCount = value;
            }
        }

        public Stream this[int key]
        {
            get
            {
                // Out-of-range keys return Stream.Null instead of throwing; with PageCount 3, both
                // key 3 and key -1 give Stream.Null.
                if (this.PageCount <= key || key < 0)
                {
                    return Stream.Null;
                }

                return this._stream.TryGetValue(key, out var value) ? value : Stream.Null;
            }
        }

        public async Task<bool> LoadDocumentAsync(Stream stream)
        {
            // Resetting the count and disposing the earlier streams first keeps pages from a
            // previous document out of this load.
            this.PageCount = 0;
            this.CloseStreams();
            ParcelFileDescriptor fileDescriptor = null;

            try
            {
                fileDescriptor = await this.GetFileDescriptorAsync(stream);
                await this.OpenFileDescriptorAsync(fileDescriptor);

                // True only when the renderer reported at least one page; exceptions still
                // propagate after the finally block cleans up.
                return this.PageCount > 0;
            }
            finally
            {
                // The descriptor is disposed before the temp folder holding the copied file is
                // deleted.
                fileDescriptor?.Dispose();
                this.DeleteTemp();
            }
        }

        public void ClearCache()
        {
            this.DeleteTemp();
            this.CloseStreams();
        }

        private void CloseStreams()
        {
            foreach (var item in this._stream.Values)
            {
                item.Dispose();
            }

            this._stream.Clear();
        }

        private async Task<ParcelFileDescriptor> GetFileDescriptorAsync(Stream stream)
        {
            var fileLocation = await this.WriteStreamToTempFileAsync(stream);

            return ParcelFileDescriptor.Open(new Java.IO.File(fileLocation), ParcelFileMode.ReadOnly);
        }

        private async Task OpenFileDescriptorAsync(ParcelFileDescriptor fileDescriptor)
        {
            PdfRenderer pdfRenderer = null;

            try
            {
                pdfRenderer = new PdfRenderer(fileDescriptor);
                this.PageCount = pdfRenderer.PageCount;
                for (int i = 0; i < this.PageCount; i++)
                {
                    PdfRenderer.Page pdfPage = pdfRenderer.OpenPage(i);
                    var bitmapStream = await this.RenderFileImageAsync(pdfPage);
                    // The cache was cleared at the start of the load, so each index is added once.
                    this._stream.TryAdd(i, bitmapStream);
                }
            }
            finally
            {
                pdfRenderer?.Close();
                pdfRenderer?.Dispose();
            }
        }

        private async Task<Stream> RenderFileImageAsync(PdfRenderer.Page pdfPage)
        {
            MemoryStream memoryStrean;

            if (pdfPage == null)
            {
                return Stream.Null;
            }

            memoryStrean = new MemoryStream();
            using (Bitmap bitmap = Bitmap.CreateBitmap(pdfPage.Width, pdfPage.Height, Bitmap.Config.Argb8888))
            {
                using (Canvas canvas = new Canvas(bitmap))
                {
                    canvas.DrawColor(Android.Graphics.Color.White);
                    canvas.DrawBitmap(bitmap, 0, 0, null);
                    pdfPage.Render(bitmap, null, null, PdfRenderMode.ForDisplay);
                    // The page is closed as soon as its pixels are in the bitmap, because
                    // PdfRenderer allows only one open page at a time.
                    pdfPage.Close();

                    // PNG is lossless, so the quality value 50 does not change the output; the
                    // stream's position is left at the end of the written data.
                    await bitmap.CompressAsync(Bitmap.CompressFormat.Png, 50, memoryStrean);
                }
            }

            return memoryStrean;
        }

        private async Task<string> WriteStreamToTempFileAsync(Stream stream)
        {
            // Seekable input is rewound so the whole document is copied; non-seekable input is
            // copied from its current position.
            if (stream.CanSeek)
            {
                stream.Seek(0, SeekOrigin.Begin);
            }

            var tempFolderPath = this.GetTempPath();
            var tempFolder = new DirectoryInfo(tempFolderPath);
            // Wiping and recreating the folder leaves only the new copy inside it.
            if (tempFolder.Exists)
            {
                tempFolder.Delete(recursive: true);
            }

            tempFolder.Create();
            // The "N" format gives 32 hex digits with no hyphens, and the file gets no extension.
            var randomFilename = Guid.NewGuid().ToString("N");

            string filePath = System.IO.Path.Combine(tempFolderPath, randomFilename);

            FileStream fileStream = File.OpenWrite(filePath);
            await stream.CopyToAsync(fileStream);
            fileStream.Close();

            return filePath;
        }

        private string GetTempPath()
        {
            // The app's temp folder is made absolute and the Pdf-Temp subfolder is appended to it.
            return System.IO.Path.Combine(_documentService.Value.MakeAbsolute(_documentService.Value.TempFolder), _tempFolderPath);
        }

        private void DeleteTemp()
        {
            DirectoryInfo tempFolder = new DirectoryInfo(this.GetTempPath());
            // When the folder is missing, nothing is deleted, so this can safely run after a
            // failed load.
            if (tempFolder.Exists)
            {
                tempFolder.Delete(recursive: true);
            }
        }
    }
}
