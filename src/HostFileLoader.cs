/*
 * Loads and saves the monitored hosts as hosts.txt in the current directory, one address per line,
 * using the system default encoding both ways.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Pritara.SimpleHostMonitor.Desktop
{
    class HostFileLoader
    {
        public static HostInfo[] Load()
        {
            try
            {
                // Empty or whitespace-only lines are skipped, and each kept line is stored
                // untrimmed as Address.
                return File.ReadAllLines("hosts.txt", Encoding.Default)
                    .Where(p => p.Trim().Length > 0)
                    .Select(p => new HostInfo {Address = p})
                    .ToArray();
            }
            catch (Exception)
            {
                // Any failure, such as a missing file, yields an empty list instead of an
                // exception.
                return new HostInfo[] {}; 
            }            
        }
        
        public static void Save(IEnumerable<HostInfo> hosts)
        {
            File.WriteAllLines("hosts.txt", hosts.Select(p => p.Address).ToArray(), Encoding.Default);
        }
    }
}
