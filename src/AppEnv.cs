/*
 * Reads the host, user, domain and process names from the system once and caches them in static
 * fields; the IP address properties instead resolve the host name again on every read.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;

namespace SELVILOR.Printer
{
    public static class AppEnv
    {
        static string _localHostName;
        public static string LocalHostName
        {
            get
            {
                // The empty-string test doubles as the cache flag, so a name that comes back empty
                // is fetched again on the next read.
                if (string.IsNullOrEmpty(_localHostName))
                    _localHostName = Dns.GetHostName();
                return _localHostName;
            }
        }
        static string _userName;
        public static string UserName
        {
            get
            {
                if (string.IsNullOrEmpty(_userName))
                    _userName = Environment.UserName;
                return _userName;
            }
        }
        static string _userDomainName;
        public static string UserDomainName
        {
            get
            {
                if (string.IsNullOrEmpty(_userDomainName))
                    _userDomainName = Environment.UserDomainName;
                return _userDomainName;
            }
        }
        public static string WindowsUserName { get { return UserDomainName + "\\" + UserName; } }

        static string _processName;
        public static string ProcessName
        {
            get
            {
                if (string.IsNullOrEmpty(_processName))
                    _processName = Process.GetCurrentProcess().ProcessName;
                return _processName;
            }
        }

        public static IPAddress[] LocalIpAddresses { get { return Dns.GetHostAddresses(LocalHostName); } }

        /// <summary>
        /// Keeps only InterNetwork entries, that is IPv4 addresses, from a fresh DNS lookup.
        /// </summary>
        public static List<IPAddress> LocalIpAddressesV4 { get { return Dns.GetHostAddresses(LocalHostName).ToList().Where(i => i.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork).ToList(); } }

        public static IPAddress LocalIpAddressV4
        {
            get
            {
                // Returns the first IPv4 address, or null when there is none or the lookup throws.
                try { return LocalIpAddressesV4[0]; }
                catch { return null; }
            }
        }

    }
}
