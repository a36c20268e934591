namespace App.Claims;

/// <summary>
/// The card help screen the multi-card hint (<see cref="MultiCardHintFragment"/>) opens on its view model, as the
/// running card screen opens <see cref="HelpContentsFragment"/> on its own. No file defines it: written from its one
/// caller, which only creates it and navigates to it.
/// </summary>
internal sealed class ShowCardDialogModel : AndroidX.Fragment.App.Fragment
{
    public ShowCardDialogModel(DigitalCardViewModel2 viewModel)
    {
    }
}
