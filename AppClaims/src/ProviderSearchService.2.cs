/*
 * Finds healthcare providers, doctors, suburb boundaries and postcode suburbs through two remote
 * APIs, and turns the responses into app models. Filter lists combine a cached type-code request
 * with a remote feature flag. A provider search builds a Search, picks one of two search endpoints
 * by category and type, then maps each result into a Practice with address, phone, distance,
 * priority order and partnership type. An empty provider search is tried once more with a result
 * cap of 30. Most public paths catch failures, log them and return null, and cancellation also
 * ends in a silent null.
 */
namespace App.Claims;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Model;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.FindProvider;
using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider;
using Refit;

/// <summary>
/// Find provider service.
/// </summary>
internal sealed class ProviderSearchService : BoundaryService
{
    #region Constants

    private const string PrimaryDefinitionBrand = "mybupa.provider.types";
    #endregion

    #region Constructors

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="cacheService">The cache service.</param>
    /// <param name="azureHttpCachedClient">The local azure HTTP cached client.</param>
    /// <param name="loggingService">Logging service.</param>
    /// <param name="connectedFindProviderApi">Connected find provider api.</param>
    /// <param name="analyticsTracker">The analytics tracker.</param>
    /// <param name="remoteConfiguration">The remote configuration.</param>
    public ProviderSearchService(
        Lazy<ICacheService> cacheService,
        Lazy<IAzureFindProviderApi> azureHttpCachedClient,
        Lazy<ILoggingService> loggingService,
        Lazy<IFindProviderApi> connectedFindProviderApi,
        Lazy<IAnalyticsTracker> analyticsTracker,
        Lazy<IRemoteConfiguration> remoteConfiguration)
    {
        // Each dependency is kept as a Lazy and is only resolved through .Value when a method
        // first needs it, so construction resolves nothing.
        this.cacheService = cacheService;
        this.azureHttpCachedClient = azureHttpCachedClient;
        this.loggingService = loggingService;
        this.connectedFindProviderApi = connectedFindProviderApi;
        this.analyticsTracker = analyticsTracker;
        this.remoteConfiguration = remoteConfiguration;
    }
    #endregion

    /// <inheritdoc />
    public Task<IList<ProviderFilter2>> GetProviderFiltersAsync(bool doctorsOnly)
    {
        // Convenience overload that cannot be cancelled.
        return this.GetProviderFiltersAsync(doctorsOnly, CancellationToken.None);
    }

    /// <inheritdoc />
    public async Task<IList<ProviderFilter2>> GetProviderFiltersAsync(bool doctorsOnly, CancellationToken cancellationToken)
    {
        // A doctors-only filter is a single Doctor category with no types, and neither the cache
        // nor the feature flag is consulted.
        if (doctorsOnly)
        {
            return new List<ProviderFilter2> { new ProviderFilter2 { Category = ProviderCategory.Doctor } };
        }

        // Type codes are read through the cache service, with HandleGetTypeCodesRequest as the
        // loader and a 30-day expiry. Both this task and the flag lookup start before either is
        // awaited, so the two requests run at the same time.
        var providerTypesTask = this.cacheService.Value.GetAsync<IList<ProviderCode>>(
            ResourceStrings.GetString(39942),
            this.HandleGetTypeCodesRequest,
            TypesExpiry,
            cancellationToken);
        var isFeatureOnTask = this.IsFeatureOnAsync();

        // If either task faults, its exception propagates from here, because this method has no
        // try/catch. The two awaits below only read results that are already complete.
        await Task.WhenAll(providerTypesTask, isFeatureOnTask);

        var providerTypesResponse = await providerTypesTask;
        var isFeatureOn = await isFeatureOnTask;

        return this.GetProviderFilters(providerTypesResponse, isFeatureOn);
    }

    /// <inheritdoc />
    public Task<IList<Practice>> GetProvidersAsync(ProviderCategory category, ProviderType? type, Position location, double? radius, int? maxResults)
    {
        return this.GetProvidersAsync(category, type, location, radius, maxResults, CancellationToken.None);
    }

