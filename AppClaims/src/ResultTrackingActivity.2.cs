using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace App.Claims
{
    /// <summary>
    /// A base activity that tracks whether a specific activity result is awaited.
    /// </summary>
    public abstract class ResultTrackingActivity : BaseActivity
    {
        /// <summary>
        /// The request code whose result is tracked.
        /// </summary>
        private const int TrackedRequestCode = 6000;

        /// <summary>
        /// Initializes a new instance of the <see cref="ResultTrackingActivity" /> class.
        /// </summary>
        protected ResultTrackingActivity()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResultTrackingActivity" /> class.
        /// </summary>
        /// <param name="handle">The handle.</param>
        /// <param name="transfer">The transfer.</param>
        protected ResultTrackingActivity(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        /// <summary>
        /// Gets a value indicating whether the tracked activity result is awaited.
        /// </summary>
        public bool AwaitingResult { get; private set; } = false;

        /// <inheritdoc/>
        public override void StartActivityForResult(Intent intent, int requestCode)
        {
            // The flag is set only after the base call returns, so it stays false if launching the
            // activity throws.
            base.StartActivityForResult(intent, requestCode);
            if (requestCode == TrackedRequestCode)
            {
                this.AwaitingResult = true;
            }
        }

        /// <inheritdoc/>
        public override void StartActivityForResult(Intent intent, int requestCode, Bundle options)
        {
            base.StartActivityForResult(intent, requestCode, options);
            if (requestCode == TrackedRequestCode)
            {
                this.AwaitingResult = true;
            }
        }

        /// <inheritdoc/>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // The tracked result is consumed here and not passed to the base handler; every other
            // request code goes to the base class.
            if (requestCode == TrackedRequestCode)
            {
                this.AwaitingResult = false;
            }
            else
            {
                base.OnActivityResult(requestCode, resultCode, data);
            }
        }

        /// <inheritdoc/>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            // Saving the flag lets a recreated activity know a tracked result is still on its way.
            base.OnSaveInstanceState(outState);
            outState.PutBoolean(ResourceStrings.GetString(22650), this.AwaitingResult);
        }

        /// <inheritdoc/>
        protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            base.OnRestoreInstanceState(savedInstanceState);
            // Defaults to false when the bundle holds no such entry, so a missing value means
            // nothing is awaited.
            this.AwaitingResult = savedInstanceState.GetBoolean(ResourceStrings.GetString(22682), false);
        }
    }
}
