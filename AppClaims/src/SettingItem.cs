/*
 * Shared identity and display text for a setting; Title and Description raise change notifications
 * through SetProperty, while Id is a plain field with no notification.
 */
namespace App.Claims;

/// <summary>
///     Setting item class.
/// </summary>
public abstract class SettingItem : ViewModelBase
{
    private string title;
    private string description;
    private string id;
    private readonly string category;

    public string Id
    {
        get => this.id;
        set => this.id = value;
    }

    public virtual string Category => this.category;

    public string Title
    {
        get => this.title;
        set => this.SetProperty(ref this.title, value);
    }

    public string Description
    {
        get => this.description;
        set => this.SetProperty(ref this.description, value);
    }
}
