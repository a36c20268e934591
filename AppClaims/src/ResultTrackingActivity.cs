/*
 * Activity base that keeps a flag for launches made with request code 6000: the flag is set when
 * such a launch is started, cleared when its result arrives, and written to and read from the
 * instance state bundle.
 */
using System.Runtime.ExceptionServices;
using System.Runtime.CompilerServices;
using System.Collections.Concurrent;
using System.Net.Http.Headers;
using System;using Android.Content;
using Android.OS;
using AndroidX.AppCompat.App;

namespace App.Claims
{
	public abstract class ResultTrackingActivity : KeyboardAwareActivity2
	{
		private bool resultReceived;

		protected ResultTrackingActivity()
		{
		}

		protected ResultTrackingActivity(nint javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		/// <summary>
		/// True from a launch with request code 6000 until that result returns; only this class can
		/// change it.
		/// </summary>
		public bool ResultReceived
		{
			get
			{
				return this.resultReceived;
			}

			private set
			{
				this.resultReceived = value;
			}
		}

		public override void StartActivityForResult(Intent intent, int requestCode)
		{
			base.StartActivityForResult(intent, requestCode);

			// Set after the base call; other request codes leave the flag unchanged.
			if (requestCode == 6000)
			{
				this.ResultReceived = true;
			}
		}

		public override void StartActivityForResult(Intent intent, int requestCode, Bundle options)
		{
			base.StartActivityForResult(intent, requestCode, options);

			if (requestCode == 6000)
			{
				this.ResultReceived = true;
			}
		}

		protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
		{
			// Results for request code 6000 clear the flag and are consumed here, so the base
			// handler never sees them.
			if (requestCode == 6000)
			{
				this.ResultReceived = false;
				return;
			}

			base.OnActivityResult(requestCode, resultCode, data);
		}

		protected override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);
			outState.PutBoolean(StringTable3.Get(16234), this.ResultReceived);
		}

		protected override void OnRestoreInstanceState(Bundle savedInstanceState)
		{
			base.OnRestoreInstanceState(savedInstanceState);
			// Defaults to false when the bundle has no such entry.
			this.ResultReceived = savedInstanceState.GetBoolean(StringTable3.Get(16201), false);
		}
	}
}
