/*
 * Turns an Android EditText into a tap-to-pick date field, animates an icon in its right-hand
 * compound drawable slot, and limits currency input to two decimal places. Attaching a picker
 * stores a DateRangeBinding per field in a static dictionary and hooks Click. A tap builds a
 * BoundDatePickerDialog whose DateSetListener reports the chosen date. The dialog's dismiss
 * handler then formats the date and completes a TaskCompletionSource, and the awaiting click
 * handler writes the text back. The icon methods run on the UI thread and share a static per-field
 * map of running animators, so a new animation or transition first cancels the old one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Android.Animation;
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.Core.Content;
using Autofac;
using Microsoft.Maui.ApplicationModel;
using WeakEvent;

namespace App.Claims
{
    public static class DatePickerBinding
    {
        private const int animationClickDurationMillis = 100;
        private const int RightDrawableIndex = 2;
        private const int ErrorIconDrawableId = 2131230995;
        private const int ProgressDrawableId = 2131231610;
        private const int ArrowDrawableId = 2131231180;
        private const int ArrowTintColorId = 2131099738;

        /// <summary>
        /// Maps each attached field to its picker settings; an entry lives until DetachDatePicker
        /// removes it, and the click handler reads settings from here.
        /// </summary>
        private static readonly Dictionary<EditText, DateRangeBinding> TimerDictionary = new();

        /// <summary>
        /// Holds at most one running progress animator per field, so each icon method can cancel it
        /// before replacing or removing the icon; entries are only touched inside RunOnUiThread
        /// callbacks.
        /// </summary>
        private static readonly Dictionary<EditText, ObjectAnimator> IconAnimators = new();

        /// <summary>
        /// Removing before cancelling makes a field with no animator a no-op and never leaves a
        /// cancelled animator in the map.
        /// </summary>
        private static void CancelIconAnimation(EditText source)
        {
            if (IconAnimators.Remove(source, out var running))
            {
                running.Cancel();
            }
        }

        /// <summary>
        /// Same as AddDatePicker; both pass the Short format.
        /// </summary>
        public static void AttachDatePicker(this EditText source, Func<DateTime?> getDate, bool areFormFieldsEnabled, DateTime? minDate, DateTime? maxDate = default) => source.AddDatePicker(getDate, areFormFieldsEnabled, minDate, maxDate);

        public static void AddDatePicker(this EditText source, Func<DateTime?> getDate, bool areFormFieldsEnabled, DateTime? minDate, DateTime? maxDate = default)
        {
            AttachDatePickerWithFormat(source, getDate, DateFormat2.Short, areFormFieldsEnabled, minDate, maxDate);
        }

        public static void AttachDatePickerWithFormat(this EditText source, Func<DateTime?> getDate, DateFormat2 dateFormat, bool areFormFieldsEnabled, DateTime? minDate, DateTime? maxDate = default)
        {
            // Clickable but not focusable, so a tap raises Click instead of giving the field input
            // focus for typing.
            source.Clickable = true;
            source.Focusable = false;

            // Dictionary.Add throws on a duplicate key, so attaching the same field twice without
            // detaching fails here, before a second Click handler is added.
            TimerDictionary.Add(source, new DateRangeBinding(dateFormat, getDate, areFormFieldsEnabled, minDate, maxDate));

            source.Click += FormTimer_CircleTapped;
        }

        public static void DetachDatePicker(this EditText source)
        {
            // Detaching a null or unattached field does nothing; the handler and the settings are
            // removed together, so Click subscription and map entry stay in step.
            if (source != null && TimerDictionary.ContainsKey(source))
            {
                source.Click -= FormTimer_CircleTapped;
                TimerDictionary.Remove(source);
            }
        }

        public static void AddCurrencyFilter(this EditText source)
        {
            // SetFilters replaces the whole filter array, so any filters already on the field are
            // dropped.
            source?.SetFilters(new IInputFilter[] { new CurrencyDecimalFilter() });
        }

        public static void RemoveCurrencyFilter(this EditText source)
        {
            // Only the first currency filter found is removed; the other filters keep their order.
            if (source?.GetFilters()?.FirstOrDefault(x => x is CurrencyDecimalFilter) is CurrencyDecimalFilter filter)
            {
                source.SetFilters(source.GetFilters().Where(x => x != filter).ToArray());
                // The filter is a Java-backed object, so its peer is released once the field no
                // longer holds it.
                filter.Dispose();
            }
        }

        /// <summary>
        /// async void because it is an event handler; control returns to the UI loop at the await
        /// and resumes when the dialog's dismiss handler completes the task.
        /// </summary>
        private static async void FormTimer_CircleTapped(object sender, EventArgs e)
        {
            if (sender is EditText tempSource)
            {
                // Cannot miss while attach and detach keep the Click subscription and the map
                // entry in step.
                DateRangeBinding binding = TimerDictionary[tempSource];
                var completionSource = new TaskCompletionSource<string>();
                var listener = new DateSetListener();

                BoundDatePickerDialog dialog;

                // CurrentDate re-runs the caller's getter on every tap, so the dialog opens on the
                // bound value as it is now; with no value, the other constructor opens on today.
                if (binding.CurrentDate.HasValue)
                {
                    DateTime initialDate = binding.CurrentDate.Value;
                    dialog = new BoundDatePickerDialog(Platform.CurrentActivity, completionSource, initialDate, binding.AllowEmpty, binding.MinDate, binding.MaxDate, binding.Format, listener);
                }
                else
                {
                    dialog = new BoundDatePickerDialog(Platform.CurrentActivity, completionSource, binding.AllowEmpty, binding.MinDate, binding.MaxDate, binding.Format, listener);
                }

                dialog.Show();

                // Completes with the formatted date after a pick, or with an empty string when the
                // dialog is dismissed without one.
                string value = await completionSource.Task;

                // An empty result leaves the existing text untouched, so cancelling never clears
                // the field.
                if (!string.IsNullOrEmpty(value))
                {
                    tempSource.Text = value;
                }

                dialog.Dispose();
            }
        }

        /// <summary>
        /// Shows a rotating progress icon at the end of the field.
        /// </summary>
        /// <param name="source">Sender.</param>
        /// <param name="activity">Host activity.</param>
        public static void StartIconAnimation(this EditText source, Activity activity)
        {
            // All work runs inside RunOnUiThread, so callers may invoke this from any thread.
            activity.RunOnUiThread(() =>
            {
                var errorIcon = ContextCompat.GetDrawable(activity, ErrorIconDrawableId);
                var progress = (RotateDrawable)ContextCompat.GetDrawable(activity, ProgressDrawableId);

                // SetCompoundDrawables draws with the bounds already set on each drawable, so
                // every layer is sized to a square of the text size; for example, 42 px text gives
                // 42 x 42 icons.
                errorIcon.SetBounds(0, 0, (int)source.TextSize, (int)source.TextSize);
                progress.SetBounds(0, 0, (int)source.TextSize, (int)source.TextSize);

                var td = new TransitionDrawable(new Drawable[] { errorIcon, progress });
                td.SetBounds(0, 0, (int)source.TextSize, (int)source.TextSize);
                td.CrossFadeEnabled = true;

                // Cancelling any earlier animator first keeps a single one running per field.
                CancelIconAnimation(source);
                var animator = ObjectAnimator.OfInt(progress, StringTable3.Get(27989), new int[] { 0, 10000 });
                // A repeat count of -1 repeats without end; each pass steps linearly from 0 to
                // 10000 over one second, and the loop stops only through CancelIconAnimation.
                animator.RepeatCount = -1;
                animator.RepeatMode = ValueAnimatorRepeatMode.Restart;
                animator.SetInterpolator(new LinearInterpolator());
                animator.SetDuration(1000L);
                animator.Start();
                IconAnimators[source] = animator;

                // Resetting shows the first layer fully, so the cross-fade always starts from the
                // error icon.
                td.ResetTransition();

                // The icon goes in the right slot; left, top and bottom are cleared.
                source.SetCompoundDrawables(null, null, td, null);

                td.StartTransition(animationClickDurationMillis);
            });
        }

        /// <summary>
        /// Animates the tinted arrow icon in at the end of the field.
        /// </summary>
        /// <param name="source">Sender.</param>
        /// <param name="activity">Host activity.</param>
        public static void ShowIconTransition(this EditText source, Activity activity)
        {
            activity.RunOnUiThread(() =>
            {
                // Stops a running progress animation before its drawable is replaced.
                CancelIconAnimation(source);
                var errorIcon = ContextCompat.GetDrawable(activity, ErrorIconDrawableId);
                var arrow = ContextCompat.GetDrawable(activity, ArrowDrawableId);

                errorIcon.SetBounds(0, 0, (int)source.TextSize, (int)source.TextSize);
                arrow.SetBounds(0, 0, (int)source.TextSize, (int)source.TextSize);

                if (PorterDuff.Mode.SrcIn != null)
                {
                    // SrcIn keeps the arrow's shape and replaces its colours with the tint colour
                    // resource.
                    arrow.SetColorFilter(new PorterDuffColorFilter(new Color(ContextCompat.GetColor(activity, ArrowTintColorId)), PorterDuff.Mode.SrcIn));
                }

                var td = new TransitionDrawable(new Drawable[] { errorIcon, arrow });
                td.SetBounds(0, 0, (int)source.TextSize, (int)source.TextSize);
                td.CrossFadeEnabled = true;
                td.ResetTransition();

                source.SetCompoundDrawables(null, null, td, null);

                td.StartTransition(animationClickDurationMillis);
            });
        }

        /// <summary>
        /// Animates the icon at the end of the field out and removes it.
        /// </summary>
        /// <param name="source">Sender.</param>
        /// <param name="activity">Host activity.</param>
        public static void HideIconTransition(this EditText source, Activity activity)
        {
            activity.RunOnUiThread(() =>
            {
                CancelIconAnimation(source);
                // Index 2 is the right slot in the left, top, right, bottom array; the cast
                // expects the drawable set by StartIconAnimation or ShowIconTransition, and an
                // empty slot yields null and skips the rest.
                var td = (TransitionDrawable)source.GetCompoundDrawables().ElementAtOrDefault(RightDrawableIndex);

                if (td != null)
                {
                    td.CrossFadeEnabled = true;

                    // Reversing fades back toward the first layer over the same 100 ms.
                    td.ReverseTransition(animationClickDurationMillis);

                    _ = Task.Delay(animationClickDurationMillis);

                    // All four compound drawables are cleared, not only the right one.
                    source.SetCompoundDrawables(null, null, null, null);
                }
            });
        }

        /// <summary>
        /// Internal date picker dialog class.
        /// </summary>
        private class BoundDatePickerDialog : DatePickerDialog
        {
            /// <summary>
            /// Lazy defers resolving the formatter from the container until a dismiss needs it.
            /// </summary>
            private readonly Lazy<IDateFormatter> dateFormatter;
            private readonly TaskCompletionSource<string> taskCompletionSource;
            private readonly DateFormat2 dateFormat;
            private readonly DateSetListener bindingDatePickerListener;
            private readonly bool areFormFieldsEnabled;
            /// <summary>
            /// Set only when the listener reports a date; it stays null on a cancel, which the
            /// dismiss handler turns into an empty string.
            /// </summary>
            private DateTime? selectedDate;

            public BoundDatePickerDialog(Android.Content.Context context, TaskCompletionSource<string> completionSource, bool ariaEnabled, DateTime? minDate, DateTime? maxDate, DateFormat2 dateFormat, DateSetListener listener)
                : this(context, completionSource, DateTime.Today, ariaEnabled, minDate, maxDate, dateFormat, listener)
            {
            }

            /// <summary>
            /// Android's date picker counts months from zero, so March (3) is passed as 2.
            /// </summary>
            public BoundDatePickerDialog(Android.Content.Context context, TaskCompletionSource<string> completionSource, DateTime init, bool ariaEnabled, DateTime? minDate, DateTime? maxDate, DateFormat2 dateFormat, DateSetListener listener)
                : base(context, 0, listener, init.Year, init.Month - 1, init.Day)
            {
                (taskCompletionSource, areFormFieldsEnabled, this.dateFormat, bindingDatePickerListener) = (completionSource, ariaEnabled, dateFormat, listener);
                dateFormatter = new Lazy<IDateFormatter>(() => ContainerBootstrap.Container.Resolve<IDateFormatter>());
                InitializeListeners(maxDate, minDate);
            }

            public BoundDatePickerDialog(nint handle, JniHandleOwnership transfer)
                : base(handle, transfer) => dateFormatter = new Lazy<IDateFormatter>(() => ContainerBootstrap.Container.Resolve<IDateFormatter>());

            protected override void OnStart()
            {
                // With the flag on, the first TextView among the picker's touchable views is
                // clicked once before the dialog starts.
                if (areFormFieldsEnabled && DatePicker.Touchables != null)
                {
                    foreach (View view in DatePicker.Touchables)
                    {
                        if (view is TextView textView)
                        {
                            textView.PerformClick();

                            break;
                        }
                    }
                }

                base.OnStart();
            }

            protected override void Dispose(bool disposing)
            {
                // Unsubscribing from both events keeps a disposed dialog from handling a later
                // date or dismiss.
                bindingDatePickerListener.DateSelected -= BindingDatePickerListener_DateSelected;
                DismissEvent -= BoundDatePickerDialog_DismissEvent;

                base.Dispose(disposing);
            }

            private void InitializeListeners(DateTime? maxDate, DateTime? minDate)
            {
                if (maxDate.HasValue)
                {
                    // DatePicker limits take milliseconds since the Unix epoch; for example,
                    // 1970-01-02 00:00 gives 86,400,000.
                    DatePicker.MaxDate = (long)(maxDate.Value - DateTime.UnixEpoch).TotalMilliseconds;
                }

                if (minDate.HasValue)
                {
                    DatePicker.MinDate = (long)(minDate.Value - DateTime.UnixEpoch).TotalMilliseconds;
                }

                bindingDatePickerListener.DateSelected += BindingDatePickerListener_DateSelected;

                DismissEvent += BoundDatePickerDialog_DismissEvent;
            }

            private void BindingDatePickerListener_DateSelected(object sender, DateTime e)
            {
                selectedDate = e;

                // Dismiss raises DismissEvent, where the result is produced, so a pick and a
                // cancel share one completion path.
                Dismiss();
            }

            private void BoundDatePickerDialog_DismissEvent(object sender, EventArgs e)
            {
                string enteredDate = selectedDate.HasValue ? dateFormatter.Value.FormatDate(selectedDate.Value, dateFormat) : string.Empty;

                // TrySetResult does not throw if the task has already completed, so a repeated
                // dismiss is harmless here.
                taskCompletionSource.TrySetResult(enteredDate);

                Dispose();
            }
        }

        /// <summary>
        /// Binding date picker listener.
        /// </summary>
        private class DateSetListener : Java.Lang.Object, DatePickerDialog.IOnDateSetListener
        {
            /// <summary>
            /// WeakEventSource holds subscribers weakly, so the listener by itself does not keep a
            /// dialog alive.
            /// </summary>
            private readonly WeakEventSource<DateTime> dateChanged = new();

            public DateSetListener()
            {
            }

            public DateSetListener(nint javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            public event EventHandler<DateTime> DateSelected
            {
                add => dateChanged.Subscribe(value);
                remove => dateChanged.Unsubscribe(value);
            }

            /// <summary>
            /// When the picker view is present, its own DateTime is reported instead of the
            /// separate numbers.
            /// </summary>
            public void OnDateSet(DatePicker view, int year, int month, int dayOfMonth) =>
                dateChanged.Raise(this, view != null ? view.DateTime : new DateTime(year, month + 1, dayOfMonth + 1));
        }

        /// <summary>
        /// Date picker settings attached to a field.
        /// </summary>
        private class DateRangeBinding
        {
            private readonly Func<DateTime?> getDate;

            public DateRangeBinding(DateFormat2 dateFormat, Func<DateTime?> getDate, bool allowEmpty, DateTime? minDate, DateTime? maxDate)
            {
                this.getDate = getDate;
                AllowEmpty = allowEmpty;
                MinDate = minDate;
                MaxDate = maxDate;
                Format = dateFormat;
            }

            /// <summary>
            /// Evaluated on each read; a null getter yields null, which opens the dialog on today.
            /// </summary>
            public DateTime? CurrentDate => getDate?.Invoke();

            public bool AllowEmpty { get; }

            public DateTime? MinDate { get; }

            public DateTime? MaxDate { get; }

            public DateFormat2 Format { get; }
        }

        /// <summary>
        /// A filter for numeric fields having a max of two digits after a separator.
        /// </summary>
        private class CurrencyDecimalFilter : Java.Lang.Object, IInputFilter
        {
            // We want to be robust to all currency separators, not only one culture's.
            private readonly string currencySeparator = CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;

            public CurrencyDecimalFilter()
            {
            }

            public CurrencyDecimalFilter(nint handle, JniHandleOwnership jniHandleOwnership)
                : base(handle, jniHandleOwnership)
            {
            }

            /// <summary>
            /// Android asks whether source[start, end) may replace dest[destStart, destEnd); the
            /// full would-be text is rebuilt so its decimals can be counted, and returning null
            /// accepts the edit unchanged.
            /// </summary>
            public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int destStart, int destEnd)
            {
                var existing = dest.ToString();
                var inputAmount = existing.Substring(0, destStart) + source.ToString().Substring(start, end - start) + existing.Substring(destEnd);

                // Without a separator there is no decimal part to limit.
                if (!inputAmount.Contains(currencySeparator))
                {
                    return null;
                }

                // This is the index just after the separator. For example, "12.345" has the
                // separator at 2, giving 3. The three characters after it exceed two, so the
                // inserted text loses its last extra character and "12.34" results.
                var desiredNumberOfDigits = inputAmount.IndexOf(currencySeparator) + 1;
                // Number of characters after the separator in the would-be text.
                var charactersToTakeFrom = inputAmount.Length - desiredNumberOfDigits;

                // Deletions, where end equals start, are always accepted. Excess characters are
                // cut from the end of the inserted text wherever it lands, and Math.Max clamps to
                // an empty insert: typing "9" after "12.34" leaves 3 characters after the
                // separator and 1 - 1 = 0 to keep, so the key press is rejected.
                return end > start && charactersToTakeFrom > 2 ? new Java.Lang.String(source.ToString().Substring(start, Math.Max(0, end - start - (charactersToTakeFrom - 2)))) : null;
            }
        }
    }
}
