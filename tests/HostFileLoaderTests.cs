/*
 * Checks that host lists written by HostFileLoader.Save come back from Load in the same order, and
 * that Load returns nothing when there is no file and drops blank or whitespace-only lines. Each
 * test runs in its own new temporary directory, which is made the current directory, so the
 * relative file both methods use starts out absent.
 */
using System;
using System.IO;
using System.Linq;
using Pritara.SimpleHostMonitor.Desktop;
using Xunit;

namespace SimpleHostMonitor.Tests
{
    public class HostFileLoaderTests : IDisposable
    {
        private readonly string _oldDirectory = Directory.GetCurrentDirectory();
        private readonly string _directory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public HostFileLoaderTests()
        {
            Directory.CreateDirectory(_directory);
            // Save and Load take no path, so switching the working directory is what keeps tests
            // apart; xUnit creates a new instance for each test.
            Directory.SetCurrentDirectory(_directory);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(_oldDirectory);
            // The old directory is restored first because Windows will not delete a directory that
            // is still the process's current directory.
            Directory.Delete(_directory, true);
        }

        [Fact]
        public void SaveThenLoadKeepsTheAddressesInOrder()
        {
            HostFileLoader.Save(new[] { new HostInfo { Address = "example.org" }, new HostInfo { Address = "127.0.0.1" } });

            Assert.Equal(new[] { "example.org", "127.0.0.1" }, HostFileLoader.Load().Select(p => p.Address));
        }

        [Fact]
        public void LoadSkipsBlankLinesAndGivesNothingWithoutAFile()
        {
            Assert.Empty(HostFileLoader.Load());

            // Written directly, without Save, so the blank and whitespace-only lines really are in
            // the file.
            File.WriteAllLines("hosts.txt", new[] { "a.example", "", "   ", "b.example" });

            Assert.Equal(new[] { "a.example", "b.example" }, HostFileLoader.Load().Select(p => p.Address));
        }
    }
}
