/*
 * Pins HTTPS server certificates per host on top of the Android message handler. Before each send,
 * PreValidateAsync asks the pinning service for the host's security scope and caches that host's
 * pin list in a concurrent dictionary keyed by the lowercased host. During the TLS handshake, the
 * hostname verifier first runs the platform hostname check. VerifySSLSession then validates the
 * chain with the default trust manager and compares the SHA-1 thumbprint of the first certificate
 * in the verified chain against the cached pins. A mismatch notifies messenger subscribers and
 * raises ApiSecurityException, and SendAsync maps trust failures to that exception type.
 */
namespace App.Claims;

using System.Collections.Concurrent;
using System.Net;
using Android.Net.Http;
using Android.Runtime;
using CommunityToolkit.Mvvm.Messaging;
using Bravavel.Mobile.MyBravavel.Core.Base.Constants;
using Bravavel.Mobile.MyBravavel.Core.Networking;
using Xamarin.Android.Net;
using Javax.Net.Ssl;
using Java.Net;
using Java.Security;
using Java.Security.Cert;

public class CertificatePinningHandler : AndroidMessageHandler
{
    private const string X509Algorithm = "X.509";
    private const string RSAAlogorithm = "RSA";
    private const string ThumbprintAlgoritham = "SHA-1"; 

    /// <summary>
    /// Lazy, so the pinning service and the messenger are resolved on first use rather than at
    /// construction.
    /// </summary>
    private readonly Lazy<IPinningService> _pinningService;
    private readonly Lazy<IMessenger> _messenger;
    private readonly X509TrustManagerExtensions _x509TrustManager;
    private readonly PinningHostnameVerifier _hostnameVerifier;
    /// <summary>
    /// Concurrent because sends and handshake callbacks can touch it from different threads; values
    /// are the thumbprints accepted for that host.
    /// </summary>
    private readonly ConcurrentDictionary<string, string[]> _pinDictionary = new ConcurrentDictionary<string, string[]>();

    public CertificatePinningHandler(Lazy<IPinningService> pinningService, Lazy<IMessenger> messenger)
    {
        _pinningService = pinningService;
        _messenger = messenger;
        // Built once per handler; InitializeTrustManager also replaces the process-wide
        // SSLContext.Default.
        _x509TrustManager = InitializeTrustManager();
        _hostnameVerifier = new PinningHostnameVerifier(this);
    }

