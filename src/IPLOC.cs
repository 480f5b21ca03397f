/*
 * Wraps a native geolocation library in a .NET class whose property accessors and methods, apart
 * from the empty constructor, each forward to one static P/Invoke declaration in the nested
 * IPLocFuncs class. Callers queue addresses through EnterIP, call Logon, run Search, then read
 * each result by index through the Get methods; ClearEnteredIPs resets the queue between runs.
 * Strings cross the boundary as BSTRs, and getters receive them through ref parameters. The
 * managed side keeps no state of its own, so everything lives in the native module and is shared
 * by every IPLOC instance in the process.
 */
using System.Runtime.InteropServices;

namespace IPLOCnet
{
    /// <summary>
    /// Holds no fields, so two instances are only two handles onto the same native state;
    /// configuring one affects what the other reads.
    /// </summary>
    public class IPLOC
    {
        /// <summary>
        /// Does no native setup; the DLL is loaded on the first call into IPLocFuncs, not here.
        /// </summary>
        public IPLOC()
        {
        }

        /// <summary>
        /// Write-only, so queued addresses cannot be read back through this property; each
        /// assignment hands one string to the native side, and ClearEnteredIPs is the only way
        /// shown to discard them.
        /// </summary>
        public string EnterIP
        {
            set
            {
                IPLocFuncs.setEnterIP(value);
            }
        }

        /// <summary>
        /// Write-only like EnterIP; the value is passed straight through with no checking on the
        /// managed side.
        /// </summary>
        public string AccountCode
        {
            set
            {
                IPLocFuncs.setAccountCode(value);
            }
        }


        /// <summary>
        /// Write-only, so the password can be set but not read back through this wrapper, unlike
        /// ProxyUserName.
        /// </summary>
        public string ProxyPassword
        {
            set
            {
                IPLocFuncs.setProxyPassword(value);
            }
        }

        public string AccumulatedRequests
        {
            get
            {
                // Starts as null so the marshaler sends a null BSTR in; after the call it converts
                // whatever BSTR the native side wrote back into a managed string and frees the
                // native copy. Every string getter below follows this same pattern.
                string str = null;
                IPLocFuncs.getAccumulatedRequests(ref str);
                return str;      

            }

        }

        public string LastMessage
        {
            get
            {
                string str = null;
                IPLocFuncs.getLastMessage(ref str);
                return str;
            }

        }

        /// <summary>
        /// The port is passed as a plain 32-bit int in both directions, with no range check here; a
        /// value such as 70000 or -1 reaches the native setter unchanged.
        /// </summary>
        public int ProxyServerPort
        {
            get
            {
                return IPLocFuncs.getProxyServerPort();
            }

            set
            {
                IPLocFuncs.setProxyServerPort(value);
            }
        }


        public string ProxyServerURL
        {
            get
            {
                string str = null;
                IPLocFuncs.getProxyServerURL(ref str);
                return str;
            }
            set
            {
                IPLocFuncs.setProxyServerURL(value);
            }
        }

        public string ProxyType
        {
            get
            {
                string str = null;
                IPLocFuncs.getProxyType(ref str);
                return str;
            }
            set
            {
                IPLocFuncs.setProxyType(value);
            }

        }

        /// <summary>
        /// The flag crosses as the default bool marshaling, a 4-byte Win32 BOOL, where any nonzero
        /// value reads back as true.
        /// </summary>
        public bool UseProxy
        {
            get
            { 
                return IPLocFuncs.getUseProxy(); 
            }
            set
            {
                // The native export is named setuseProxy with a lowercase u, and entry point
                // lookup is case-sensitive, so this spelling must match the DLL exactly.
                IPLocFuncs.setuseProxy(value);
            }
        }

        public string ProxyUserName
        {
            get
            {
                string str = null;
                IPLocFuncs.getProxyUserName(ref str);
                return str;
            }
            set
            {
                IPLocFuncs.setProxyUserName(value);
            }
        }

        public string RemainingRequests
        {
            get
            {
                string str = null;
                IPLocFuncs.getRemainingRequests(ref str);
                return str;
            }
        }

        /// <summary>
        /// Only toggles the flag; the user name and password are set through their own properties
        /// and are not checked here.
        /// </summary>
        public bool UseProxyAuthentication
        {
            get
            {
                return IPLocFuncs.getUseProxyAuthentication();

            }
            set
            {
                IPLocFuncs.setUseProxyAuthentication(value);
            }
        }

