/*
 * Exposes fixed file and folder paths as properties, plus three methods that convert a path string
 * or take its file name.
 */
namespace App.Claims
{
    public interface IAppPaths
    {
        string FirstRunFilePath { get; }

        string DownloadFolder { get; }

        string TempFolder { get; }

        string ClaimDirectoryPath { get; }

        string MakeAbsolute(string path);

        string GetFileName(string path);

        string MakeApplicationRelative(string path);
    }
}
