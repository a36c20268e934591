/*
 * Checks the find-a-provider and nearest-centre features against the fixture's stub server. Some
 * tests post the app's own request models to the server's routes through SearchAsync, GetAsync and
 * SendAsync, then assert on the deserialized responses. Others resolve the app's services and view
 * models from ContainerBootstrap.Container, often in a child lifetime scope that registers a Refit
 * client aimed at the server. Screen tests drive the app with app.Run commands and read the
 * rendered screen text. Tests that replace ActivityThread.ExternalIntent put the previous handler
 * back in a finally block, so later tests see the original.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using App.Claims;
using Autofac;
using Bravavel.Mobile.MyBravavel.Core.Model;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.FindProvider;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using Bravavel.Mobile.MyBravavel.Core.Services.NearestBravavelCentre;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider;
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json;
using Refit;
using Xunit;
using Position = Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities.Position;

namespace AppClaims.Tests
{
    // Find a provider and the nearest centre. The app reaches the search index (suburbs, branches) only through
    // IAzureFindProviderApi, which AppModule can't build (hidden NamedParameter names), and the provider search only
    // through the BFF chain, which waits after sign-in (README); so the server's routes are asked here with the app's
    // own request and response models, and the app's screen and rules are fed what they return.
    [Collection("app")]
    public class FindProviderTests
    {
        /// <summary>
        /// The device position comes from LocationManager's Latitude and Longitude. It is the
        /// search point, the distance origin and the "inside Australia" sample, so every radius and
        /// nearest-branch expectation below depends on it.
        /// </summary>
        private static readonly Position Device = new Position(Android.Locations.LocationManager.Latitude, Android.Locations.LocationManager.Longitude);

        private readonly AppFixture app;

        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts from a freshly reset
        /// fixture. The shared "app" collection keeps these tests from running in parallel with
        /// each other.
        /// </summary>
        public FindProviderTests(AppFixture app) => (this.app = app).Reset();

        [Fact]
        public async Task ProviderSearchFindsTheTypesProvidersAroundTheDevice()
        {
            // With subtype Dentist and radius 10000, two practitioners are found. The next test
            // widens the radius to 30000 and gets three, so the radius really limits the results.
            var found = await this.SearchAsync("PersonAtLocation", WellKnownRemoteProviderSubCategories.DentistRemoteSubCategory, 10000, 1000);

            Assert.Equal(new[] { "Dr Mia Chen", "Dr Omar Haddad" }, found.Results.Select(p => p.PersonName));
            Assert.All(found.Results, p => Assert.Equal(new[] { ProviderAgreement.MembersFirstPlatinum }, p.AgreementCodes));
        }

        [Fact]
        public async Task SearchKeepsTheRadiusTheCountAndTheKindOfProvider()
        {
            // Same point, three checks: radius 30000 with maxResults 1000 gives three results;
            // maxResults 1 trims them to the first, Dr Mia Chen; an empty subtype lets other kinds
            // of provider, such as Jordan Park, through.
            Assert.Equal(3, (await this.SearchAsync("PersonAtLocation", WellKnownRemoteProviderSubCategories.DentistRemoteSubCategory, 30000, 1000)).Results.Length);
            Assert.Equal("Dr Mia Chen", (await this.SearchAsync("PersonAtLocation", WellKnownRemoteProviderSubCategories.DentistRemoteSubCategory, 30000, 1)).Results.Single().PersonName);
            Assert.Contains("Jordan Park", (await this.SearchAsync("PersonAtLocation", string.Empty, 5000, 1000)).Results.Select(p => p.PersonName));

            // The location search (hospitals, optical) gives facilities, not the practitioners in them.
            var optical = (await this.SearchAsync("Location", string.Empty, 5000, 1000)).Results.Single();
            // ValueTuple equality compares element by element, so this checks both that the
            // facility is named and that no person name is set.
            Assert.Equal(("Clearview Optical", (string)null), (optical.FacilityName, optical.PersonName));
        }

        [Fact]
        public async Task SuburbSearchMatchesPostcodeOrSuburbNamePrefixes()
        {
            // Search-index query syntax: "20*" is a prefix match on Postcode only, results are
            // ordered by LocalityName, and at most 100 are returned.
            var byPostcode = await this.GetAsync<AddressResponse>("/search/postalcode/docs?search=20*&searchFields=Postcode&$orderby=LocalityName&$top=100");
            var byName = await this.GetAsync<AddressResponse>("/search/postalcode/docs?search=syd*&searchFields=LocalityName&$orderby=search.score() desc, LocalityName&$top=100");

            // The expected postcodes are not in numeric order because the query orders by locality
            // name. SuburbInfo.FromLocality maps each raw result to the app's suburb model. For
            // names, score ranks SYDNEY above NORTH SYDNEY.
            Assert.Equal(new[] { "2050", "2060", "2010", "2000" }, byPostcode.Results.Select(SuburbInfo.FromLocality).Select(s => s.PostCode));
            Assert.Equal(new[] { "SYDNEY", "NORTH SYDNEY" }, byName.Results.Select(SuburbInfo.FromLocality).Select(s => s.SuburbName));
        }

        [Fact]
        public async Task OshcDoctorsNearAPointAndASuburbsBoundaryComeFromTheSearchIndex()
        {
            // The app's provider search with the search API its factory can't build (README) aimed at the server.
            var index = RestService.For<IAzureFindProviderApi>(new HttpClient { BaseAddress = new Uri(app.Server.BaseUrl + "/search") }, new RefitSettings { ContentSerializer = new NewtonsoftJsonContentSerializer() });
            // The Refit client is registered only in this child scope, so IProviderSearch resolves
            // with it while the root container keeps its own registration. Disposing the scope at
            // the end of the test discards it.
            using var scope = ContainerBootstrap.Container.BeginLifetimeScope(b => b.RegisterInstance(index).As<IAzureFindProviderApi>());
            var search = scope.Resolve<IProviderSearch>();

            // The second argument bounds the search. Around the device, 5 yields only the city
            // centre practice, while a Melbourne point with 0.1 still returns a Carlton practice
            // first.
            Assert.Equal(new[] { "City medical centre" }, (await search.GetDoctorsAsync(Device, 5)).Select(p => p.Name));
            Assert.Equal("Carlton family doctors", (await search.GetDoctorsAsync(new Position(-37.8136, 144.9631), 0.1)).First().Name);
            // The "2000-SYDNEY" boundary comes back as a single ring. Its first and last points
            // are equal, which closes the polygon, and every point lies within 0.02 degrees of the
            // suburb's centre.
            var boundary = (await search.SearchForBoundariesAsync("2000-SYDNEY")).Single();
            Assert.Equal(boundary.First(), boundary.Last());
            Assert.All(boundary, p => Assert.True(Math.Abs(p.Latitude + 33.8688) < 0.02 && Math.Abs(p.Longitude - 151.2093) < 0.02));
        }

        [Fact]
        public async Task ClaimProviderIsFoundByNumberOrByNameAtItsPostcodeForTheClaimType()
        {
            var api = ServerApi.For<IProviderApi>(app);

            // Looking up an unknown provider number yields null rather than an error. A name
            // search at postcode 2000 matches Harbour Dental for the third argument 1, but returns
            // nothing for 2.
            Assert.Equal("Harbour Dental", (await api.GetProviderByIdAsync("2401001A", default)).ProviderName);
            Assert.Null(await api.GetProviderByIdAsync("0009999", default));
            Assert.Equal(new[] { "2401001A" }, (await api.GetProvidersByNameAsync("harbour", "2000", 1, default)).Select(p => p.ProviderId));
            Assert.Empty(await api.GetProvidersByNameAsync("harbour", "2000", 2, default));
        }

        [Fact]
        public async Task NearestCentreShowsTheBranchClosestToTheDevice()
        {
            // Ordering branches by geo.distance to the device and keeping $top=1 returns the
            // nearest branch. The WKT POINT takes longitude before latitude.
            // FormattableString.Invariant keeps a '.' decimal separator whatever the test culture.
            var branch = (await this.GetAsync<ProviderLocationResponse>(FormattableString.Invariant(
                $"/search/branches/docs?&search=*&$orderby=geo.distance(LocationPoint, geography'POINT({Device.Longitude} {Device.Latitude})')&$top=1"))).Results.Single();
            // The nearest-centre route is started and the test waits for it before the centre
            // message is sent, so the screen is already listening when the branch arrives.
            app.Run("start route=nearest-centre", "wait");

            // As NearestCentreFinder hands on the branch it found.
            ContainerBootstrap.Container.Resolve<IMessenger>().Send(new CentreHolder(new BravavelCentre(branch)));

            // The map marker's coordinates are the branch's own location, as they appear in the
            // screen dump.
            Assert.Equal("Sydney CBD", branch.BranchName);
            Assert.Contains("marker -33.8704,151.2078", app.Run("wait", "screen"));
        }

        [Fact]
        public void DistanceToTheCentreIsInMetresUnderAKilometreThenInKilometres()
        {
            var contact = ViewModelLocator.Instance.Resolve<ContactUsViewModel>();
            // The displayed distance is measured from the branch service's last known location, so
            // the test waits up to 30 seconds for that location to exist before asking for any
            // distance.
            Assert.True(SpinWait.SpinUntil(() => ContainerBootstrap.Container.Resolve<INearestBranchService>().LastKnownLocation != null, TimeSpan.FromSeconds(30)));

            // One degree of latitude is about 111.2 km. A 0.002° shift is about 222 m and shows as
            // whole metres. A 0.02° shift is about 2.224 km and shows as "2.22 km". A 0.2° shift
            // is about 22.24 km and shows as "22 km" with no decimals.
            Assert.Matches(@"^\d+ m$", DistanceTo(contact, new Position(Device.Latitude - 0.002, Device.Longitude)));
            Assert.Equal("2.22 km", DistanceTo(contact, new Position(Device.Latitude - 0.02, Device.Longitude)));
            Assert.Equal("22 km", DistanceTo(contact, new Position(Device.Latitude - 0.2, Device.Longitude)));
        }

        [Fact]
        public void OnlyPositionsWithinAustraliasRegionsCountAsInAustralia()
        {
            var location = ContainerBootstrap.Container.Resolve<ILocationService>();

            // The device is inside the regions. A point in New Zealand is outside them. A null
            // position gives false instead of throwing.
            Assert.True(location.IsLocatedInAustralia(Device));
            Assert.False(location.IsLocatedInAustralia(new Position(-36.8485, 174.7633)));
            Assert.False(location.IsLocatedInAustralia(null));
        }

        [Fact]
        public async Task ExtrasSearchListsAClinicOnceWhateverTheNumberOfItsPractitioners()
        {
            // The app's provider search with its BFF search API (README) aimed at the server: two dentists work at Harbour Dental.
            using var scope = ContainerBootstrap.Container.BeginLifetimeScope(b => b.RegisterInstance(ServerApi.For<IFindProviderApi>(app)).As<IFindProviderApi>());
            // The dentist search for extras at radius 10000 goes through the app's search service
            // over the server's find-provider route.
            var found = await scope.Resolve<IProviderSearch>().GetProvidersAsync(ProviderCategory.ExtraProvider, ProviderType.Dentist, Device, 10000, 1000);

            // The clinic appears once, ahead of its two practitioners, even though both of them
            // list it.
            Assert.Equal(new[] { "Harbour Dental", "Dr Mia Chen", "Dr Omar Haddad" }, found.Select(p => p.Name));
        }

        [Fact]
        public void ProviderWhoseLastSuspensionEndedYearsAgoCanBeChosen()
        {
            // One suspension ended three years ago, so that provider counts as expired and can be
            // chosen. The other runs until a year from now, so that provider still counts as
            // suspended.
            var provider = new HealthProvider { SuspendedCeasedHistory = new[] { new SuspensionPeriod { StartDate = DateTime.Today.AddYears(-4), EndDate = DateTime.Today.AddYears(-3) } } };
            var suspended = new HealthProvider { SuspendedCeasedHistory = new[] { new SuspensionPeriod { StartDate = DateTime.Today.AddYears(-1), EndDate = DateTime.Today.AddYears(1) } } };

            Assert.True(provider.IsSuspensionExpired());
            Assert.False(suspended.IsSuspensionExpired());
        }

        [Fact]
        public void PracticePageShownAgainMarksItsPracticeOnTheMap()
        {
            // Fragment managers are touched only on the main looper. The practice page is found as
            // the single PracticeDetailFragment inside the last MainActivity's provider detail
            // fragment.
            app.Run("start route=provider-detail", "wait");
            var details = ViewModelLocator.Instance.Resolve<ProviderDetailsViewModel>();
            var page = (PracticeDetailFragment)null;
            Android.OS.Looper.MainLooper.Invoke(() => page = Android.App.ActivityThread.Stack.OfType<MainActivity>().Last().SupportFragmentManager.Fragments
                .OfType<ProviderDetailFragment>().Last().ChildFragmentManager.Fragments.OfType<PracticeDetailFragment>().Single());

            // The page's view is destroyed and made again, as when its screen leaves and comes back, once for each practice.
            foreach (var location in new[] { new Position(-33.8671, 151.2071), new Position(-33.8704, 151.2078) })
            {
                // The view is detached first, the criteria are changed while no view exists, and
                // then the view is attached again. The rebuilt view therefore has to read the new
                // practice. CommitNow applies each transaction before the next step.
                Android.OS.Looper.MainLooper.Invoke(() => page.ParentFragmentManager.BeginTransaction().Detach(page).CommitNow());
                details.ProviderParameter = new ProviderSearchCriteria(true, Device, new Practice { Name = "Harbour Dental", Location = location }, ProviderCategory.ExtraProvider, ProviderType.Dentist);
                Android.OS.Looper.MainLooper.Invoke(() => page.ParentFragmentManager.BeginTransaction().Attach(page).CommitNow());

                // The marker text is formatted with invariant culture so it matches the screen
                // dump's '.' decimals.
                Assert.Contains(FormattableString.Invariant($"marker {location.Latitude},{location.Longitude}"), app.Run("wait", "screen"));
            }
        }

        [Fact]
        public void PharmacySearchShownAgainKeepsItsFoundResultsAndShowsNoError()
        {
            // This scope adds the service and repository modules on top of the root container, so
            // the pharmacy flow resolves with them.
            using var scope = ContainerBootstrap.Container.BeginLifetimeScope(b => { b.RegisterModule<ServiceModule>(); b.RegisterModule<RepositoryModule>(); });
            var chosen = new HealthProvider { ProviderId = "2401001A", ProviderName = "Harbour Pharmacy" };
            // The claim flow is set up as if a search at postcode 2000 had already found and
            // selected Harbour Pharmacy.
            var flow = scope.Resolve<PharmacyClaimViewModel>();
            (flow.CurrentModality, flow.SearchMode, flow.ProviderPharmacy, flow.PostCode) = (new ClaimForm { ModalityId = 1 }, PharmacySearchScope.First, "harbour", "2000");
            (flow.SearchResults, flow.SelectedProvider) = (new ObservableCollection<HealthProvider> { chosen }, chosen);
            // A fresh search view model is linked to that flow. CopyFromClaimFlow then has to
            // rebuild its state from the flow alone.
            var search = scope.Resolve<ProviderSearchViewModel3>();
            search.ClaimFlow = flow;

            // As the pharmacy step's screen does when it is shown again, on a fresh search view model.
            Android.OS.Looper.MainLooper.Invoke(search.CopyFromClaimFlow);

            // No generic error dialog may appear, and the copied results must count as a
            // successful match.
            Assert.DoesNotContain("GenericErrorDialog", app.Run("wait", "screen"));
            Assert.True(search.FoundProvidersMatchingCriteria);
        }

        /// <summary>
        /// Sends the app's centre message with a test centre at the given location. It waits up to
        /// 30 seconds for the view model to hold that exact instance (reference equality), then
        /// returns the formatted distance text.
        /// </summary>
        private static string DistanceTo(ContactUsViewModel contact, Position location)
        {
            // Only the location matters here; the distance text is computed from it.
            var centre = new BravavelCentre("Test centre", "1 Test Street", null, "Sydney", "NSW", "2000", location);
            ContainerBootstrap.Container.Resolve<IMessenger>().Send(new CentreHolder(centre));
            Assert.True(SpinWait.SpinUntil(() => contact.NearestBravavelCentre == centre, TimeSpan.FromSeconds(30)));
            return contact.NearestBravavelCentreDistance;
        }

        /// <summary>
        /// Builds the app's ProviderSearchRequest for extras providers around the device. It
        /// serializes the request with Newtonsoft and posts it to /api/FindProvider/ followed by
        /// the endpoint name ("PersonAtLocation" or "Location").
        /// </summary>
        private Task<FacilityResponse> SearchAsync(string endpoint, string subType, double radius, int maxResults)
        {
            var request = new ProviderSearchRequest
            {
                Type = WellKnownProviderCategories.ExtraProvider,
                SubType = subType,
                SearchPoint = (GeoPoint)Device,
                Radius = radius,
                MaxResults = maxResults,
            };
            return this.SendAsync<FacilityResponse>(new HttpRequestMessage(HttpMethod.Post, "/api/FindProvider/" + endpoint)
            {
                Content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json"),
            });
        }

        /// <summary>
        /// GET counterpart to SearchAsync, used for the search-index routes.
        /// </summary>
        private Task<T> GetAsync<T>(string path) => this.SendAsync<T>(new HttpRequestMessage(HttpMethod.Get, path));

        /// <summary>
        /// Uses one HttpClient per call, disposed afterwards. Because every path starts with '/',
        /// it resolves against the host root of BaseUrl.
        /// </summary>
        private async Task<T> SendAsync<T>(HttpRequestMessage request)
        {
            using var client = new HttpClient { BaseAddress = new Uri(app.Server.BaseUrl) };
            using var response = await client.SendAsync(request);
            // A non-2xx status throws here, so a failing route fails the test instead of having
            // its error body deserialized.
            response.EnsureSuccessStatusCode();
            return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task MembersFirstInfoOfANonOpticalPracticeOpensTheNonOpticalMembersFirstPage()
        {
            // A Members First practice whose provider type is not optical should lead to the
            // non-optical Members First info link.
            var details = ContainerBootstrap.Container.Resolve<ProviderDetailsViewModel>();
            details.ProviderParameter = new ProviderSearchCriteria(true, Device, new Practice { Name = "Harbour Dental", Type = PartnershipType.MembersFirst }, ProviderCategory.ExtraProvider, ProviderType.Dentist);
            // The expected address is read from the app's own configuration service, so the test
            // follows whatever value it holds.
            var expected = await ContainerBootstrap.Container.Resolve<IConfigurationService>().GetUriAsync(ConfigurationKeys.MemberFirstNonOpticalInfoUrl);
            var asked = new TaskCompletionSource<Android.Content.Intent>();
            var outside = Android.App.ActivityThread.ExternalIntent;
            // Intercepts the next external intent. TrySetResult keeps only the first one.
            Android.App.ActivityThread.ExternalIntent = intent => asked.TrySetResult(intent);
            try
            {
                Android.OS.Looper.MainLooper.Invoke(() => details.ShowPartnershipInfoCommand.Execute(null));
                // Waits up to AppFixture.Patience for the command to hand an intent outward.
                Assert.True(asked.Task.Wait(AppFixture.Patience));
            }
            finally
            {
                // Restores the previous external-intent handler even when the wait fails.
                Android.App.ActivityThread.ExternalIntent = outside;
            }

            // The intent's data must be exactly the configured address.
            Assert.Equal(expected.AbsoluteUri, asked.Task.Result.Data.ToString());
        }

        [Fact]
        public void MapIsAskedForTheWholeAddress()
        {
            // As the provider's and the centre's directions buttons hand an address to the maps app.
            const string address = "Shop 2 & 3, 10 King St, Sydney NSW 2000";
            // The address contains '&', commas and spaces. These must survive encoding into the
            // maps intent.
            var asked = new TaskCompletionSource<Android.Content.Intent>();
            var outside = Android.App.ActivityThread.ExternalIntent;
            Android.App.ActivityThread.ExternalIntent = intent => asked.TrySetResult(intent);
            try
            {
                Android.OS.Looper.MainLooper.Invoke(() => ContainerBootstrap.Container.Resolve<IMapNavigator>().NavigateTo(address));
                // Lets the app settle before the handler is restored, so a late intent is still
                // caught.
                app.Run("wait");
            }
            finally
            {
                Android.App.ActivityThread.ExternalIntent = outside;
            }

            Assert.True(asked.Task.Wait(AppFixture.Patience));
            // GetQueryParameter decodes "q", so equality shows the whole address was sent and
            // nothing was cut at the '&'.
            Assert.Equal(address, asked.Task.Result.Data.GetQueryParameter("q"));
        }
    }
}
