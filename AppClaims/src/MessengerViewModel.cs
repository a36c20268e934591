namespace App.Claims
{
    /// <summary>
    /// The other version's name for <see cref="MessengerViewModelBase"/>.
    /// </summary>
    public abstract class MessengerViewModel : MessengerViewModelBase
    {
    }
}
