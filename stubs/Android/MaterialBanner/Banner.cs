// Stand-in for the MaterialBanner library's Banner view (MaterialBanner.Banner): it keeps its texts, colours,
// icon and right button text; Show and Dismiss change its visibility; nothing is drawn, so no button is clicked.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace MaterialBanner
{
    public interface IBannerInterfaceOnClickListener : IJavaObject
    {
        void OnClick(Java.Lang.Object banner);
    }

    [Register("com/sergivonavi/materialbanner/Banner", DoNotGenerateAcw = true)]
    public partial class Banner : ViewGroup
    {
        public Banner(Context context) : base(context) { }
        public Banner(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected Banner(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public event EventHandler LeftButtonClicked;

        public event EventHandler RightButtonClicked;

        public string Title { get; private set; }

        public string Message { get; private set; }

        public string RightButtonText { get; private set; }

        public int TitleTextColor { get; private set; }

        public int Icon { get; private set; }

        public int IconTintColor { get; private set; }

        public void SetTitle(string title) => this.Title = title;

        public void SetMessage(string message) => this.Message = message;

        public void SetTitleTextColor(int color) => this.TitleTextColor = color;

        public void SetIcon(int icon) => this.Icon = icon;

        public void SetIconTintColor(int color) => this.IconTintColor = color;

        /// <summary>
        /// The colours are ignored and nothing changes, whereas the MaterialBanner library sets the
        /// text colours of both buttons.
        /// </summary>
        public void SetButtonsTextColor(int leftColor, int rightColor)
        {
        }

        /// <summary>
        /// Only the text is kept and the listener is dropped, so nothing is ever called back,
        /// whereas the library calls the listener when the right button is clicked.
        /// </summary>
        public void SetRightButton(string text, IBannerInterfaceOnClickListener listener) => this.RightButtonText = text;

        public void Show() => this.Visibility = ViewStates.Visible;

        public void Dismiss() => this.Visibility = ViewStates.Gone;
    }
}
