/*
 * Display model for a SendGrid email event record. It keeps the event type, recipient, message and
 * marketing-campaign identifiers, and the tenant and initiating user, alongside the usual created,
 * deleted and active fields.
 */
namespace QuareVex.Shared.Models.Sendgrid;

public class SendGridEventViewModel {
    public string Id { get; set; }
    public DateTime DateCreatedUtc { get; set; }
    /// <summary>
    /// Null unless the record has been deleted.
    /// </summary>
    public DateTime? DateDeletedUtc { get; set; }
    public bool IsActive { get; set; }
    public string TenantId { get; set; }
    public long? AsmGroupId { get; set; }
    /// <summary>
    /// Categories and UniqueArguments are stored as single strings, not as collections.
    /// </summary>
    public string Categories { get; set; }
    public string Email { get; set; }
    public string EventType { get; set; }
    public string InternalEventId { get; set; }
    public string InternalMessageId { get; set; }
    public string IpPool { get; set; }
    public long? MarketingCampaignId { get; set; }
    public string MarketingCampaignName { get; set; }
    public long? MarketingCampaignSplitId { get; set; }
    public string MarketingCampaignVersion { get; set; }
    public string MessageId { get; set; }
    public string Newsletter { get; set; }
    public string SmtpId { get; set; }
    /// <summary>
    /// The event's own time, kept apart from DateCreatedUtc.
    /// </summary>
    public DateTime? Timestamp { get; set; }
    public bool Tls { get; set; }
    public string UniqueArguments { get; set; }
    /// <summary>
    /// A numeric id, distinct from the string InitiatedByUserId.
    /// </summary>
    public long? UserId { get; set; }
    public string GravatarUrl { get; set; }
    public string Subject { get; set; }
    public string InitiatedByUserId { get; set; }
    public string InitiatedByUserName { get; set; }
}