        /// <summary>
        /// The index goes to the native side as a 32-bit int with no bounds check in managed code,
        /// so its valid range and base are whatever the native results define after Search.
        /// </summary>
        public string GetCityName(int iIndex)
        {
            string str = null;
            IPLocFuncs.getCityName(iIndex, ref str);
            return str;
 
        }

        public string GetCountryCode(int iIndex)
        {
            string str = null;
            IPLocFuncs.getCountryCode(iIndex, ref str);
            return str;
     
        }

        public string GetCountryName(int iIndex)
        {
            string str = null;
            IPLocFuncs.getCountryName(iIndex, ref str);
            return str;

        }

        /// <summary>
        /// Pairs with GetStartIP at the same index to give the two ends of the address range for
        /// one result.
        /// </summary>
        public string GetEndIP(int iIndex)
        {
            string str = null;
            IPLocFuncs.getEndIP(iIndex, ref str);
            return str;

        }

        /// <summary>
        /// Reads back the address of the result at this index, which lets a caller match results to
        /// the addresses queued through EnterIP.
        /// </summary>
        public string GetIP(int iIndex)
        {
            string str = null;
            IPLocFuncs.getIP(iIndex, ref str);
            return str;

        }

        public string GetISPName(int iIndex)
        {
            string str = null;
            IPLocFuncs.getISPName(iIndex, ref str);
            return str;

        }

        public string GetRegionName(int iIndex)
        {
            string str = null;
            IPLocFuncs.getRegionName(iIndex, ref str);
            return str;

        }

        public string GetStartIP(int iIndex)
        {
            string str = null;
            IPLocFuncs.getStartIP(iIndex, ref str);
            return str;

        }

        /// <summary>
        /// All three arguments go as BSTRs; the call returns nothing to the caller, so success or
        /// failure is not reported through this method.
        /// </summary>
        public void Logon(string UserID, string Password, string Domain)
        {
            IPLocFuncs.Logon(UserID, Password, Domain);

        }

        /// <summary>
        /// Returns the native int unchanged; this wrapper attaches no meaning to it and does not
        /// inspect it.
        /// </summary>
        public int Search()
        {
            return IPLocFuncs.Search();

        }

        /// <summary>
        /// Takes no arguments and returns nothing; it is the only member shown that removes
        /// addresses queued through EnterIP.
        /// </summary>
        public void ClearEnteredIPs()
        {
            IPLocFuncs.ClearEnteredIPs();
        }

        /// <summary>
        /// Public, so callers can reach the raw native functions directly and skip the wrapper;
        /// every declaration names IPumngd.dll, which is resolved through the normal DLL search
        /// when a function is first called.
        /// </summary>
        public class IPLocFuncs
        {

