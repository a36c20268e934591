/*
 * Pairs a card preference with an action to run once the change succeeds; both are set by the
 * constructor and have private setters.
 */
using System;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Person;

namespace App.Claims;

public sealed class CardPreferenceChange
{
    public CardPreferenceChange(CardPreference preference, Action onSuccessAction)
    {
        this.Preference = preference;
        this.OnSuccessAction = onSuccessAction;
    }

    public CardPreference Preference { get; private set; }

    public Action OnSuccessAction { get; private set; }
}
