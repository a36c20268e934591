// Backend routes of the profile screens: IContactApi (contact details: read, change phone, email and addresses,
// delete a contact; feedback), IPersonApi (communication preferences, SMS), ISystemApi's preference topics and
// IFeedbackApi's survey token. A change is checked as the backend does (an empty or malformed value comes back
// with status Error and the reasons) and reads back from GET /api/contact/{personId}.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Stubs.Server.Models;

namespace Stubs.Server.Routes
{
    public static class ProfileRoutes
    {
        private const int StatusSuccess = 1;
        private const int StatusError = 3;

        private static readonly string[] States = { "ACT", "NSW", "NT", "QLD", "SA", "TAS", "VIC", "WA" };

        public static void Map(WebApplication app)
        {
            app.MapGet("/api/contact/{personId:long}", (long personId, HttpContext context, MemoryStore store) =>
                WithPerson(context, store, personId, () => Api.Json(ContactsOf(store, personId))));

            app.MapPut("/api/person/{personId:long}/phone", async (long personId, HttpContext context, MemoryStore store) =>
            {
                var phone = await Api.ReadJsonAsync<PhoneNumber>(context.Request);
                return WithPerson(context, store, personId, () => Api.Json(ChangePhone(store, ContactsOf(store, personId), phone)));
            });

            app.MapPut("/api/person/{personId:long}/email", async (long personId, HttpContext context, MemoryStore store) =>
            {
                var email = await Api.ReadJsonAsync<EmailAddress>(context.Request);
                return WithPerson(context, store, personId, () => Api.Json(ChangeEmail(store, ContactsOf(store, personId), email)));
            });

            app.MapPut("/api/person/{personId:long}/addresses", async (long personId, HttpContext context, MemoryStore store) =>
            {
                var addresses = await Api.ReadJsonAsync<AddressPair>(context.Request);
                return WithPerson(context, store, personId, () => Api.Json(ChangeAddresses(store, ContactsOf(store, personId), addresses)));
            });

            app.MapDelete("/api/contact/{contactId:long}", (long contactId, HttpContext context, MemoryStore store) =>
            {
                var account = Api.SignedIn(context);
                if (account == null)
                {
                    return Results.Unauthorized();
                }

                lock (store)
                {
                    var owner = store.Contacts.FirstOrDefault(c => store.CanChange(account, c.Key) && Remove(c.Value, contactId));
                    return owner.Value == null ? Results.NotFound() : Results.NoContent();
                }
            });

            app.MapPost("/api/contact/setRating", async (HttpContext context, MemoryStore store) =>
            {
                var report = await Api.ReadJsonAsync<FeedbackReport>(context.Request);
                var account = Api.SignedIn(context);
                if (account == null)
                {
                    return Results.Unauthorized();
                }

                // A report needs its text, a known type (0-2) and feature (0-6).
                if (report == null || string.IsNullOrWhiteSpace(report.Description) || report.FeedbackType is < 0 or > 2 || report.FeedbackFeature is < 0 or > 6)
                {
                    return Api.Json(new OperationResult { IsSuccessful = false });
                }

                lock (store)
                {
                    store.Feedback.Add(new FeedbackEntry { Oid = account.Oid, Report = report, Received = DateTimeOffset.UtcNow });
                }

                return Api.Json(new OperationResult { IsSuccessful = true });
            });

            app.MapPost("/api/system/GetObvetraToken", async (HttpContext context, MemoryStore store) =>
            {
                var request = await Api.ReadJsonAsync<SurveyRequest>(context.Request);
                var account = Api.SignedIn(context);
                if (account == null)
                {
                    return Results.Unauthorized();
                }

                // The survey SDK's credentials for this member and survey type.
                return string.IsNullOrEmpty(request?.SurveyType)
                    ? Results.BadRequest()
                    : Api.Json(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(request.SurveyType + ":" + account.Oid)));
            });

            app.MapGet("/api/person/{personId:long}/commPrefs", (long personId, HttpContext context, MemoryStore store) =>
                WithPerson(context, store, personId, () => Api.Json(store.CommsPreferences.GetValueOrDefault(personId) ?? new CommunicationPreferences())));

