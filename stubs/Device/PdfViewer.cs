// Stand-in for the device's PDF viewer app: opens the file a VIEW intent names (a file or a content URI of the app's
// file provider) and prints its name, size and the text lines its pages draw.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Device
{
    internal static class PdfViewer
    {
        public const string MimeType = "application/pdf";

        public static void Open(Android.Net.Uri uri)
        {
            // The app's file provider names the file by its escaped path after the authority.
            var path = uri?.Scheme == "content" ? Uri.UnescapeDataString(uri.ToString().Substring(uri.ToString().IndexOf('/', "content://".Length) + 1))
                : uri?.Scheme == "file" ? uri.Path : null;
            if (path == null || !File.Exists(path))
            {
                Console.WriteLine("pdf viewer: cannot open " + uri);
                return;
            }

            var bytes = File.ReadAllBytes(path);
            var content = Encoding.Latin1.GetString(bytes);
            if (!content.StartsWith("%PDF-"))
            {
                Console.WriteLine("pdf viewer: " + Path.GetFileName(path) + " is not a PDF");
                return;
            }

            var lines = Regex.Matches(content, @"\(((?:\\.|[^\\)])*)\)\s*Tj").Select(m => Regex.Replace(m.Groups[1].Value, @"\\(.)", "$1"));
            Console.WriteLine("pdf viewer: " + Path.GetFileName(path) + " (" + bytes.Length + " bytes): " + string.Join(" / ", lines));
        }
    }
}
