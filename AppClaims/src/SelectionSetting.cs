/*
 * Base for settings picked from a fixed list, keeping silent initialization apart from user
 * changes that trigger a save.
 */
namespace App.Claims;

using System.Linq;
using System.Threading.Tasks;

/// <summary>
///     SelectionSetting class.
/// </summary>
/// <typeparam name="T">Value type.</typeparam>
public abstract class SelectionSetting<T> : SettingItem
{
    private readonly bool preSelectFirstOption = true;
    private T value;

    protected SelectionSetting()
    {
        // A virtual property read in the constructor, so a derived override decides before derived
        // constructors run.
        if (this.PreSelectFirstOption)
        {
            T[] availableValues = this.AvailableValues;
            if (availableValues != null
                && availableValues.Length != 0
                && this.Value == null)
            {
                this.SetInitialValue(this.AvailableValues.First());
            }
        }
    }

    public T Value
    {
        get => this.value;
        set
        {
            // Only a real change starts a save; Task.Run is not awaited, so SaveValueAsync must
            // handle its own failures.
            if (this.SetProperty(ref this.value, value))
            {
                Task.Run(() => this.SaveValueAsync(value));
            }
        }
    }

    public abstract T[] AvailableValues { get; }

    protected virtual bool PreSelectFirstOption => this.preSelectFirstOption;

    public abstract string GetValueLabel(T value);

    public virtual void SetInitialValue(T value)
    {
        // Writes the field directly, skipping the setter's save.
        this.value = value;
        this.OnPropertyChanged(nameof(this.Value));
    }

    protected abstract Task SaveValueAsync(T value);
}
