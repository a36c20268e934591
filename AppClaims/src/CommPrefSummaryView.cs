/*
 * List row that shows an OtherTopicsPreference's title and an enabled or disabled label for its
 * value. Setting Option moves the PropertyChanged subscription to the new preference and redraws
 * the row. Later changes to Value then refresh only the value text.
 */
using System.ComponentModel;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.App;

namespace App.Claims {
	public class CommPrefSummaryView : ChoiceViewHolder {
		private OtherTopicsPreference option;
		
		public CommPrefSummaryView(nint handle, JniHandleOwnership transfer) : base(handle, transfer) {
		}

		public CommPrefSummaryView(View itemView) : base(itemView) {
		}

		public OtherTopicsPreference Option {
			get => option;
			set {
				// Setting the same instance again neither re-subscribes nor redraws.
				if (option == value) {
					return;
				}
				
				// Unsubscribing the old preference keeps it from updating a row that now shows
				// another one.
				if (option != null) {
					option.PropertyChanged -= OnOptionPropertyChanged;
				}

				option = value;
				if (option != null) {
					option.PropertyChanged += OnOptionPropertyChanged;
				}

				UpdateView();
			}
		}

		private void UpdateView()
		{
			// A null Option leaves the previous texts in place.
			if (Option == null)
			{
				return;
			}

			TextView titleView = this.FindView<TextView>(Resource.Id.acCommPrefTopicDetailItemTitle);
			TextView valueView = this.FindView<TextView>(Resource.Id.acCommPrefTopicDetailItemValue);
			if (titleView != null)
			{
				if (valueView != null)
				{
					titleView.Text = Option.Title;
					// Only true counts as enabled; false and null both show the disabled label.
					valueView.Text = Option.Value == true ? Application.Context.GetString(Resource.String.label_enabled) : Application.Context.GetString(Resource.String.label_disabled);
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			// Going through the setter unsubscribes from the preference before the holder is
			// disposed.
			Option = null;
			base.Dispose(disposing);
		}

		private void OnOptionPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Title changes are not observed here; only Value updates the row.
			if (e.PropertyName == "Value")
			{
				TextView valueView = this.FindView<TextView>(Resource.Id.acCommPrefTopicDetailItemValue);
				if (valueView != null)
				{
					valueView.Text = Option.Value == true ? Application.Context.GetString(Resource.String.label_enabled) : Application.Context.GetString(Resource.String.label_disabled);
				}
			}
		}
	}
}
