/*
 * Extension methods that turn an EditText into a tap-to-pick date field, limit typed amounts to
 * two places after the culture's currency decimal separator, and swap animated icons in the
 * field's right-hand drawable slot. Date pickers are registered in a static map keyed by EditText,
 * which the shared click handler reads to build a PickerDialog. The handler then awaits a
 * TaskCompletionSource that the dialog completes with formatted text when it is dismissed. Loading
 * animators are kept in a second static map, so that each icon change can cancel the animator
 * still running for that field.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

using Android.Animation;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.Core.Content;
using Autofac;

namespace App.Claims
{
    /// <summary>
    /// Android extensions
    /// </summary>
    public static partial class DatePickerExtensions
    {
        /// <summary>
        /// Settings for each attached field, read by the shared click handler through the sender.
        /// Entries stay until DetachDatePicker removes them.
        /// </summary>
        private static readonly Dictionary<EditText, PickerArguments> CalendarButtons = new Dictionary<EditText, PickerArguments>();

        /// <summary>
        /// The running loading animation of each field, kept so it can be stopped when the icon changes.
        /// </summary>
        private static readonly Dictionary<EditText, ObjectAnimator> LoadingAnimators = new Dictionary<EditText, ObjectAnimator>();

        /// <summary>
        /// Link this Android EditText to trigger a datepicker when touched.
        /// </summary>
        /// <param name="editText"><see cref="EditText"/> that will trigger the datepicker when touched.</param>
        /// <param name="getDate">Get current DateTime.</param>
        /// <param name="isClearable">Whether or not DatePicker is clearable.</param>
        /// <param name="minDate">Minimum date possible.</param>
        /// <param name="maxDate">Maximum date possible.</param>
        public static void AttachDatePicker(
            this EditText editText,
            Func<DateTime?> getDate,
            bool isClearable,
            DateTime? minDate,
            DateTime? maxDate = null)
        {
            // Same as AttachDatePickerWithFormat with DateFormat2.Default as the format.
            editText.AttachDatePickerWithFormat(getDate, DateFormat2.Default, isClearable, minDate, maxDate);
        }

        /// <summary>
        /// Link this Android EditText to trigger a datepicker when touched.
        /// </summary>
        /// <param name="editText"><see cref="EditText"/> that will trigger the datepicker when touched.</param>
        /// <param name="getDate">Get current DateTime.</param>
        /// <param name="dateFormatType">Date Format type.</param>
        /// <param name="isClearable">Whether or not DatePicker is clearable.</param>
        /// <param name="minDate">Minimum date possible.</param>
        /// <param name="maxDate">Maximum date possible.</param>
        public static void AttachDatePickerWithFormat(
            this EditText editText,
            Func<DateTime?> getDate,
            DateFormat2 dateFormatType,
            bool isClearable,
            DateTime? minDate,
            DateTime? maxDate = null)
        {
            // A non-focusable EditText can't take focus to be typed into, so a tap only raises
            // Click and the picker becomes the sole way to set the text.
            editText.Clickable = true;
            editText.Focusable = false;

            // Dictionary.Add throws ArgumentException for an EditText that is already attached, so
            // a field must be detached before it is attached again.
            CalendarButtons.Add(editText, new PickerArguments(dateFormatType, getDate, isClearable, minDate, maxDate));
            editText.Click += EditText_Click;
        }

        /// <summary>
        /// Dispose the EditText DateTick component.
        /// </summary>
        /// <param name="editText">EditText that will no longer host a DateTick component.</param>
        public static void DetachDatePicker(this EditText editText)
        {
            // A null or never-attached EditText is ignored. The handler is unhooked only when an
            // entry exists, which keeps handler and map entry paired.
            if (editText != null)
            {
                if (CalendarButtons.ContainsKey(editText))
                {
                    editText.Click -= EditText_Click;
                    CalendarButtons.Remove(editText);
                }
            }
        }

        /// <summary>
        /// Limits the EditText input to two decimal places.
        /// </summary>
        /// <param name="editText">EditText which to apply the filter.</param>
        public static void AddDecimalFilter(this EditText editText)
        {
            if (editText != null)
            {
                // SetFilters replaces the whole filter array, so any filters set earlier on the
                // field are dropped.
                editText.SetFilters(new IInputFilter[] { new DecimalLimitFilter() });
            }
        }

        /// <summary>
        /// Disposes the decimal filter of the EditText.
        /// </summary>
        /// <param name="editText">EditText to remove the filter from.</param>
        public static void RemoveDecimalFilter(this EditText editText)
        {
            // The first DecimalLimitFilter found is the one disposed. Every DecimalLimitFilter is
            // removed from the array, and filters of other types are kept.
            if (editText != null
                && editText.GetFilters()?.FirstOrDefault(x => x is DecimalLimitFilter)
                    is DecimalLimitFilter currencyInputFilter)
            {
                editText.SetFilters(editText.GetFilters().Where(x => !(x is DecimalLimitFilter)).ToArray());
                currencyInputFilter.Dispose();
            }
        }

        /// <summary>
        /// Shows an animated loading icon in the EditText.
        /// </summary>
        /// <param name="editText">EditText to show the icon in.</param>
        /// <param name="activity">Android activity which is hosting the EditText.</param>
        public static void ShowLoadingIcon(this EditText editText, Activity activity)
        {
            // Drawable and animator work runs on the UI thread, so this may be called from any
            // thread.
            activity.RunOnUiThread(() =>
            {
                Drawable drawable = ContextCompat.GetDrawable(activity, Resource.Drawable.arrow_left_white);
                RotateDrawable rotateDrawable = ContextCompat.GetDrawable(activity, Resource.Drawable.ic_arrow_jumping_left) as RotateDrawable;
                // SetCompoundDrawables draws with each drawable's existing bounds, so every layer
                // is sized to a square of the text size in pixels.
                drawable.SetBounds(0, 0, (int)editText.TextSize, (int)editText.TextSize);
                rotateDrawable.SetBounds(0, 0, (int)editText.TextSize, (int)editText.TextSize);

                TransitionDrawable transition = new TransitionDrawable(new[] { drawable, rotateDrawable });
                transition.SetBounds(0, 0, (int)editText.TextSize, (int)editText.TextSize);
                transition.CrossFadeEnabled = true;

                // A RotateDrawable turns by its level in the range 0 to 10000. Sweeping that range
                // over 1000 ms, linearly and repeating forever, gives one even revolution per
                // second.
                var objectAnimator = ObjectAnimator.OfInt(rotateDrawable, "level", 0, 10000);
                objectAnimator.RepeatCount = ValueAnimator.Infinite;
                objectAnimator.RepeatMode = ValueAnimatorRepeatMode.Restart;
                objectAnimator.SetInterpolator(new LinearInterpolator());
                objectAnimator.SetDuration(1000);
                // Cancels any animator still running for this field before the new one replaces it
                // in the map. An overwritten entry could no longer be cancelled.
                StopLoadingAnimation(editText);
                LoadingAnimators[editText] = objectAnimator;
                objectAnimator.Start();

                // Resetting shows the first layer (the plain arrow) before the 100 ms cross-fade
                // to the spinning arrow.
                transition.ResetTransition();
                editText.SetCompoundDrawables(null, null, transition, null);
                transition.StartTransition(100);
            });
        }

        /// <summary>
        /// Shows a transition between the arrow icons of an EditText.
        /// </summary>
        /// <param name="editText">EditText to show drawables.</param>
        /// <param name="activity">Android activity which is hosting the EditText.</param>
        public static void ShowIconTransition(this EditText editText, Activity activity)
        {
            activity.RunOnUiThread(() =>
            {
                Drawable arrowDown = ContextCompat.GetDrawable(activity, Resource.Drawable.arrow_left_white);
                arrowDown.SetBounds(0, 0, (int)editText.TextSize, (int)editText.TextSize);
                Drawable arrowUp = ContextCompat.GetDrawable(activity, Resource.Drawable.arrow_down_secondary_bravavelPurple);

                arrowUp.SetBounds(0, 0, (int)editText.TextSize, (int)editText.TextSize);

                if (PorterDuff.Mode.SrcIn != null)
                {
                    // SrcIn keeps the arrow's shape and fills it with the app colour.
                    arrowUp.SetColorFilter(new PorterDuffColorFilter(new Android.Graphics.Color(ContextCompat.GetColor(activity, Resource.Color.bravavelPurple)), PorterDuff.Mode.SrcIn));
                }

                TransitionDrawable transition = new TransitionDrawable(new[] { arrowDown, arrowUp });
                transition.SetBounds(0, 0, (int)editText.TextSize, (int)editText.TextSize);
                transition.CrossFadeEnabled = true;
                // Switching to the static arrow ends any loading spin on this field.
                StopLoadingAnimation(editText);
                transition.ResetTransition();
                editText.SetCompoundDrawables(null, null, transition, null);
                transition.StartTransition(100);
            });
        }

        /// <summary>
        /// Reverses the icon transition of an EditText and then removes its drawables.
        /// </summary>
        /// <param name="editText">EditText to clear drawables.</param>
        /// <param name="activity">Android activity which is hosting the EditText.</param>
        public static void ShowClearIcon(this EditText editText, Activity activity)
        {
            activity.RunOnUiThread(async () =>
            {
                // Index 2 is the right-hand slot (left, top, right, bottom). The cast expects the
                // TransitionDrawable set by the Show methods; any other drawable type there would
                // throw.
                var transition = (TransitionDrawable)editText.GetCompoundDrawables().ElementAtOrDefault(2);

                if (transition != null)
                {
                    transition.CrossFadeEnabled = true;
                    // Fades back to the first layer over 100 ms. The matching delay lets the fade
                    // finish before the animator is stopped and all drawables are removed.
                    transition.ReverseTransition(100);
                    await Task.Delay(100);
                    StopLoadingAnimation(editText);
                    editText.SetCompoundDrawables(null, null, null, null);
                }
            });
        }

        /// <summary>
        /// Cancels and forgets the field's loading animator. It does nothing when none is stored.
        /// </summary>
        private static void StopLoadingAnimation(EditText editText)
        {
            if (LoadingAnimators.TryGetValue(editText, out var animator))
            {
                animator.Cancel();
                LoadingAnimators.Remove(editText);
            }
        }

        /// <summary>
        /// Shows the date picker when the EditText is touched and writes the selected date into it.
        /// </summary>
        /// <param name="sender">The EditText which was clicked.</param>
        /// <param name="e">Click event arguments.</param>
        private static async void EditText_Click(object sender, EventArgs e)
        {
            if (sender is EditText editText)
            {
                // The handler is only subscribed for fields present in the map, so this lookup
                // finds the arguments set at attach time.
                PickerArguments dateTicker = CalendarButtons[editText];
                var taskCompletionSource = new TaskCompletionSource<string>();
                var dateWrapper = new DateSetListener();
                PickerDialog datePickerDialog;

                // Each read of CurrentDate calls getDate again, so the delegate runs twice here
                // and should return the same value both times. With no date, the other constructor
                // opens on today.
                if (dateTicker.CurrentDate.HasValue)
                {
                    datePickerDialog = new PickerDialog(
                        Microsoft.Maui.ApplicationModel.Platform.CurrentActivity,
                        taskCompletionSource,
                        dateTicker.CurrentDate.Value,
                        dateTicker.AllowClear,
                        dateTicker.MinDate,
                        dateTicker.MaxDate,
                        dateTicker.Format,
                        dateWrapper);
                }
                else
                {
                    datePickerDialog = new PickerDialog(
                        Microsoft.Maui.ApplicationModel.Platform.CurrentActivity,
                        taskCompletionSource,
                        dateTicker.AllowClear,
                        dateTicker.MinDate,
                        dateTicker.MaxDate,
                        dateTicker.Format,
                        dateWrapper);
                }

                datePickerDialog.Show();

                // Completes only when the dialog's dismiss handler sets the result: formatted text
                // for a chosen date, otherwise an empty string.
                string dateText = await taskCompletionSource.Task;

                // An empty result (dismissed without a date) leaves the field's current text
                // unchanged.
                if (!string.IsNullOrEmpty(dateText))
                {
                    editText.Text = dateText;
                }

                // Its Dispose override unhooks the date and dismiss handlers.
                datePickerDialog.Dispose();
            }
        }

        /// <summary>
        /// Receives Android's date-set callback and republishes it as a DateSelected event.
        /// WeakEventSource holds subscribers weakly.
        /// </summary>
        private class DateSetListener : Java.Lang.Object, DatePickerDialog.IOnDateSetListener
        {
            private readonly WeakEvent.WeakEventSource<DateTime> myWeakEventSource = new WeakEvent.WeakEventSource<DateTime>();

            public DateSetListener()
            {
            }

            /// <summary>
            /// JNI constructor used by the runtime to wrap an existing Java instance.
            /// </summary>
            public DateSetListener(IntPtr handle, JniHandleOwnership transfer)
                : base(handle, transfer)
            {
            }

            public event EventHandler<DateTime> DateSelected
            {
                add { myWeakEventSource.Subscribe(value); }
                remove { myWeakEventSource.Unsubscribe(value); }
            }

            public void OnDateSet(DatePicker view, int year, int month, int dayOfMonth)
            {
                // Without a view, the date is built from the callback parts. Android months are
                // zero-based, so 0 (January) becomes 1.
                myWeakEventSource.Raise(this, view != null ? view.DateTime : new DateTime(year, month + 1, dayOfMonth + 1));
            }
        }

        /// <summary>
        /// Date picker dialog that reports the formatted selected date when dismissed.
        /// </summary>
        private partial class PickerDialog : DatePickerDialog
        {
            /// <summary>
            /// The formatter is resolved from the Autofac container on first use rather than when
            /// the dialog is built.
            /// </summary>
            private readonly Lazy<IDateFormatter> textLocalizerService;
            private readonly TaskCompletionSource<string> tcs;
            private readonly DateFormat2 dateFormatType;
            private readonly DateSetListener dateWrapper;
            private readonly bool isDialogClearable;
            /// <summary>
            /// Set only when a date is chosen. It stays null on any other dismissal, which produces
            /// the empty result.
            /// </summary>
            private DateTime? selectedDateTime;

            /// <summary>
            /// Opens the picker on DateTime.Today.
            /// </summary>
            public PickerDialog(Context context, TaskCompletionSource<string> tcs, bool isDialogClearable, DateTime? minDate, DateTime? maxDate, DateFormat2 dateFormatType, DateSetListener dateWrapper)
                : this(context, tcs, DateTime.Today, isDialogClearable, minDate, maxDate, dateFormatType, dateWrapper)
            {
            }

            public PickerDialog(IntPtr javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
                textLocalizerService = new Lazy<IDateFormatter>(() => ContainerBootstrap.Container.Resolve<IDateFormatter>());
            }

            protected override void OnStart()
            {
                // For clearable dialogs, clicks the first TextView among the picker's touchable
                // views before the dialog starts. The loop stops after one click.
                if (isDialogClearable && DatePicker.Touchables != null)
                {
                    foreach (var view in DatePicker.Touchables)
                    {
                        if (view is TextView button)
                        {
                            button.PerformClick();
                            break;
                        }
                    }
                }

                base.OnStart();
            }

            protected override void Dispose(bool disposing)
            {
                // Removes the two subscriptions made in Init so neither event reaches this dialog
                // once it is disposed.
                dateWrapper.DateSelected -= DateWrapper_OnDateSetEvent;
                DismissEvent -= DatePickerDialogWithClear_DismissEvent;

                base.Dispose(disposing);
            }

            private void Init(DateTime? maxDate, DateTime? minDate)
            {
                double minDateTicks;
                double maxDateTicks;
                var dp = DatePicker;
                if (maxDate != null)
                {
                    // Android's DatePicker limits are milliseconds since the Unix epoch. For
                    // example, 1970-01-02 gives 86,400,000. The cast to long drops any fraction of
                    // a millisecond.
                    var maxDateDiff = maxDate.Value - DateTime.UnixEpoch;
                    maxDateTicks = maxDateDiff.TotalMilliseconds;
                    dp.MaxDate = (long)maxDateTicks;
                }

                if (minDate != null)
                {
                    var minDateDiff = minDate.Value - DateTime.UnixEpoch;
                    minDateTicks = minDateDiff.TotalMilliseconds;
                    dp.MinDate = (long)minDateTicks;
                }

                // Without these subscriptions a chosen date would not be stored, and the awaiting
                // click handler would not complete.
                dateWrapper.DateSelected += DateWrapper_OnDateSetEvent;
                DismissEvent += DatePickerDialogWithClear_DismissEvent;
            }

            private void DateWrapper_OnDateSetEvent(object sender, DateTime e)
            {
                // The date is stored before Dismiss, because dismissing runs the handler that
                // reads it.
                selectedDateTime = e;
                Dismiss();
            }

            private void DatePickerDialogWithClear_DismissEvent(object sender, EventArgs e)
            {
                // Formats with the dialog's DateFormat2 through the resolved formatter.
                var result = selectedDateTime != null ? textLocalizerService.Value.FormatDate(selectedDateTime.Value, dateFormatType) : string.Empty;

                // TrySetResult does not throw if the result was already set, so a second dismissal
                // is harmless.
                tcs.TrySetResult(result);
                Dispose();
            }
        }

        /// <summary>
        /// Per-field picker settings captured at attach time. Only the date is fetched at click
        /// time.
        /// </summary>
        private class PickerArguments
        {
            private readonly Func<DateTime?> getDate;
            private readonly bool allowClear;
            private readonly DateTime? minDate;
            private readonly DateTime? maxDate;
            private readonly DateFormat2 format;

            public PickerArguments(DateFormat2 format, Func<DateTime?> getDate, bool allowClear, DateTime? minDate, DateTime? maxDate)
            {
                this.getDate = getDate;
                this.allowClear = allowClear;
                this.minDate = minDate;
                this.maxDate = maxDate;
                this.format = format;
            }

            /// <summary>
            /// A null delegate gives a null date, so the picker then opens on today.
            /// </summary>
            public DateTime? CurrentDate => getDate?.Invoke();

            public bool AllowClear => allowClear;

            public DateTime? MinDate => minDate;

            public DateTime? MaxDate => maxDate;

            public DateFormat2 Format => format;
        }

        private class DecimalLimitFilter : Java.Lang.Object, IInputFilter
        {
            /// <summary>
            /// The separator is read once per filter from the culture current at construction, and
            /// later culture changes are not seen. It may be longer than one character, which is
            /// why its length is added below.
            /// </summary>
            private readonly string decimalSeparator = CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;

            public DecimalLimitFilter()
            {
            }

            public DecimalLimitFilter(IntPtr handle, JniHandleOwnership transfer)
                : base(handle, transfer)
            {
            }

            public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned spanned, int dstart, int dend)
            {
                // Builds the text the field would hold after the edit: the destination with its
                // range from dstart to dend replaced by the inserted characters.
                var sourceString = source.ToString().Substring(start, end - start);
                var destString = spanned.ToString();
                var resultString = destString.Substring(0, dstart) + sourceString + destString.Substring(dend);
                // Returning null keeps the input as typed. A resulting text without the separator
                // always passes.
                if (!resultString.Contains(decimalSeparator))
                {
                    return null;
                }

                // For example, "12.345" puts the position at 3 with 3 digits after it, so the
                // inserted text loses its last extra digit and "12.34" results. The whole resulting
                // text is checked, and as many trailing inserted characters as needed are dropped.
                var decimalPosition = resultString.IndexOf(decimalSeparator) + decimalSeparator.Length;
                // Counts every character after the first separator, not just digits.
                var digitsCount = resultString.Length - decimalPosition;
                if (digitsCount <= 2)
                {
                    return null;
                }

                // Math.Max keeps the count from going negative. For example, typing "4" at the end
                // of "1.23" gives digitsCount 3 and keeps 0 characters, so the empty string
                // rejects the keystroke.
                return new Java.Lang.String(sourceString.Substring(0, Math.Max(0, sourceString.Length - (digitsCount - 2))));
            }
        }
    }
}
