/*
 * Extends the retail receipt claim request with a receipt number, file name and URL held in plain
 * backing fields. Each is marked JsonIgnore, so Newtonsoft.Json leaves them out of serialized
 * requests.
 */
namespace App.Claims {
	internal sealed class ReceiptClaimRequest : Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.RetailClaimRequestWithReceipts {
		private string receiptNumber;
		private string receiptFileName;
		private string receiptUrl;
		[Newtonsoft.Json.JsonIgnore]
		public string ReceiptNumber {
			get { return receiptNumber; }
			set { receiptNumber = value; }
		}
		[Newtonsoft.Json.JsonIgnore]
		public string ReceiptFileName {
			get { return receiptFileName; }
			set { receiptFileName = value; }
		}
		[Newtonsoft.Json.JsonIgnore]
		public string ReceiptUrl {
			get { return receiptUrl; }
			set { receiptUrl = value; }
		}
		public ReceiptClaimRequest() {
		}
	}
}
