// Stand-in for Mono.Android's javax.net.ssl bindings that the app's certificate pinning handlers call.
// There is no TLS stack here: the factory hands out one default trust manager, and the default hostname
// verifier is unset until the app sets one.
using System;
using Android.Runtime;

namespace Javax.Net.Ssl
{
    public partial interface ITrustManager : IJavaObject
    {
    }

    public partial interface IX509TrustManager : ITrustManager
    {
    }

    public partial interface IKeyManager : IJavaObject
    {
    }

    public partial interface ISSLSession : IJavaObject
    {
        Java.Security.Cert.Certificate[] GetPeerCertificates();
    }

    public partial interface IHostnameVerifier : IJavaObject
    {
        bool Verify(string hostname, ISSLSession session);
    }

    [Register("javax/net/ssl/SSLException", DoNotGenerateAcw = true)]
    public partial class SSLException : Java.IO.IOException
    {
        public SSLException(Java.Lang.Throwable cause) : base(cause?.Message, cause) { }
    }

    [Register("javax/net/ssl/TrustManagerFactory", DoNotGenerateAcw = true)]
    public partial class TrustManagerFactory : Java.Lang.Object
    {
        public static string DefaultAlgorithm => "PKIX";

        public static TrustManagerFactory GetInstance(string algorithm) => new TrustManagerFactory();

        public void Init(Java.Security.KeyStore ks) { }

        /// <summary>
        /// One empty trust manager whatever key store Init was given; Android's factory builds
        /// trust managers from that store.
        /// </summary>
        public ITrustManager[] GetTrustManagers() => new ITrustManager[] { new DefaultTrustManager() };

        private sealed class DefaultTrustManager : Java.Lang.Object, IX509TrustManager
        {
        }
    }

    [Register("javax/net/ssl/SSLContext", DoNotGenerateAcw = true)]
    public partial class SSLContext : Java.Lang.Object
    {
        private SSLContext(string protocol) { Protocol = protocol; }

        /// <summary>
        /// Null until set in this stub; Android's SSLContext.getDefault() returns a working
        /// context.
        /// </summary>
        public static SSLContext Default { get; set; }

        public string Protocol { get; }

        public static SSLContext GetInstance(string protocol) => new SSLContext(protocol);

        /// <summary>
        /// The key and trust managers are dropped here; on Android, init makes them govern
        /// connections made through this context.
        /// </summary>
        public void Init(IKeyManager[] km, ITrustManager[] tm, Java.Security.SecureRandom random) { }
    }

    [Register("javax/net/ssl/HttpsURLConnection", DoNotGenerateAcw = true)]
    public abstract partial class HttpsURLConnection : Java.Lang.Object
    {
        public static IHostnameVerifier DefaultHostnameVerifier { get; set; }
    }
}

namespace Java.Security.Cert
{
    [Register("java/security/cert/Certificate", DoNotGenerateAcw = true)]
    public abstract partial class Certificate : Java.Lang.Object
    {
        public abstract byte[] GetEncoded();
    }

    /// <summary>An X.509 certificate, read by .NET.</summary>
    [Register("java/security/cert/X509Certificate", DoNotGenerateAcw = true)]
    public partial class X509Certificate : Certificate
    {
        private readonly byte[] encoded;

        internal X509Certificate(byte[] encoded) { this.encoded = encoded; }

        public override byte[] GetEncoded() => (byte[])encoded.Clone();
    }

    [Register("java/security/cert/CertificateFactory", DoNotGenerateAcw = true)]
    public partial class CertificateFactory : Java.Lang.Object
    {
        /// <summary>
        /// Any type string is accepted here; Java throws CertificateException for a type it does
        /// not support.
        /// </summary>
        public static CertificateFactory GetInstance(string type) => new CertificateFactory();

        public Certificate GenerateCertificate(System.IO.Stream inStream)
        {
            using var copy = new System.IO.MemoryStream();
            inStream.CopyTo(copy);
            try
            {
                using var certificate = System.Security.Cryptography.X509Certificates.X509CertificateLoader.LoadCertificate(copy.ToArray());
                return new X509Certificate(certificate.RawData);
            }
            catch (System.Security.Cryptography.CryptographicException e)
            {
                throw new CertificateException(e.Message);
            }
        }
    }
}

namespace Java.Net
{
    [Register("java/net/UnknownHostException", DoNotGenerateAcw = true)]
    public partial class UnknownHostException : Java.IO.IOException
    {
        public UnknownHostException(string message) : base(message) { }
    }

    [Register("java/net/SocketTimeoutException", DoNotGenerateAcw = true)]
    public partial class SocketTimeoutException : Java.IO.IOException
    {
        public SocketTimeoutException(string message) : base(message) { }
    }
}
