/*
 * Wraps an optional string, where HasValue tells whether Value holds text, rather than a null
 * check.
 */
namespace App.Claims;

internal sealed class TextOption
{
    private bool hasValue;
    private string value;
    public bool HasValue
    {
        get => hasValue;
        set => hasValue = value;
    }

    public string Value
    {
        get => this.value;
        set => this.value = value;
    }

    /// <summary>
    /// HasValue is true even when text is null.
    /// </summary>
    public static TextOption Some(string text) => new TextOption { HasValue = true, Value = text };

    public static TextOption None() => new TextOption { HasValue = false, Value = null };
}
