/*
 * Reads the clock from an NTP server over UDP port 123, falling back to the local clock. The
 * Second flag of each result pair is true only when a server reply was decoded. On failure
 * GetInternetTime returns DateTime.MinValue, and GetInternetOrLocalTime substitutes DateTime.Now.
 */
using System;
using System.Net;
using System.Net.Sockets;
using Wintellect.PowerCollections;

namespace Common
{
   /// <summary>
   /// 时间工具
   /// </summary>
   public static class TimeUtils
   {
      /// <summary>
      /// 获取网络时间，如果不能获取网络时间则返回本地时间。
      /// </summary>
      /// <param name="server"></param>
      /// <returns></returns>
      public static Pair<DateTime, bool> GetInternetOrLocalTime(string server = null)
      {
         try
         {
            Pair<DateTime, bool> time = GetInternetTime(server);
            if (time.Second)
            {
               return time;
            }
         }
         catch (Exception)
         {
         }

         return Pair.Create(DateTime.Now, false);
      }

      /// <summary>
      /// 从网络服务器中获取网络时间
      /// </summary>
      /// <param name="server">授时服务器IP或域名</param>
      /// <returns>成功获取时则返回网络时间，同时返回true,否则返回DateTime.MinValue,同时返回False</returns>
      /// <example>
      /// var time = GetInternetTime() 默认服务器和端口
      /// var time = GetInternetTime("ntp.ctm.net") 以ntp.ctm.net为服务器，端口为123
      /// </example>
      public static Pair<DateTime, bool> GetInternetTime(string server = null)
      {
         string ntpServer = string.IsNullOrEmpty(server) ? "ntp1.aliyun.com" : server; 
         var ntpData = new byte[48];
         ntpData[0] = 0x1B;

         try
         {
            // Only the first resolved address is used. An empty list, an address flagged by
            // IsInternal, a non-IPv4 address on this IPv4 socket, or no reply within the 3000 ms
            // receive timeout each yields the failure pair.
            IPAddress[] addresses = Dns.GetHostEntry(ntpServer).AddressList;
            if (addresses[0].IsInternal())
            {
               return Pair.Create(DateTime.MinValue, false);
            }
            var ipEndPoint = new IPEndPoint(addresses[0], 123);
            using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
               socket.Connect(ipEndPoint);
               socket.ReceiveTimeout = 3000;
               socket.Send(ntpData);
               // The reply overwrites the request buffer and is decoded in place.
               socket.Receive(ntpData);
               socket.Close();
            }
         }
         catch (Exception)
         {
            return Pair.Create(DateTime.MinValue, false);
         }

         // Offset 40 holds whole seconds since 1900, and offset 44 holds the fraction in units of
         // 2^-32 s. After the swap, a fraction of 0x80000000 gives 2147483648 * 1000 / 2^32 = 500
         // ms.
         ulong seconds = BitConverter.ToUInt32(ntpData, 40);
         ulong milliseconds = BitConverter.ToUInt32(ntpData, 44);

         seconds = swapEndianness(seconds);
         milliseconds = swapEndianness(milliseconds);

         ulong total = (seconds * 1000) + ((milliseconds * 1000) / 0x100000000L);

         var time = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(total);

         return Pair.Create(time.ToLocalTime(), true);
      }

      /// <summary>
      /// Reverses the order of the low four bytes, so 0x11223344 becomes 0x44332211; higher bits
      /// are dropped.
      /// </summary>
      private static uint swapEndianness(ulong x)
      {
          return (uint)(((x & 0xff) << 24) +
             ((x & 0xff00) << 8) + ((x & 0xff0000) >> 8) + ((x & 0xff000000) >> 24));
      }
   }
}
