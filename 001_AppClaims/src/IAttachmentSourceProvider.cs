global using IAttachmentSourceProvider = App.Claims.IFileSourceProvider;
