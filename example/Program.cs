/*
 * Command-line demo of the IPLOC lookup flow: log on, queue addresses, search once, then read each
 * result by index. The first argument is the user ID and every later argument is queued. The
 * message is printed even when the search fails, in which case the exit code is 1.
 */
using System;
using IPLOCnet;

namespace IPLOCExample
{
    /// <summary>
    /// Logs on as the first argument, looks up the addresses that follow and prints each result.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            IPLOC iploc = new IPLOC();
            // A missing first argument passes an empty user ID instead of throwing on args[0].
            iploc.Logon(args.Length > 0 ? args[0] : "", "", "");
            // Starts at 1 because args[0] was used as the user ID.
            for (int i = 1; i < args.Length; i++)
            {
                iploc.EnterIP = args[i];
            }

            int found = iploc.Search();
            Console.WriteLine(iploc.LastMessage);
            if (found < 0)
            {
                return 1;
            }

            // Valid result indexes run from 0 to found - 1.
            for (int i = 0; i < found; i++)
            {
                Console.WriteLine($"{iploc.GetIP(i)}  {iploc.GetStartIP(i)} - {iploc.GetEndIP(i)}  {iploc.GetCountryCode(i)} {iploc.GetCountryName(i)}, {iploc.GetRegionName(i)}, {iploc.GetCityName(i)}  {iploc.GetISPName(i)}");
            }
            Console.WriteLine($"Requests: {iploc.AccumulatedRequests} accumulated, {iploc.RemainingRequests} remaining");
            return 0;
        }
    }
}
