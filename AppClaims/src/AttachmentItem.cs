// An attachment of the other generation's claim screens is the upload item of the running program.
global using AttachmentItem = App.Claims.UploadItem;
