/*
 * Immutable event payload that carries a name plus either an image with a progress percentage or a
 * text message. The two constructors produce different shapes: the image form leaves Message null,
 * and the message form fixes Percent at 100 and leaves Image null.
 */
using Android.Graphics;
using System;

namespace App.Claims
{
    public class OnScrollChangedEventArgs : EventArgs
    {
        private readonly string name;
        private readonly string message;
        private readonly Bitmap image;
        private readonly int percent;

        public OnScrollChangedEventArgs(string name, Bitmap image, int percent)
        {
            this.name = name;
            this.image = image;
            this.percent = percent;
            this.message = null;
        }

        /// <summary>
        /// A message-only event always reports Percent as 100, so consumers that check progress see
        /// it as complete.
        /// </summary>
        public OnScrollChangedEventArgs(string name, string message)
        {
            this.name = name;
            this.percent = 100;
            this.image = null;
            this.message = message;
        }

        public string Name
        {
            get { return this.name; }
        }

        public string Message
        {
            get { return this.message; }
        }

        public Bitmap Image
        {
            get { return this.image; }
        }

        public int Percent
        {
            get { return this.percent; }
        }
    }
}
