// Stand-in for Android.App.Dialog and AlertDialog (and Android.Content.IDialogInterface): a shown dialog is a
// window the device lists on `screen`; an alert's title, message and buttons are views with the framework ids
// (title, message, button1 = positive, button2 = negative, button3 = neutral, list = items).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.Content
{
    public partial interface IDialogInterface : Android.Runtime.IJavaObject
    {
        void Cancel();
        void Dismiss();
    }

    public partial interface IDialogInterfaceOnClickListener : Android.Runtime.IJavaObject
    {
        void OnClick(IDialogInterface dialog, int which);
    }

    public partial interface IDialogInterfaceOnDismissListener : Android.Runtime.IJavaObject
    {
        void OnDismiss(IDialogInterface dialog);
    }

    public partial interface IDialogInterfaceOnCancelListener : Android.Runtime.IJavaObject
    {
        void OnCancel(IDialogInterface dialog);
    }

    public partial interface IDialogInterfaceOnShowListener : Android.Runtime.IJavaObject
    {
        void OnShow(IDialogInterface dialog);
    }

    public partial class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public enum DialogButtonType
    {
        Positive = -1,
        Negative = -2,
        Neutral = -3,
    }
}

namespace Android.App
{
    public partial class Dialog : Java.Lang.Object, IDialogInterface
    {
        private bool created;
        private IDialogInterfaceOnDismissListener dismissListener;
        private IDialogInterfaceOnCancelListener cancelListener;
        private IDialogInterfaceOnShowListener showListener;

        public Dialog(Context context) : this(context, 0) { }

        /// <summary>
        /// The theme id is ignored in this stub, unlike Android, which styles the dialog with it.
        /// </summary>
        public Dialog(Context context, int themeResId)
        {
            Context = context;
            OwnerActivity = context as Activity ?? ActivityThread.Top;
            Window = new Window(context);
        }

        protected Dialog(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public Context Context { get; }
        public Activity OwnerActivity { get; set; }
        public Window Window { get; }
        public bool IsShowing { get; private set; }
        public bool Cancelable { get; private set; } = true;
        public string TitleText { get; private set; }
        public LayoutInflater LayoutInflater => LayoutInflater.From(Context);

        public event EventHandler DismissEvent;
        public event EventHandler CancelEvent;
        public event EventHandler ShowEvent;

        protected internal virtual void OnCreate(Bundle savedInstanceState) { }
        protected internal virtual void OnStart() { }
        protected internal virtual void OnStop() { }
        public virtual void OnBackPressed() { if (Cancelable) Cancel(); }
        public virtual void OnAttachedToWindow() { }
        public virtual void OnDetachedFromWindow() { }

        public virtual void SetContentView(View view) => Window.SetContentView(view);
        public virtual void SetContentView(int layoutResID) => Window.SetContentView(layoutResID);
        public virtual void SetTitle(string title) => TitleText = title;
        public virtual void SetTitle(int titleId) => TitleText = Context.GetString(titleId);
        public void SetCancelable(bool flag) => Cancelable = flag;
        /// <summary>
        /// This stub keeps no setting here, unlike Android, which records whether a touch outside
        /// the window cancels the dialog.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel) { }
        public void SetOnDismissListener(IDialogInterfaceOnDismissListener listener) => dismissListener = listener;
        public void SetOnCancelListener(IDialogInterfaceOnCancelListener listener) => cancelListener = listener;
        public void SetOnShowListener(IDialogInterfaceOnShowListener listener) => showListener = listener;
        public T FindViewById<T>(int id) where T : View => Window.FindViewById<T>(id);
        public View FindViewById(int id) => Window.DecorView.FindViewById(id);
        public void Create() => EnsureCreated();

        private void EnsureCreated()
        {
            if (created) return;
            created = true;
            OnCreate(null);
        }

        public virtual void Show()
        {
            EnsureCreated();
            if (IsShowing) return;
            IsShowing = true;
            OnStart();
            ActivityThread.ShowWindow(this, Window.DecorView, GetType().Name);
            OnAttachedToWindow();
            showListener?.OnShow(this);
            ShowEvent?.Invoke(this, EventArgs.Empty);
        }

        public void Hide()
        {
            ActivityThread.HideWindow(this);
        }

        public virtual void Dismiss()
        {
            if (!IsShowing) return;
            IsShowing = false;
            ActivityThread.HideWindow(this);
            OnDetachedFromWindow();
            OnStop();
            // As on Android, the dismiss and cancel listeners run from a message posted to the main thread.
            ActivityThread.Post(() =>
            {
                dismissListener?.OnDismiss(this);
                DismissEvent?.Invoke(this, EventArgs.Empty);
            });
        }

        public virtual void Cancel()
        {
            ActivityThread.Post(() =>
            {
                cancelListener?.OnCancel(this);
                CancelEvent?.Invoke(this, EventArgs.Empty);
            });
            Dismiss();
        }
    }