            app.MapPost("/api/person/{personId:long}/commPrefs", async (long personId, HttpContext context, MemoryStore store) =>
            {
                var submitted = await Api.ReadJsonAsync<CommunicationPreferences>(context.Request);
                return WithPerson(context, store, personId, () =>
                {
                    var current = store.CommsPreferences.GetValueOrDefault(personId);
                    if (current == null || submitted == null)
                    {
                        return Results.BadRequest();
                    }

                    // Each submitted topic or setting changes the person's own one of that id; essential
                    // information can't be turned off, only moved to another channel.
                    foreach (var topic in submitted.EssentialInformation ?? new List<CommunicationTopic>())
                    {
                        var own = current.EssentialInformation?.FirstOrDefault(t => t.TopicId == topic.TopicId);
                        if (own != null && topic.ContactPreference is >= 1 and <= 3)
                        {
                            own.ContactPreference = topic.ContactPreference;
                        }
                    }

                    foreach (var topic in submitted.MarketingTopics ?? new List<CommunicationTopic>())
                    {
                        var own = current.MarketingTopics?.FirstOrDefault(t => t.TopicId == topic.TopicId);
                        if (own != null)
                        {
                            own.OptIn = topic.OptIn;
                            own.ContactPreference = topic.ContactPreference is >= 1 and <= 3 ? topic.ContactPreference : own.ContactPreference;
                        }
                    }

                    foreach (var setting in submitted.ServiceCommunications?.ServiceSettings ?? new List<ServiceSetting>())
                    {
                        var own = current.ServiceCommunications?.ServiceSettings?.FirstOrDefault(s => s.SettingType == setting.SettingType);
                        if (own != null)
                        {
                            own.OptIn = setting.OptIn;
                        }
                    }

                    return Api.Json(current);
                });
            });

            app.MapGet("/api/person/{personId:long}/commPrefs/sms", (long personId, HttpContext context, MemoryStore store) =>
                WithPerson(context, store, personId, () => Api.Json(store.SmsOptIn.TryGetValue(personId, out var optIn) ? optIn : (bool?)null)));

            app.MapPut("/api/person/{personId:long}/commPrefs/sms", (long personId, HttpContext context, MemoryStore store) =>
                WithPerson(context, store, personId, () => Api.Json(store.SmsOptIn[personId] = true)));

            app.MapDelete("/api/person/{personId:long}/commPrefs/sms", (long personId, HttpContext context, MemoryStore store) =>
                WithPerson(context, store, personId, () => Api.Json(store.SmsOptIn[personId] = false)));

            app.MapGet("/api/system/Metadata/CommsPref", (HttpContext context, MemoryStore store) =>
                Api.SignedIn(context) == null ? Results.Unauthorized() : Api.Json(store.CommsPreferenceTopics));
        }

        // Runs the change under lock when the signed-in account covers the person.
        private static IResult WithPerson(HttpContext context, MemoryStore store, long personId, Func<IResult> change)
        {
            var account = Api.SignedIn(context);
            if (account == null)
            {
                return Results.Unauthorized();
            }

            lock (store)
            {
                return store.CanChange(account, personId) ? change() : Results.StatusCode(StatusCodes.Status403Forbidden);
            }
        }

        private static ContactInfo ContactsOf(MemoryStore store, long personId)
        {
            if (!store.Contacts.TryGetValue(personId, out var contacts))
            {
                store.Contacts[personId] = contacts = new ContactInfo();
            }

            return contacts;
        }

        private static ContactResponse ChangePhone(MemoryStore store, ContactInfo contacts, PhoneNumber phone)
        {
            var number = phone?.Number?.Replace(" ", string.Empty);
            if (phone == null || !phone.IsCleared && (string.IsNullOrEmpty(number) || !Regex.IsMatch(number, @"^(\+61|0)?[0-9]{8,9}$")))
            {
                return Refused(phone?.ContactId, "The phone number must have 9 or 10 digits.");
            }

            // Mobile (contact type 5, locator 8), home (3, locator 7) or an alternate number (locator 9).
            Func<PhoneNumber> get = phone.ContactType == 5 ? () => contacts.Phone.Mobile : phone.LocatorType == 9 ? () => contacts.Phone.Alternate : () => contacts.Phone.Home;
            Action<PhoneNumber> set = phone.ContactType == 5 ? p => contacts.Phone.Mobile = p : phone.LocatorType == 9 ? p => contacts.Phone.Alternate = p : p => contacts.Phone.Home = p;
            if (phone.IsCleared)
            {
                set(null);
                return new ContactResponse { ContactId = phone.ContactId, Status = StatusSuccess };
            }

            phone.Number = number;
            phone.ContactId = get()?.ContactId ?? store.NewContactId();
            phone.IsValid = true;
            set(phone);
            return new ContactResponse { ContactId = phone.ContactId, Status = StatusSuccess };
        }

