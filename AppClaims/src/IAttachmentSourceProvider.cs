// The other generation's attachment sources are the running program's IFileSourceProvider.
global using IAttachmentSourceProvider = App.Claims.IFileSourceProvider;
