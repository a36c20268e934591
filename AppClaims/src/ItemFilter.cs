namespace App.Claims;

using System;

/// <summary>
/// A labelled filter over items.
/// </summary>
/// <typeparam name="T">The item type.</typeparam>
internal sealed class ItemFilter<T>
    where T : ValidatableModel<T>
{
    /// <summary>
    /// Key identifies the filter, while Label is the text shown for it.
    /// </summary>
    private readonly string key;
    /// <summary>
    /// Applied per item. It is stored as given, with no null check here.
    /// </summary>
    private readonly Func<T, bool> predicate;
    private readonly string label;

    /// <summary>Initializes a new instance of the <see cref="ItemFilter{T}" /> class.</summary>
    /// <param name="key">The key.</param>
    /// <param name="predicate">The predicate.</param>
    /// <param name="label">The label.</param>
    public ItemFilter(string key, Func<T, bool> predicate, string label)
    {
        this.key = key;
        this.predicate = predicate;
        this.label = label;
    }

    /// <summary>
    /// Gets the key.
    /// </summary>
    public string Key => this.key;

    /// <summary>
    /// Gets the predicate.
    /// </summary>
    public Func<T, bool> Predicate => this.predicate;

    /// <summary>
    /// Gets the label.
    /// </summary>
    public string Label => this.label;
}
