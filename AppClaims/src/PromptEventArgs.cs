namespace App.Claims;

using System;

/// <summary>
/// Arguments used for a prompt shown to the user.
/// </summary>
public sealed class PromptEventArgs : EventArgs
{
    /// <summary>
    /// The only mutable field. Handlers can set IsSelected to pass a choice back to whoever raised
    /// the event.
    /// </summary>
    private bool isSelected;
    private readonly string title;
    private readonly string message;
    /// <summary>
    /// False unless the caller asks for a cancelable prompt.
    /// </summary>
    private readonly bool isCancelable;

    /// <summary>Initializes a new instance of the <see cref="PromptEventArgs" /> class.</summary>
    /// <param name="title">The title.</param>
    /// <param name="isSelected">Whether the prompt is selected.</param>
    /// <param name="message">The message.</param>
    /// <param name="isCancelable">Whether the prompt can be cancelled.</param>
    public PromptEventArgs(string title, bool isSelected, string message, bool isCancelable = false)
    {
        this.title = title;
        this.message = message;
        // Assigned through the property, which has no side effects, so this matches setting the
        // field.
        this.IsSelected = isSelected;
        this.isCancelable = isCancelable;
    }

    /// <summary>
    /// Gets or sets a value indicating whether the prompt is selected.
    /// </summary>
    public bool IsSelected
    {
        get => this.isSelected;
        set => this.isSelected = value;
    }

    /// <summary>
    /// Gets the title.
    /// </summary>
    public string Title => this.title;

    /// <summary>
    /// Gets the message.
    /// </summary>
    public string Message => this.message;

    /// <summary>
    /// Gets a value indicating whether the prompt can be cancelled.
    /// </summary>
    public bool IsCancelable => this.isCancelable;
}
