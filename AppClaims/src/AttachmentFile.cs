global using AttachmentFile = App.Claims.AttachmentFileInfo;
