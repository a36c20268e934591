// Replacement for CommonMark.NET's CommonMarkConverter: hands the work on to Markdig.
namespace CommonMark
{
    public class CommonMarkSettings
    {
    }

    public static class CommonMarkConverter
    {
        public static string Convert(string source, CommonMarkSettings settings = null) =>
            source == null ? null : Markdig.Markdown.ToHtml(source);
    }
}