            /// <summary>
            /// EntryPoint sets the exported name looked up in the DLL, independent of the C# method
            /// name; UnmanagedType.BStr makes the marshaler allocate a BSTR for the call and free
            /// it afterwards, so CharSet.Auto has no effect on these string parameters.
            /// SetLastError lets a caller read the native error code with Marshal.GetLastWin32Error
            /// right after the call.
            /// </summary>
            [DllImport("IPumngd.dll", EntryPoint = "setEnterIP", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]public static extern void setEnterIP([MarshalAs(UnmanagedType.BStr)] string Value);
            [DllImport("IPumngd.dll", EntryPoint = "ClearEnteredIPs", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]public static extern void ClearEnteredIPs();
            [DllImport("IPumngd.dll", EntryPoint = "Search", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]public static extern int Search();
            
            /// <summary>
            /// The BStr ref parameter lets the native side replace the string; the marshaler then
            /// builds a managed string from the returned BSTR and frees the BSTR.
            /// </summary>
            [DllImport("IPumngd.dll", EntryPoint = "getLastMessage", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]public static extern void getLastMessage([MarshalAs(UnmanagedType.BStr)] ref string retval);
            [DllImport("IPumngd.dll", EntryPoint = "getAccumulatedRequests", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]public static extern void getAccumulatedRequests([MarshalAs(UnmanagedType.BStr)] ref string retval);
            [DllImport("IPumngd.dll", EntryPoint = "getRemainingRequests", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]public static extern void getRemainingRequests([MarshalAs(UnmanagedType.BStr)] ref string retval);
            /// <summary>
            /// The leading int is the result index passed through from the Get wrappers; the ref
            /// string carries the answer back the same way as getLastMessage.
            /// </summary>
            [DllImport("IPumngd.dll", EntryPoint = "getIP", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]public static extern void getIP(int value, [MarshalAs(UnmanagedType.BStr)] ref string retval);
            [DllImport("IPumngd.dll", EntryPoint = "getCountryCode", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]public static extern void getCountryCode(int value, [MarshalAs(UnmanagedType.BStr)] ref string retval);
            [DllImport("IPumngd.dll", EntryPoint = "getCountryName", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]public static extern void getCountryName(int value, [MarshalAs(UnmanagedType.BStr)] ref string retval);
            [DllImport("IPumngd.dll", EntryPoint = "getCityName", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]public static extern void getCityName(int value, [MarshalAs(UnmanagedType.BStr)] ref string retval);
            [DllImport("IPumngd.dll", EntryPoint = "getRegionName", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]public static extern void getRegionName(int value, [MarshalAs(UnmanagedType.BStr)] ref string retval);
            [DllImport("IPumngd.dll", EntryPoint = "getISPName", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]public static extern void getISPName(int value, [MarshalAs(UnmanagedType.BStr)] ref string retval);
            [DllImport("IPumngd.dll", EntryPoint = "getStartIP", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]public static extern void getStartIP(int value, [MarshalAs(UnmanagedType.BStr)] ref string retval);
            [DllImport("IPumngd.dll", EntryPoint = "getEndIP", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]public static extern void getEndIP(int value, [MarshalAs(UnmanagedType.BStr)] ref string retval);
            
            [DllImport("IPumngd.dll", EntryPoint = "Logon", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]public static extern void Logon([MarshalAs(UnmanagedType.BStr)] string UserID, [MarshalAs(UnmanagedType.BStr)] string Password, [MarshalAs(UnmanagedType.BStr)] string Domain);
            [DllImport("IPumngd.dll", EntryPoint = "Logoff", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]public static extern void Logoff();
            [DllImport("IPumngd.dll", EntryPoint = "setAccountCode", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]public static extern void setAccountCode([MarshalAs(UnmanagedType.BStr)] string value);
            /// <summary>
            /// The return is marshaled as a 4-byte Win32 BOOL, the default for bool, so the native
            /// function must return that width for the value to read correctly.
            /// </summary>
            [DllImport("IPumngd.dll", EntryPoint = "getUseProxy", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]public static extern bool getUseProxy();
            [DllImport("IPumngd.dll", EntryPoint = "setuseProxy", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]public static extern void setuseProxy(bool value);
            [DllImport("IPumngd.dll", EntryPoint = "getUseProxyAuthentication", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]public static extern bool getUseProxyAuthentication();
            [DllImport("IPumngd.dll", EntryPoint = "setUseProxyAuthentication", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]public static extern void setUseProxyAuthentication(bool value);
            /// <summary>
            /// The port returns as a plain int, matching the int the setter sends.
            /// </summary>
            [DllImport("IPumngd.dll", EntryPoint = "getProxyServerPort", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]public static extern int getProxyServerPort();
            
            [DllImport("IPumngd.dll", EntryPoint = "getProxyServerURL", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]public static extern void getProxyServerURL([MarshalAs(UnmanagedType.BStr)] ref string retval);
            [DllImport("IPumngd.dll", EntryPoint = "getProxyType", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]public static extern void getProxyType([MarshalAs(UnmanagedType.BStr)] ref string retval);
            [DllImport("IPumngd.dll", EntryPoint = "getProxyUserName", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]public static extern void getProxyUserName([MarshalAs(UnmanagedType.BStr)] ref string retval);
            [DllImport("IPumngd.dll", EntryPoint = "setProxyPassword", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]public static extern void setProxyPassword([MarshalAs(UnmanagedType.BStr)] string value);
            [DllImport("IPumngd.dll", EntryPoint = "setProxyServerPort", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]public static extern void setProxyServerPort(int value);
            [DllImport("IPumngd.dll", EntryPoint = "setProxyServerURL", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]public static extern void setProxyServerURL([MarshalAs(UnmanagedType.BStr)] string value);
            [DllImport("IPumngd.dll", EntryPoint = "setProxyType", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]public static extern void setProxyType([MarshalAs(UnmanagedType.BStr)] string value);
            [DllImport("IPumngd.dll", EntryPoint = "setProxyUserName", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]public static extern void setProxyUserName([MarshalAs(UnmanagedType.BStr)] string value);
       

        }


		
	}
}
