/*
 * Immutable-from-outside banner view models for two kinds of banner: an arrears banner with fixed
 * content taken from app resources, and a banner copied from an app notification. Each property is
 * set once inside a factory method through SetProperty on the base class. DismissKey derives a
 * per-banner key from the id so a dismissal can be remembered.
 */
namespace App.Claims;

using System;

using Bravavel.Mobile.MyBravavel.Core.Resources;
using CommunityToolkit.Mvvm.ComponentModel;
public sealed class BannerMessage2 : ViewModelBase
{
    private bool canSeeActionButton;

    private string? bannerMessageTitle;

    private string? actionButtonTitle;

    private string? actionUrl;

    private ReasonCode bannerMessageType;

    private System.Guid bannerMessageId;

    private string? bannerMessageBody;

    /// <summary>
    /// Setters are private, so these values can only be assigned by the two factory methods below.
    /// </summary>
    public bool CanSeeActionButton { get => this.canSeeActionButton; private set => this.SetProperty(ref this.canSeeActionButton, value, "CanSeeActionButton"); }

    public string? BannerMessageTitle { get => this.bannerMessageTitle; private set => this.SetProperty(ref this.bannerMessageTitle, value, "BannerMessageTitle"); }

    public string? ActionUrl { get => this.actionUrl; private set => this.SetProperty(ref this.actionUrl, value, "ActionUrl"); }

    public string? ActionButtonTitle { get => this.actionButtonTitle; private set => this.SetProperty(ref this.actionButtonTitle, value, "ActionButtonTitle"); }

    public string? BannerMessageBody { get => this.bannerMessageBody; private set => this.SetProperty(ref this.bannerMessageBody, value, "BannerMessageBody"); }

    public System.Guid BannerMessageId { get => this.bannerMessageId; private set => this.SetProperty(ref this.bannerMessageId, value, "BannerMessageId"); }

    public ReasonCode BannerMessageType { get => this.bannerMessageType; private set => this.SetProperty(ref this.bannerMessageType, value, "BannerMessageType"); }

    /// <summary>
    /// An empty id yields null, so a banner with no id has no dismiss key. Otherwise the id is
    /// prefixed with "arrears_" for both banner kinds, including notice banners.
    /// </summary>
    public string? DismissKey
        => this.BannerMessageId != System.Guid.Empty ? $"arrears_{this.BannerMessageId}" : null;

    /// <summary>
    /// A null message selects the claim-arrears title, make-payment button and home-screen arrears
    /// body. Any non-null message, even empty, switches to the outstanding-balance title and
    /// pay-now button and becomes the body. The fixed id gives every arrears banner the same
    /// DismissKey.
    /// </summary>
    public static BannerMessage2 CreateArrearsBanner(bool canSeeAction, string? message = null)
        => new BannerMessage2 { BannerMessageType = ReasonCode.Second, BannerMessageTitle = message is null ? AppResources.ClaimArrearsTitle : AppResources.OutstandingBalanceLabel, ActionButtonTitle = message is null ? AppResources.ClaimArrearsMakePayment : AppResources.ArrearsCoveredPayNowLabel, ActionUrl = string.Empty, BannerMessageBody = message ?? AppResources.HomeScreenArrearsMessage, BannerMessageId = new System.Guid("8D3E4F3C-3BFC-4DDF-8B26-4D24D6C12222"), CanSeeActionButton = canSeeAction };

    /// <summary>
    /// The action button shows only when the notice's Action is neither null nor empty; the notice
    /// id becomes the banner id and so its dismiss key.
    /// </summary>
    public static BannerMessage2 CreateFromNotice(AppNotification notice)
        => new BannerMessage2 { BannerMessageType = ReasonCode.Third, BannerMessageTitle = notice.Title, ActionButtonTitle = notice.ActionText, ActionUrl = notice.Action, BannerMessageBody = notice.Message, BannerMessageId = notice.Id, CanSeeActionButton = !string.IsNullOrEmpty(notice.Action) };
}
