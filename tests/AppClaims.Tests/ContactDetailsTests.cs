using System;
using System.Threading;
using System.Threading.Tasks;
using App.Claims;
using Autofac;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Contact;
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json;
using Xunit;

namespace AppClaims.Tests
{
    // Contact details: the app's editors (PhoneNumberViewModel, RegisterEmailViewModel, ResidentialAddressViewModel)
    // check a change before it is sent; the server keeps what IContactApi sends (its callers wait at the membership
    // gate, README) and reads it back.
    [Collection("app")]
    public class ContactDetailsTests
    {
        private const long PersonId = 700101;
        private readonly AppFixture app;

        public ContactDetailsTests(AppFixture app) => this.app = app;

        [Fact]
        public async Task MalformedMobileIsRefusedAndAValidOneIsKeptAndReadsBack()
        {
            var form = ContainerBootstrap.Container.Resolve<PhoneNumberViewModel>();
            form.InitData(new ContactSelection<PhoneNumber2> { PersonId = PersonId, ContactPosition = Availability2.Available });
            form.PhoneNumber = "0412 345";
            Assert.False(form.Validate());
            form.PhoneNumber = "0412 345 678";
            Assert.True(form.Validate());

            // What OnSaveAsync sends for the mobile position.
            var phone = new PhoneNumber2 { ContactType = PersonContactType.Mobile, LocatorType = LocatorType.MobileNumber, CountryCode = form.CountryCode, CountryIsdCode = form.CountryIsdCode, PhoneNumber = form.PhoneNumber.Replace(" ", string.Empty), IsValid = true };
            var api = ServerApi.For<IContactApi>(app);
            var saved = await api.SubmitPhoneNumberRequestAsync(PersonId, phone, CancellationToken.None);
            var contacts = await api.GetAllInfoForPersonAsync(PersonId, CancellationToken.None);

            Assert.Equal(ContactResponseStatus.Success, saved.Status);
            Assert.Equal("0412345678", contacts.PhoneNumbers.Mobile.PhoneNumber);
        }

        [Fact]
        public void NewNumberThatMatchesNoOtherIsSaved()
        {
            // The editor's save decision, with its API through ServerApi: the app's own chain waits at the membership
            // gate (README), so from the device a save reaches only that stop.
            using var scope = ContainerBootstrap.Container.BeginLifetimeScope(b => b.RegisterInstance(ServerApi.For<IContactApi>(app)));
            var form = scope.Resolve<PhoneNumberViewModel>();
            form.InitData(new ContactSelection<PhoneNumber2> { PersonId = PersonId, ContactPosition = Availability2.Available });
            form.PhoneNumber = "0412 777 111";
            form.SaveCommand.Execute(null);

            var api = ServerApi.For<IContactApi>(app);
            Assert.True(SpinWait.SpinUntil(() => api.GetAllInfoForPersonAsync(PersonId, CancellationToken.None).Result.PhoneNumbers.Mobile.PhoneNumber == "0412777111", TimeSpan.FromSeconds(10)));
        }

        [Fact]
        public async Task SmsSwitchCancelledWhileTheFirstLoadRunsLetsNoOtherUpdateInBeforeTheLoadEnds()
        {
            // The first load holds the contact details' gate until the cache answers.
            using var cacheAnswers = new ManualResetEventSlim();
            var messenger = new StrongReferenceMessenger();
            var contacts = new ContactDetailsViewModel(new Lazy<IContactApi>(Fake.Of<IContactApi>()), new Lazy<IPersonApi>(Fake.Of<IPersonApi>()),
                new Lazy<IMembershipSession>(Fake.Of<IMembershipSession>()), new Lazy<ICacheService2>(Fake.Of<ICacheService2>((_, _) => cacheAnswers.Wait())),
                new Lazy<IMessenger>(messenger));

            var cancelled = contacts.UpdateSmsState(true);
            messenger.Send(new PlainWrapper(null)); // a person change cancels the waiting switch
            var later = contacts.UpdateSmsState(false);

            Assert.NotSame(later, await Task.WhenAny(later, Task.Delay(500)));
            cacheAnswers.Set();
            await Task.WhenAll(cancelled, later).WaitAsync(AppFixture.Patience);
        }

        [Fact]
        public void PhoneWithAnIsdCodeButNoNumberShowsTheCodeAlone()
        {
            const string partial = "{\"countryIsdCode\":\"61\"}";
            var phone = JsonConvert.DeserializeObject<PhoneNumber2>(partial);
            var details = JsonConvert.DeserializeObject<PhoneDetails>(partial);

            Assert.Equal("+61 ", phone.DisplayFormattedNumber);
            Assert.StartsWith(details.FormattedCountryCode, details.DisplayFormattedNumber);
        }

        [Theory]
        [InlineData("", false)]
        [InlineData("alex.sample@", false)]
        [InlineData("alex.sample@insurer.example", true)]
        public void EmailAddressMustBeWellFormed(string address, bool valid)
        {
            using var scope = ContainerBootstrap.Container.BeginLifetimeScope(b => b.RegisterType<RegisterEmailViewModel>());
            var form = scope.Resolve<RegisterEmailViewModel>();
            form.EmailAddress = address;

            Assert.Equal(valid, form.Validate());
        }

        // The postcode is checked against the state's ranges only once a state is chosen (CodeRangeChecker's
        // state names are hidden strings, see the README); with none chosen its format is what counts.
        [Theory]
        [InlineData("", "3053", false, true)]
        [InlineData("12 Example Street", "0000", true, false)]
        [InlineData("12 Example Street", "305", true, false)]
        [InlineData("12 Example Street", "3053", true, true)]
        public void AddressNeedsItsFirstLineAndAFourDigitPostcode(string line1, string postCode, bool line1Valid, bool postCodeValid)
        {
            var form = ContainerBootstrap.Container.Resolve<ResidentialAddressViewModel>();
            var results = new System.Collections.Generic.Dictionary<string, bool>();
            form.ValidationChanged += (sender, e) => results[e.Title] = e.IsSelected;
            form.AddressLine1 = line1;
            form.PostCode = postCode;

            Assert.Equal((line1Valid, postCodeValid), (results[nameof(form.AddressLine1)], results[nameof(form.PostCode)]));
        }

        [Fact]
        public void AnAddressWithNoStateHasNoInsurerNameAndMatchesNoPostcodeRange()
        {
            Assert.Equal(string.Empty, CodeRangeChecker.GetInsurerName(null));
            Assert.False(CodeRangeChecker.MatchesCodeRange("3053", null, false));
        }
    }
}
