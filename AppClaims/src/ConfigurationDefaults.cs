/*
 * Supplies the built-in default settings as text key/value pairs. Each of the two static methods
 * fills a caller-supplied Dictionary<string, string>: one under the plain ConfigurationKeys
 * members and one under their Redirect_ counterparts. Every value is stored as a string, including
 * numbers, URLs, HTML fragments, regular expressions and JSON arrays, so readers must parse or
 * deserialize what they take out. Values come from the class's own constants and static fields,
 * from Uri objects combined at call time, and from members of other classes read while the method
 * runs. The two methods share no mutable state, and neither reads anything the other writes.
 */
using System;
using System.Collections.Generic;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Holds no mutable state, because the constants and read-only fields below are fixed once the
    /// type has initialized. Repeated calls therefore store the same values, except for those read
    /// from other classes at call time.
    /// </summary>
    internal static class ConfigurationDefaults
    {
        /// <summary>
        /// As a const, this text is copied into referencing code at compile time. It equals the
        /// ForgotLoginIdUrl and ForgotPasswordUrl entries below, but those repeat the literal, so
        /// keeping all three equal means editing each one.
        /// </summary>
        internal const string CallMeBackUrl = "https://www.insurer.example/call-me-back/my-cover";
        /// <summary>
        /// Accepts only strings of at least eight characters drawn from ASCII letters, digits, the
        /// space and the listed ASCII punctuation marks, and requires at least three of four
        /// classes: upper case, lower case, digit, and punctuation or space. Each of the four
        /// lookahead alternatives tests one three-class combination. Traced: "abcdefg1" has only
        /// lower and digit and fails; "Abcdefgh" fails the same way; "abcdef1!" has lower, digit
        /// and punctuation and passes; "Abc1234" has three classes but seven characters and fails;
        /// any accented letter fails the final character class.
        /// </summary>
        private const string PasswordRegex = "^((?=.*[A-Z])(?=.*[a-z])(?=.*\\d)|(?=.*[a-z])(?=.*\\d)(?=.*[ \\!\"\\#\\$\\%\\&\\'\\(\\)\\*\\+\\,\\-\\.\\/\\:\\;\\<\\=\\>\\?\\@\\[\\\\\\]\\^_\\`\\{\\|\\}\\~])|(?=.*[A-Z])(?=.*\\d)(?=.*[ \\!\"\\#\\$\\%\\&\\'\\(\\)\\*\\+\\,\\-\\.\\/\\:\\;\\<\\=\\>\\?\\@\\[\\\\\\]\\^_\\`\\{\\|\\}\\~])|(?=.*[A-Z])(?=.*[a-z])(?=.*[ \\!\"\\#\\$\\%\\&\\'\\(\\)\\*\\+\\,\\-\\.\\/\\:\\;\\<\\=\\>\\?\\@\\[\\\\\\]\\^_\\`\\{\\|\\}\\~]))[a-zA-Z0-9 \\!\"\\#\\$\\%\\&\\'\\(\\)\\*\\+\\,\\-\\.\\/\\:\\;\\<\\=\\>\\?\\@\\[\\\\\\]\\^_\\`\\{\\|\\}\\~]{8,}$";
        /// <summary>
        /// JSON array of one-property objects. Each value is a quoted string even when it looks
        /// numeric, so a reader that wants numbers has to convert them.
        /// </summary>
        private const string ExtrasBannerMessages = "[{\"Ancillary\": \"120\"}, {\"Ancillary\": \"121\"}]";
        /// <summary>
        /// Same shape as the extras list, but under the property name Hospital. The entry Pim-132
        /// shows the values are not always numeric, so they must be handled as strings.
        /// </summary>
        private const string FlextrasBannerMessages = "[{\"Hospital\": \"34\"}, {\"Hospital\": \"1000021\"}, {\"Hospital\": \"Pim-132\"}]";
        private const string ClaimItemMessages = "[{\"ClaimItem\":\u00A0[\"825\"], \"Message\":\u00A0\"Benefits are not payable for online aligners e.g. services provided by WonderSmile and Smile Direct Club.\"}]";
        /// <summary>
        /// A JSON array of numbers, unlike the ClaimItem codes, which are strings. Code 825 appears
        /// in both, so a reader comparing across the two lists must convert one side before
        /// matching.
        /// </summary>
        private const string OrthodonticItems = "[825, 831, 881, 882 ]";
        /// <summary>
        /// Holds 21 redirect descriptors written with single quotes; strict JSON rejects these, but
        /// Newtonsoft.Json's reader accepts them. Every flag field is the string 'true', not a JSON
        /// boolean. Two entries share the once-off payment path and title and differ only in
        /// accessPermission, so a lookup keyed on path or title alone would see two matches; the
        /// Add person and Remove person titles also appear twice.
        /// </summary>
        private const string MyBravavelWebRedirectUrls = "[{'redirectSectionType': 'OffersSection', 'redirectItemType': 'Undefined', 'webRedirectUrl': '/offers', 'isMyBravavelUrl': 'true', 'title': 'Rewards and discounts', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'None' }, { 'redirectSectionType': 'AccountSection', 'redirectItemType': 'Undefined', 'webRedirectUrl': 'account/contact-details/communication-preferences', 'isMyBravavelUrl': 'true', 'title': 'Update communication preferences', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'UpdateContactDetails' }, { 'redirectSectionType': 'AccountSection', 'redirectItemType': 'Undefined', 'webRedirectUrl': 'account/change-login-id', 'isMyBravavelUrl': 'true', 'title': 'Change Login Id', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'None' }, { 'redirectSectionType': 'AccountSection', 'redirectItemType': 'Undefined', 'webRedirectUrl': 'account/change-password', 'isMyBravavelUrl': 'true', 'title': 'Change password', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'None' }, {'redirectSectionType': 'CoverSection','redirectItemType': 'Undefined','webRedirectUrl': 'cover#people_covered','isMyBravavelUrl': 'true','title': 'Manage authority and consent','displayOnManageCoverPage': 'true','isMyBravavelWebSSO': 'true','accessPermission': 'None'}, { 'redirectSectionType': 'CoverSection', 'redirectItemType': 'Undefined', 'webRedirectUrl': 'cover/order-member-card', 'isMyBravavelUrl': 'true', 'title': 'Order membership card', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'OrderMembershipCard' }, { 'redirectSectionType': 'CoverSection', 'redirectItemType': 'Undefined', 'webRedirectUrl': 'cover/change-cover', 'isMyBravavelUrl': 'true', 'title': 'Change cover', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'ChangeCover' }, { 'redirectSectionType': 'CoverSection', 'redirectItemType': 'Undefined', 'webRedirectUrl': 'cover/register-rebate', 'isMyBravavelUrl': 'true', 'title': 'Register for rebate', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'RegisterRebate' }, { 'redirectSectionType': 'CoverSection', 'redirectItemType': 'Undefined', 'webRedirectUrl': 'cover/change-my-rebate', 'isMyBravavelUrl': 'true', 'title': 'Change my rebate', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'ChangeRebateTier' }, { 'redirectSectionType': 'CoverSection', 'redirectItemType': 'Undefined', 'webRedirectUrl': 'cover/add-person', 'isMyBravavelUrl': 'true', 'title': 'Add person', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'AddPerson' }, { 'redirectSectionType': 'CoverSection', 'redirectItemType': 'Undefined', 'webRedirectUrl': 'cover/oshc-add-person', 'isMyBravavelUrl': 'true', 'title': 'Add person', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'OshcAddPerson' }, { 'redirectSectionType': 'CoverSection', 'redirectItemType': 'Undefined', 'webRedirectUrl': 'cover/remove-person', 'isMyBravavelUrl': 'true', 'title': 'Remove person', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'RemovePerson' }, { 'redirectSectionType': 'CoverSection', 'redirectItemType': 'Undefined', 'webRedirectUrl': 'cover/oshc-remove-person', 'isMyBravavelUrl': 'true', 'title': 'Remove person', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'OshcRemovePerson' }, { 'redirectSectionType': 'CoverSection', 'redirectItemType': 'Undefined', 'webRedirectUrl': 'cover/student-confirmation', 'isMyBravavelUrl': 'true', 'title': 'Student confirmation', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'StudentConfirmation' }, { 'redirectSectionType': 'CoverSection', 'redirectItemType': 'Undefined', 'webRedirectUrl': 'cover/oshc-renew-cover', 'isMyBravavelUrl': 'true', 'title': 'Renew cover', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'OshcRenewCover' }, { 'redirectSectionType': 'CoverSection', 'redirectItemType': 'Undefined', 'webRedirectUrl': 'cover/oshc-cancel-cover', 'isMyBravavelUrl': 'true', 'title': 'Cancel cover', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'OshcCancelCover' }, { 'redirectSectionType': 'PaymentSection', 'redirectItemType': 'PaymentItem', 'webRedirectUrl': 'payment/change-payment-details', 'isMyBravavelUrl': 'true', 'title': 'Change payment details', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'AccessPayment' }, { 'redirectSectionType': 'PaymentSection', 'redirectItemType': 'PaymentItem', 'webRedirectUrl': 'payment/once-off-payment', 'isMyBravavelUrl': 'true', 'title': 'Make a payment', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'AccessPayment' }, { 'redirectSectionType': 'PaymentSection', 'redirectItemType': 'PaymentItem', 'webRedirectUrl': 'payment/once-off-payment', 'isMyBravavelUrl': 'true', 'title': 'Make a payment', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'OshcMakePayment' }, { 'redirectSectionType': 'EstimatesSection', 'redirectItemType': 'Undefined', 'webRedirectUrl': 'claims/estimate-history', 'isMyBravavelUrl': 'true', 'title': 'View estimates history', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'EstimateExtrasBenefit' }, { 'redirectSectionType': 'EstimatesSection', 'redirectItemType': 'Undefined', 'webRedirectUrl': 'claims/claim-estimate', 'isMyBravavelUrl': 'true', 'title': 'Get an estimate', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'EstimateExtrasBenefit'}]";
        /// <summary>
        /// Matches any string, including an empty one, that has no '&lt;' or '&gt;' anywhere. For
        /// example "a &lt; b" fails and "a and b" passes. Other characters such as '&amp;' or
        /// quotes are not checked.
        /// </summary>
        private const string FreeTextValidationRegex = "^[^<>]*$";
        private const string MyBravavelWebBaseUrl = "https://mobileapi.api.insurer.example";
        private const string ExclusionsDescription = "<h2>Bravavel doesn't pay benefits for the following items</h2><ul><li>Over the counter or non-prescription pharmacy items</li><li>Compounded medications which are mixed from the individual ingredients to the strength and dosage required for an individual except in exceptional circumstances, with a supporting letter from the treating medical practitioner.</li><li>Body enhancing medication (e.g. anabolic steroids)</li><li>Weight loss medication (e.g. Modifast, Xenical, Metermine, Duromine)</li><li>Experimental drugs (not approved by the Therapeutic Goods Administration (TGA)* for the condition being treated)</li><li>Natural remedies e.g. herbal preparations, regardless of who prescribed them</li><ul><li>Vitamins and mineral supplements (e.g. Eagle Therapeutic Supplements)</li><li>Botox—except for specific circumstances (hyperhidrosis, migranes)</li></ul><li>Items purchased under a government subsidised program</li><ul><li>Methadone programs</li><li>Human Growth Hormones</li><li>Highly Specialised Drug Programs Botox for pediatric and cerebral palsy</li><li>Special Authority Program</li><li>IVF Gift Program</li></ul></ul><p>* Bravavel follows the recommended guidelines set out by the Therapeutic Goods Administration (TGA) in that the pharmaceutical must be approved for use for the condition being treated.</p>";
        private const string CoPaymentDescription = "<h2>PBS co-payments</h2><h6>Australian residents, short stay visitors cover and corporate overseas visitors cover</h6><p>Bravavel’s extras products require the deduction of the Pharmaceutical Benefits Scheme (PBS) co-payment amount from the cost of a pharmacy item before benefits are payable. This means that if the cost of a prescribed medication is less than the PBS co-payment fee, you will not be able to make a claim because this cost is deemed to be your co-payment. On the 1st of January of each year, the Australian Federal Department of Health determines what the PBS co-payment amount will be for that year.<br><br>The table below shows the PBS co-payment amounts for the last 3 years. The Australian Government pays the remaining cost.</p><div class='div-table'><div class='div-table-row'><div class='div-table-head center'>1 January</div><div class='div-table-head'>PBS<br/>Co-payment</div></div><hr class='paddedline'/><coPaymentList/></div><h6>Overseas Visitors</h6><p>Bravavel's extras products provide a benefit where the cost of the item exceeds the current Bravavel co-payment amount of <coPaymentAmount/>.</p>";
        private const string GoogleMapsAPIKey = "YOUR_GOOGLE_MAPS_API_KEY";

        /// <summary>
        /// Static readonly rather than const, so the value is fixed when the type initializes and
        /// is not copied into callers at compile time.
        /// </summary>
        private static readonly string DigitalCardHelpUrl = "https://www.insurer.example/overseas-visitors";
        /// <summary>
        /// Captures FAQStrings.FAQsHtml once, during type initialization; dictionaries filled later
        /// still get the captured text even if that member would now return something else. An
        /// exception while reading it surfaces as a TypeInitializationException the first time this
        /// class is touched.
        /// </summary>
        private static readonly string DigitalCardQuestionsAndAnswers = FAQStrings.FAQsHtml;
        /// <summary>
        /// Captured the same way as the field above; both methods store this single value under
        /// their OSHC card question keys.
        /// </summary>
        private static readonly string OshcCardQuestionsAndAnswers = FAQStrings.OSHCFAQsHtml;

        /// <summary>
        /// Adds one entry per setting, keyed by the ToString() text of a ConfigurationKeys member.
        /// Dictionary.Add throws ArgumentException when a key is already present, so calling this
        /// twice on one dictionary, or on one that already holds any of these keys, fails at that
        /// entry and leaves this call's earlier entries in place. A null dictionary throws on the
        /// first Add before anything is stored.
        /// </summary>
        public static void PopulateConfigurationValues(Dictionary<string, string> destinationDictionary)
        {
            // Bit-flag values are kept as decimal text. The 0 here has no bit set, whereas the
            // toggle value further down is 64, which is 2 to the sixth power and so sets exactly
            // one bit.
            destinationDictionary.Add(
                ConfigurationKeys.FeatureIncludedBitwiseValue.ToString(),
                "0");

            // Numeric limits are stored as decimal strings. A value that is not a valid integer
            // would fail only when a reader converts it; nothing here checks it.
            destinationDictionary.Add(
                ConfigurationKeys.MaxTreatmentItemsCount.ToString(),
                "20");

            // HTML stored exactly as written; this method neither escapes nor validates it, so any
            // markup change goes straight to whatever renders the entry.
            destinationDictionary.Add(
                ConfigurationKeys.ExclusionsDescription.ToString(),
                "<h2>Bravavel doesn't pay benefits for the following items</h2><ul><li>Over the counter or non-prescription pharmacy items</li><li>Compounded medications which are mixed from the individual ingredients to the strength and dosage required for an individual except in exceptional circumstances, with a supporting letter from the treating medical practitioner.</li><li>Body enhancing medication (e.g. anabolic steroids)</li><li>Weight loss medication (e.g. Modifast, Xenical, Metermine, Duromine)</li><li>Experimental drugs (not approved by the Therapeutic Goods Administration (TGA)* for the condition being treated)</li><li>Natural remedies e.g. herbal preparations, regardless of who prescribed them</li><ul><li>Vitamins and mineral supplements (e.g. Eagle Therapeutic Supplements)</li><li>Botox—except for specific circumstances (hyperhidrosis, migranes)</li></ul><li>Items purchased under a government subsidised program</li><ul><li>Methadone programs</li><li>Human Growth Hormones</li><li>Highly Specialised Drug Programs Botox for pediatric and cerebral palsy</li><li>Special Authority Program</li><li>IVF Gift Program</li></ul></ul><p>* Bravavel follows the recommended guidelines set out by the Therapeutic Goods Administration (TGA) in that the pharmaceutical must be approved for use for the condition being treated.</p>");

            // The fragment holds no co-payment figures itself. Its only slots for them are the
            // non-standard elements <coPaymentList/> and <coPaymentAmount/>, and 1<sup>st</sup>
            // raises the ordinal suffix.
            destinationDictionary.Add(
                ConfigurationKeys.CoPaymentDescription.ToString(),
                "<h2>PBS co-payments</h2><h6>Australian residents, short stay visitors cover and corporate overseas visitors cover</h6><p>Bravavel’s extras products require the deduction of the Pharmaceutical Benefits Scheme (PBS) co-payment amount from the cost of a pharmacy item before benefits are payable. This means that if the cost of a prescribed medication is less than the PBS co-payment fee, you will not be able to make a claim because this cost is deemed to be your co-payment. On the 1<sup>st</sup> of January of each year, the Australian Federal Department of Health determines what the PBS co-payment amount will be for that year.<br><br>The table below shows the PBS co-payment amounts for the last 3 years. The Australian Government pays the remaining cost.</p><div class='div-table'><div class='div-table-row'><div class='div-table-head center'>1 January</div><div class='div-table-head'>PBS<br/>Co-payment</div></div><hr class='paddedline'/><coPaymentList/></div><h6>Overseas Visitors</h6><p>Bravavel's extras products provide a benefit where the cost of the item exceeds the current Bravavel co-payment amount of <coPaymentAmount/>.</p>");

            // Same literal as the CallMeBackUrl constant and the ForgotPasswordUrl entry further
            // down. Each is written out separately, so changing one does not change the others.
            destinationDictionary.Add(
                ConfigurationKeys.ForgotLoginIdUrl.ToString(),
                "https://www.insurer.example/call-me-back/my-cover");

            destinationDictionary.Add(
                ConfigurationKeys.LoyaltyCallbackUrl.ToString(),
                "https://www.insurer.example/call-me-back/my-rewards");

            destinationDictionary.Add(
                ConfigurationKeys.ChatAppId.ToString(),
                "YOUR_CHAT_APP_ID");

            destinationDictionary.Add(
                ConfigurationKeys.ChatAppKey.ToString(),
                "YOUR_CHAT_APP_KEY");

            destinationDictionary.Add(
                ConfigurationKeys.ChatApiKey.ToString(),
                "YOUR_CHAT_API_KEY");

            // Uses the constant rather than repeating the literal, so editing ExtrasBannerMessages
            // changes this entry. The redirect method writes the same text inline, so that copy
            // would not follow.
            destinationDictionary.Add(
                ConfigurationKeys.ExtrasBannerMessages.ToString(),
                ExtrasBannerMessages);

            destinationDictionary.Add(
                ConfigurationKeys.FlextrasBannerMessages.ToString(),
                FlextrasBannerMessages);

            // Ids are separated by a comma and a space, so a reader that splits on commas alone
            // gets a leading space on every id after the first and must trim before parsing. The
            // entry 1000107 shows ids are not limited to two digits.
            destinationDictionary.Add(
                ConfigurationKeys.Orange5060Ids.ToString(),
                "2, 4, 35, 36, 39, 40, 44, 50, 58, 59, 61, 62, 65, 79, 84, 1000107");

            // Same comma-and-space format. Id 50 appears both here and in the list above, so a
            // single id can match both lists.
            destinationDictionary.Add(
                ConfigurationKeys.UltimateHealthCover.ToString(),
                "50, 51, 53, 55");

            // Written inline with ordinary spaces after the colons, unlike the ClaimItemMessages
            // constant, which uses no-break spaces. The two texts therefore differ byte for byte
            // even though they read the same.
            destinationDictionary.Add(
                ConfigurationKeys.ClaimItemMessages.ToString(),
                "[{\"ClaimItem\": [\"825\"], \"Message\": \"Benefits are not payable for online aligners e.g. services provided by WonderSmile and Smile Direct Club.\"}]");

            // The same text as the OrthodonticItems constant, including the space before the
            // closing bracket, which JSON parsers ignore.
            destinationDictionary.Add(
                ConfigurationKeys.OrthodonticItems.ToString(),
                "[825, 831, 881, 882 ]");

            // Stores the HTML captured from FAQStrings when the class initialized, not a fresh
            // read taken at this call.
            destinationDictionary.Add(
                ConfigurationKeys.DigitalCardQuestionsAndAnswers.ToString(),
                DigitalCardQuestionsAndAnswers);

            destinationDictionary.Add(
                ConfigurationKeys.DigitalCardHelp.ToString(),
                DigitalCardHelpUrl);

            destinationDictionary.Add(
                ConfigurationKeys.OshcCardQuestionsAndAnswers.ToString(),
                OshcCardQuestionsAndAnswers);

            destinationDictionary.Add(
                ConfigurationKeys.RequestCallbackUrl.ToString(),
                "https://www.insurer.example/call-me-back/overseas-visitors");

            // Phone numbers are in international form: a '+', the country code and then digits,
            // with no spaces or punctuation. Any grouping for display has to be added by the
            // reader.
            destinationDictionary.Add(
                ConfigurationKeys.BravavelOshcPhoneNumber.ToString(),
                "+611300555001");

            destinationDictionary.Add(
                ConfigurationKeys.BravavelOshcOverseasPhoneNumber.ToString(),
                "+61355500002");

            destinationDictionary.Add(
                ConfigurationKeys.BravavelDefaultPhoneNumber.ToString(),
                "+611300555003");

            destinationDictionary.Add(
                ConfigurationKeys.BravavelDefaultOverseasPhoneNumber.ToString(),
                "+61355500004");

            destinationDictionary.Add(
                ConfigurationKeys.WhatsappPhoneNumber.ToString(),
                "+61491570006");

            destinationDictionary.Add(
                ConfigurationKeys.OSHCAdviceLineNumber.ToString(),
                "+61255500007");

            destinationDictionary.Add(
                ConfigurationKeys.GoogleCorporatePhoneNumber.ToString(),
                "+61255500008");

            destinationDictionary.Add(
                ConfigurationKeys.MemberFirstInfoUrl.ToString(),
                "https://www.insurer.example/payment/overseas-visitors-corporate/get-glasses-contacts");

            destinationDictionary.Add(
                ConfigurationKeys.MemberFirstNonOpticalInfoUrl.ToString(),
                "https://www.insurer.example/payment/overseas-visitors-corporate/teeth-hearing-eyes-tests");

            destinationDictionary.Add(
                ConfigurationKeys.OpticalPartnershipUrl.ToString(),
                "https://www.insurer.example/glasses-contact-lenses-and-hearing-discounts");

            destinationDictionary.Add(
                ConfigurationKeys.OshcClaimFormUrl.ToString(),
                "https://www.insurer.example/overseas-health-cover-forms");

            destinationDictionary.Add(
                ConfigurationKeys.BravavelPublicWebsite.ToString(),
                "https://www.insurer.example/personal");

            destinationDictionary.Add(
                ConfigurationKeys.BravavelMFPWebPageUrl.ToString(),
                "https://www.insurer.example/payment/overseas-visitors-corporate/how-this-works");

            destinationDictionary.Add(
                ConfigurationKeys.BravavelMFUWebPageUrl.ToString(),
                "https://www.insurer.example/payment/overseas-visitors-corporate/visits-and-tests");

            destinationDictionary.Add(
                ConfigurationKeys.ForgotPasswordUrl.ToString(),
                "https://www.insurer.example/call-me-back/my-cover");

            // PersonalInformationFormUrl and OshcClaimFormUrl hold the same text, as do the two
            // form file name entries below. They are separate keys, so changing one leaves the
            // other as it was.
            destinationDictionary.Add(
                ConfigurationKeys.PersonalInformationFormUrl.ToString(),
                "https://www.insurer.example/overseas-health-cover-forms");

            destinationDictionary.Add(
                ConfigurationKeys.OshcMedicalCertificateUrl.ToString(),
                "https://www.insurer.example/payment/overseas-visitors/forms");

            destinationDictionary.Add(
                ConfigurationKeys.OshcMedicalCertificateName.ToString(),
                "BUP523302");

            destinationDictionary.Add(
                ConfigurationKeys.TermsAndConditionsUrl.ToString(),
                "https://www.insurer.example/overseas-visitors/terms");

            destinationDictionary.Add(
                ConfigurationKeys.UnderAgeTermsAndConditionsUrl.ToString(),
                "https://www.insurer.example/overseas-visitors/terms-under-18");

            destinationDictionary.Add(
                ConfigurationKeys.CodeOfConductUrl.ToString(),
                "https://www.insurer.example/overseas-visitors/code-of-conduct");

            destinationDictionary.Add(
                ConfigurationKeys.PrivacyPolicyUrl.ToString(),
                "https://www.insurer.example/overseas-visitors/privacy-policy");

            destinationDictionary.Add(
                ConfigurationKeys.DirectDebitServiceAgreementUrl.ToString(),
                "https://www.insurer.example/overseas-visitors/direct-debit-service-agreement");

            destinationDictionary.Add(
                ConfigurationKeys.PersonalInformationFormFileName.ToString(),
                "BUP521319");

            destinationDictionary.Add(
                ConfigurationKeys.OshcClaimFormFileName.ToString(),
                "BUP521319");

            destinationDictionary.Add(
                ConfigurationKeys.GoogleMapsStyleJson.ToString(),
                "https://storage.googleapis.com/app-uploads-prd/application-data/Mobile/Pharmacy/mobile-maps-style.json");

            destinationDictionary.Add(
                ConfigurationKeys.MedicalSpecialtyCode.ToString(),
                "90012");

            // Scopes are comma-separated with no spaces. The mobile API and SSO lists hold
            // identical text, while the web SSO list is a different set.
            destinationDictionary.Add(
                ConfigurationKeys.StsScopesMobileApi.ToString(),
                "openid,offline_access,mobileapi.readonly,mobileapi.push");

            destinationDictionary.Add(
                ConfigurationKeys.StsScopesWebSso.ToString(),
                "openid,bravavel.scope.web_sso.generate_single_use_token,bravavel.scope.web_sso.api.access,websso.readonly");

            destinationDictionary.Add(
                ConfigurationKeys.StsScopesSso.ToString(),
                "openid,offline_access,mobileapi.readonly,mobileapi.push");

            destinationDictionary.Add(
                ConfigurationKeys.GoogleCorporateEmail.ToString(),
                "healthcover@insurer.example");

            destinationDictionary.Add(
                ConfigurationKeys.PharmacySearchUrl.ToString(),
                "https://pbscap.pbs.gov.au/security/login.xhtml");

            // Read from AccountMessages while this method runs, so the stored value is whatever
            // that member returns at call time.
            destinationDictionary.Add(
                ConfigurationKeys.BlueKeyAuthority.ToString(),
                AccountMessages.DefaultRedirect);

            destinationDictionary.Add(
                ConfigurationKeys.BlueKeyClientId.ToString(),
                "YOUR_BLUEKEY_CLIENT_ID");

            // Domains are separated by commas without spaces, unlike the id lists above, which use
            // a comma and a space.
            destinationDictionary.Add(
                ConfigurationKeys.FederatedDomains.ToString(),
                "insurer.example,insurer-global.example,partner-a.example,partner-b.example,partner-c.example");

            // Resolves the relative path against ExternalLinks.BaseUri by standard Uri rules. When
            // the base path ends in '/', the new segments are appended; otherwise the base's last
            // segment is replaced. OriginalString then gives the combined text to store.
            destinationDictionary.Add(
                ConfigurationKeys.AzureSearchUrl.ToString(),
                new Uri(ExternalLinks.BaseUri, "azure/autocomplete").OriginalString);

            // Stores CombinedUri's OriginalString, the text the Uri was built from, rather than
            // the normalized form that AbsoluteUri may produce.
            destinationDictionary.Add(
                ConfigurationKeys.BffApiBaseUrl.ToString(),
                ExternalLinks.CombinedUri.OriginalString);

            destinationDictionary.Add(
                ConfigurationKeys.DocumentStreamingUrl.ToString(),
                "https://azure-search.insurer.example");

            // %25 is the percent-encoding of '%', so the stored text keeps the escape, and a
            // reader that unescapes once gets a literal percent sign in that path segment.
            destinationDictionary.Add(
                ConfigurationKeys.HealthShareUrl.ToString(),
                "https://healthshare.insurer.example/csp/samples/%25CSP.Broker.cls?WSDL=1");

            // 3300 seconds is 55 minutes. Added to the 300-second tolerance that follows, the two
            // make 3600 seconds, one hour, the same number stored below for the refresh token
            // tolerance.
            destinationDictionary.Add(
                ConfigurationKeys.MaxUserSessionIdleTimeSeconds.ToString(),
                "3300");

            destinationDictionary.Add(
                ConfigurationKeys.UserSessionIdleToleranceSeconds.ToString(),
                "300");

            // 60 seconds here and 300 seconds (five minutes) for the ID token. These are bare
            // counts with no unit suffix, so the seconds unit rests only on the key names.
            destinationDictionary.Add(
                ConfigurationKeys.AccessTokenEndLifeToleranceSeconds.ToString(),
                "60");

            destinationDictionary.Add(
                ConfigurationKeys.IdTokenEndLifeTimeSeconds.ToString(),
                "300");

            destinationDictionary.Add(
                ConfigurationKeys.RefreshTokenSlidingEndLifeToleranceSeconds.ToString(),
                "3600");

            destinationDictionary.Add(
                ConfigurationKeys.GoogleMapsAPIKey.ToString(),
                GoogleMapsAPIKey);

            destinationDictionary.Add(
                ConfigurationKeys.LivePersonAccountNumber.ToString(),
                "YOUR_LIVEPERSON_ACCOUNT");

            destinationDictionary.Add(
                ConfigurationKeys.LivePersonApplicationId.ToString(),
                "YOUR_LIVEPERSON_APP_ID");

            destinationDictionary.Add(
                ConfigurationKeys.PollyHttpRequestExtraAttempts.ToString(),
                "3");

            destinationDictionary.Add(
                ConfigurationKeys.PollyHttpRequestAttemptDelaySeconds.ToString(),
                "1");

            // Timeout and age values are bare integers. Nothing in this method fixes their units
            // or ranges; only the code that reads them does.
            destinationDictionary.Add(
                ConfigurationKeys.AppLockTimeout.ToString(),
                "60");

            destinationDictionary.Add(
                ConfigurationKeys.HighValueCustomerCoverAge.ToString(),
                "75");

            destinationDictionary.Add(
                ConfigurationKeys.HealthAdviceIntl.ToString(),
                "+61255500009");

            destinationDictionary.Add(
                ConfigurationKeys.HealthAdviceAus.ToString(),
                "+611300555010");

            destinationDictionary.Add(
                ConfigurationKeys.AndroidAppStoreUrl.ToString(),
                "https://play.google.com/store/apps/details?id=com.example.healthapp");

            destinationDictionary.Add(
                ConfigurationKeys.IOSAppStoreUrl.ToString(),
                "https://apps.apple.com/us/app/healthapp/id0000000000");

            destinationDictionary.Add(
                ConfigurationKeys.StsClientIdMobile.ToString(),
                "YOUR_STS_CLIENT_ID");

            destinationDictionary.Add(
                ConfigurationKeys.StsClientSecretMobile.ToString(),
                "YOUR_STS_CLIENT_SECRET");

            destinationDictionary.Add(
                ConfigurationKeys.StsClientIdWebSso.ToString(),
                "YOUR_WEB_SSO_CLIENT_ID");

            destinationDictionary.Add(
                ConfigurationKeys.StsClientSecretWebSso.ToString(),
                "YOUR_WEB_SSO_CLIENT_SECRET");

            // Only bit 6 is set. A reader testing another flag with bitwise AND gets zero, for
            // example 64 AND 32 is 0, while 64 AND 64 is 64.
            destinationDictionary.Add(
                ConfigurationKeys.FeatureToggleBitwiseValue.ToString(),
                "64");

            // 8388608 is 8 × 1024 × 1024, so the limit is in bytes using binary megabytes. A file
            // of 8,000,000 bytes fits, while 8,388,609 bytes is one byte over.
            destinationDictionary.Add(
                ConfigurationKeys.MaxFileSize.ToString(),
                "8388608");// 8MB

            // The same 21 descriptors as the redirect-list constant, written inline. The first
            // path begins with '/' and the rest do not; if they are resolved against a base Uri,
            // the leading slash starts from the host root while the others resolve relative to the
            // base path.
            destinationDictionary.Add(
                ConfigurationKeys.MyBravavelWebRedirectUrlsDataKey.ToString(),
                "[{'redirectSectionType': 'OffersSection', 'redirectItemType': 'Undefined', 'webRedirectUrl': '/offers', 'isMyBravavelUrl': 'true', 'title': 'Rewards and discounts', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'None' }, { 'redirectSectionType': 'AccountSection', 'redirectItemType': 'Undefined', 'webRedirectUrl': 'account/contact-details/communication-preferences', 'isMyBravavelUrl': 'true', 'title': 'Update communication preferences', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'UpdateContactDetails' }, { 'redirectSectionType': 'AccountSection', 'redirectItemType': 'Undefined', 'webRedirectUrl': 'account/change-login-id', 'isMyBravavelUrl': 'true', 'title': 'Change Login Id', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'None' }, { 'redirectSectionType': 'AccountSection', 'redirectItemType': 'Undefined', 'webRedirectUrl': 'account/change-password', 'isMyBravavelUrl': 'true', 'title': 'Change password', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'None' }, {'redirectSectionType': 'CoverSection','redirectItemType': 'Undefined','webRedirectUrl': 'cover#people_covered','isMyBravavelUrl': 'true','title': 'Manage authority and consent','displayOnManageCoverPage': 'true','isMyBravavelWebSSO': 'true','accessPermission': 'None'}, { 'redirectSectionType': 'CoverSection', 'redirectItemType': 'Undefined', 'webRedirectUrl': 'cover/order-member-card', 'isMyBravavelUrl': 'true', 'title': 'Order membership card', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'OrderMembershipCard' }, { 'redirectSectionType': 'CoverSection', 'redirectItemType': 'Undefined', 'webRedirectUrl': 'cover/change-cover', 'isMyBravavelUrl': 'true', 'title': 'Change cover', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'ChangeCover' }, { 'redirectSectionType': 'CoverSection', 'redirectItemType': 'Undefined', 'webRedirectUrl': 'cover/register-rebate', 'isMyBravavelUrl': 'true', 'title': 'Register for rebate', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'RegisterRebate' }, { 'redirectSectionType': 'CoverSection', 'redirectItemType': 'Undefined', 'webRedirectUrl': 'cover/change-my-rebate', 'isMyBravavelUrl': 'true', 'title': 'Change my rebate', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'ChangeRebateTier' }, { 'redirectSectionType': 'CoverSection', 'redirectItemType': 'Undefined', 'webRedirectUrl': 'cover/add-person', 'isMyBravavelUrl': 'true', 'title': 'Add person', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'AddPerson' }, { 'redirectSectionType': 'CoverSection', 'redirectItemType': 'Undefined', 'webRedirectUrl': 'cover/oshc-add-person', 'isMyBravavelUrl': 'true', 'title': 'Add person', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'OshcAddPerson' }, { 'redirectSectionType': 'CoverSection', 'redirectItemType': 'Undefined', 'webRedirectUrl': 'cover/remove-person', 'isMyBravavelUrl': 'true', 'title': 'Remove person', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'RemovePerson' }, { 'redirectSectionType': 'CoverSection', 'redirectItemType': 'Undefined', 'webRedirectUrl': 'cover/oshc-remove-person', 'isMyBravavelUrl': 'true', 'title': 'Remove person', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'OshcRemovePerson' }, { 'redirectSectionType': 'CoverSection', 'redirectItemType': 'Undefined', 'webRedirectUrl': 'cover/student-confirmation', 'isMyBravavelUrl': 'true', 'title': 'Student confirmation', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'StudentConfirmation' }, { 'redirectSectionType': 'CoverSection', 'redirectItemType': 'Undefined', 'webRedirectUrl': 'cover/oshc-renew-cover', 'isMyBravavelUrl': 'true', 'title': 'Renew cover', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'OshcRenewCover' }, { 'redirectSectionType': 'CoverSection', 'redirectItemType': 'Undefined', 'webRedirectUrl': 'cover/oshc-cancel-cover', 'isMyBravavelUrl': 'true', 'title': 'Cancel cover', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'OshcCancelCover' }, { 'redirectSectionType': 'PaymentSection', 'redirectItemType': 'PaymentItem', 'webRedirectUrl': 'payment/change-payment-details', 'isMyBravavelUrl': 'true', 'title': 'Change payment details', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'AccessPayment' }, { 'redirectSectionType': 'PaymentSection', 'redirectItemType': 'PaymentItem', 'webRedirectUrl': 'payment/once-off-payment', 'isMyBravavelUrl': 'true', 'title': 'Make a payment', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'AccessPayment' }, { 'redirectSectionType': 'PaymentSection', 'redirectItemType': 'PaymentItem', 'webRedirectUrl': 'payment/once-off-payment', 'isMyBravavelUrl': 'true', 'title': 'Make a payment', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'OshcMakePayment' }, { 'redirectSectionType': 'EstimatesSection', 'redirectItemType': 'Undefined', 'webRedirectUrl': 'claims/estimate-history', 'isMyBravavelUrl': 'true', 'title': 'View estimates history', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'EstimateExtrasBenefit' }, { 'redirectSectionType': 'EstimatesSection', 'redirectItemType': 'Undefined', 'webRedirectUrl': 'claims/claim-estimate', 'isMyBravavelUrl': 'true', 'title': 'Get an estimate', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'EstimateExtrasBenefit'}]");

            // Passes the constant, so the three-of-four character rule applies both here and in
            // the redirect entry, which takes the same constant.
            destinationDictionary.Add(
                ConfigurationKeys.PasswordRegex.ToString(),
                PasswordRegex);

            // Read from AppResources each time the method runs. Changing the pattern's rules does
            // not change this text unless the resource is edited as well.
            destinationDictionary.Add(
                ConfigurationKeys.InvalidPasswordText.ToString(),
                AppResources.RegisterInvalidPasswordErrorText);

            // Uses the constant, while the redirect method repeats the same pattern inline.
            destinationDictionary.Add(
                ConfigurationKeys.FreeTextValidationRegex.ToString(),
                FreeTextValidationRegex);

            destinationDictionary.Add(
                ConfigurationKeys.ApiIconServiceUrl.ToString(),
                "");

            // Stores PrimaryUri's text as given. The add-to-wallet entry below resolves a relative
            // path against the same Uri object.
            destinationDictionary.Add(
                ConfigurationKeys.MyBravavelWebBase.ToString(),
                ExternalLinks.PrimaryUri.OriginalString);

            // The relative path has no leading slash, so it resolves from the base's last
            // directory. With a base path of /app/ the result starts /app/phi/account; with /app
            // it starts /phi/account, because the final segment is replaced.
            destinationDictionary.Add(
                ConfigurationKeys.DigitalCardAddToWalletUrl.ToString(),
                new Uri(ExternalLinks.PrimaryUri, "phi/account/digital-membership-card/add-to-wallet").OriginalString);

            destinationDictionary.Add(
                ConfigurationKeys.LearnMoreCardUrl.ToString(),
                "https://www.insurer.example/membership-card/title");

            // SerializeObject turns the ScopeNames value into JSON text so it fits a string-valued
            // dictionary. A reader must deserialize it back into a matching type.
            destinationDictionary.Add(
                ConfigurationKeys.LivePersonCertPinning.ToString(),
                JsonConvert.SerializeObject(ApiSettings.ScopeNames));

            destinationDictionary.Add(
                ConfigurationKeys.ChatPushAppId.ToString(),
                "YOUR_CHAT_PUSH_APP_ID");

            destinationDictionary.Add(
                ConfigurationKeys.ChatEnvironment.ToString(),
                "production");

            destinationDictionary.Add(
                ConfigurationKeys.ChatLocale.ToString(),
                "en-US");

            destinationDictionary.Add(
                ConfigurationKeys.ChatSslPublicKey.ToString(),
                "nwokNR+l2hK08inzJJ5L6iUb5JC167upG0DrNl8gM/yHw2MpKwj2QRsmhs9jmBBzRpFnpT8loKZkD1tWYUE346np8xHYKKZB7HMcIeJUX5sIfIGSEHCF/ycFV3vioEZG6OlNqSl/yuyJ0dkPbl7zK9QonNWJUl312YzgSenQ3WG0kju+0w3lEaJHWRg1V5jcqGPIrRU9DAEd+m4kRIm4RZd7W1FgE2a3Lydg9JmC/dLupMIkJ4lEfVk3v4busTYUorK/eEIevPIMoZdnLi7JBscbxoH4CAQNz/W+EU+3aEXKtJJUl/z4KeaHYkBt4Fqc0GoCFes0pFzkdCo5HB/U1w==");
        }
        
        /// <summary>
        /// Fills the dictionary under the Redirect_ members of ConfigurationKeys, with mostly the
        /// same text as the method above but often written inline rather than taken from the
        /// constants. Its search, BffApiBaseUrl, document streaming and web base entries come from
        /// three Uri locals built here instead of from ExternalLinks. The same Add rules apply: any
        /// key already present throws, and entries added before the throw remain.
        /// </summary>
        public static void PopulateRedirectConfigurationValues(Dictionary<string, string> destinationDictionary)
        {
            // A full inline copy of the exclusions HTML. It is separate from both the constant and
            // the other method's copy, so editing one leaves the others unchanged.
            destinationDictionary.Add(
                ConfigurationKeys.Redirect_ExclusionsDescription.ToString(),
                "<h2>Bravavel doesn't pay benefits for the following items</h2><ul><li>Over the counter or non-prescription pharmacy items</li><li>Compounded medications which are mixed from the individual ingredients to the strength and dosage required for an individual except in exceptional circumstances, with a supporting letter from the treating medical practitioner.</li><li>Body enhancing medication (e.g. anabolic steroids)</li><li>Weight loss medication (e.g. Modifast, Xenical, Metermine, Duromine)</li><li>Experimental drugs (not approved by the Therapeutic Goods Administration (TGA)* for the condition being treated)</li><li>Natural remedies e.g. herbal preparations, regardless of who prescribed them</li><ul><li>Vitamins and mineral supplements (e.g. Eagle Therapeutic Supplements)</li><li>Botox—except for specific circumstances (hyperhidrosis, migranes)</li></ul><li>Items purchased under a government subsidised program</li><ul><li>Methadone programs</li><li>Human Growth Hormones</li><li>Highly Specialised Drug Programs Botox for pediatric and cerebral palsy</li><li>Special Authority Program</li><li>IVF Gift Program</li></ul></ul><p>* Bravavel follows the recommended guidelines set out by the Therapeutic Goods Administration (TGA) in that the pharmaceutical must be approved for use for the condition being treated.</p>");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_CoPaymentDescription.ToString(),
                "<h2>PBS co-payments</h2><h6>Australian residents, short stay visitors cover and corporate overseas visitors cover</h6><p>Bravavel’s extras products require the deduction of the Pharmaceutical Benefits Scheme (PBS) co-payment amount from the cost of a pharmacy item before benefits are payable. This means that if the cost of a prescribed medication is less than the PBS co-payment fee, you will not be able to make a claim because this cost is deemed to be your co-payment. On the 1<sup>st</sup> of January of each year, the Australian Federal Department of Health determines what the PBS co-payment amount will be for that year.<br><br>The table below shows the PBS co-payment amounts for the last 3 years. The Australian Government pays the remaining cost.</p><div class='div-table'><div class='div-table-row'><div class='div-table-head center'>1 January</div><div class='div-table-head'>PBS<br/>Co-payment</div></div><hr class='paddedline'/><coPaymentList/></div><h6>Overseas Visitors</h6><p>Bravavel's extras products provide a benefit where the cost of the item exceeds the current Bravavel co-payment amount of <coPaymentAmount/>.</p>");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_ForgotLoginIdUrl.ToString(),
                "https://www.insurer.example/call-me-back/my-cover");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_LoyaltyCallbackUrl.ToString(),
                "https://www.insurer.example/call-me-back/my-rewards");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_ChatAppId.ToString(),
                "YOUR_CHAT_APP_ID");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_ChatAppKey.ToString(),
                "YOUR_CHAT_APP_KEY");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_ChatApiKey.ToString(),
                "YOUR_CHAT_API_KEY");

            // The redirect feature values keep the same 0 here and 64 further down as the main
            // set, so both sets carry identical bit patterns.
            destinationDictionary.Add(
                ConfigurationKeys.Redirect_FeatureIncludedBitwiseValue.ToString(),
                "0");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_MaxTreatmentItemsCount.ToString(),
                "20");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_UnderAgeTermsAndConditionsUrl.ToString(),
                "https://www.insurer.example/overseas-visitors/terms-under-18");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_CodeOfConductUrl.ToString(),
                "https://www.insurer.example/overseas-visitors/code-of-conduct");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_PrivacyPolicyUrl.ToString(),
                "https://www.insurer.example/overseas-visitors/privacy-policy");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_DirectDebitServiceAgreementUrl.ToString(),
                "https://www.insurer.example/overseas-visitors/direct-debit-service-agreement");

            // 3600 seconds, one hour, matching the main set's refresh tolerance.
            destinationDictionary.Add(
                ConfigurationKeys.Redirect_RefreshTokenSlidingEndLifeToleranceSeconds.ToString(),
                "3600");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_GoogleMapsAPIKey.ToString(),
                "YOUR_GOOGLE_MAPS_API_KEY");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_LivePersonAccountNumber.ToString(),
                "YOUR_LIVEPERSON_ACCOUNT");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_LivePersonApplicationId.ToString(),
                "YOUR_LIVEPERSON_APP_ID");

            // These absolute strings are parsed on every call. An invalid literal would throw
            // UriFormatException here, after the entries above are already in the dictionary.
            Uri redirect_baseUrl = new Uri("https://insurer.example/");
            // Ends with '/', so relative paths combined with it are appended after the host
            // instead of replacing a segment.
            Uri redirect_mybupaBaseUrl = new Uri("https://my.insurer.example/");
            // Has no path. It is stored only through OriginalString, which returns the text
            // exactly as written, without the trailing '/' that AbsoluteUri would add.
            Uri redirect_azureUrl = new Uri("https://azure-search.insurer.example");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_PharmacySearchUrl.ToString(),
                "https://pbscap.pbs.gov.au/security/login.xhtml");

            // Resolves azure/autocomplete against the local base that ends in '/', so the
            // resulting path is /azure/autocomplete on that host.
            destinationDictionary.Add(
                ConfigurationKeys.Redirect_AzureSearchUrl.ToString(),
                new Uri(redirect_mybupaBaseUrl, "azure/autocomplete").OriginalString);

            // Ordinary spaces after the colons, the same as the main method's inline copy.
            destinationDictionary.Add(
                ConfigurationKeys.Redirect_ClaimItemMessages.ToString(),
                "[{\"ClaimItem\": [\"825\"], \"Message\": \"Benefits are not payable for online aligners e.g. services provided by WonderSmile and Smile Direct Club.\"}]");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_OrthodonticItems.ToString(),
                "[825, 831, 881, 882 ]");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_OshcCardQuestionsAndAnswers.ToString(),
                OshcCardQuestionsAndAnswers);

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_FeatureToggleBitwiseValue.ToString(),
                "64");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_PersonalInformationFormUrl.ToString(),
                "https://www.insurer.example/overseas-health-cover-forms");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_OshcMedicalCertificateUrl.ToString(),
                "https://www.insurer.example/payment/overseas-visitors/forms");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_OshcMedicalCertificateName.ToString(),
                "BUP523302");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_TermsAndConditionsUrl.ToString(),
                "https://www.insurer.example/overseas-visitors/terms");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_BravavelDefaultOverseasPhoneNumber.ToString(),
                "+61355500004");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_WhatsappPhoneNumber.ToString(),
                "+61491570006");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_OSHCAdviceLineNumber.ToString(),
                "+61255500007");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_GoogleCorporatePhoneNumber.ToString(),
                "+61255500008");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_RequestCallbackUrl.ToString(),
                "https://www.insurer.example/call-me-back/overseas-visitors");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_BravavelOshcPhoneNumber.ToString(),
                "+611300555001");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_BravavelOshcOverseasPhoneNumber.ToString(),
                "+61355500002");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_BravavelDefaultPhoneNumber.ToString(),
                "+611300555003");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_PersonalInformationFormFileName.ToString(),
                "BUP521319");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_OshcClaimFormFileName.ToString(),
                "BUP521319");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_GoogleMapsStyleJson.ToString(),
                "https://storage.googleapis.com/app-uploads-prd/application-data/Mobile/Pharmacy/mobile-maps-style.json");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_MedicalSpecialtyCode.ToString(),
                "90012");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_StsScopesMobileApi.ToString(),
                "openid,offline_access,mobileapi.readonly,mobileapi.push");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_StsScopesWebSso.ToString(),
                "openid,bravavel.scope.web_sso.generate_single_use_token,bravavel.scope.web_sso.api.access,websso.readonly");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_StsScopesSso.ToString(),
                "openid,offline_access,mobileapi.readonly,mobileapi.push");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_GoogleCorporateEmail.ToString(),
                "healthcover@insurer.example");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_ForgotPasswordUrl.ToString(),
                "https://www.insurer.example/call-me-back/my-cover");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_BravavelPublicWebsite.ToString(),
                "https://www.insurer.example/personal");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_BravavelMFPWebPageUrl.ToString(),
                "https://www.insurer.example/payment/overseas-visitors-corporate/how-this-works");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_BravavelMFUWebPageUrl.ToString(),
                "https://www.insurer.example/payment/overseas-visitors-corporate/visits-and-tests");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_BlueKeyAuthority.ToString(),
                AccountMessages.DefaultRedirect);

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_BlueKeyClientId.ToString(),
                "YOUR_BLUEKEY_CLIENT_ID");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_FederatedDomains.ToString(),
                "insurer.example,insurer-global.example,partner-a.example,partner-b.example,partner-c.example");

            // Combining with "api" gives the path /api with no trailing slash. Any later Uri
            // resolved against this value as a base would replace the api segment rather than
            // follow it.
            destinationDictionary.Add(
                ConfigurationKeys.Redirect_BffApiBaseUrl.ToString(),
                new Uri(redirect_mybupaBaseUrl, "api").OriginalString);

            // Read back from the Uri local, so the text matches the literal it was built from
            // exactly.
            destinationDictionary.Add(
                ConfigurationKeys.Redirect_DocumentStreamingUrl.ToString(),
                redirect_azureUrl.OriginalString);

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_HealthShareUrl.ToString(),
                "https://healthshare.insurer.example/csp/samples/%25CSP.Broker.cls?WSDL=1");

            // Stores the local base's text with its trailing '/' kept, because OriginalString does
            // not trim it.
            destinationDictionary.Add(
                ConfigurationKeys.Redirect_MyBravavelWebBase.ToString(),
                redirect_baseUrl.OriginalString);

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_StsClientIdMobile.ToString(),
                "YOUR_STS_CLIENT_ID");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_StsClientSecretMobile.ToString(),
                "YOUR_STS_CLIENT_SECRET");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_StsClientIdWebSso.ToString(),
                "YOUR_WEB_SSO_CLIENT_ID");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_StsClientSecretWebSso.ToString(),
                "YOUR_WEB_SSO_CLIENT_SECRET");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_MemberFirstInfoUrl.ToString(),
                "https://www.insurer.example/payment/overseas-visitors-corporate/get-glasses-contacts");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_MemberFirstNonOpticalInfoUrl.ToString(),
                "https://www.insurer.example/payment/overseas-visitors-corporate/teeth-hearing-eyes-tests");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_OpticalPartnershipUrl.ToString(),
                "https://www.insurer.example/glasses-contact-lenses-and-hearing-discounts");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_OshcClaimFormUrl.ToString(),
                "https://www.insurer.example/overseas-health-cover-forms");

            // Same byte limit as the main set: 8 × 1024 × 1024 bytes.
            destinationDictionary.Add(
                ConfigurationKeys.Redirect_MaxFileSize.ToString(),
                "8388608");// 8MB

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_MyBravavelWebRedirectUrlsDataKey.ToString(),
                "[{'redirectSectionType': 'OffersSection', 'redirectItemType': 'Undefined', 'webRedirectUrl': '/offers', 'isMyBravavelUrl': 'true', 'title': 'Rewards and discounts', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'None' }, { 'redirectSectionType': 'AccountSection', 'redirectItemType': 'Undefined', 'webRedirectUrl': 'account/contact-details/communication-preferences', 'isMyBravavelUrl': 'true', 'title': 'Update communication preferences', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'UpdateContactDetails' }, { 'redirectSectionType': 'AccountSection', 'redirectItemType': 'Undefined', 'webRedirectUrl': 'account/change-login-id', 'isMyBravavelUrl': 'true', 'title': 'Change Login Id', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'None' }, { 'redirectSectionType': 'AccountSection', 'redirectItemType': 'Undefined', 'webRedirectUrl': 'account/change-password', 'isMyBravavelUrl': 'true', 'title': 'Change password', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'None' }, {'redirectSectionType': 'CoverSection','redirectItemType': 'Undefined','webRedirectUrl': 'cover#people_covered','isMyBravavelUrl': 'true','title': 'Manage authority and consent','displayOnManageCoverPage': 'true','isMyBravavelWebSSO': 'true','accessPermission': 'None'}, { 'redirectSectionType': 'CoverSection', 'redirectItemType': 'Undefined', 'webRedirectUrl': 'cover/order-member-card', 'isMyBravavelUrl': 'true', 'title': 'Order membership card', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'OrderMembershipCard' }, { 'redirectSectionType': 'CoverSection', 'redirectItemType': 'Undefined', 'webRedirectUrl': 'cover/change-cover', 'isMyBravavelUrl': 'true', 'title': 'Change cover', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'ChangeCover' }, { 'redirectSectionType': 'CoverSection', 'redirectItemType': 'Undefined', 'webRedirectUrl': 'cover/register-rebate', 'isMyBravavelUrl': 'true', 'title': 'Register for rebate', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'RegisterRebate' }, { 'redirectSectionType': 'CoverSection', 'redirectItemType': 'Undefined', 'webRedirectUrl': 'cover/change-my-rebate', 'isMyBravavelUrl': 'true', 'title': 'Change my rebate', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'ChangeRebateTier' }, { 'redirectSectionType': 'CoverSection', 'redirectItemType': 'Undefined', 'webRedirectUrl': 'cover/add-person', 'isMyBravavelUrl': 'true', 'title': 'Add person', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'AddPerson' }, { 'redirectSectionType': 'CoverSection', 'redirectItemType': 'Undefined', 'webRedirectUrl': 'cover/oshc-add-person', 'isMyBravavelUrl': 'true', 'title': 'Add person', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'OshcAddPerson' }, { 'redirectSectionType': 'CoverSection', 'redirectItemType': 'Undefined', 'webRedirectUrl': 'cover/remove-person', 'isMyBravavelUrl': 'true', 'title': 'Remove person', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'RemovePerson' }, { 'redirectSectionType': 'CoverSection', 'redirectItemType': 'Undefined', 'webRedirectUrl': 'cover/oshc-remove-person', 'isMyBravavelUrl': 'true', 'title': 'Remove person', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'OshcRemovePerson' }, { 'redirectSectionType': 'CoverSection', 'redirectItemType': 'Undefined', 'webRedirectUrl': 'cover/student-confirmation', 'isMyBravavelUrl': 'true', 'title': 'Student confirmation', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'StudentConfirmation' }, { 'redirectSectionType': 'CoverSection', 'redirectItemType': 'Undefined', 'webRedirectUrl': 'cover/oshc-renew-cover', 'isMyBravavelUrl': 'true', 'title': 'Renew cover', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'OshcRenewCover' }, { 'redirectSectionType': 'CoverSection', 'redirectItemType': 'Undefined', 'webRedirectUrl': 'cover/oshc-cancel-cover', 'isMyBravavelUrl': 'true', 'title': 'Cancel cover', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'OshcCancelCover' }, { 'redirectSectionType': 'PaymentSection', 'redirectItemType': 'PaymentItem', 'webRedirectUrl': 'payment/change-payment-details', 'isMyBravavelUrl': 'true', 'title': 'Change payment details', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'AccessPayment' }, { 'redirectSectionType': 'PaymentSection', 'redirectItemType': 'PaymentItem', 'webRedirectUrl': 'payment/once-off-payment', 'isMyBravavelUrl': 'true', 'title': 'Make a payment', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'AccessPayment' }, { 'redirectSectionType': 'PaymentSection', 'redirectItemType': 'PaymentItem', 'webRedirectUrl': 'payment/once-off-payment', 'isMyBravavelUrl': 'true', 'title': 'Make a payment', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'OshcMakePayment' }, { 'redirectSectionType': 'EstimatesSection', 'redirectItemType': 'Undefined', 'webRedirectUrl': 'claims/estimate-history', 'isMyBravavelUrl': 'true', 'title': 'View estimates history', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'EstimateExtrasBenefit' }, { 'redirectSectionType': 'EstimatesSection', 'redirectItemType': 'Undefined', 'webRedirectUrl': 'claims/claim-estimate', 'isMyBravavelUrl': 'true', 'title': 'Get an estimate', 'displayOnManageCoverPage': 'true', 'isMyBravavelWebSSO': 'true', 'accessPermission': 'EstimateExtrasBenefit'}]");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_PasswordRegex.ToString(),
                PasswordRegex);

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_InvalidPasswordText.ToString(),
                AppResources.RegisterInvalidPasswordErrorText);

            // Written inline with the same text as the banner constants that the main method
            // passes.
            destinationDictionary.Add(
                ConfigurationKeys.Redirect_ExtrasBannerMessages.ToString(),
                "[{\"Ancillary\": \"120\"}, {\"Ancillary\": \"121\"}]");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_FlextrasBannerMessages.ToString(),
                "[{\"Hospital\": \"34\"}, {\"Hospital\": \"1000021\"}, {\"Hospital\": \"Pim-132\"}]");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_Orange5060Ids.ToString(),
                "2, 4, 35, 36, 39, 40, 44, 50, 58, 59, 61, 62, 65, 79, 84, 1000107");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_UltimateHealthCover.ToString(),
                "50, 51, 53, 55");

            // Still built on ExternalLinks.PrimaryUri rather than redirect_baseUrl. This entry
            // therefore follows ExternalLinks, while the web base entry above follows the local
            // literal.
            destinationDictionary.Add(
                ConfigurationKeys.Redirect_DigitalCardAddToWalletUrl.ToString(),
                new Uri(ExternalLinks.PrimaryUri, "phi/account/digital-membership-card/add-to-wallet").OriginalString);

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_LearnMoreCardUrl.ToString(),
                "https://www.insurer.example/membership-card/title");

            // Serialized afresh on each call, as in the main method, so it reflects ScopeNames at
            // call time.
            destinationDictionary.Add(
                ConfigurationKeys.Redirect_LivePersonCertPinning.ToString(),
                JsonConvert.SerializeObject(ApiSettings.ScopeNames));

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_MaxUserSessionIdleTimeSeconds.ToString(),
                "3300");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_UserSessionIdleToleranceSeconds.ToString(),
                "300");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_AccessTokenEndLifeToleranceSeconds.ToString(),
                "60");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_IdTokenEndLifeTimeSeconds.ToString(),
                "300");

            // The same no-angle-bracket pattern as the FreeTextValidationRegex constant, written
            // inline.
            destinationDictionary.Add(
                ConfigurationKeys.Redirect_FreeTextValidationRegex.ToString(),
                "^[^<>]*$");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_ApiIconServiceUrl.ToString(),
                "");

            // Reuses the static field, so it carries the text captured at type initialization,
            // just as the OSHC entry above does.
            destinationDictionary.Add(
                ConfigurationKeys.Redirect_DigitalCardQuestionsAndAnswers.ToString(),
                DigitalCardQuestionsAndAnswers);

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_DigitalCardHelp.ToString(),
                DigitalCardHelpUrl);

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_PollyHttpRequestExtraAttempts.ToString(),
                "3");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_PollyHttpRequestAttemptDelaySeconds.ToString(),
                "1");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_AppLockTimeout.ToString(),
                "60");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_HighValueCustomerCoverAge.ToString(),
                "75");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_HealthAdviceIntl.ToString(),
                "+61255500009");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_HealthAdviceAus.ToString(),
                "+611300555010");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_AndroidAppStoreUrl.ToString(),
                "https://play.google.com/store/apps/details?id=com.example.healthapp");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_IOSAppStoreUrl.ToString(),
                "https://apps.apple.com/us/app/healthapp/id0000000000");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_ChatEnvironment.ToString(),
                "production");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_ChatLocale.ToString(),
                "en-US");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_ChatPushAppId.ToString(),
                "YOUR_CHAT_PUSH_APP_ID");

            destinationDictionary.Add(
                ConfigurationKeys.Redirect_ChatSslPublicKey.ToString(),
                "nwokNR+l2hK08inzJJ5L6iUb5JC167upG0DrNl8gM/yHw2MpKwj2QRsmhs9jmBBzRpFnpT8loKZkD1tWYUE346np8xHYKKZB7HMcIeJUX5sIfIGSEHCF/ycFV3vioEZG6OlNqSl/yuyJ0dkPbl7zK9QonNWJUl312YzgSenQ3WG0kju+0w3lEaJHWRg1V5jcqGPIrRU9DAEd+m4kRIm4RZd7W1FgE2a3Lydg9JmC/dLupMIkJ4lEfVk3v4busTYUorK/eEIevPIMoZdnLi7JBscbxoH4CAQNz/W+EU+3aEXKtJJUl/z4KeaHYkBt4Fqc0GoCFes0pFzkdCo5HB/U1w==");
        }
    }
}
