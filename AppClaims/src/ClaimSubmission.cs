/*
 * Gathers what one claim submission carries: attachment file names fixed at construction, an
 * optional payment choice, a reference number, a service title and grouped claim details.
 */
using Bravavel.Mobile.MyBravavel.Core.ViewModels;

namespace App.Claims
{
    public sealed class ClaimSubmission
    {
        private readonly System.Collections.Generic.List<string> attachmentFileNames;
        public ClaimSubmission(System.Collections.Generic.List<string> fileNames) {
            // Stores the caller's list itself, so later changes to it show through
            // AttachmentFileNames.
            attachmentFileNames = fileNames;
        }
        public bool? IsProviderPaid {get;set;}
        public PaymentMethod? PaymentMethod {get;set;} = null;
        public string ReferenceNumber {get;set;} = null;
        public System.Collections.Generic.List<string> AttachmentFileNames => attachmentFileNames;
        public System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>> ClaimDetails {get;set;} = null;
        public string ServiceTitle {get;set;} = null;
    }
}
