/*
 * A full-screen dialog fragment that shows one image in a zoomable view with a close button.
 * OnCreateDialog builds an untitled, styled dialog sized to its parent, and OnStart applies the
 * size again along with an animation and the fullscreen flag once the window exists. OnCreateView
 * inflates the layout, and only when an image name was given does it open that name from the
 * activity's assets, decode it to a bitmap and show it. The close handler is attached in OnResume
 * and detached in OnPause, and the views are disposed in OnDestroyView.
 */
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Bravavel.Mobile.MyBravavel.Droid;

namespace App.Claims
{
    /// <summary>
    /// Image preview dialog.
    /// </summary>
    public class ImagePreviewDialog : DialogFragment
    {
        private ImageButton? imageButton;
        private ZoomableImageView2? imageViewZoom;
        private readonly string? imageName;
        private IEnumerable<Stream>? streamPages;

        /// <summary>
        /// Initializes a new instance of the <see cref="ImagePreviewDialog"/> class.
        /// </summary>
        /// <param name="streamPages">The stream pages.</param>
        public ImagePreviewDialog(params Stream[] streamPages)
        {
            this.streamPages = streamPages;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ImagePreviewDialog"/> class.
        /// </summary>
        /// <param name="imageName">The image name.</param>
        public ImagePreviewDialog(string imageName)
        {
            // A non-empty name makes OnCreateView load the image. The name is opened as an asset
            // path, so it must include its extension, for example a value such as the image name
            // plus ".png".
            this.imageName = imageName;
        }

      /// <summary>
      /// Initializes a new instance of the <see cref="ImagePreviewDialog"/> class.
      /// </summary>
      public ImagePreviewDialog()
      {
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="ImagePreviewDialog"/> class.
      /// </summary>
      /// <param name="handel">The handle.</param>
      /// <param name="transfer">The transfered ownership.</param>
      public ImagePreviewDialog(nint handel, Android.Runtime.JniHandleOwnership transfer)
      : base(handel, transfer)
      {
      }

        /// <inheritdoc/>
        public override Dialog OnCreateDialog(Bundle? savedInstanceState)
        {
            Dialog dialog = new Dialog(this.Activity!, Resource.Style.FileViewerStyle);
            // This must run before the dialog gets content, which the fragment attaches after this
            // method returns.
            dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);

            Window? window = dialog.Window;

            // If there is no window, the dialog is returned unsized. OnStart's null-conditional
            // calls set the size again later.
            if (window == null)
            {
                return dialog;
            }

            window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);

            return dialog;
        }

        /// <inheritdoc/>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.file_viewer, container, false);
            // If inflation gave null, both fields stay null. OnResume would then fail on the
            // button.
            this.imageButton = view?.FindViewById<ImageButton>(Resource.Id.close_button);
            this.imageViewZoom = view?.FindViewById<ZoomableImageView2>(Resource.Id.image_view_zoom);

            if (string.IsNullOrEmpty(this.imageName))
            {
                // Without an image name, the layout is returned with no bitmap set.
                return view!;
            }

            // AssetManager.Open throws if no asset has this exact name.
            var asset = this.Activity?.Assets?.Open(this.imageName);
            Bitmap? btmap = BitmapFactory.DecodeStream(asset);
            this.imageViewZoom?.SetImageBitmap(btmap);

            return view!;
        }

        /// <inheritdoc/>
        public override void OnStart()
        {
            base.OnStart();

            // Here -1 is MatchParent. The size is set again now that the dialog is being shown.
            this.Dialog?.Window?.SetLayout(-1, -1);
            this.Dialog?.Window?.SetWindowAnimations(Resource.Style.FileViewerDialogAnimation);
            this.Dialog?.Window?.AddFlags(Android.Views.WindowManagerFlags.Fullscreen);
        }

        /// <inheritdoc/>
        public override void OnResume()
        {
            base.OnResume();
            // Subscribing here and unsubscribing in OnPause keeps exactly one handler across
            // repeated resume and pause cycles.
            this.imageButton!.Click += this.OnCloseButtonClick;
        }

        /// <inheritdoc/>
        public override void OnPause()
        {
            this.imageButton!.Click -= this.OnCloseButtonClick;
            base.OnPause();
        }

        /// <inheritdoc/>
        public override void OnDestroyView()
        {
            // The views are disposed and the fields cleared. A recreated view assigns them again
            // in OnCreateView.
            this.imageButton?.Dispose();
            this.imageButton = null;
            this.imageViewZoom?.Dispose();
            this.imageViewZoom = null;
            base.OnDestroyView();
        }

        private void OnCloseButtonClick(object? sender, System.EventArgs e)
        {
            this.Dismiss();
        }
    }
}
