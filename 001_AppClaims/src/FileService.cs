global using FileService = App.Claims.IFileSystem;
