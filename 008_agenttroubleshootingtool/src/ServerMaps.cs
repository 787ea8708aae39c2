/*
 * Holds fixed lookup tables that turn a short region key such as "eu" into host names: one main
 * host per key, and a pair of gateway hosts for the same nine keys.
 */
using System.Collections.Generic;
using System.Management;
using System.Windows.Forms;
using System.ServiceProcess;
using System.Net.Mail;
using System.Security.Principal;
using Microsoft.Win32;
using System.DirectoryServices;


namespace agent_troubleshooting_tool
{
    public static class ServerMaps
    {
        /// <summary>
        /// Keys are compared case-sensitively by the default comparer, so "EU" finds nothing; the
        /// indexer throws KeyNotFoundException on an unknown key, while TryGetValue returns false.
        /// The readonly modifier only fixes the reference, so entries can still be added or
        /// changed.
        /// </summary>
        public static readonly Dictionary<string, string> DomainMap =
            new Dictionary<string, string>
            {
                { "com", "assist.evdeza.com" },
                { "eu",  "assist.evdeza.eu" },
                { "in",  "assist.evdeza.in" },
                { "jp",  "assist.evdeza.jp" },
                { "uk",  "assist.evdeza.uk" },
                { "sa",  "assist.evdeza.sa" },
                { "cn",  "assist.evdeza.com.cn" },
                { "au",  "assist.evdeza.com.au" },
                { "ca",  "assist.zohocloud.ca" }
            };

        /// <summary>
        /// Every key maps to an array of exactly two host names. The indexer hands back the shared
        /// array itself, so writing into it changes the map for all later lookups.
        /// </summary>
        public static readonly Dictionary<string, string[]> GatewayMap =
            new Dictionary<string, string[]>
            {
                { "com", new[] { "dal1.zohoassist.com", "wa1.zohoassist.com" } },
                { "eu", new[] { "euro1.zohoassist.com", "eu1.zohoassist.com" } },
                { "in", new[] { "mu1.zohoassist.com", "ch1.zohoassist.com" } },
                { "jp", new[] { "tyo1.zohoassist.com", "osa1.zohoassist.com" } },
                { "uk", new[] { "lon1.zohoassist.com", "mc1.zohoassist.com" } },
                { "sa", new[] { "ryd1.zohoassist.com", "jed1.zohoassist.com" } },
                { "cn", new[] { "assist-bj1.evdeza.com.cn", "assist-sh1.evdeza.com.cn" } },
                { "au", new[] { "sy2.zohoassist.com", "mb1.zohoassist.com" } },
                { "ca", new[] { "ca1.zohoassist.com", "ca2.zohoassist.com" } }
            };
    }
}
