/*
 * Pairs a file name with an application-relative path, converting through one shared path
 * provider. CreateRelative relativizes any path before Create normalizes it. FullPath is
 * recomputed on every access from RelativePath, and AsFileResult wraps it for MAUI file APIs.
 */
using System;
using Autofac;
using Microsoft.Maui.Storage;

namespace App.Claims
{
    internal sealed class AppFileReference
    {
        private AppFileReference(
            string fileName,
            string relativePath)
        {
            FileName = fileName;
            RelativePath = relativePath;
        }

        /// <summary>
        /// Resolved from the container on first use, so the container must be built before
        /// CreateRelative, FullPath or AsFileResult runs.
        /// </summary>
        private readonly static Lazy<AppPathProvider> pathProvider = new (() => ContainerBootstrap.Container.Resolve<AppPathProvider>());

        public static AppFileReference CreateRelative(string fileName, string path)
        {
            string relativePath = pathProvider.Value.MakeApplicationRelative(path);
            return Create(fileName, relativePath);
        }

        public static AppFileReference Create(string fileName, string relativePath)
        {
            // For example, "..\DCIM\Camera\a.jpg" becomes "DCIM\Camera\a.jpg"; only backslash
            // separators match.
            relativePath = relativePath.Replace("..\\DCIM\\Camera\\", "DCIM\\Camera\\");
            return new AppFileReference(fileName, relativePath);
        }

        public string FileName
        {
            get;
            set;
        }

        public string RelativePath
        {
            get;
            set;
        }

        public string FullPath => pathProvider.Value.MakeAbsolute(RelativePath);

        public FileResult AsFileResult => new (FullPath);

    }
}
