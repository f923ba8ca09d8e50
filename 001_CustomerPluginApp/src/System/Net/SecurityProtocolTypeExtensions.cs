/*
 * Exposes three SecurityProtocolType values as constants of a static class under System.Net, so
 * callers can name them through SecurityProtocolTypeExtensions.
 */
using System.Security.Authentication;
using System.Windows;
using System.Net;

namespace System.Net
{
    public static class SecurityProtocolTypeExtensions
    {
        public const SecurityProtocolType Tls12 = SecurityProtocolType.Tls12;
        public const SecurityProtocolType Tls11 = SecurityProtocolType.Tls11;
        public const SecurityProtocolType SystemDefault = SecurityProtocolType.SystemDefault;
    }
}
