/*
 * Badge icons for home screen items. Values 1 to 10 each carry two names: a virtual-care name and
 * a second name declared equal to it.
 */
namespace App.Claims
{
    public enum HomeScreenIconType
    {
        DefaultIcon,
        VirtualCareAssessed,
        VirtualCareContacting,
        VirtualCareDoctorSeeing,
        VirtualCareDoctorCalling,
        VirtualCareDoctorWalking,
        VirtualCareQueueStatus,
        VirtualCareNurseSeeing,
        VirtualCareNurseCalling,
        VirtualCareNurseWalking,
        VirtualCareWaitingRoom,
        /// <summary>
        /// Aliases share numbers: WhiteAndGreenShield equals VirtualCareAssessed (1) and Press
        /// equals VirtualCareWaitingRoom (10). ToString on such a value may return either name, so
        /// compare values rather than names.
        /// </summary>
        WhiteAndGreenShield = VirtualCareAssessed,
        BlueAirForceCost = VirtualCareContacting,
        BlueArmyCost = VirtualCareDoctorSeeing,
        BlueRoyalAustralianNavyLogo = VirtualCareDoctorCalling,
        BlueVeteranAffairsLogo = VirtualCareDoctorWalking,
        BlockingIcon = VirtualCareQueueStatus,
        Failure = VirtualCareNurseSeeing,
        BlueBankLogo = VirtualCareNurseCalling,
        Success = VirtualCareNurseWalking,
        Press = VirtualCareWaitingRoom,
    }
}
