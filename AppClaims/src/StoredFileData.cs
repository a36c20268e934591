namespace App.Claims
{
    /// <summary>
    /// StoredFileData.
    /// </summary>
    internal sealed class StoredFileData
    {
        /// <summary>
        /// Private Singleton of the empty file data.
        /// </summary>
        private static readonly StoredFileData _unknown = new StoredFileData(string.Empty, string.Empty, new byte?[] { }, 0);

        /// <summary>
        /// Init.
        /// </summary>
        /// <param name="name">Name.</param>
        /// <param name="fullPath">FullPath.</param>
        /// <param name="data">Data.</param>
        /// <param name="length">Length.</param>
        public StoredFileData(string name, string fullPath, byte?[] data, int length = 0)
        {
            this.Name = name;
            this.FullPath = fullPath;
            this.Data = data;
            this.Length = length;
        }

        /// <summary>
        /// Gets the value for Name.
        /// </summary>
        public string Name { get; private set; }

        public string Extension => this.Name;

        /// <summary>
        /// Gets the value for FullPath.
        /// </summary>
        public string FullPath { get; private set; }

        /// <summary>
        /// Gets the value for Data.
        /// </summary>
        public byte?[] Data { get; private set; }

        /// <summary>
        /// Gets the value for Length.
        /// </summary>
        public int Length { get; private set; }

        /// <summary>
        /// Gets the Private Singleton of the empty file data.
        /// </summary>
        public static StoredFileData Empty
        {
            // Every read returns the same shared instance, so compare by reference to detect the
            // empty value; its data array is empty, not null.
            get { return _unknown; }
        }
    }
}