        private static ContactResponse ChangeEmail(MemoryStore store, ContactInfo contacts, EmailAddress email)
        {
            if (email == null || !email.IsCleared && (string.IsNullOrWhiteSpace(email.Address) || !Regex.IsMatch(email.Address, @"^[^@\s]+@[^@\s]+\.[^@\s]+$")))
            {
                return Refused(email?.ContactId, "The email address is not valid.");
            }

            bool alternate = email.LocatorType == 6;
            var current = alternate ? contacts.Email.Alternate : contacts.Email.Primary;
            if (email.IsCleared)
            {
                if (alternate)
                {
                    contacts.Email.Alternate = null;
                }

                return new ContactResponse { ContactId = email.ContactId, Status = alternate ? StatusSuccess : StatusError, ValidationResults = alternate ? null : new[] { "The primary email address can't be removed." } };
            }

            email.ContactId = current?.ContactId ?? store.NewContactId();
            email.IsValid = true;
            if (alternate)
            {
                contacts.Email.Alternate = email;
            }
            else
            {
                contacts.Email.Primary = email;
            }

            return new ContactResponse { ContactId = email.ContactId, Status = StatusSuccess };
        }

        private static ContactConfirmations ChangeAddresses(MemoryStore store, ContactInfo contacts, AddressPair addresses)
        {
            var standard = contacts.Addresses.Standard ??= new AddressPair();
            var postal = addresses?.Postal == null ? null : ChangeAddress(store, standard.Postal, addresses.Postal, a => standard.Postal = a);
            var residential = addresses?.Residential == null ? null : ChangeAddress(store, standard.Residential, addresses.Residential, a => standard.Residential = a);
            if (postal?.Status != StatusError && residential?.Status != StatusError && addresses != null)
            {
                standard.IsResidentialSameAsPostal = addresses.IsResidentialSameAsPostal;
            }

            return new ContactConfirmations { Postal = postal, Residential = residential };
        }

        private static ContactConfirmation ChangeAddress(MemoryStore store, PostalAddress current, PostalAddress address, Action<PostalAddress> set)
        {
            var reasons = new List<string>();
            if (string.IsNullOrWhiteSpace(address.AddressLine1))
            {
                reasons.Add("The first address line is required.");
            }

            if (string.IsNullOrWhiteSpace(address.Suburb))
            {
                reasons.Add("The suburb is required.");
            }

            if (!address.IsOverseas && !States.Contains(address.State?.ToUpperInvariant()))
            {
                reasons.Add("The state is not an Australian state or territory.");
            }

            if (!address.IsOverseas && (address.PostCode == null || !Regex.IsMatch(address.PostCode, "^[0-9]{4}$") || address.PostCode == "0000"))
            {
                reasons.Add("The postcode must have 4 digits.");
            }

            if (reasons.Count > 0)
            {
                return new ContactConfirmation { ContactId = address.ContactId, Status = StatusError, ValidationResults = reasons.ToArray() };
            }

            address.ContactId = current?.ContactId ?? store.NewContactId();
            address.IsValid = true;
            set(address);
            return new ContactConfirmation { ContactId = address.ContactId, Status = StatusSuccess };
        }

        private static bool Remove(ContactInfo contacts, long contactId)
        {
            if (contacts.Email.Alternate?.ContactId == contactId)
            {
                contacts.Email.Alternate = null;
            }
            else if (contacts.Phone.Home?.ContactId == contactId)
            {
                contacts.Phone.Home = null;
            }
            else if (contacts.Phone.Alternate?.ContactId == contactId)
            {
                contacts.Phone.Alternate = null;
            }
            else if (contacts.Addresses.Alternate?.ContactId == contactId)
            {
                contacts.Addresses.Alternate = null;
            }
            else
            {
                return false;
            }

            return true;
        }

        private static ContactResponse Refused(long? contactId, string reason) =>
            new ContactResponse { ContactId = contactId, Status = StatusError, ValidationResults = new[] { reason } };
    }
}
