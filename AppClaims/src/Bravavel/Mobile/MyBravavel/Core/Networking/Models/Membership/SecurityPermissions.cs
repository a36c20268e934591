/*
 * Permission flags on a 64-bit base. Each named permission is one bit, from AccessClaims at bit 0
 * to CorporateOvcAddPerson at bit 44, and a set of rights is their OR, for example
 * AccessClaims|MakeClaim = 0x21. Test a flag with (value & flag) == flag; note that HasFlag(None)
 * is true for any value.
 */
using System;

namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership
{
    [Flags]
    public enum SecurityPermissions : Int64
    {
        None = 0,
        AccessClaims = 0x1,
        AccessInbox = 0x2,
        AccessPayment = 0x4,
        AccessOffers = 0x8,

        AccessExtrasUsage = 0x10,
        MakeClaim = 0x20,
        EstimateExtrasBenefit = 0x40,
        DownloadMyStatements = 0x80,
        AccessPeopleCovered = 0x100,
        AddPerson = 0x200,
        RemovePerson = 0x400,
        ChangeCover = 0x800,
        ChangeRebateTier = 0x1000,
        OrderMembershipCard = 0x2000,
        StudentConfirmation = 0x4000,

        OshcAddPerson = 0x8000,
        OshcRemovePerson = 0x10000,
        OshcCancelCover = 0x20000,
        UpdateContactDetails = 0x40000,
        OshcMakeClaim = 0x80000,
        OshcRenewCover = 0x100000,
        EstimateHistory = 0x200000,
        RegisterRebate = 0x400000,
        OshcMakePayment = 0x800000,
        FindProvider = 0x1000000,

        FieldCurrentCover = 0x2000000,
        FieldCoverUntil = 0x4000000,
        FieldNextPaymentDate = 0x8000000,
        FieldPaymentType = 0x10000000,
        FieldPremium = 0x20000000,
        FieldFamilyType = 0x40000000,
        /// <summary>
        /// 0x80000000 is bit 31, which lies past the int range, so this flag and all higher ones
        /// need the Int64 base.
        /// </summary>
        FieldMemberSince = 0x80000000,
        FieldCoverLastUpdated = 0x100000000,
        FieldLastPaymentReceivedDate = 0x200000000,
        FieldHasCoPayment = 0x400000000,
        FieldLifetimeHealthCoverLoading = 0x800000000,

        RegisterRebateCore = 0x1000000000,
        AccessOnlineAuthorization = 0x2000000000,
        ViewArrearsAlert = 0x4000000000,
        AccessHealthTap = 0x8000000000,

        FindDoctor = 0x10000000000,
        AccountNav = 0x20000000000,

        SetClaimAuthority = 0x40000000000,
        CorporateOvcRemovePerson = 0x80000000000,
        CorporateOvcAddPerson = 0x100000000000,
    }
}
