// The other generation's file service is the running program's IFileSystem.
global using FileService = App.Claims.IFileSystem;
