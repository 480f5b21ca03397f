/*
 * xUnit tests for the IPLOC wrapper covering logon, the address queue, per-index results, shared
 * proxy settings and the request counters. xUnit builds a fresh class instance for each test, and
 * its constructor logs off and clears the queue so each test starts from the same state. The
 * expected ranges and place names are the fixed answers the lookup gives for these
 * documentation-range addresses.
 */
using IPLOCnet;
using Xunit;

// The native state is shared by the whole process, so no two tests may run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IPLOCnet.Tests
{
    public class IPLOCTests
    {
        private readonly IPLOC iploc = new IPLOC();

        /// <summary>
        /// Without this reset, a logon or queued address left by an earlier test would leak into
        /// the next one. For example, a test expecting -1 while logged off could succeed at
        /// searching instead.
        /// </summary>
        public IPLOCTests()
        {
            IPLOC.IPLocFuncs.Logoff();
            iploc.ClearEnteredIPs();
        }

        /// <summary>
        /// Logs on with a fixed password and third value, queues the addresses in the given order,
        /// and returns the count from Search.
        /// </summary>
        private int SearchAs(string user, params string[] addresses)
        {
            iploc.Logon(user, "secret", "example");
            foreach (string address in addresses)
            {
                iploc.EnterIP = address;
            }
            return iploc.Search();
        }

        [Fact]
        public void EnteredAddressesAreQueuedUntilCleared()
        {
            Assert.Equal(2, SearchAs("ann", "192.0.2.10", "198.51.100.9"));
            // Searching again without re-entering anything still finds 2, so a search does not
            // empty the queue.
            Assert.Equal(2, iploc.Search());

            iploc.ClearEnteredIPs();
            // The result is 0 rather than -1 because the session is still logged on and only the
            // queue is empty.
            Assert.Equal(0, iploc.Search());
        }

        [Fact]
        public void LogonAllowsSearchUntilLogoff()
        {
            iploc.AccountCode = "ACME-01";
            iploc.Logon("ann", "secret", "example");
            Assert.Contains("ann", iploc.LastMessage);
            iploc.EnterIP = "192.0.2.10";
            iploc.EnterIP = "203.0.113.77";
            Assert.Equal(2, iploc.Search());

            // Logoff is static, yet it ends the session this instance searches with.
            IPLOC.IPLocFuncs.Logoff();
            Assert.Equal(-1, iploc.Search());
        }

        [Fact]
        public void SearchGivesEachAddressItsRangeAndNames()
        {
            // Result indexes follow queue order, so index 0 is the first address entered.
            Assert.Equal(2, SearchAs("ann", "192.0.2.10", "203.0.113.77"));

            Assert.Equal("192.0.2.10", iploc.GetIP(0));
            Assert.Equal("192.0.2.0", iploc.GetStartIP(0));
            Assert.Equal("192.0.2.127", iploc.GetEndIP(0));
            Assert.Equal("XA", iploc.GetCountryCode(0));
            Assert.Equal("Arcadia", iploc.GetCountryName(0));
            Assert.Equal("Northmarch", iploc.GetRegionName(0));
            Assert.Equal("Port Elden", iploc.GetCityName(0));
            Assert.Equal("Elden Telecom", iploc.GetISPName(0));

            Assert.Equal("203.0.113.77", iploc.GetIP(1));
            Assert.Equal("203.0.113.0", iploc.GetStartIP(1));
            Assert.Equal("203.0.113.255", iploc.GetEndIP(1));
            Assert.Equal("Calderra", iploc.GetCountryName(1));
            Assert.Equal("Ashford", iploc.GetCityName(1));
        }

        [Fact]
        public void ProxySettingsAreSharedByEveryInstance()
        {
            iploc.UseProxy = true;
            iploc.ProxyServerURL = "proxy.example";
            iploc.ProxyServerPort = 3128;
            iploc.ProxyType = "HTTP";
            iploc.UseProxyAuthentication = true;
            iploc.ProxyUserName = "bob";
            iploc.ProxyPassword = "hunter2";

            // A separate instance reads back every value set above. Switching off UseProxy on it
            // is also seen by the first instance, so these settings are not held per instance.
            IPLOC other = new IPLOC();
            Assert.True(other.UseProxy);
            Assert.Equal("proxy.example", other.ProxyServerURL);
            Assert.Equal(3128, other.ProxyServerPort);
            Assert.Equal("HTTP", other.ProxyType);
            Assert.True(other.UseProxyAuthentication);
            Assert.Equal("bob", other.ProxyUserName);

            other.UseProxy = false;
            Assert.False(iploc.UseProxy);
        }

        [Fact]
        public void StatusCountsEachQueuedAddressAsOneRequest()
        {
            // The counters carry over from earlier tests, so the test takes a baseline and checks
            // deltas.
            long accumulated = long.Parse(iploc.AccumulatedRequests);
            long remaining = long.Parse(iploc.RemainingRequests);

            // Only the first address can be located, but the message and both counters still count
            // the two queued addresses as two requests.
            SearchAs("ann", "192.0.2.10", "not-an-ip");

            Assert.Contains("1 of 2", iploc.LastMessage);
            Assert.Equal(accumulated + 2, long.Parse(iploc.AccumulatedRequests));
            Assert.Equal(remaining - 2, long.Parse(iploc.RemainingRequests));
        }

        [Fact]
        public void SearchWhileLoggedOffFailsAndDropsEarlierResults()
        {
            Assert.Equal(1, SearchAs("ann", "192.0.2.10"));
            IPLOC.IPLocFuncs.Logoff();

            Assert.Equal(-1, iploc.Search());
            Assert.Contains("logged on", iploc.LastMessage);
            // The failed search also drops the result from the successful search before it.
            Assert.Null(iploc.GetIP(0));
        }

        [Fact]
        public void LogonWithoutUserIDStaysLoggedOff()
        {
            iploc.Logon("", "secret", "example");
            Assert.Contains("user ID", iploc.LastMessage);
            Assert.Equal(-1, iploc.Search());
        }

        [Fact]
        public void UnlocatableAddressesAreLeftOutInQueueOrder()
        {
            Assert.Equal(2, SearchAs("ann", "not-an-ip", "198.51.100.9", "192.0.2.256", "203.0.114.0", "192.0.2.200"));

            Assert.Equal("198.51.100.9", iploc.GetIP(0));
            Assert.Equal("192.0.2.200", iploc.GetIP(1));
            Assert.Equal("192.0.2.128", iploc.GetStartIP(1));
            Assert.Equal("Southmarch", iploc.GetRegionName(1));
            // Index 2 is past the found count, so the getters return null there.
            Assert.Null(iploc.GetIP(2));
            Assert.Null(iploc.GetCountryName(2));
        }
    }
}