    /// <inheritdoc />
    public async Task<IList<Practice>> GetProvidersAsync(ProviderCategory category, ProviderType? type, Position location, double? radius, int? maxResults, CancellationToken cancellationToken)
    {
        // Any category other than ExtraProvider, MedicalProvider and Hospital is sent as
        // "Practitioner", and a null type is sent as an empty subtype.
        var categoryType = this.GetProviderCategoryType(category);
        var typeValue = this.GetProviderTypeValue(type);

        // An absent radius becomes 10000 and an absent result cap becomes 1000.
        var search = new Search
        {
            Type = categoryType,
            SubType = typeValue,
            SearchPoint = (GeoPoint)location,
            Radius = radius ?? 10000,
            MaxResults = maxResults ?? 1000,
        };

        try
        {
            // The value 30 also marks the retry. The retry call passes it as maxResults, so a call
            // that arrives with 30 is not retried again. Trace: maxResults null becomes 1000, the
            // result is empty, then a second call runs with radius 10000 and cap 30, and its
            // result is returned as it is, even if empty. A caller that passes 30 directly also
            // gets no retry.
            const int PracticeResultMaxRetryCounter = 30;

            var searchResults = await this.SearchProvidersAsync(
                category,
                type,
                search,
                location,
                cancellationToken);

            cancellationToken.ThrowIfCancellationRequested();

            var isInvalidSearch = maxResults == PracticeResultMaxRetryCounter;

            // Non-empty results return at once. Null or empty results return unchanged only on the
            // capped call.
            if (searchResults?.Any() == true || isInvalidSearch)
            {
                return searchResults;
            }

            // The retry always uses CoordinatesRadiusLimit (10000), so when no radius was given it
            // differs from the first call only in the cap of 30.
            return await this.GetProvidersAsync(
                category,
                type,
                location,
                CoordinatesRadiusLimit,
                PracticeResultMaxRetryCounter,
                cancellationToken);
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception exception)
        {
            // Records a handled exception and an analytics event, then falls through to null.
            // Cancellation also yields null, but nothing is logged for it.
            await this.LogExceptionAsync(exception);
        }

        return null;
    }

    /// <inheritdoc />
    public Task<IList<Practice>> GetDoctorsAsync(Position location, double? radius)
    {
        return this.GetDoctorsAsync(location, radius, CancellationToken.None);
    }

    /// <inheritdoc />
    public async Task<IList<Practice>> GetDoctorsAsync(Position location, double? radius, CancellationToken cancellationToken)
    {
        try
        {
            // The API takes longitude before latitude. With no radius given, the search uses
            // 10000.
            var doctorApiResponse = await this.azureHttpCachedClient.Value.GetDoctorsByLocationAsync(
                location.Longitude,
                location.Latitude,
                radius.HasValue ? radius.Value : RecognisedPractitionerSearchRadiusMeters,
                cancellationToken);
            // A null response, null Results or an empty list triggers the nearest-doctors lookup
            // with a fixed radius of 1000.
            if (!(doctorApiResponse?.Results?.Any() ?? false))
            {
                // Fall back to the nearest doctors
                cancellationToken.ThrowIfCancellationRequested();
                doctorApiResponse = await this.azureHttpCachedClient.Value.GetNearestDoctorsAsync(
                    location.Longitude,
                    location.Latitude,
                    RecognisedPractitionerNearestSearchRadiusMeters,
                    cancellationToken);
            }

            var practices = new List<Practice>();

            // If the fallback response or its Results is null, this loop throws. The general catch
            // below logs it, and the method returns null.
            foreach (var searchResult in doctorApiResponse.Results)
            {
                var practice = Practice.FromProviderLocation(searchResult, location);
                // A doctor with no id gets a new GUID in "N" format (32 hex digits, no hyphens),
                // so that id is different on every call.
                if (string.IsNullOrEmpty(practice.PracticeId))
                {
                    practice.PracticeId = Guid.NewGuid().ToString("N");
                }

                practices.Add(practice);
            }

            return practices;
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception ex)
        {
            await this.LogExceptionAsync(ex);
        }

        return null;
    }

    /// <inheritdoc />
    public Task<List<List<Position>>> SearchForBoundariesAsync(string suburb)
    {
        return this.SearchForBoundariesAsync(suburb, CancellationToken.None);
    }

    /// <inheritdoc />
    public async Task<List<List<Position>>> SearchForBoundariesAsync(string suburb, CancellationToken cancellationToken)
    {
        try
        {
            var suburbBoundaries = await this.azureHttpCachedClient.Value
                .GetSuburbBoundariesAsync(suburb, cancellationToken);

            cancellationToken.ThrowIfCancellationRequested();

            // Only the Shape of the first result is used. Any further results are ignored.
            var boundary = suburbBoundaries?.Results?
                .FirstOrDefault()?.Shape;

            // With no result or an empty shape there is nothing to decode, so the method returns
            // null.
            if (string.IsNullOrEmpty(boundary))
            {
                return null;
            }

            // The shape is Base64-encoded WKB. Bad Base64 throws FormatException, which the
            // general catch logs before returning null.
            var geoJsonGeometry = GeoJSON.Net.Contrib.Wkb.WkbConverter.ToGeoJSONGeometry(Convert.FromBase64String(boundary));

            // For a polygon, only the first ring is kept; in GeoJSON that is the exterior ring, so
            // holes are dropped. Each coordinate becomes Position(latitude, longitude), and the
            // ring is wrapped in a one-element list.
            if (geoJsonGeometry is GeoJSON.Net.Geometry.Polygon polygon)
            {
                var list = polygon.Coordinates?.FirstOrDefault()?.Coordinates?
                    .Select(c => new Position(c.Latitude, c.Longitude))
                    .ToList();

                return new List<List<Position>> { list };
            }

            // For a multipolygon, each polygon adds its first ring, or a null entry if it has
            // none. Any other geometry type falls through to the null return.
            if (geoJsonGeometry is GeoJSON.Net.Geometry.MultiPolygon multiPolygon)
            {
                var multiPolygonList = new List<List<Position>>();

                foreach (var coordinates in multiPolygon.Coordinates)
                {
                    var list = coordinates.Coordinates?.FirstOrDefault()?.Coordinates?
                        .Select(c => new Position(c.Latitude, c.Longitude))
                        .ToList();

                    multiPolygonList.Add(list);
                }

                return multiPolygonList;
            }
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception ex)
        {
            // This path only logs. Unlike LogExceptionAsync, it records no analytics event.
            await this.loggingService.Value.LogHandledExceptionAsync(ex);
        }

        return null;
    }

