global using AttachmentSource = App.Claims.IFileSource;
