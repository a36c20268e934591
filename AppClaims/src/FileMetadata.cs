/*
 * Holds a file's name and size; neither value is validated here.
 */
namespace App.Claims
{
    public sealed class FileMetadata
    {
        public long Size
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }
    }
}
