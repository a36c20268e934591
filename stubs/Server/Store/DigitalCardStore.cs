// The server's digital card data: the card of each membership (by number and suffix), each person's card preference
// (DigitalCard or PlasticCard; none until chosen) and whether the digital card service is up.
using System;
using System.Collections.Generic;
using Stubs.Server.Models;

namespace Stubs.Server
{
    public sealed partial class MemoryStore
    {
        public static readonly string[] CardPreferences = { "DigitalCard", "PlasticCard" };

        public Dictionary<(long Membership, int Suffix), DigitalCardDetails> DigitalCards { get; } = new Dictionary<(long, int), DigitalCardDetails>
        {
            [(TestMembershipNumber, TestSuffix)] = new DigitalCardDetails
            {
                CardNumber = "6104001234501",
                ExpiryDate = new DateTime(DateTime.UtcNow.Year + 3, 6, 30, 0, 0, 0, DateTimeKind.Utc),
            },
        };

        // Card preference by person id.
        public Dictionary<long, string> CardPreferenceByPerson { get; } = new Dictionary<long, string>();

        public bool DigitalCardsAlive { get; set; } = true;
    }
}
