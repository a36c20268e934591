using Autofac;

namespace App.Claims
{
    /// <summary>
    /// Class for all file sources.
    /// </summary>
    internal sealed class FileSource
    {
        /// <summary>
        /// The container is queried on first use of a path method, not at type load, so
        /// AppModule.Container must be built by then.
        /// </summary>
        private static readonly System.Lazy<IAppPaths> ResolvedFileHelper = new System.Lazy<IAppPaths>(() => AppModule.Container.Resolve<IAppPaths>());

        private string fileName;

        private string filePath;

        /// <summary>
        /// Prevents a default instance of the <see cref="FileSource"/> class from being created.
        /// </summary>
        /// <param name="fileName">The input file.</param>
        /// <param name="path">The path file.</param>
        private FileSource(string fileName, string path)
        {
            this.FileName = fileName;
            this.RelativePath = path;
        }

        /// <summary>
        /// Gets or sets the file name.
        /// </summary>
        public string FileName
        {
            get
            {
                return this.fileName;
            }

            set
            {
                this.fileName = value;
            }
        }

        /// <summary>
        /// Gets or sets the file path relative to the application.
        /// </summary>
        public string RelativePath
        {
            get
            {
                return this.filePath;
            }

            set
            {
                this.filePath = value;
            }
        }

        /// <summary>
        /// The absolute path.
        /// </summary>
        public string AbsolutePath => ResolvedFileHelper.Value.MakeAbsolute(this.RelativePath);

        /// <summary>
        /// The initialize file result.
        /// </summary>
        public Microsoft.Maui.Storage.FileResult FileResult => new Microsoft.Maui.Storage.FileResult(this.AbsolutePath);

        /// <summary>
        /// Creates a file source, making the path relative to the application first.
        /// </summary>
        /// <param name="fileName">The input file.</param>
        /// <param name="path">The path.</param>
        /// <returns>It returns the file source.</returns>
        public static FileSource CreateFromAppRelative(string fileName, string path)
        {
            // The path is stored relative to app storage so that AbsolutePath can resolve it again
            // against the current storage location.
            var fileToReturn = ResolvedFileHelper.Value.MakeApplicationRelative(path);
            return Create(fileName, fileToReturn);
        }

        /// <summary>
        /// Creates a file source.
        /// </summary>
        /// <param name="fileName">The input file.</param>
        /// <param name="path">The path.</param>
        /// <returns>It returns the file source.</returns>
        public static FileSource Create(string fileName, string path)
        {
            // Collapses each "//" in a single left-to-right pass, so "///" becomes "//". A null
            // path throws here.
            path = path.Replace("//", "/");
            return new FileSource(fileName, path);
        }
    }
}
