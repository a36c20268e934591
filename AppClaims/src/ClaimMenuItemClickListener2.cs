/*
 * Handles popup menu clicks: one item id runs the view model's make-claim command with the
 * parameter stored at construction, another is consumed with no action, and any other id is
 * reported as unhandled.
 */
using System;

namespace App.Claims {
	public class ClaimMenuItemClickListener2 : global::Java.Lang.Object, global::AndroidX.AppCompat.Widget.PopupMenu.IOnMenuItemClickListener {
		readonly IBenefitsViewModel viewModel;
		readonly string commandParameter;
		public ClaimMenuItemClickListener2 (IBenefitsViewModel viewModel, string commandParameter){
			this.viewModel = viewModel;
			this.commandParameter = commandParameter;
		}
		/// <summary>
		/// Runtime-wrapping constructor; viewModel and commandParameter stay unset here.
		/// </summary>
		public ClaimMenuItemClickListener2 (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base (handle, transfer)
		{
		}
		public bool OnMenuItemClick (global::Android.Views.IMenuItem item)
		{
			int itemId = item.ItemId;
			if (itemId == 2131362588)
				return true;
			if (itemId == 2131362982) {
				viewModel.MakeClaimCommand.Execute(commandParameter);
				return true;
			}
			// Returning false lets the click pass on to other handling.
			return false;
		}
	}
}
