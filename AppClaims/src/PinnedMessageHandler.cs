/*
 * Checks HTTPS server certificates on Android against per-host pinned SHA-1 fingerprints.
 * SendAsync first asks the pinning key provider for the host's scope and refreshes or drops its
 * cached fingerprints. The hostname verifier adapter then runs during the handshake: it applies
 * the default hostname check, validates the peer chain with the platform trust manager and
 * compares the first certificate's fingerprint with the pins. Trust failures notify the messenger
 * and surface as ApiSecurityException.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Android.Net.Http;
using Android.Runtime;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking;
using Java.Lang;
using Java.Net;
using Java.Security;
using Java.Security.Cert;
using Javax.Net.Ssl;
using Exception = System.Exception;
using KeyStore = Java.Security.KeyStore;
using Type = System.Type;

namespace App.Claims
{
    public class PinnedMessageHandler : Xamarin.Android.Net.AndroidMessageHandler

    {
        #region Constants

        private const string CertificateType = "X.509";

        private const string AuthType = "RSA";

        private const string DigestAlgorithm = "SHA-1";

        #endregion

        #region Fields

        /// <summary>
        /// Keyed by lowercased host; values are compared as exact strings with
        /// GetCertificateFingerprint output, so they must be uppercase hex. A host with no entry is
        /// not pinned.
        /// </summary>
        private readonly ConcurrentDictionary<string, string[]> pinnedKeysByHost =
            new ConcurrentDictionary<string, string[]>();

        private readonly Lazy<PinningKeyProviderBase> pinningKeyProvider;

        private readonly Lazy<ISharedMessenger> messenger;

        private readonly X509TrustManagerExtensions trustManagerExtensions;

        private readonly HostnameVerifierAdapter hostnameVerifier;

        #endregion

        #region Constructors and Destructors

        public PinnedMessageHandler(
            Lazy<PinningKeyProviderBase> pinningKeyProvider,
            Lazy<ISharedMessenger> messenger)
        {
            this.pinningKeyProvider = pinningKeyProvider;
            // Building the trust manager extensions also replaces the process-wide default
            // SSLContext.
            this.trustManagerExtensions = CreateTrustManagerExtensions();
            this.messenger =
                messenger;
            this.hostnameVerifier = new HostnameVerifierAdapter(this);
        }

        #endregion

        #region Methods

        protected override async Task<HttpResponseMessage> SendAsync(
            HttpRequestMessage
                request,
            CancellationToken
                cancellationToken)
        {
            try
            {
                // Pins are refreshed before sending, so the verifier that runs inside
                // base.SendAsync sees the current keys for this host.
                await this.RefreshPinnedKeysAsync(request.RequestUri);
                return await base.SendAsync(request, cancellationToken);
            }
            catch (Exception e)
            {
                // Security errors and DNS, timeout and socket failures pass through unchanged, so
                // callers can tell network trouble from trust failures.
                if (e is ApiSecurityException ||
                    e is UnknownHostException ||
                    e.InnerException is UnknownHostException ||
                    e.InnerException is SocketTimeoutException ||
                    e.InnerException is SocketException)
                {
                    throw;
                }

                // Errors without an inner exception, and the platform's trust-anchor WebException,
                // are also rethrown as-is; any other inner error is wrapped as an
                // ApiSecurityException carrying the inner message.
                if (e.InnerException == null ||
                    e.InnerException is System.Net.WebException inner &&
                    inner.Message.StartsWith(@"Trust anchor for certification path not found")) throw;
                throw new ApiSecurityException(e.InnerException.Message);
            }
        }

        protected override IHostnameVerifier GetSSLHostnameVerifier(
            HttpsURLConnection
                connection)
        {
            return this.hostnameVerifier;
        }

        private static X509TrustManagerExtensions CreateTrustManagerExtensions()
        {
            var trustManagerFactory = TrustManagerFactory.GetInstance(TrustManagerFactory.DefaultAlgorithm);
            // Init with a null key store loads the platform's default trusted certificate
            // authorities.
            trustManagerFactory?.Init(null);
            var trustManagers = trustManagerFactory?.GetTrustManagers();
            var context = SSLContext.GetInstance(@"TLS");
            context?.Init(null, trustManagers, null);
            SSLContext.Default = context;
            var keyManager = trustManagers != null
                ? trustManagers.FirstOrDefault()
                : null;
            var trustManagerExtensions = keyManager?
                .JavaCast<IX509TrustManager>();
            // Returns null when there is no trust manager or the first one cannot be cast to an
            // X509 trust manager.
            if (trustManagerExtensions == null) return null;
            return new X509TrustManagerExtensions(trustManagerExtensions);
        }

        private Exception CreateTrustException(System.Uri uri)
        {
            return this.CreateTrustException(uri.Host);
        }

        private Exception CreateTrustException(string host)
        {
            var v = "There was an error maintaining a trusted connection to " + host +
                    ". Please contact Bravavel for assistance.";

            // Sends an EmptyMessage each time a trust exception is built, before the caller throws
            // it.
            this.messenger.Value.Send(new EmptyMessage());
            return new ApiSecurityException(v);
        }

        private async Task RefreshPinnedKeysAsync(System.Uri uri)
        {
            var uriHost = uri.Host.ToLowerInvariant();
            var pinningRequestResult = await this.pinningKeyProvider.Value.GetSecurityScopeForUriAsync(uriHost);
            // For scope Second, any cached pins are dropped, so the host passes on default checks
            // alone.
            if (pinningRequestResult != SecurityScope.Second)
            {
                // Only scope First with non-empty cached keys reuses the cache; any other
                // non-Second scope calls the provider on every request.
                if (!this.pinnedKeysByHost.TryGetValue(uriHost, out var pinnedKeys)
                    || !pinnedKeys.Any() || pinningRequestResult != SecurityScope.First)
                {
                    var fetchedKeys = await this.pinningKeyProvider.Value.GetPinningKeysAsync(pinningRequestResult);
                    // A null or empty fetch removes the entry, which turns pin checking off for
                    // the host rather than blocking it.
                    if (fetchedKeys != null && fetchedKeys.Any())
                        DictionaryExtensions.AddOrUpdateItem(this.pinnedKeysByHost, uriHost, fetchedKeys);
                    else
                        this.RemovePinnedKeys(uriHost);
                }
            }
            else
            {
                this.RemovePinnedKeys(uriHost);
            }
        }

        private void RemovePinnedKeys(string host)
        {
            if (this.pinnedKeysByHost.ContainsKey(host))
                this.pinnedKeysByHost.TryRemove(host, out _);
        }

        private string[] GetPinnedKeys(
            string host)
        {
            // A null or empty host yields an empty array, which VerifyPinnedCertificate treats as
            // not pinned.
            if (string.IsNullOrEmpty(host)) return Array.Empty<string>();
            var lowerHost = host.ToLowerInvariant();
            return !this.pinnedKeysByHost.TryGetValue(lowerHost, out var pinnedKeys) ? Empty() : pinnedKeys;

            static string[] Empty()
            {
                return new string[0];
            }
        }

        private bool VerifyPinnedCertificate(string host, ISSLSession
            session)
        {
            // Chain validation runs before the pin lookup, so an untrusted chain fails even for an
            // unpinned host.
            var x509Certificate =
                this.GetTrustedChain(host, session.GetPeerCertificates()).FirstOrDefault();
            var encodedCertificate = this.GetCertificateFingerprint(x509Certificate);
            var pinnedKeys = this.GetPinnedKeys(host);
            if (!pinnedKeys.Any()) return true;
            // A mismatch throws the trust exception, which also notifies the messenger, instead of
            // returning false.
            return pinnedKeys.Contains(encodedCertificate) ? true : throw this.CreateTrustException(host);
        }

        private System.Collections.Generic.IEnumerable<X509Certificate>
            GetTrustedChain(
                string host,
                System.Collections.Generic.IEnumerable<Certificate>
                    peerCertificates)
        {
            try
            {
                var certificateFactory = CertificateFactory.GetInstance(@"X.509");
                var certificates =
                    from certificatesInternal in peerCertificates.Select(certificate => new MemoryStream(certificate.GetEncoded()))
                    select certificateFactory.GenerateCertificate(certificatesInternal) as X509Certificate;

                // The platform trust manager returns the validated chain, or throws a
                // CertificateException if the chain is not trusted for this host.
                return this.trustManagerExtensions.CheckServerTrusted(
                    certificates != null ? certificates.ToArray() : null,
                    @"RSA",
                    host);
            }
            catch (CertificateException ex)
            {
                // Certificate errors are rethrown as SSLException so the handshake fails with an
                // SSL error.
                throw new SSLException(ex);
            }
        }

        private string GetCertificateFingerprint(
            X509Certificate certificate)
        {
            if (certificate == null) return null;
            var instance = MessageDigest.GetInstance(@"SHA-1");
            var encoded = certificate.GetEncoded();
            instance.Update(encoded);
            var digest = instance.Digest();
            var empty = string.Empty;
            // Each digest byte becomes two uppercase hex digits, so bytes 0x0A and 0xFF give
            // "0AFF", and a SHA-1 digest gives 40 characters.
            return digest.Aggregate(empty, (current, value) => current + value.ToString("X2")).ToUpperInvariant();
        }

        #endregion

        private sealed class HostnameVerifierAdapter : Java.Lang.Object, IHostnameVerifier
        {
            #region Fields

            /// <summary>
            /// A weak reference, so the Java-side verifier does not keep the handler alive.
            /// </summary>
            private readonly WeakReference<PinnedMessageHandler> owner;
            #endregion
            #region Constructors and Destructors

            public HostnameVerifierAdapter(
                PinnedMessageHandler handler)
            {
                this.owner = new WeakReference<PinnedMessageHandler>(handler);
            }

            /// <summary>
            /// With this runtime constructor, owner stays null, so Verify relies on the default
            /// hostname check alone.
            /// </summary>
            public HostnameVerifierAdapter(IntPtr handle, JniHandleOwnership transfer)
                : base(handle, transfer)
            {
            }

            #endregion
            #region Methods

            public bool Verify(string hostname, ISSLSession
                session)
            {
                var defaultVerifier = HttpsURLConnection.DefaultHostnameVerifier;
                // A failed default hostname check rejects the session before any pin check.
                if (defaultVerifier != null && !defaultVerifier.Verify(hostname, session)) return false;

                // With no owner, or a collected one, the session is accepted on the default check
                // alone; otherwise pin verification decides or throws.
                return this.owner == null ||
                       !this.owner.TryGetTarget(out var handler) ||
                       handler.VerifyPinnedCertificate(hostname, session);
            }

            #endregion
        }
    }
}
