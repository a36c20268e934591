/*
 * DigitalCard is 0; the Description attributes hold spaced display text.
 */
using System.ComponentModel;

namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Person
{
    public enum CardPreference
    {
        [Description("Digital Card")]
        DigitalCard,

        [Description("Plastic Card")]
        PlasticCard
    }
}
