namespace Bravavel.Mobile.MyBravavel.Core.Resources {
    internal sealed partial class AppResources {

        /// <summary>
        /// Gets the personal information title.
        /// </summary>
        /// <value>
        /// The personal information title.
        /// </value>
        internal static string SettingsPersonalInformationTitle
        {
            get
            {
                return ResourceManager.GetString("SettingsPersonalInformationTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the change sign in details.
        /// </summary>
        /// <value>
        /// The change sign in details.
        /// </value>
        internal static string SettingsChangeSignInDetailsMenuItem
        {
            get
            {
                return ResourceManager.GetString("SettingsChangeSignInDetailsMenuItem", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the sign-in details.
        /// </summary>
        /// <value>
        /// The sign-in details.
        /// </value>
        internal static string SettingsSignInDetailsTitle
        {
            get
            {
                return ResourceManager.GetString("SettingsSignInDetailsTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the change biometrics.
        /// </summary>
        /// <value>
        /// The change biometrics.
        /// </value>
        internal static string SettingsChangeBiometricMenuItem
        {
            get
            {
                return ResourceManager.GetString("SettingsChangeBiometricMenuItem", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the membership card title.
        /// </summary>
        /// <value>
        /// The membership card title.
        /// </value>
        internal static string SettingsMembershipCardMenuItem
        {
            get
            {
                return ResourceManager.GetString("SettingsMembershipCardMenuItem", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the sign in and security title.
        /// </summary>
        /// <value>
        /// The sign in and security title.
        /// </value>
        internal static string SettingsSignInAndSecurityTitle
        {
            get
            {
                return ResourceManager.GetString("SettingsSignInAndSecurityTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the sign in and security top banner text.
        /// </summary>
        /// <value>
        /// The sign in and security top banner text.
        /// </value>
        internal static string SettingsSignInAndSecurityTopBannerText
        {
            get
            {
                return ResourceManager.GetString("SettingsSignInAndSecurityTopBannerText", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the sign in and security bottom banner text.
        /// </summary>
        /// <value>
        /// The sign in and security bottom banner text.
        /// </value>
        internal static string SettingsSignInAndSecurityBottomBannerText
        {
            get
            {
                return ResourceManager.GetString("SettingsSignInAndSecurityBottomBannerText", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the change contact button text.
        /// </summary>
        /// <value>
        /// The change contact button text.
        /// </value>
        internal static string SettingsSignInAndSecurityChangeContactButton
        {
            get
            {
                return ResourceManager.GetString("SettingsSignInAndSecurityChangeContactButton", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the change pass.
        /// </summary>
        /// <value>
        /// The change pass.
        /// </value>
        internal static string SettingsSignInAndSecurityChangePassButton
        {
            get
            {
                return ResourceManager.GetString("SettingsSignInAndSecurityChangePassButton", resourceCulture);
            }
        }

        /// <summary>
        /// change email.
        /// </summary>
        /// <value>
        /// The change email.
        /// </value>
        internal static string SettingsSignInAndSecurityChangeEmailButton
        {
            get
            {
                return ResourceManager.GetString("SettingsSignInAndSecurityChangeEmailButton", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the sign in details mismatch title.
        /// </summary>
        /// <value>
        /// The sign in details mismatch title.
        /// </value>
        internal static string SettingsSigninDetailsMismatchTitle
        {
            get
            {
                return ResourceManager.GetString("SettingsSigninDetailsMismatchTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the sign in details mismatch message.
        /// </summary>
        /// <value>
        /// The sign in details mismatch message.
        /// </value>
        internal static string SettingsSigninDetailsMismatchMessage
        {
            get
            {
                return ResourceManager.GetString("SettingsSigninDetailsMismatchMessage", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the sign in and security change mobile button.
        /// </summary>
        /// <value>
        /// The sign in and security change mobile button.
        /// </value>
        internal static string SettingsSignInAndSecurityChangeMobileButton
        {
            get
            {
                return ResourceManager.GetString("SettingsSignInAndSecurityChangeMobileButton", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the force logout header.
        /// </summary>
        /// <value>
        /// The force logout header.
        /// </value>
        internal static string ForceLogoutHeader
        {
            get
            {
                return ResourceManager.GetString("ForceLogoutHeader", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the force logout body.
        /// </summary>
        /// <value>
        /// The force logout body.
        /// </value>
        internal static string ForceLogoutBody
        {
            get
            {
                return ResourceManager.GetString("ForceLogoutBody", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the learn more button.
        /// </summary>
        /// <value>
        /// The learn more button.
        /// </value>
        internal static string LearnMoreButton
        {
            get
            {
                return ResourceManager.GetString("LearnMoreButton", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the referring provider ceased message.
        /// </summary>
        /// <value>
        /// The referring provider ceased message.
        /// </value>
        internal static string ReferringProviderCeasedMessage
        {
            get
            {
                return ResourceManager.GetString("ReferringProviderCeasedMessage", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the main menu uplift morning greeting.
        /// </summary>
        internal static string MainMenuUpliftMorningGreeting
        {
            get
            {
                return ResourceManager.GetString("MainMenuUpliftMorningGreeting", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the main menu uplift afternoon greeting.
        /// </summary>
        internal static string MainMenuUpliftAfternoonGreeting
        {
            get
            {
                return ResourceManager.GetString("MainMenuUpliftAfternoonGreeting", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the main menu uplift evening greeting.
        /// </summary>
        internal static string MainMenuUpliftEveningGreeting
        {
            get
            {
                return ResourceManager.GetString("MainMenuUpliftEveningGreeting", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the welcome text.
        /// </summary>
        internal static string WelcomeText
        {
            get
            {
                return ResourceManager.GetString("WelcomeText", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the onboarding heading1.
        /// </summary>
        internal static string OnboardingHeading1
        {
            get
            {
                return ResourceManager.GetString("OnboardingHeading1", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the onboarding tile1 heading.
        /// </summary>
        internal static string OnboardingTile1Heading
        {
            get
            {
                return ResourceManager.GetString("OnboardingTile1Heading", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the onboarding tile1 sub heading.
        /// </summary>
        internal static string OnboardingTile1SubHeading
        {
            get
            {
                return ResourceManager.GetString("OnboardingTile1SubHeading", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the onboarding tile2 heading.
        /// </summary>
        internal static string OnboardingTile2Heading
        {
            get
            {
                return ResourceManager.GetString("OnboardingTile2Heading", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the onboarding tile2 sub heading.
        /// </summary>
        internal static string OnboardingTile2SubHeading
        {
            get
            {
                return ResourceManager.GetString("OnboardingTile2SubHeading", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the onboarding tile3 heading.
        /// </summary>
        internal static string OnboardingTile3Heading
        {
            get
            {
                return ResourceManager.GetString("OnboardingTile3Heading", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the onboarding tile3 sub heading.
        /// </summary>
        internal static string OnboardingTile3SubHeading
        {
            get
            {
                return ResourceManager.GetString("OnboardingTile3SubHeading", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the onboarding heading2.
        /// </summary>
        internal static string OnboardingHeading2
        {
            get
            {
                return ResourceManager.GetString("OnboardingHeading2", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the onboarding sub heading2.
        /// </summary>
        internal static string OnboardingSubHeading2
        {
            get
            {
                return ResourceManager.GetString("OnboardingSubHeading2", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the onboarding heading3.
        /// </summary>
        internal static string OnboardingHeading3
        {
            get
            {
                return ResourceManager.GetString("OnboardingHeading3", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the onboarding sub heading3.
        /// </summary>
        internal static string OnboardingSubHeading3
        {
            get
            {
                return ResourceManager.GetString("OnboardingSubHeading3", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the onboarding heading4.
        /// </summary>
        internal static string OnboardingHeading4
        {
            get
            {
                return ResourceManager.GetString("OnboardingHeading4", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the onboarding sub heading4.
        /// </summary>
        internal static string OnboardingSubHeading4
        {
            get
            {
                return ResourceManager.GetString("OnboardingSubHeading4", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the onboarding heading5.
        /// </summary>
        internal static string OnboardingHeading5
        {
            get
            {
                return ResourceManager.GetString("OnboardingHeading5", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the onboarding sub heading5.
        /// </summary>
        internal static string OnboardingSubHeading5
        {
            get
            {
                return ResourceManager.GetString("OnboardingSubHeading5", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the set digital card button.
        /// </summary>
        internal static string SetDigitalIdentityButton
        {
            get
            {
                return ResourceManager.GetString("SetDigitalIdentityButton", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the has digital card button.
        /// </summary>
        internal static string HasDigitalIdentityButton
        {
            get
            {
                return ResourceManager.GetString("HasDigitalIdentityButton", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the set digital card heading.
        /// </summary>
        internal static string SetDigitalIdentityHeading
        {
            get
            {
                return ResourceManager.GetString("SetDigitalIdentityHeading", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the set digital card needed information1.
        /// </summary>
        internal static string SetDigitalIdentityNeededInfo1
        {
            get
            {
                return ResourceManager.GetString("SetDigitalIdentityNeededInfo1", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the set digital card needed information2.
        /// </summary>
        internal static string SetDigitalIdentityNeededInfo2
        {
            get
            {
                return ResourceManager.GetString("SetDigitalIdentityNeededInfo2", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the set digital identity required information3.
        /// </summary>
        internal static string SetDigitalIdentityNeededInfo3
        {
            get
            {
                return ResourceManager.GetString("SetDigitalIdentityNeededInfo3", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the digital identity update success banner title.
        /// </summary>
        internal static string SignInDetailsUpdatedBannerTitle
        {
            get
            {
                return ResourceManager.GetString("SignInDetailsUpdatedBannerTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the digital identity update success banner message.
        /// </summary>
        internal static string SignInDetailsUpdatedBannerMessage
        {
            get
            {
                return ResourceManager.GetString("SignInDetailsUpdatedBannerMessage", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the Account deleted dialog title text.
        /// </summary>
        internal static string AccountDeletedTitle
        {
            get
            {
                return ResourceManager.GetString("AccountDeletedTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the Account deleted dialog message.
        /// </summary>
        internal static string AccountDeletedMessage
        {
            get
            {
                return ResourceManager.GetString("AccountDeletedMessage", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the sign in to continue title.
        /// </summary>
        internal static string SignInToContinueTitle
        {
            get
            {
                return ResourceManager.GetString("SignInToContinueTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the sign in to continue message.
        /// </summary>
        internal static string SignInToContinueMessage
        {
            get
            {
                return ResourceManager.GetString("SignInToContinueMessage", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the sign in alert popup title.
        /// </summary>
        internal static string SignInPopupModelTitle
        {
            get
            {
                return ResourceManager.GetString("SignInPopupModelTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the sign in alert popup message.
        /// </summary>
        internal static string SignInPopupModelMessage
        {
            get
            {
                return ResourceManager.GetString("SignInPopupModelMessage", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the access verification success text.
        /// </summary>
        internal static string AccessVerificationSuccessText
        {
            get
            {
                return ResourceManager.GetString("AccessVerificationSuccessText", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the access verification success wait text.
        /// </summary>
        internal static string AccessVerificationSuccessWaitText
        {
            get
            {
                return ResourceManager.GetString("AccessVerificationSuccessWaitText", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the access verification early exit title.
        /// </summary>
        internal static string AccessVerificationEarlyExitTitle
        {
            get
            {
                return ResourceManager.GetString("AccessVerificationEarlyExitTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the access verification early exit description.
        /// </summary>
        internal static string AccessVerificationEarlyExitDescription
        {
            get
            {
                return ResourceManager.GetString("AccessVerificationEarlyExitDescription", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the access verification early exit finish button text.
        /// </summary>
        internal static string AccessVerificationEarlyExitFinishBtnText
        {
            get
            {
                return ResourceManager.GetString("AccessVerificationEarlyExitFinishBtnText", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the blue key sign out message.
        /// </summary>
        internal static string BlueKeySignOutMessage
        {
            get
            {
                return ResourceManager.GetString("BlueKeySignOutMessage", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the blue key access verification title.
        /// </summary>
        internal static string BlueKeyAccessVerificationTitle
        {
            get
            {
                return ResourceManager.GetString("BlueKeyAccessVerificationTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the blue key unauthorised title.
        /// </summary>
        internal static string BlueKeyUnauthorisedTitle
        {
            get
            {
                return ResourceManager.GetString("BlueKeyUnauthorisedTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the blue key unauthorised message.
        /// </summary>
        internal static string BlueKeyUnauthorisedMessage
        {
            get
            {
                return ResourceManager.GetString("BlueKeyUnauthorisedMessage", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the blue key unauthorised view policies button text.
        /// </summary>
        internal static string BlueKeyUnauthorisedViewPoliciesBtnText
        {
            get
            {
                return ResourceManager.GetString("BlueKeyUnauthorisedViewPoliciesBtnText", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the update your contact details reminder label.
        /// </summary>
        internal static string UpdatingContactDetailsReminderLabel
        {
            get
            {
                return ResourceManager.GetString("UpdatingContactDetailsReminderLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the contact details update change sign in email label.
        /// </summary>
        internal static string ChangeSignInEmailLabel
        {
            get
            {
                return ResourceManager.GetString("ChangeSignInEmailLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the contact details update change sign in mobile label.
        /// </summary>
        internal static string ChangeSignInMobileLabel
        {
            get
            {
                return ResourceManager.GetString("ChangeSignInMobileLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the contact details update sign in email label.
        /// </summary>
        internal static string UpdateSignInEmailLabel
        {
            get
            {
                return ResourceManager.GetString("UpdateSignInEmailLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the contact details update sign in mobile label.
        /// </summary>
        internal static string UpdateSignInMobileLabel
        {
            get
            {
                return ResourceManager.GetString("UpdateSignInMobileLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the email updated label.
        /// </summary>
        internal static string EmailUpdatedLabel
        {
            get
            {
                return ResourceManager.GetString("EmailUpdatedLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the mobile updated label.
        /// </summary>
        internal static string MobileUpdatedLabel
        {
            get
            {
                return ResourceManager.GetString("MobileUpdatedLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the email not updated banner label.
        /// </summary>
        internal static string EmailNotUpdatedBannerLabel
        {
            get
            {
                return ResourceManager.GetString("EmailNotUpdatedBannerLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the mobile not updated banner label.
        /// </summary>
        internal static string MobileNotUpdatedBannerLabel
        {
            get
            {
                return ResourceManager.GetString("MobileNotUpdatedBannerLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the under age screen title.
        /// </summary>
        internal static string BlueKeyUnderAgeScreenTitle
        {
            get
            {
                return ResourceManager.GetString("BlueKeyUnderAgeScreenTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the blue key under age title.
        /// </summary>
        internal static string BlueKeyUnderAgeTitle
        {
            get
            {
                return ResourceManager.GetString("BlueKeyUnderAgeTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the blue key under age message.
        /// </summary>
        internal static string BlueKeyUnderAgeMessage
        {
            get
            {
                return ResourceManager.GetString("BlueKeyUnderAgeMessage", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the blue key under age tandc message.
        /// </summary>
        internal static string BlueKeyUnderAgeTandCMessage
        {
            get
            {
                return ResourceManager.GetString("BlueKeyUnderAgeTandCMessage", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the blue key under age view policies button text.
        /// </summary>
        internal static string BlueKeyUnderAgeViewPoliciesBtnText
        {
            get
            {
                return ResourceManager.GetString("BlueKeyUnderAgeViewPoliciesBtnText", resourceCulture);
            }
        }

        /// <summary>
        /// Gets a localized string for membership access verification.
        /// </summary>
        internal static string BlueKeyAccessVerificationLoading
        {
            get
            {
                return ResourceManager.GetString("BlueKeyAccessVerificationLoading", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the title for membership cards.
        /// </summary>
        internal static string MembershipCardsTitle
        {
            get
            {
                return ResourceManager.GetString("MembershipCardsTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the And text.
        /// </summary>
        internal static string AndText
        {
            get
            {
                return ResourceManager.GetString("AndText", resourceCulture);
            }
        }

        /// <summary>
        /// Digitals card help title.
        /// </summary>
        internal static string DigitalCardHelpTitle
        {
            get
            {
                return ResourceManager.GetString("DigitalCardHelpTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Digitals card dialog title.
        /// </summary>
        internal static string MultipleDigitalCardsDialogTitle
        {
            get
            {
                return ResourceManager.GetString("MultipleDigitalCardsDialogTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the dialog body.
        /// </summary>
        internal static string MultipleDigitalCardsDialogBody
        {
            get
            {
                return ResourceManager.GetString("MultipleDigitalCardsDialogBody", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the dialog button text.
        /// </summary>
        internal static string MultipleDigitalCardsDialogButton
        {
            get
            {
                return ResourceManager.GetString("MultipleDigitalCardsDialogButton", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the switch card accessibility hint.
        /// </summary>
        internal static string SwitchCardAccessibilityHint
        {
            get
            {
                return ResourceManager.GetString("SwitchCardAccessibilityHint", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the policy changed accessibility hint.
        /// </summary>
        internal static string PolicyChangedAccessibilityHint
        {
            get
            {
                return ResourceManager.GetString("PolicyChangedAccessibilityHint", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the domestic gp menu item title for domestic.
        /// </summary>
        internal static string DomesticGpMenuItemTitleForDomestic
        {
            get
            {
                return ResourceManager.GetString("DomesticGpMenuItemTitleForDomestic", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the domestic gp menu item sub title.
        /// </summary>
        internal static string DomesticGpMenuItemSubTitle
        {
            get
            {
                return ResourceManager.GetString("DomesticGpMenuItemSubTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the domestic gp promo title.
        /// </summary>
        internal static string DomesticGpPromoTitle
        {
            get
            {
                return ResourceManager.GetString("DomesticGpPromoTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the domestic gp promo header.
        /// </summary>
        internal static string DomesticGpPromoHeader
        {
            get
            {
                return ResourceManager.GetString("DomesticGpPromoHeader", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the domestic gp promo title for domestic.
        /// </summary>
        internal static string DomesticGpPromoBodyForDomestic
        {
            get
            {
                return ResourceManager.GetString("DomesticGpPromoBodyForDomestic", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the domestic gp opt out android.
        /// </summary>
        internal static string DomesticGpPromoOptOutAndroid
        {
            get
            {
                return ResourceManager.GetString("DomesticGpPromoOptOutAndroid", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the domestic gp opt out iOS.
        /// </summary>
        internal static string DomesticGpPromoOptOutiOS
        {
            get
            {
                return ResourceManager.GetString("DomesticGpPromoOptOutiOS", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the domestic gp opt out ok button title.
        /// </summary>
        internal static string DomesticGpPromoOkButton
        {
            get
            {
                return ResourceManager.GetString("DomesticGpPromoOkButton", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the domestic gp learn more button title.
        /// </summary>
        internal static string DomesticGpPromoLearnMoreButton
        {
            get
            {
                return ResourceManager.GetString("DomesticGpPromoLearnMoreButton", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the domestic gp menu item title for overseas.
        /// </summary>
        internal static string DomesticGpMenuItemTitleForOverseas
        {
            get
            {
                return ResourceManager.GetString("DomesticGpMenuItemTitleForOverseas", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the domestic gp promo title for overseas.
        /// </summary>
        internal static string DomesticGpPromoBodyForOverseas
        {
            get
            {
                return ResourceManager.GetString("DomesticGpPromoBodyForOverseas", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the main menu uplift cover label.
        /// </summary>
        internal static string MainMenuUpliftCoverLabel
        {
            get
            {
                return ResourceManager.GetString("MainMenuUpliftCoverLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the main menu uplift manage cover label.
        /// </summary>
        internal static string MainMenuUpliftManageCoverLabel
        {
            get
            {
                return ResourceManager.GetString("MainMenuUpliftManageCoverLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the main menu extras primary label.
        /// </summary>
        internal static string MainMenuExtrasPrimaryLabel
        {
            get
            {
                return ResourceManager.GetString("MainMenuExtrasPrimaryLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the main menu alert message title label.
        /// </summary>
        internal static string MainMenuAlertMessageTitleLabel
        {
            get
            {
                return ResourceManager.GetString("MainMenuAlertMessageTitleLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the main menu uplift sign out title.
        /// </summary>
        internal static string MainMenuUpliftSignoutTitle
        {
            get
            {
                return ResourceManager.GetString("MainMenuUpliftSignoutTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the main menu uplift sign out message.
        /// </summary>
        internal static string MainMenuUpliftSignoutMessage
        {
            get
            {
                return ResourceManager.GetString("MainMenuUpliftSignoutMessage", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the main menu uplift membership label.
        /// </summary>
        internal static string MainMenuUpliftMembershipLabel
        {
            get
            {
                return ResourceManager.GetString("MainMenuUpliftMembershipLabel", resourceCulture);
            }
        }


        /// <summary>
        /// Gets the domestic gp home screen description.
        /// </summary>
        internal static string DomesticGpHomeScreenDescription
        {
            get
            {
                return ResourceManager.GetString("DomesticGpHomeScreenDescription", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the members first platinum detail screen title.
        /// </summary>
        internal static string MembersFirstPlatinumDetailScreenUplift
        {
            get
            {
                return ResourceManager.GetString("MembersFirstPlatinumDetailScreenUplift", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the members first ultimate providers filter.
        /// </summary>
        internal static string MembersFirstUltimateProvidersFilter
        {
            get
            {
                return ResourceManager.GetString("MembersFirstUltimateProvidersFilter", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the members first ultimate info detail screen text.
        /// </summary>
        internal static string MembersFirstUltimateInfoDetailScreen
        {
            get
            {
                return ResourceManager.GetString("MembersFirstUltimateInfoDetailScreen", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the members first ultimate info detail screen link text.
        /// </summary>
        internal static string MembersFirstUltimateInfoDetailScreenLink
        {
            get
            {
                return ResourceManager.GetString("MembersFirstUltimateInfoDetailScreenLink", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the e-pharmacy menu item title.
        /// </summary>
        internal static string EPharmaC2UMenuItemTitle
        {
            get
            {
                return ResourceManager.GetString("EPharmaC2UMenuItemTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the e-pharmacy menu item sub title.
        /// </summary>
        internal static string EPharmaC2UMenuItemSubTitle
        {
            get
            {
                return ResourceManager.GetString("EPharmaC2UMenuItemSubTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the label for the custom consent web view title bar.
        /// </summary>
        internal static string ConsentWebViewTitle
        {
            get
            {
                return ResourceManager.GetString("ConsentWebViewTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the add to Apple Wallet button text.
        /// </summary>
        internal static string AddToAppleWalletButton
        {
            get
            {
                return ResourceManager.GetString("AddToAppleWalletButton", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the main menu pending claim text.
        /// </summary>
        internal static string MainMenuPendingClaimSingularLabel
        {
            get
            {
                return ResourceManager.GetString("MainMenuPendingClaimSingularLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Gets the main menu recent doctor label.
        /// </summary>
        internal static string MainMenuRecentDoctorLabel
        {
            get
            {
                return ResourceManager.GetString("MainMenuRecentDoctorLabel", resourceCulture);
            }
        }
    }
}