    /// <summary>The alert builder shared by the framework's and AppCompat's AlertDialog.</summary>
    public abstract partial class AlertDialogBuilderBase<TBuilder, TDialog> : Java.Lang.Object
        where TBuilder : AlertDialogBuilderBase<TBuilder, TDialog>
        where TDialog : AlertDialog
    {
        private readonly AlertDialog.Parts parts = new AlertDialog.Parts();
        private bool cancelable = true;
        private EventHandler dismiss;
        private IDialogInterfaceOnDismissListener dismissListener;
        private IDialogInterfaceOnCancelListener cancelListener;

        protected AlertDialogBuilderBase(Context context) { Context = context; }

        public Context Context { get; }

        private TBuilder Self => (TBuilder)this;

        protected abstract TDialog NewDialog(Context context);

        public TBuilder SetTitle(string title) { parts.Title = title; return Self; }
        public TBuilder SetTitle(int titleId) => SetTitle(Context.GetString(titleId));
        public TBuilder SetTitle(Java.Lang.ICharSequence title) => SetTitle(title?.ToString());
        public TBuilder SetMessage(string message) { parts.Message = message; return Self; }
        public TBuilder SetMessage(int messageId) => SetMessage(Context.GetString(messageId));
        public TBuilder SetMessage(Java.Lang.ICharSequence message) => SetMessage(message?.ToString());
        /// <summary>
        /// The icon is dropped in this stub, unlike Android's builder, which shows it beside the
        /// title; the same holds for the drawable overload and for SetCustomTitle below.
        /// </summary>
        public TBuilder SetIcon(int iconId) => Self;
        public TBuilder SetIcon(Android.Graphics.Drawables.Drawable icon) => Self;
        public TBuilder SetView(View view) { parts.View = view; return Self; }
        public TBuilder SetView(int layoutResId) { parts.View = LayoutInflater.From(Context).Inflate(layoutResId, null); return Self; }
        public TBuilder SetCustomTitle(View view) => Self;
        public TBuilder SetCancelable(bool value) { cancelable = value; return Self; }
        public TBuilder SetOnDismissListener(IDialogInterfaceOnDismissListener listener) { dismissListener = listener; return Self; }
        public TBuilder SetOnCancelListener(IDialogInterfaceOnCancelListener listener) { cancelListener = listener; return Self; }

        public TBuilder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogButtonType.Positive, text, handler);
        public TBuilder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => Button(DialogButtonType.Positive, Context.GetString(textId), handler);
        public TBuilder SetPositiveButton(string text, IDialogInterfaceOnClickListener listener) => Button(DialogButtonType.Positive, text, Wrap(listener));
        public TBuilder SetPositiveButton(int textId, IDialogInterfaceOnClickListener listener) => Button(DialogButtonType.Positive, Context.GetString(textId), Wrap(listener));
        public TBuilder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogButtonType.Negative, text, handler);
        public TBuilder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => Button(DialogButtonType.Negative, Context.GetString(textId), handler);
        public TBuilder SetNegativeButton(string text, IDialogInterfaceOnClickListener listener) => Button(DialogButtonType.Negative, text, Wrap(listener));
        public TBuilder SetNegativeButton(int textId, IDialogInterfaceOnClickListener listener) => Button(DialogButtonType.Negative, Context.GetString(textId), Wrap(listener));
        public TBuilder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogButtonType.Neutral, text, handler);
        public TBuilder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler) => Button(DialogButtonType.Neutral, Context.GetString(textId), handler);
        public TBuilder SetNeutralButton(string text, IDialogInterfaceOnClickListener listener) => Button(DialogButtonType.Neutral, text, Wrap(listener));

        public TBuilder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) { parts.Items = items; parts.ItemHandler = handler; return Self; }
        public TBuilder SetItems(int itemsId, EventHandler<DialogClickEventArgs> handler) => SetItems(Context.Resources.GetStringArray(itemsId), handler);
        /// <summary>
        /// The checked item is ignored and the list is built as plain items, so no row starts
        /// checked and, through the item handler OnCreate sets, a click dismisses the dialog; on
        /// Android a single-choice click leaves the dialog open.
        /// </summary>
        public TBuilder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler) => SetItems(items, handler);

        private static EventHandler<DialogClickEventArgs> Wrap(IDialogInterfaceOnClickListener listener) =>
            listener == null ? null : (s, e) => listener.OnClick(s as IDialogInterface, e.Which);

        private TBuilder Button(DialogButtonType which, string text, EventHandler<DialogClickEventArgs> handler)
        {
            parts.Buttons[which] = (text, handler);
            return Self;
        }

        public TDialog Create()
        {
            var dialog = NewDialog(Context);
            dialog.Apply(parts);
            dialog.SetCancelable(cancelable);
            if (dismissListener != null) dialog.SetOnDismissListener(dismissListener);
            if (cancelListener != null) dialog.SetOnCancelListener(cancelListener);
            return dialog;
        }

        public TDialog Show()
        {
            var dialog = Create();
            dialog.Show();
            return dialog;
        }
    }

    public partial class AlertDialog : Dialog
    {
        private Parts parts = new Parts();
        private bool built;
        private TextView messageView;

        protected AlertDialog(Context context) : base(context) { }
        protected AlertDialog(Context context, int themeResId) : base(context, themeResId) { }
        protected AlertDialog(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        internal sealed class Parts
        {
            public string Title;
            public string Message;
            public View View;
            public string[] Items;
            public EventHandler<DialogClickEventArgs> ItemHandler;
            public readonly Dictionary<DialogButtonType, (string Text, EventHandler<DialogClickEventArgs> Handler)> Buttons = new Dictionary<DialogButtonType, (string, EventHandler<DialogClickEventArgs>)>();
        }

        internal void Apply(Parts value) => parts = value;

        public override void SetTitle(string title) { base.SetTitle(title); parts.Title = title; }

        public void SetMessage(string message)
        {
            parts.Message = message;
            if (messageView != null) messageView.Text = message;
        }

        public void SetView(View view) => parts.View = view;

        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler) => parts.Buttons[(DialogButtonType)whichButton] = (text, handler);

        public Button GetButton(int whichButton) => FindViewById<Button>(ButtonId((DialogButtonType)whichButton));

        public ListView ListView => FindViewById<ListView>(Android.Resource.Id.List);

        private static int ButtonId(DialogButtonType which) => which switch
        {
            DialogButtonType.Positive => Android.Resource.Id.Button1,
            DialogButtonType.Negative => Android.Resource.Id.Button2,
            _ => Android.Resource.Id.Button3,
        };

        protected internal override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (built) return;
            built = true;
            var panel = new LinearLayout(Context) { Orientation = Orientation.Vertical };
            if (parts.Title != null) panel.AddView(new TextView(Context) { Id = Android.Resource.Id.Title, Text = parts.Title });
            if (parts.Message != null) panel.AddView(messageView = new TextView(Context) { Id = Android.Resource.Id.Message, Text = parts.Message });
            if (parts.Items != null)
            {
                var list = new ListView(Context) { Id = Android.Resource.Id.List };
                list.Adapter = new ArrayAdapter<string>(Context, 0, parts.Items);
                list.ItemClick += (s, e) => { parts.ItemHandler?.Invoke(this, new DialogClickEventArgs(e.Position)); Dismiss(); };
                panel.AddView(list);
            }

            if (parts.View != null) panel.AddView(parts.View);
            foreach (var which in new[] { DialogButtonType.Neutral, DialogButtonType.Negative, DialogButtonType.Positive })
            {
                if (!parts.Buttons.TryGetValue(which, out var b)) continue;
                var button = new Button(Context) { Id = ButtonId(which), Text = b.Text };
                button.Click += (s, e) => { b.Handler?.Invoke(this, new DialogClickEventArgs((int)which)); Dismiss(); };
                panel.AddView(button);
            }

            Window.SetContentView(panel);
        }

        public partial class Builder : AlertDialogBuilderBase<Builder, AlertDialog>
        {
            public Builder(Context context) : base(context) { }
            /// <summary>
            /// The theme id is dropped here, unlike Android's builder, which applies it to the
            /// dialog it creates.
            /// </summary>
            public Builder(Context context, int themeResId) : base(context) { }
            protected override AlertDialog NewDialog(Context context) => new AlertDialog(context);
        }
    }

    public partial class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }
        public bool Indeterminate { get; set; }
        /// <summary>
        /// The style and Indeterminate have no effect in this stub and no progress bar is drawn,
        /// unlike Android's ProgressDialog.
        /// </summary>
        public void SetProgressStyle(int style) { }
        /// <summary>
        /// The indeterminate argument is ignored here; the dialog shows only its title and message.
        /// </summary>
        public static ProgressDialog Show(Context context, string title, string message, bool indeterminate)
        {
            var d = new ProgressDialog(context);
            d.SetTitle(title);
            d.SetMessage(message);
            d.Show();
            return d;
        }
    }

    public partial class DatePickerDialog : AlertDialog
    {
        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : base(context)
        {
            DatePicker = new DatePicker(context);
            DatePicker.UpdateDate(year, monthOfYear, dayOfMonth);
            SetView(DatePicker);
            // Only an OK button is set in this stub, with fixed English text; Android's date
            // dialog also has a Cancel button and takes both labels from its resources.
            SetButton((int)DialogButtonType.Positive, "OK", (s, e) => callBack?.Invoke(this, new DateSetEventArgs(DatePicker.Year, DatePicker.Month, DatePicker.DayOfMonth)));
        }

        public DatePicker DatePicker { get; }

        public DatePickerDialog(Context context, IOnDateSetListener listener, int year, int month, int dayOfMonth)
            : this(context, (s, e) => listener?.OnDateSet(((DatePickerDialog)s).DatePicker, e.Year, e.Month, e.DayOfMonth), year, month, dayOfMonth) { }

        /// <summary>
        /// The theme id is ignored here, unlike Android.
        /// </summary>
        public DatePickerDialog(Context context, int themeResId, IOnDateSetListener listener, int year, int monthOfYear, int dayOfMonth)
            : this(context, listener, year, monthOfYear, dayOfMonth) { }

        protected DatePickerDialog(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public partial interface IOnDateSetListener : Android.Runtime.IJavaObject
        {
            void OnDateSet(DatePicker view, int year, int month, int dayOfMonth);
        }

        public partial class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(int year, int monthOfYear, int dayOfMonth) { Year = year; Month = monthOfYear; DayOfMonth = dayOfMonth; Date = new DateTime(year, monthOfYear + 1, dayOfMonth); }
            public int Year { get; }
            public int Month { get; }
            public int DayOfMonth { get; }
            public DateTime Date { get; }
        }
    }
}