    /// <inheritdoc />
    public Task<IList<PostcodeSuburb>> SearchForSuburbAsync(string postCode, string suburbName)
    {
        return this.SearchForSuburbAsync(postCode, suburbName, CancellationToken.None);
    }

    /// <inheritdoc />
    public async Task<IList<PostcodeSuburb>> SearchForSuburbAsync(
        string postCode,
        string suburbName,
        CancellationToken cancellationToken)
    {
        // The postcode and suburb-name lookups run at the same time. Their failures are not caught
        // here and propagate to the caller. The postcode results come first in the array.
        var localityResults = await Task.WhenAll(
            this.GetBySuburbAsync(postCode, cancellationToken),
            this.GetSubLocalitiesBySuburbName(suburbName, cancellationToken));

        IEnumerable<Locality> localities;

        // When both inputs are given, the two result sets are merged, deduplicated by Id (first
        // occurrence wins) and then filtered by case-insensitive prefixes on both fields. Example:
        // postcode "30" and suburb "north" keep a locality with postcode "3051" named "North
        // Side".
        if (!string.IsNullOrEmpty(postCode) && !string.IsNullOrEmpty(suburbName))
        {
            localities = localityResults
                .SelectMany(l => l)
                .DistinctBy(l => l.Id)
                .Where(l => l.Postcode.StartsWith(postCode, StringComparison.OrdinalIgnoreCase)
                            && l.LocalityName.StartsWith(suburbName, StringComparison.OrdinalIgnoreCase));
        }
        else
        {
            // When either input is empty, everything both lookups returned is kept, deduplicated
            // by Id, with no prefix filtering.
            localities = localityResults
                .SelectMany(l => l)
                .DistinctBy(l => l.Id);
        }

        return localities.Select(PostcodeSuburb.FromLocation).ToList();
    }

