// Stand-in for Android.Widget's text views (TextView, EditText, Button, AutoCompleteTextView): text, hint,
// error and text-change events kept in memory.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public enum AutoSizeTextType
    {
        None = 0,
        Uniform = 1,
    }

    public partial class TextView : View
    {
        private string text = string.Empty;
        private Java.Lang.ICharSequence formatted;
        private readonly List<ITextWatcher> watchers = new List<ITextWatcher>();

        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs) { }
        protected TextView(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public virtual string Text
        {
            get => text;
            set => SetTextCore(value ?? string.Empty, null);
        }

        public Java.Lang.ICharSequence TextFormatted
        {
            get => formatted ?? new SpannableString(text);
            set => SetTextCore(value?.ToString() ?? string.Empty, value);
        }

        public string Hint { get; set; }
        public Java.Lang.ICharSequence HintFormatted { get => new SpannableString(Hint); set => Hint = value?.ToString(); }
        public string Error { get; set; }
        public Java.Lang.ICharSequence ErrorFormatted { get => Error == null ? null : new SpannableString(Error); set => Error = value?.ToString(); }
        public float TextSize { get; set; } = 14f;
        public Typeface Typeface { get; set; }
        public GravityFlags Gravity { get; set; }
        public virtual int MaxLines { get; set; } = int.MaxValue;
        public int MinLines { get; set; }
        public int Lines { get; set; }
        /// <summary>
        /// This counts newline-separated lines and ignores wrapping, unlike Android, where the
        /// count comes from the laid-out text.
        /// </summary>
        public int LineCount => string.IsNullOrEmpty(text) ? 0 : text.Split('\n').Length;
        public virtual TextUtils.TruncateAt Ellipsize { get; set; }
        public void SetMinHeight(int minPixels) => MinHeight = minPixels;
        public int MinHeight { get; set; }
        public int MaxHeight { get; set; } = int.MaxValue;
        public int MinWidth { get; set; }
        public void SetMaxHeight(int maxPixels) => MaxHeight = maxPixels;
        public bool IsCursorVisible { get; private set; } = true;
        public void SetCursorVisible(bool visible) => IsCursorVisible = visible;
        public AutoSizeTextType AutoSizeTextType { get; private set; }
        public void SetAutoSizeTextTypeWithDefaults(AutoSizeTextType autoSizeTextType) => AutoSizeTextType = autoSizeTextType;
        public void SetAutoSizeTextTypeUniformWithConfiguration(int autoSizeMinTextSize, int autoSizeMaxTextSize, int autoSizeStepGranularity, int unit) => AutoSizeTextType = AutoSizeTextType.Uniform;
        public InputTypes InputType { get; set; }
        public Android.Views.InputMethods.ImeAction ImeOptions { get; set; }
        public Android.Text.Method.IMovementMethod MovementMethod { get; set; }
        public Android.Text.Method.ITransformationMethod TransformationMethod { get; set; }
        public PaintFlags PaintFlags { get; set; }
        public Paint Paint { get; } = new TextPaint();
        public bool LinksClickable { get; set; }
        public Android.Graphics.Color CurrentTextColor { get; private set; }
        public Android.Content.Res.ColorStateList TextColors { get; private set; }
        public Android.Content.Res.ColorStateList HintTextColors { get; private set; }
        public int SelectionStart { get; private set; }
        public int SelectionEnd { get; private set; }
        public int CompoundDrawablePadding { get; set; }
        public int Length() => text.Length;
        /// <summary>
        /// All caps, single line and font padding are ignored here, unlike Android, which applies
        /// them.
        /// </summary>
        public void SetAllCaps(bool allCaps) { }
        public void SetSingleLine(bool singleLine) { }
        public void SetIncludeFontPadding(bool includepad) { }
        /// <summary>
        /// This always gives an empty array and SetFilters drops its filters, unlike Android, which
        /// stores filters and applies them to input.
        /// </summary>
        public IInputFilter[] GetFilters() => new IInputFilter[0];
        public void SetSingleLine() { }
        public void SetLines(int lines) => Lines = lines;
        public virtual void SetMaxLines(int maxLines) => MaxLines = maxLines;
        public void SetHorizontallyScrolling(bool whether) { }
        public virtual void SetLineSpacing(float add, float mult) { }
        public void SetTextIsSelectable(bool selectable) { }
        public void SetTextAppearance(int resId) { }
        public void SetTextAppearance(Context context, int resId) { }
        /// <summary>
        /// The unit is ignored, so TextSize holds the raw value, unlike Android, whose TextSize
        /// gives pixels after conversion.
        /// </summary>
        public void SetTextSize(ComplexUnitType unit, float size) => TextSize = size;
        public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = tf;
        public void SetTypeface(Typeface tf) => Typeface = tf;
        public void SetTextColor(Android.Graphics.Color color) => CurrentTextColor = color;
        public void SetTextColor(Android.Content.Res.ColorStateList colors) { TextColors = colors; CurrentTextColor = new Android.Graphics.Color(colors?.DefaultColor ?? 0); }
        /// <summary>
        /// This color is dropped, unlike the ColorStateList overload below, which stores it.
        /// </summary>
        public void SetHintTextColor(Android.Graphics.Color color) { }
        public void SetHintTextColor(Android.Content.Res.ColorStateList colors) => HintTextColors = colors;
        public void SetLinkTextColor(Android.Graphics.Color color) { }
        public void SetHint(int resid) => Hint = Resources.GetString(resid);
        public void SetError(string error, Android.Graphics.Drawables.Drawable icon) => Error = error;
        public void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom) { }
        public void SetCompoundDrawablesWithIntrinsicBounds(Android.Graphics.Drawables.Drawable left, Android.Graphics.Drawables.Drawable top, Android.Graphics.Drawables.Drawable right, Android.Graphics.Drawables.Drawable bottom) { }
        public void SetCompoundDrawablesRelativeWithIntrinsicBounds(int start, int top, int end, int bottom) { }
        public void SetCompoundDrawablesRelativeWithIntrinsicBounds(Android.Graphics.Drawables.Drawable start, Android.Graphics.Drawables.Drawable top, Android.Graphics.Drawables.Drawable end, Android.Graphics.Drawables.Drawable bottom) { }
        public void SetCompoundDrawables(Android.Graphics.Drawables.Drawable left, Android.Graphics.Drawables.Drawable top, Android.Graphics.Drawables.Drawable right, Android.Graphics.Drawables.Drawable bottom) { }
        /// <summary>
        /// This always gives four nulls, whatever drawables were set.
        /// </summary>
        public Android.Graphics.Drawables.Drawable[] GetCompoundDrawables() => new Android.Graphics.Drawables.Drawable[4];
        public void SetText(string value, BufferType type) => Text = value;
        public void SetText(Java.Lang.ICharSequence value, BufferType type) => TextFormatted = value;
        public void SetText(int resid) => Text = Resources.GetString(resid);
        public void SetText(char[] value, int start, int len) => Text = new string(value, start, len);
        public void Append(string value) => Text = text + value;
        public void AddTextChangedListener(ITextWatcher watcher) => watchers.Add(watcher);
        public void RemoveTextChangedListener(ITextWatcher watcher) => watchers.Remove(watcher);
        public void SetFilters(IInputFilter[] filters) { }
        public void SetRawInputType(InputTypes type) => InputType = type;
        public void SetOnEditorActionListener(IOnEditorActionListener listener) => editorListener = listener;

        private IOnEditorActionListener editorListener;

        public event EventHandler<TextChangedEventArgs> BeforeTextChanged;
        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
        public event EventHandler<EditorActionEventArgs> EditorAction;

        private void SetTextCore(string value, Java.Lang.ICharSequence asFormatted)
        {
            var old = text;
            var oldSeq = new SpannableString(old);
            var newSeq = new SpannableString(value);
            foreach (var w in watchers.ToArray()) w.BeforeTextChanged(oldSeq, 0, old.Length, value.Length);
            BeforeTextChanged?.Invoke(this, new TextChangedEventArgs(oldSeq, 0, old.Length, value.Length));
            text = value;
            formatted = asFormatted;
            SelectionStart = SelectionEnd = value.Length;
            OnTextChanged(newSeq, 0, old.Length, value.Length);
            foreach (var w in watchers.ToArray()) w.OnTextChanged(newSeq, 0, old.Length, value.Length);
            TextChanged?.Invoke(this, new TextChangedEventArgs(newSeq, 0, old.Length, value.Length));
            var editable = new SpannableStringBuilder(value);
            foreach (var w in watchers.ToArray()) w.AfterTextChanged(editable);
            AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(editable));
        }

        protected virtual void OnTextChanged(Java.Lang.ICharSequence text, int start, int lengthBefore, int lengthAfter) { }

        /// <summary>Runs the editor action as the keyboard's action key would.</summary>
        public bool OnEditorAction(Android.Views.InputMethods.ImeAction action)
        {
            var args = new EditorActionEventArgs(false, action, null);
            bool handled = editorListener?.OnEditorAction(this, action, null) ?? false;
            EditorAction?.Invoke(this, args);
            return handled || args.Handled;
        }

        public partial interface IOnEditorActionListener : Android.Runtime.IJavaObject
        {
            bool OnEditorAction(TextView v, Android.Views.InputMethods.ImeAction actionId, KeyEvent e);
        }

        public partial class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, Android.Views.InputMethods.ImeAction actionId, KeyEvent e) { Handled = handled; ActionId = actionId; Event = e; }
            public bool Handled { get; set; }
            public Android.Views.InputMethods.ImeAction ActionId { get; }
            public KeyEvent Event { get; }
        }

        public enum BufferType
        {
            Normal = 0,
            Spannable = 1,
            Editable = 2,
        }
    }

    public partial class EditText : TextView
    {
        public EditText(Context context) : base(context) { Focusable = true; }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { Focusable = true; }
        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { Focusable = true; }
        public EditText(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs) { Focusable = true; }
        protected EditText(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        /// <summary>
        /// Selection calls do nothing, so SelectionStart and SelectionEnd stay at the end of the
        /// last text set, unlike Android, which moves the selection.
        /// </summary>
        public void SetSelection(int index) { }
        public void SetSelection(int start, int stop) { }
        public void SelectAll() { }
        public void ExtendSelection(int index) { }
    }

    public partial class Button : TextView
    {
        public Button(Context context) : base(context) { Clickable = true; }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }
        public Button(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { Clickable = true; }
        public Button(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs) { Clickable = true; }
        protected Button(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public partial class AutoCompleteTextView : EditText
    {
        public AutoCompleteTextView(Context context) : base(context) { }
        public AutoCompleteTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AutoCompleteTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected AutoCompleteTextView(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public IListAdapter Adapter { get; set; }
        public int Threshold { get; set; } = 2;
        public int DropDownHeight { get; set; }
        public int DropDownVerticalOffset { get; set; }
        public int DropDownAnchor { get; set; }
        public void SetAdapter(IListAdapter adapter) => Adapter = adapter;
        /// <summary>
        /// The drop-down is never shown, so IsPopupShowing is always false.
        /// </summary>
        public void ShowDropDown() { }
        public void DismissDropDown() { }
        public bool IsPopupShowing => false;
        public virtual bool EnoughToFilter() => Text.Length >= Threshold;
        public event EventHandler<AdapterView.ItemClickEventArgs> ItemClick;

        /// <summary>
        /// This is not in Android; it raises ItemClick with a null parent and view and the position
        /// as the id.
        /// </summary>
        public void ClickItem(int position) => ItemClick?.Invoke(this, new AdapterView.ItemClickEventArgs(null, null, position, position));
    }
}

namespace Android.Views
{
    public partial class KeyEvent : Java.Lang.Object
    {
        public KeyEventActions Action { get; set; }
        public Keycode KeyCode { get; set; }
    }

    public enum KeyEventActions
    {
        Down = 0,
        Up = 1,
    }

    public enum Keycode
    {
        Back = 4,
        Num0 = 7,
        Num1 = 8,
        Num2 = 9,
        Num3 = 10,
        Num4 = 11,
        Num5 = 12,
        Num6 = 13,
        Num7 = 14,
        Num8 = 15,
        Num9 = 16,
        Enter = 66,
        Del = 67,
        Numpad0 = 144,
        Numpad1 = 145,
        Numpad2 = 146,
        Numpad3 = 147,
        Numpad4 = 148,
        Numpad5 = 149,
        Numpad6 = 150,
        Numpad7 = 151,
        Numpad8 = 152,
        Numpad9 = 153,
    }
}
