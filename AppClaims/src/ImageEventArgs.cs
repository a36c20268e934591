/*
 * Event data for one image in either of two forms: a loaded bitmap with a progress value, or a
 * failure reason with no bitmap. The filename key is set in both forms.
 */
using System;
using Android.Graphics;

namespace App.Claims
{
    public class ImageEventArgs : EventArgs
    {
        private readonly string mFilename;
        private readonly string mReason;
        private readonly Bitmap mImage;
        private readonly int mProgress;

        public ImageEventArgs(string filename, Bitmap image, int apiProgress)
        {
            mFilename = filename;
            mReason = null;
            mImage = image;
            mProgress = apiProgress;
        }

        /// <summary>
        /// In the failure form, Image stays null and Quality reports 100.
        /// </summary>
        public ImageEventArgs(string filename, string reason)
        {
            mFilename = filename;
            mReason = reason;
            mImage = null;
            mProgress = 100;
        }

        public string Key
        {
            get { return mFilename; }
        }

        public string Message
        {
            get { return mReason; }
        }

        public Bitmap Image
        {
            get { return mImage; }
        }

        /// <summary>
        /// Returns the progress value given to the constructor; the failure form fixes it at 100.
        /// </summary>
        public int Quality
        {
            get { return mProgress; }
        }
    }
}
