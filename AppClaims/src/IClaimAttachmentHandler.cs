// A claim flow that takes attachments, as the other generation's screens name it.
global using IClaimAttachmentHandler = App.Claims.IAttachmentsStep;
