// Stands in for the meeting-room presentation device: its self-signed https certificate, made at
// each start.
using System;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Device
{
    public static class SelfSignedCertificate
    {
        /// <summary>
        /// An RSA certificate for the host name (when it is a DNS name) and 127.0.0.1, valid from a day ago for a year.
        /// </summary>
        public static X509Certificate2 Create(string hostName)
        {
            using (var rsa = RSA.Create(2048))
            {
                var subject = new X500DistinguishedNameBuilder();
                subject.AddCommonName(hostName);
                var request = new CertificateRequest(subject.Build(), rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                var names = new SubjectAlternativeNameBuilder();
                if (Uri.CheckHostName(hostName) == UriHostNameType.Dns)
                {
                    names.AddDnsName(hostName);
                }
                names.AddIpAddress(IPAddress.Loopback);
                request.CertificateExtensions.Add(names.Build());
                request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
                using (var made = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1)))
                {
                    // Loaded back from PKCS#12 so the TLS layer can use its private key.
                    return X509CertificateLoader.LoadPkcs12(made.Export(X509ContentType.Pfx), null);
                }
            }
        }
    }
}
