using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using AndroidX.AppCompat.App;
using Bravavel.Mobile.MyBravavel.Core.Services;
using Microsoft.Maui.ApplicationModel;

namespace App.Claims
{
    /// <summary>
    /// File previewer.
    /// </summary>
    public class FilePreviewer : IPreviewService
    {
#pragma warning disable IDE1006 // SA1300:Element should begin with upper-case letter
        /// <summary>
        /// Every preview uses the same fragment tag, so several open previews share one tag and a
        /// lookup by tag finds just one of them.
        /// </summary>
        private const string FILE_VIEWER_TAG = "file_viewer";
#pragma warning restore IDE1006 // SA1300:Element should begin with upper-case letter

        /// <summary>
        /// Keys are the accepted file paths and values are the bundled asset names handed to the
        /// dialog; any path not listed here is rejected.
        /// </summary>
        private readonly Dictionary<string, string> supportedFileAndLocalAssetMap = new Dictionary<string, string>
        {
            { ImageFileNames.SpirometryPeakFlow, ImageFileNames.SpirometryPeakFlow + ".jpg" },
            { ImageFileNames.GpFitnessRoutineCodeView, ImageFileNames.GpFitnessRoutineCodeView + ".png" },
            { ImageFileNames.GpFitnessRoutineDefaultView, ImageFileNames.GpFitnessRoutineDefaultView + ".png" },
            { ImageFileNames.MyHealthProfile, ImageFileNames.MyHealthProfile + ".png" },
        };

        /// <summary>
        /// Opens a local file for preview/viewing.
        /// </summary>
        /// <param name="filePath">The path to the local file.</param>
        /// <param name="presentationSourceBounds">The preview options.</param>
        /// <returns>The task awaiting the open request.</returns>
        public Task ShowPreviewAsync(string filePath, PreviewOptions presentationSourceBounds = PreviewOptions.None)
        {
            return this.ShowPreviewAsync(filePath, CancellationToken.None, presentationSourceBounds);
        }

        /// <summary>
        /// Shows a preview of the file at the given file path.
        /// </summary>
        /// <param name="filePath">The path to the local file.</param>
        /// <param name="cancellationToken">A cancellation token.</param>
        /// <param name="presentationSourceBounds">The preview options.</param>
        /// <returns>The task awaiting show the preview.</returns>
        public Task ShowPreviewAsync(string filePath, CancellationToken cancellationToken, PreviewOptions presentationSourceBounds = PreviewOptions.None)
        {
            // Matching is an exact, case-sensitive string comparison against the keys, with no
            // path normalisation.
            if (!this.supportedFileAndLocalAssetMap.TryGetValue(filePath, out var asset))
            {
                throw new System.ArgumentException(filePath + " File not supported");
            }

            // The cast throws if the current activity is null or is not an AppCompatActivity,
            // since the support fragment manager is needed to host the dialog.
            AndroidX.Fragment.App.FragmentManager fragmentManager = ((AppCompatActivity)Platform.CurrentActivity).SupportFragmentManager;

            var fileViewerFragment = new ImagePreviewDialog(asset);
            // Show commits the fragment asynchronously, so the returned task completes before the
            // dialog is visible and the token is never checked.
            fileViewerFragment.Show(fragmentManager, FILE_VIEWER_TAG);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Shows a preview of the stream.
        /// </summary>
        /// <param name="streamSource">The stream contains the image binary.</param>
        /// <param name="presentationSourceBounds">The preview options.</param>
        /// <returns>The task awaiting show the preview.</returns>
        public Task ShowPreviewAsync(Stream streamSource, PreviewOptions presentationSourceBounds = PreviewOptions.None)
        {
            return this.ShowPreviewAsync(streamSource, CancellationToken.None, presentationSourceBounds);
        }

        /// <summary>
        /// Shows a preview of the stream.
        /// </summary>
        /// <param name="streamSource">The stream contains the image binary.</param>
        /// <param name="cancellationToken">A cancellation token.</param>
        /// <param name="presentationSourceBounds">The preview options.</param>
        /// <returns>The task awaiting show the preview.</returns>
        public Task ShowPreviewAsync(Stream streamSource, CancellationToken cancellationToken, PreviewOptions presentationSourceBounds = PreviewOptions.None)
        {
            AndroidX.Fragment.App.FragmentManager fragmentManager = ((AppCompatActivity)Platform.CurrentActivity).SupportFragmentManager;

            // The stream is stored by the dialog but not read when the view is built, so this
            // overload opens an empty viewer.
            var fileViewerFragment = new ImagePreviewDialog(streamSource);
            fileViewerFragment.Show(fragmentManager, FILE_VIEWER_TAG);

            return Task.CompletedTask;
        }
    }
}
