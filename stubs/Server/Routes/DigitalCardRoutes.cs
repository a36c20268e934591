// Backend routes of the digital card: the membership's card (IMembershipApi), each person's card preference
// (IPersonApi: read, and set with PUT) and whether the digital card service is up (ISystemApi).
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Stubs.Server.Routes
{
    public static class DigitalCardRoutes
    {
        public static void Map(WebApplication app)
        {
            app.MapGet("/api/membership/{memberNumber:long}/suffix/{suffix:int}/digitalCard", (long memberNumber, int suffix, HttpContext context, MemoryStore store) =>
                Api.ForMembership(context, store, memberNumber, suffix, (account, membership) =>
                    store.DigitalCards.TryGetValue((memberNumber, suffix), out var card) ? Api.Json(card) : Results.NotFound()));

            app.MapGet("/api/person/{personId:long}/cardPreference", (long personId, HttpContext context, MemoryStore store) =>
            {
                lock (store)
                {
                    var status = CheckPerson(context, store, personId);
                    return status ?? Api.Json(store.CardPreferenceByPerson.GetValueOrDefault(personId));
                }
            });

            app.MapPut("/api/person/{personId:long}/cardPreference/{cardType}", (long personId, string cardType, HttpContext context, MemoryStore store) =>
            {
                lock (store)
                {
                    var status = CheckPerson(context, store, personId);
                    if (status != null)
                    {
                        return status;
                    }

                    var preference = MemoryStore.CardPreferences.FirstOrDefault(p => string.Equals(p, cardType, StringComparison.OrdinalIgnoreCase));
                    if (preference == null)
                    {
                        return Results.BadRequest();
                    }

                    store.CardPreferenceByPerson[personId] = preference;
                    return Results.NoContent();
                }
            });

            app.MapGet("/api/system/digitalCards/isAlive", (MemoryStore store) =>
            {
                lock (store)
                {
                    return Api.Json(store.DigitalCardsAlive);
                }
            });
        }

        // Null when the signed-in account's membership covers the person; else the status to answer with.
        private static IResult CheckPerson(HttpContext context, MemoryStore store, long personId)
        {
            var account = Api.SignedIn(context);
            if (account == null)
            {
                return Results.Unauthorized();
            }

            var covered = store.Memberships.TryGetValue(account.MembershipNumber, out var membership)
                && membership.PersonsCovered?.Any(p => p.PersonId == personId) == true;
            return covered ? null : Results.StatusCode(StatusCodes.Status403Forbidden);
        }
    }
}