    protected async override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        try
        {
            // Pins must be cached before the send, because the verifier only reads the dictionary
            // during the handshake and accepts any trusted chain when it finds no pins.
            await this.PreValidateAsync(request.RequestUri);
            return await base.SendAsync(request, cancellationToken);
        }
        catch (Exception ex)
        {
            // Security, unknown-host and socket failures propagate unchanged.
            if (ex is ApiSecurityException || ex is UnknownHostException || ex.InnerException is SocketException)
            {
                throw;
            }
            else if (ex.InnerException != null && ex.InnerException is WebException && ((WebException)ex.InnerException).Message.StartsWith("Trust failure"))
            {
                // An inner WebException whose message starts with "Trust failure" is rethrown as
                // ApiSecurityException with that message; any other exception is rethrown as is.
                throw new ApiSecurityException(ex.InnerException.Message);
            }
            throw;
        }
    }

    protected override IHostnameVerifier? GetSSLHostnameVerifier(HttpsURLConnection? connection)
    {
        // The same verifier instance serves every connection, which is how pin checks run inside
        // the handshake.
        return this._hostnameVerifier;
    }

    /// <summary>
    /// This static method is used to initialize the X509TrustManager for SSL pinning.
    /// The X509TrustManager checks the server's certificate against a set of trusted certificates.
    /// </summary>
    /// <returns>An instance of X509TrustManagerExtensions that can be used for certificate validation.</returns>
    private static X509TrustManagerExtensions? InitializeTrustManager()
    {
        TrustManagerFactory? factory = TrustManagerFactory.GetInstance(TrustManagerFactory.DefaultAlgorithm);

        // Initialize the factory with a null keystore to load the default keystore.
        factory?.Init(null);
        var tmArray = factory?.GetTrustManagers();
        SSLContext? sslContext = SSLContext.GetInstance("TLS");
        sslContext?.Init(null, tmArray, null);
        // Side effect: the TLS context built from these trust managers becomes the default for the
        // whole process.
        SSLContext.Default = sslContext;
        // Only the first trust manager is used; it is cast over JNI and wrapped, so that
        // CheckServerTrusted can take a hostname and return the verified chain.
        var trustManager = tmArray?.FirstOrDefault();
        var x509Tm = trustManager?.JavaCast<IX509TrustManager>();
        return x509Tm != null ? new X509TrustManagerExtensions(x509Tm) : null;
    }

    private Exception InvalidRequest(Uri uri)
    {
        return this.InvalidRequest(uri.Host);
    }

    private Exception InvalidRequest(string host)
    {
        string message = ApplicationConstants.PinningParameters.PinningDictionaryInvalidMessage + host + ApplicationConstants.PinningParameters.PinningDictionaryInvalidMessage2;

        // Publishes an EmptyMessage to messenger subscribers before the caller throws the returned
        // exception.
        _ = this._messenger.Value.Send(new EmptyMessage());

        return new ApiSecurityException(message);
    }
    /// <summary>
    /// Method to validate the pin.
    /// </summary>
    /// <param name="uri">Request Uri.</param>
    private async Task PreValidateAsync(Uri uri)
    {
        string host = uri.Host.ToLowerInvariant();
        var securityScope = await this._pinningService.Value.GetSecurityScopeForUriAsync(host);

        // Hosts in the Second scope get no pins, so VerifySSLSession accepts any chain that the
        // trust manager accepts.
        if (securityScope == SecurityScope.Second)
        {
            this.RemovePinningForHost(host);
        }
        else if (!this._pinDictionary.TryGetValue(host, out var storedPins) || !storedPins.Any())
        {
            // Pins are fetched only when the host has no entry or an empty one; once stored, they
            // are reused on later requests without asking the service again.
            var pinningKeys = await this._pinningService.Value.GetPinningKeysAsync(securityScope);
            if (pinningKeys is null || !pinningKeys.Any())
            {
                this.RemovePinningForHost(host);
            }
            else
            {
                // TryAdd keeps any entry that a concurrent request added in the meantime.
                _ = this._pinDictionary.TryAdd(host, pinningKeys);
            }
        }
    }

    private void RemovePinningForHost(string host)
    {
        if (this._pinDictionary.ContainsKey(host))
        {
            _ = this._pinDictionary.TryRemove(host, out _);
        }
    }

    private string[] GetPinsForHost(string host)
    {
        if (string.IsNullOrEmpty(host))
        {
            return Array.Empty<string>();
        }

        // Lowercased to match the keys written by PreValidateAsync, so a mixed-case host still
        // finds its entry.
        host = host.ToLowerInvariant();

        return this._pinDictionary.TryGetValue(host, out var storedPins)
             ? storedPins
             : Array.Empty<string>();
    }

    #region Cert Validation Method

    /// <summary>
    /// Verifies the SSL session by validating the server's certificate chain and checking the pins.
    /// </summary>
    /// <param name="hostname">The hostname to be verified.</param>
    /// <param name="session">The SSL session to be verified.</param>
    /// <returns>True if the SSL session is valid, otherwise throws an exception.</returns>
    private bool VerifySSLSession(string? hostname, ISSLSession session)
    {
        var certificates = session.GetPeerCertificates();

        var x509Certs = this.ConvertToX509CertificateList(hostname, certificates);
        var sslCert = x509Certs.FirstOrDefault();
        var thumbprint = this.GetThumbprint(sslCert);
        // A null or uncached hostname yields no pins, which skips pinning and leaves only chain
        // validation.
        var requiredPins = this.GetPinsForHost(hostname);

        bool pinningPassed = true;

        if (requiredPins.Any())
        {
            // Passes only when a stored pin equals the uppercase hex thumbprint exactly, so pins
            // must be stored in that format.
            pinningPassed = requiredPins.Contains(thumbprint);
        }

        if (!pinningPassed)
        {
            // Throws instead of returning false; InvalidRequest also notifies messenger
            // subscribers.
            throw this.InvalidRequest(hostname);
        }

        return true;
    }

    /// <summary>
    /// Converts an array of certificates to a list of X509Certificates.
    /// </summary>
    /// <param name="certificates">The array of certificates to be converted.</param>
    /// <returns>A list of X509Certificates.</returns>
    private IEnumerable<X509Certificate?> ConvertToX509CertificateList(string hostname, IEnumerable<Java.Security.Cert.Certificate> certificates)
    {
        try
        {
            var certFactory = CertificateFactory.GetInstance(X509Algorithm);
            // Each peer certificate is re-parsed from its DER encoding; the sequence is lazy and
            // is materialised by ToArray below.
            IEnumerable<X509Certificate>? x509Certs = certificates?.Select(s => new MemoryStream(s.GetEncoded())).Select(c => certFactory.GenerateCertificate(c) as X509Certificate);

            // Validates the chain against the default trust store with auth type RSA and the
            // hostname, and returns the verified chain; a rejection raises CertificateException,
            // which is wrapped below as SSLException.
            return this._x509TrustManager.CheckServerTrusted(x509Certs?.ToArray(), RSAAlogorithm, hostname);
        }
        catch (CertificateException e)
        {
            throw new Javax.Net.Ssl.SSLException(e);
        }
    }

    /// <summary>
    /// Retrieves the thumbprint of an SSL certificate.
    /// </summary>
    /// <param name="certificate">The SSL certificate.</param>
    /// <returns>The thumbprint of the certificate.</returns>
    private string? GetThumbprint(X509Certificate? certificate)
    {
        if (certificate == null)
        {
            return null;
        }

        // SHA-1 over the DER bytes gives 20 bytes, written as 40 hex digits with no separators;
        // for example, bytes 0x0A and 0xFF become "0AFF".
        var md = MessageDigest.GetInstance(ThumbprintAlgoritham);
        var der = certificate.GetEncoded();
        md.Update(der);
        var digest = md.Digest();
        return digest.Aggregate(string.Empty, (current, b) => current + b.ToString("X2")).ToUpperInvariant();
    }

    /// <summary>
    /// This class is used to do the pin validations during handshake itself.
    /// </summary>
    private class PinningHostnameVerifier : Java.Lang.Object, IHostnameVerifier
    {
        /// <summary>
        /// Weak, so that the verifier, which lives as a Java object, does not keep the handler
        /// alive.
        /// </summary>
        private readonly WeakReference<CertificatePinningHandler> _apiMessageHandler;

        public PinningHostnameVerifier(CertificatePinningHandler apiMessageHandler)
        {
            this._apiMessageHandler = new WeakReference<CertificatePinningHandler>(apiMessageHandler);
        }

        /// <summary>
        /// Used by the runtime to wrap an existing Java instance; the handler reference stays null,
        /// so Verify then runs only the platform check.
        /// </summary>
        public PinningHostnameVerifier(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        public bool Verify(string? hostname, ISSLSession? session)
        {
            if (session == null)
            {
                return false;
            }

            // The platform hostname check must pass first; pinning only adds to it.
            var defaultVerifier = HttpsURLConnection.DefaultHostnameVerifier;
            if (defaultVerifier == null || !defaultVerifier.Verify(hostname, session))
            {
                return false;
            }

            if (this._apiMessageHandler != null && this._apiMessageHandler.TryGetTarget(out var target))
            {
                return target.VerifySSLSession(hostname, session);
            }

            // With no live handler, the platform check alone decides.
            return true;
        }
    }
    #endregion
}
