/*
 * A message that carries one BravavelCentre, set once in the constructor and exposed through the
 * read-only SelectedCentre property.
 */
using Bravavel.Mobile.MyBravavel.Core.Services.NearestBravavelCentre;

namespace App.Claims
{
    internal sealed class AccountLinkedMessage : MessageBase
    {
        private readonly BravavelCentre selectedCentre;
        public AccountLinkedMessage(BravavelCentre centre) => selectedCentre = centre;

        public BravavelCentre SelectedCentre => selectedCentre;
    }
}