    /// <summary>
    /// Logs the exception as handled, then records a FindProviderError analytics event that carries
    /// only the exception message.
    /// </summary>
    private async Task LogExceptionAsync(Exception exception)
    {
        await this.loggingService.Value.LogHandledExceptionAsync(exception);
        this.analyticsTracker.Value.LogEvent(
            AnalyticsEvents.FindProviderError,
            new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(AnalyticsEvents.Message, exception.Message),
            },
            false,
            false,
            null);
    }

    /// <summary>
    /// Queries by postcode. It returns the response's Results, and a null response throws here.
    /// </summary>
    private async Task<IList<Locality>> GetBySuburbAsync(string postCode, CancellationToken cancellationToken)
    {
        var locality = await this.azureHttpCachedClient.Value.GetByPostCodeAsync(postCode, cancellationToken);
        return locality.Results;
    }

    private async Task<IList<Locality>> GetSubLocalitiesBySuburbName(
        string suburbName,
        CancellationToken cancellationToken)
    {
        var locality = await this.azureHttpCachedClient.Value.GetBySuburbNameAsync(suburbName, cancellationToken);
        return locality.Results;
    }

    private async Task<IList<Practice>> SearchProvidersAsync(
        ProviderCategory category,
        ProviderType? type,
        Search search,
        Position location,
        CancellationToken cancellationToken)
    {
        // Hospitals and optical extra providers use the plain search endpoint. Every other
        // category and type uses the at-location endpoint.
        var useSearchResults = category == ProviderCategory.Hospital
            || (category == ProviderCategory.ExtraProvider && type == ProviderType.Optical);

        var searchResults = useSearchResults
            ? await this.GetPracticesAsync(category, type, search, location, cancellationToken)
            : await this.GetPracticesAtLocationAsync(category, type, search, location, cancellationToken);

        // Copies the results into a List, and null stays null.
        return searchResults?.ToList();
    }

    /// <summary>
    /// Failures are logged here and turned into null. GetProvidersAsync then treats the search as
    /// empty and may retry it.
    /// </summary>
    private async Task<IList<Practice>> GetPracticesAsync(
        ProviderCategory category,
        ProviderType? type,
        Search search,
        Position location,
        CancellationToken cancellationToken)
    {
        try
        {
            var searchResults = await this.connectedFindProviderApi
                .Value
                .GetSearchResultsAsync(search, cancellationToken);

            return this.MapSearchResultsToPractice(category, type, searchResults, location);
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception ex)
        {
            await this.LogExceptionAsync(ex);
        }

        return null;
    }

    /// <summary>
    /// Same handling as GetPracticesAsync, but calls the at-location endpoint.
    /// </summary>
    private async Task<IList<Practice>> GetPracticesAtLocationAsync(
        ProviderCategory category,
        ProviderType? type,
        Search search,
        Position location,
        CancellationToken cancellationToken)
    {
        try
        {
            var searchResults = await this.connectedFindProviderApi
                .Value
                .GetSearchResultsAtLocationAsync(search, cancellationToken);

            return this.MapSearchResultsToPractice(category, type, searchResults, location);
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception ex)
        {
            await this.LogExceptionAsync(ex);
        }

        return null;
    }

    /// <summary>
    /// Builds the result list in response order and drops any entry whose Name is already present.
    /// For extra providers that are not optical, it can also insert an organisation entry ahead of
    /// a person.
    /// </summary>
    private IList<Practice> MapSearchResultsToPractice(
        ProviderCategory category,
        ProviderType? type,
        SearchResults searchResult,
        Position location)
    {
        var practice = new List<Practice>();
        // A null response, null Results or no results gives an empty list, not null, so the
        // caller's empty check can trigger a retry.
        if (!(searchResult?.Results is { } results) || !results.Any())
        {
            return practice;
        }

        foreach (var result in results)
        {
            // A result without a person name is mapped as a facility. A result with one is mapped
            // as a person, whose organisation name comes from the facility name. Both branches set
            // practiceType.
            var supportingPractice = string.IsNullOrEmpty(result.PersonName)
                ? this.GetPracticeFromFacilityResult(result, out var practiceType)
                : this.GetPracticeFromPersonResult(category, result, out practiceType);

            // Address, phone, distance and location are filled in first. Then the first agreement
            // code sets the partnership type.
            UpdatePracticeWithSearchResults(result, supportingPractice, location);
            SetPracticeType(supportingPractice, practiceType);

            // Hospitals always end with type None and are not practices, overriding what
            // SetPracticeType assigned.
            if (category == ProviderCategory.Hospital)
            {
                supportingPractice.Type = PartnershipType.None;
                supportingPractice.IsPractice = false;
            }

            if (type == ProviderType.Optical)
            {
                supportingPractice.IsPractice = false;
            }

            // Each person result can add a copy for its organisation, unless a practice entry with
            // that name already exists. Example: two dentists at "Smile Clinic" give "Smile
            // Clinic", dentist one, dentist two. The second dentist finds the clinic entry and
            // adds no second copy.
            var isExtraProviderAndNotOptical = category == ProviderCategory.ExtraProvider && type != ProviderType.Optical;
            if (isExtraProviderAndNotOptical)
            {
                if (!practice.Any(r => r.IsPractice && r.Name == supportingPractice.OrganizationName))
                {
                    practice.Add(CopyPracticesIfNeeded(supportingPractice));
                }
            }

            // The name check covers every earlier entry, organisation copies included. A later
            // facility result whose name matches a copy is therefore dropped.
            if (!practice.Any(p => p.Name == supportingPractice.Name))
            {
                practice.Add(supportingPractice);
            }
        }

        return practice;
    }

    /// <summary>
    /// Maps the first agreement code onto a partnership type. A null code leaves Type as it was.
    /// </summary>
    private static void SetPracticeType(Practice practice, ProviderAgreement? providerAgreement)
    {
        if (providerAgreement is null)
        {
            return;
        }

        switch (providerAgreement.Value)
        {
            case ProviderAgreement.Partners:
                practice.Type = PartnershipType.Partner;
                break;
            case ProviderAgreement.MembersFirstPlatinum:
                practice.Type = PartnershipType.MembersFirstPlatinum;
                break;
            case ProviderAgreement.MembersFirst:
                practice.Type = PartnershipType.MembersFirst;
                break;
            case ProviderAgreement.MembersFirstUltimate:
                practice.Type = PartnershipType.MembersFirstUltimate;
                break;
            // Bravavel-owned optical providers and any unlisted agreement value both map to None.
            case ProviderAgreement.BravavelOwnedOpticalProvider:
            default:
                practice.Type = PartnershipType.None;
                break;
        }
    }

    /// <summary>
    /// A facility result takes the first agreement code, priority 0, the facility name, and is
    /// always a practice. It falls back to a new GUID id when there is no provider number.
    /// </summary>
    private Practice GetPracticeFromFacilityResult(
        SearchResult searchResult,
        out ProviderAgreement? agreementFromSearchResult)
    {
        var providerAgreement = searchResult.AgreementCodes?.FirstOrDefault();
        agreementFromSearchResult = providerAgreement;
        var practice = new Practice
        {
            PracticeId = searchResult.ProviderNumber ?? Guid.NewGuid().ToString("N"),
            PriorityOrder = 0,
            Web = this.GetWebValidValue(searchResult.FacilityWebsite),
            Name = searchResult.FacilityName,
            IsPractice = true,
        };

        return practice;
    }

    /// <summary>
    /// A person result gets its priority from RetrievePriorityOrder, using the first agreement code
    /// and the ownership flag, where null counts as false.
    /// </summary>
    private Practice GetPracticeFromPersonResult(
        ProviderCategory category,
        SearchResult searchResult,
        out ProviderAgreement? agreementFromSearchResult)
    {
        var agreementCodes = searchResult.AgreementCodes;
        var providerAgreement = agreementCodes?.FirstOrDefault();
        agreementFromSearchResult = providerAgreement;

        var practice = new Practice
        {
            PracticeId = searchResult.ProviderNumber ?? Guid.NewGuid().ToString("N"),
            PriorityOrder = RetrievePriorityOrder(
                agreementFromSearchResult,
                searchResult.IsBravavelOwned ?? false),
            Web = this.GetWebValidValue(searchResult.FacilityWebsite),
        };

        // For hospitals the facility name is used. For every other category the person name is
        // used, and the facility becomes the organisation name that MapSearchResultsToPractice
        // groups under.
        if (category == ProviderCategory.Hospital)
        {
            practice.Name = searchResult.FacilityName;
        }
        else
        {
            practice.Name = searchResult.PersonName;
            practice.OrganizationName = searchResult.FacilityName;
        }

        return practice;
    }

    /// <summary>
    /// Builds an organisation-level practice from a person entry. It copies contact details,
    /// location, distance, type and priority, and gets a fresh GUID id so it never shares the
    /// person's id. OrganizationName and IsBravavelOwnedOpticalProvider are not copied.
    /// </summary>
    private static Practice CopyPracticesIfNeeded(Practice practice)
    {
        return new Practice
        {
            PracticeId = Guid.NewGuid().ToString("N"),
            Name = practice.OrganizationName,
            IsPractice = true,
            Address = practice.Address,
            AdditionalInfo = practice.AdditionalInfo,
            Web = practice.Web,
            Distance = practice.Distance,
            Location = practice.Location,
            Type = practice.Type,
            PhoneNumber = practice.PhoneNumber,
            PriorityOrder = practice.PriorityOrder,
        };
    }

    private static void UpdatePracticeWithSearchResults(
        SearchResult searchResult,
        Practice practice,
        Position position)
    {
        // Explicit conversion of the result location to Position. The null check further down
        // allows for a null point.
        var point = (Position)searchResult.Location;

        // Example: street "1 Main St", no second line, suburb "Town", state "NSW", postcode "2000"
        // gives "1 Main St, Town, NSW, 2000".
        var address = string.Empty;
        if (!string.IsNullOrEmpty(searchResult.StreetAddress1))
        {
            address += searchResult.StreetAddress1;
        }

        if (!string.IsNullOrEmpty(searchResult.StreetAddress2))
        {
            address = $"{address}, {searchResult.StreetAddress2}";
        }

        address = $"{address}, {searchResult.Suburb}, " +
                  $"{searchResult.State}, {searchResult.Postcode}";

        practice.Address = address;

        if (!string.IsNullOrEmpty(searchResult.FacilityPhone))
        {
            // A number without a leading "+" gets one. An empty phone leaves PhoneNumber
            // untouched.
            practice.PhoneNumber = searchResult.FacilityPhone.StartsWith("+") ? searchResult.FacilityPhone : $"+{searchResult.FacilityPhone}";
        }

        // Distance is set only when both points exist, but Location is assigned even when the
        // point is null.
        if (position != null && point != null)
        {
            practice.Distance = point.CalculateDistance(position);
        }

        practice.Location = point;
        practice.IsBravavelOwnedOpticalProvider = searchResult.AgreementCodes?.Contains(ProviderAgreement.BravavelOwnedOpticalProvider) ?? false;
    }

    /// <summary>
    /// Rank values: MembersFirstPlatinum is 0, Partners is 1, MembersFirst is 2 when owned and 3
    /// otherwise. Any other code, or no code at all, is 4 when owned and 5 otherwise. Facility
    /// results skip this and use 0.
    /// </summary>
    private static int RetrievePriorityOrder(ProviderAgreement? agreementCode, bool isBravavelOwned)
    {
        if (agreementCode.HasValue)
        {
            switch (agreementCode.Value)
            {
                case ProviderAgreement.MembersFirstPlatinum:
                    return 0;

                case ProviderAgreement.Partners:
                    return 1;

                case ProviderAgreement.MembersFirst:
                    return isBravavelOwned ? 2 : 3;
            }
        }

        return isBravavelOwned ? 4 : 5;
    }

    /// <summary>
    /// Returns the website as an absolute URI, or an empty string when it cannot be parsed.
    /// </summary>
    private string GetWebValidValue(string website)
    {
        if (string.IsNullOrEmpty(website))
        {
            return string.Empty;
        }

        try
        {
            var uri = new UriBuilder(website).Uri;
            if (uri.IsAbsoluteUri)
            {
                return uri.AbsoluteUri;
            }
        }
        catch (UriFormatException exception)
        {
            // Resuming execution, it's not a critical issue.
            this.loggingService.Value.LogHandledException(exception);
        }

        return string.Empty;
    }

    /// <summary>
    /// These strings are sent as the search Type. Doctor and any other category fall back to
    /// "Practitioner".
    /// </summary>
    private string GetProviderCategoryType(ProviderCategory providerCategory)
    {
        switch (providerCategory)
        {
            case ProviderCategory.ExtraProvider:
                return "ExtraProvider";
            case ProviderCategory.MedicalProvider:
                return "MedicalProvider";
            case ProviderCategory.Hospital:
                return "Hospital";
            default:
                return "Practitioner";
        }
    }

    /// <summary>
    /// These strings are sent as the search SubType. Null, the four grouped types and any unlisted
    /// value all give an empty string.
    /// </summary>
    private string GetProviderTypeValue(ProviderType? providerType)
    {
        if (providerType == null)
        {
            return string.Empty;
        }

        switch (providerType)
        {
            case ProviderType.Chiropractor:
                return "Chiropractic";
            case ProviderType.Dentist:
                return "Dental";
            case ProviderType.Physiotherapist:
                return "Physiotherapist";
            case ProviderType.Podiatry:
                return "Podiatry";
            case ProviderType.Optical:
                return "Optical";
            case ProviderType.Anaesthetist:
                return "Anaesthetist";
            case ProviderType.ArtificialConception:
                return "Artificial Conception";
            case ProviderType.Cardiologist:
                return "Cardiologist";
            case ProviderType.CardiothoracicSurgeon:
                return "Cardiothoracic Surgeon";
            case ProviderType.Dermatologist:
                return "Dermatologist";
            case ProviderType.Diagnostic:
                return "Diagnostic";
            case ProviderType.EarNoseThroatSurgeon:
                return "Ear, Nose and Throat Surgeon";
            case ProviderType.Endocrinologist:
                return "Endocrinologist";
            case ProviderType.EyeSurgeon:
                return "Eye Surgeon";
            case ProviderType.Gastroenterologist:
                return "Gastroenterologist";
            case ProviderType.GeneralMedicine:
                return "General Medicine";
            case ProviderType.GeneralPhysician:
                return "General Physician";
            case ProviderType.MedicalPractitioner:
                return "Medical Practitioner";
            case ProviderType.Geriatrician:
                return "Geriatrician";
            case ProviderType.Haematologist:
                return "Haematologist";
            case ProviderType.InfectiousDiseasesSpecialist:
                return "Infectious Diseases Specialist";
            case ProviderType.IntensiveCareSpecialist:
                return "Intensive Care Specialist";
            case ProviderType.Neurologist:
                return "Neurologist";
            case ProviderType.Neurosurgeon:
                return "Neurosurgeon";
            case ProviderType.ObstetricsGynaecology:
                return "Obstetrics and Gynaecology";
            case ProviderType.OralSurgeon:
                return "Oral Surgeon";
            case ProviderType.OrthopaedicSurgeon:
                return "Orthopaedic Surgeon";
            case ProviderType.Paediatrician:
                return "Paediatrician";
            case ProviderType.PaediatricSurgeon:
                return "Paediatric Surgeon";
            case ProviderType.PlasticSurgeon:
                return "Plastic Surgeon";
            case ProviderType.Psychiatrist:
                return "Psychiatrist";
            case ProviderType.Radiotherapist:
                return "Radiotherapist";
            case ProviderType.RehabilitationSpecialist:
                return "Rehabilitation Specialist";
            case ProviderType.RenalPhysician:
                return "Renal Physician";
            case ProviderType.RespiratoryPhysician:
                return "Respiratory Physician";
            case ProviderType.Rheumatologist:
                return "Rheumatologist";
            case ProviderType.Surgeon:
                return "Surgeon";
            case ProviderType.Urologist:
                return "Urologist";
            case ProviderType.VascularSurgeon:
                return "Vascular Surgeon";
            case ProviderType.LivingWellGym:
            case ProviderType.Oncologist:
            case ProviderType.ClinicalGeneticist:
            case ProviderType.Other:
            default:
                return string.Empty;
        }
    }

    private ProviderType? GetProviderType(ProviderCode providerCode)
    {
        return this.GetProviderType(providerCode.Code);
    }

    /// <summary>
    /// Looks the code up in ProviderTypeCodes with the dictionary's default comparer, which is
    /// ordinal and case-sensitive. Empty or unknown codes give null.
    /// </summary>
    private ProviderType? GetProviderType(string code)
    {
        if (string.IsNullOrEmpty(code))
        {
            return null;
        }

        return ProviderTypeCodes.TryGetValue(code, out var providerType) ? providerType : null;
    }

    /// <summary>
    /// Exact, case-sensitive comparison against three resource strings. Codes that match none give
    /// null, and GetProviderFilters then skips them.
    /// </summary>
    private ProviderCategory? GetProviderCategory(string providerCode)
    {
        if (string.IsNullOrEmpty(providerCode))
        {
            return null;
        }

        if (providerCode == ResourceStrings.GetString(37332))
        {
            return ProviderCategory.ExtraProvider;
        }

        if (providerCode == ResourceStrings.GetString(37351))
        {
            return ProviderCategory.MedicalProvider;
        }

        if (providerCode == ResourceStrings.GetString(37513))
        {
            return ProviderCategory.Hospital;
        }

        return null;
    }

    private IList<ProviderFilter2> GetProviderFilters(IEnumerable<ProviderCode> providerTypes, bool isFeatureOn)
    {
        var providerFilters = new List<ProviderFilter2>();

        // A null list from the cache is treated as empty. That happens when the type-code request
        // fails or returns nothing.
        foreach (var providerType in providerTypes ?? Enumerable.Empty<ProviderCode>())
        {
            // Optical service codes are matched case-insensitively. When the flag is on they are
            // left out, and a HealthShare filter is appended after the loop.
            var isOpticalServiceType = OpticalServiceType.Any(
                code => code.Equals(providerType.Code, StringComparison.InvariantCultureIgnoreCase));
            var providerCategory = this.GetProviderCategory(providerType.Code);

            if (isFeatureOn && isOpticalServiceType)
            {
                continue;
            }

            // Codes with no known category, or with no subtypes, produce no filter.
            if (providerCategory == null || !providerType.SubTypes.Any())
            {
                continue;
            }

            var providerFilter = new ProviderFilter2 { Category = providerCategory.Value };

            var types = new List<ProviderType>();
            // Subtype codes that are not in ProviderTypeCodes are dropped silently, so a filter
            // can end up with an empty Types array.
            var validSubTypes = providerType.SubTypes
                .Select(s => this.GetProviderType(s))
                .Where(t => t.HasValue)
                .Select(t => t!.Value);

            types.AddRange(validSubTypes);

            providerFilter.Types = types.ToArray();
            providerFilters.Add(providerFilter);
        }

        if (isFeatureOn)
        {
            providerFilters.Add(new ProviderFilter2 { Category = ProviderCategory.HealthShare });
        }

        return providerFilters;
    }

    /// <summary>
    /// Cache loader for the type codes. It returns null when the API returns an empty or null
    /// array, or throws ApiException (which is logged). Other exceptions are not caught here.
    /// </summary>
    private async Task<IList<ProviderCode>> HandleGetTypeCodesRequest(CancellationToken cancellationToken)
    {
        try
        {
            var filters = await this.connectedFindProviderApi.Value.GetTypeCodesAsync(cancellationToken);

            if (filters is { Length: > 0 } && filters.Any())
            {
                return filters;
            }
        }
        catch (ApiException exception)
        {
            await this.LogExceptionAsync(exception);
        }

        return null;
    }

    private async Task<bool> IsFeatureOnAsync()
    {
        // The flag defaults to false when the remote configuration has no value for it.
        return await this.remoteConfiguration.Value.IsFeatureOnAsync(CardFeature.Flag512, false);
    }

    #region Private Fields

    /// <summary>
    /// Radius used by the capped retry in GetProvidersAsync.
    /// </summary>
    private const double CoordinatesRadiusLimit = 10000.0;
    /// <summary>
    /// Default doctor search radius when the caller gives none.
    /// </summary>
    private const double RecognisedPractitionerSearchRadiusMeters = 10000.0;
    /// <summary>
    /// Radius for the nearest-doctors fallback.
    /// </summary>
    private const int RecognisedPractitionerNearestSearchRadiusMeters = 1000;

    /// <summary>
    /// Type codes compared case-insensitively in GetProviderFilters and hidden while the feature
    /// flag is on.
    /// </summary>
    private static readonly IEnumerable<string> OpticalServiceType = new[] { "Eye_Examination_Services", "Optical_Exams" };
    /// <summary>
    /// Cache lifetime for the provider type codes.
    /// </summary>
    private static readonly TimeSpan TypesExpiry = TimeSpan.FromDays(30);

    /// <summary>
    /// Keys are resolved from ResourceStrings once, at type initialisation. Indexer initialisers
    /// overwrite, so a repeated key keeps its last entry. Types that are not listed here, such as
    /// LivingWellGym, never come out of a code lookup.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, ProviderType> ProviderTypeCodes = new Dictionary<string, ProviderType>
    {
        [ResourceStrings.GetString(34957)] = ProviderType.Chiropractor,
        [ResourceStrings.GetString(34966)] = ProviderType.Dentist,
        [ResourceStrings.GetString(34990)] = ProviderType.Physiotherapist,
        [ResourceStrings.GetString(35124)] = ProviderType.Podiatry,
        [ResourceStrings.GetString(35129)] = ProviderType.Optical,
        [ResourceStrings.GetString(35244)] = ProviderType.Anaesthetist,
        [ResourceStrings.GetString(35378)] = ProviderType.ArtificialConception,
        [ResourceStrings.GetString(35547)] = ProviderType.Cardiologist,
        [ResourceStrings.GetString(37974)] = ProviderType.CardiothoracicSurgeon,
        [ResourceStrings.GetString(38152)] = ProviderType.Dermatologist,
        [ResourceStrings.GetString(38174)] = ProviderType.Diagnostic,
        [ResourceStrings.GetString(38301)] = ProviderType.EarNoseThroatSurgeon,
        [ResourceStrings.GetString(38669)] = ProviderType.Endocrinologist,
        [ResourceStrings.GetString(38753)] = ProviderType.EyeSurgeon,
        [ResourceStrings.GetString(35254)] = ProviderType.Gastroenterologist,
        [ResourceStrings.GetString(35380)] = ProviderType.GeneralMedicine,
        [ResourceStrings.GetString(35827)] = ProviderType.GeneralPhysician,
        [ResourceStrings.GetString(37976)] = ProviderType.MedicalPractitioner,
        [ResourceStrings.GetString(38860)] = ProviderType.Geriatrician,
        [ResourceStrings.GetString(38162)] = ProviderType.Haematologist,
        [ResourceStrings.GetString(38289)] = ProviderType.InfectiousDiseasesSpecialist,
        [ResourceStrings.GetString(38657)] = ProviderType.IntensiveCareSpecialist,
        [ResourceStrings.GetString(38741)] = ProviderType.Neurologist,
        [ResourceStrings.GetString(38848)] = ProviderType.Neurosurgeon,
        [ResourceStrings.GetString(35272)] = ProviderType.ObstetricsGynaecology,
        [ResourceStrings.GetString(35535)] = ProviderType.OralSurgeon,
        [ResourceStrings.GetString(35829)] = ProviderType.OrthopaedicSurgeon,
        [ResourceStrings.GetString(37986)] = ProviderType.Paediatrician,
        [ResourceStrings.GetString(38870)] = ProviderType.PaediatricSurgeon,
        [ResourceStrings.GetString(38164)] = ProviderType.PlasticSurgeon,
        [ResourceStrings.GetString(38299)] = ProviderType.Psychiatrist,
        [ResourceStrings.GetString(38667)] = ProviderType.Radiotherapist,
        [ResourceStrings.GetString(38751)] = ProviderType.RehabilitationSpecialist,
        [ResourceStrings.GetString(38858)] = ProviderType.RenalPhysician,
        [ResourceStrings.GetString(35282)] = ProviderType.RespiratoryPhysician,
        [ResourceStrings.GetString(35537)] = ProviderType.Rheumatologist,
        [ResourceStrings.GetString(35839)] = ProviderType.Surgeon,
        [ResourceStrings.GetString(38150)] = ProviderType.Urologist,
        [ResourceStrings.GetString(38897)] = ProviderType.VascularSurgeon,
    };

    private readonly Lazy<ICacheService> cacheService;
    private readonly Lazy<ILoggingService> loggingService;
    private readonly Lazy<IFindProviderApi> connectedFindProviderApi;
    private readonly Lazy<IAzureFindProviderApi> azureHttpCachedClient;
    private readonly Lazy<IAnalyticsTracker> analyticsTracker;
    private readonly Lazy<IRemoteConfiguration> remoteConfiguration;
    #endregion
}
