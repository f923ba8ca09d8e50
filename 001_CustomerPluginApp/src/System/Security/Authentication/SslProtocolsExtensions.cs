/*
 * Re-exposes the Tls12 and Tls11 SslProtocols values as compile-time constants under
 * System.Security.Authentication.
 */
using System.Security.Authentication;

namespace System.Security.Authentication
{
    public static class SslProtocolsExtensions
    {
        public const SslProtocols Tls12 = SslProtocols.Tls12;
        public const SslProtocols Tls11 = SslProtocols.Tls11;
    }
}
