/*
 * Classifies an address as internal: loopback first, then for families other than IPv4 the IPv6
 * link-local and site-local flags, and for IPv4 a match on the leading bytes.
 */
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;

namespace Common
{
    public static class IPAddressExt
    {
        /// <summary>
        /// 是否内部地址：回环、私有网段（10/8、172.16/12、192.168/16）、链路本地（169.254/16）。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsInternal(this IPAddress address)
        {
            if (IPAddress.IsLoopback(address)) return true;
            if (address.AddressFamily != AddressFamily.InterNetwork)
            {
                return address.IsIPv6LinkLocal || address.IsIPv6SiteLocal;
            }
            var b = address.GetAddressBytes();
            return b[0] == 10
                   || (b[0] == 172 && b[1] >= 16 && b[1] <= 31)
                   || (b[0] == 192 && b[1] == 168)
                   || (b[0] == 169 && b[1] == 254);
        }
    }
}
