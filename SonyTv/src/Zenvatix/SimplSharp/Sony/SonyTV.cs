/*
 * Exposes app-launcher commands to a control program, gating each behind a licence check and
 * reporting outcomes through the CommandResult callback. Initialise must run first, as it is the
 * only place the HTTP client is created. GetApps caches the first app list from the television,
 * and SetActiveApp and the title, icon and uri queries read that cache by zero-based index. Each
 * command reports its message with result 1 for success or 0 for failure. When the licence is
 * invalid, a command logs and returns without any callback.
 */
using System;
using System.Collections.Generic;

using Crestron.SimplSharp;
using SonyTv.ApiResponses;

namespace Zenvatix.SimplSharp.Sony
{
    public class SonyTV : IDisposable
    {
        #region Variables
        internal static string AppName = "Sony TV App Launcher";

        /// <summary>
        /// Guards the one-time licence check and key capture. Later Initialise calls keep the first
        /// key but still rebuild the client with the new address and port.
        /// </summary>
        internal bool isInitialised = false;

        public SonyHttpClient _sonyClient;

        quateLix.LicenceChecker lic;

        /// <summary>
        /// Only a successful GetApps fills this cache. A failed GetApps leaves the previous list in
        /// place.
        /// </summary>
        internal List<Application> apps;

        internal string psk;

        /// <summary>
        /// Receives (message, result) for every command that passes the licence check. It may be
        /// left unset.
        /// </summary>
        public CommandResultDelegate CommandResult { get; set; }
        public delegate void CommandResultDelegate(SimplSharpString msg, ushort result);

        #endregion

        #region Constructor, Destructor
        public SonyTV()
        {
            InitUltaMod();
        }
        #endregion

        #region Functions


        /// <summary>
        /// Creates the licence checker from fixed module options. It runs in the constructor, so
        /// lic is set before any command or query.
        /// </summary>
        private void InitUltaMod()
        {
            var thisSys = new quateLix.LicenceOptions
            {
                Mcode = "UCMSONYAPP",
                ModuleName = "SonyTv",
                ModuleType = "LetThereBeApps",
                ModuleVersion = false,
                NetLinx = true
            };

            lic = new quateLix.LicenceChecker(thisSys);
        }

        public void Initialise(SimplSharpString ipAddress, ushort port, SimplSharpString licence, SimplSharpString psk)
        {
            if (isInitialised == false)
            {
                lic.CheckLicence(licence.ToString());
                this.psk = psk.ToString();
                isInitialised = true;
            }
            // Rebuilt on every call. The address is trimmed so that surrounding spaces from the
            // caller do not end up in the URL.
            _sonyClient = new SonyHttpClient(ipAddress.ToString().Trim(), port, this.psk);
        }

        public void GetApps()
        {
            if (!lic.GetLicenceState())
            {
                quateLix.CommandLogger.LogError(AppName, "GetApps", "Not sending command - Licence is invalid");
                return;
            }

            string errMsg = "";
           
            ushort result = 0;
            GetAppsResponse appresponse = _sonyClient.GetAppList(out errMsg);
            if (appresponse != null)
            {
                // Only the first inner list of the reply is kept, which is the same list PrintApps
                // shows.
                apps = appresponse.result[0];
                result = 1;
            }
            SendResult(errMsg, result);
          
        }

        public void TerminateApps()
        {
            if (!lic.GetLicenceState())
            {
                quateLix.CommandLogger.LogError(AppName, "TerminateApps", "Not sending command - Licence is invalid");
                return;
            }



            string errMsg = "";

            ushort result = 0;
            if (_sonyClient.TerminateApps(out errMsg))
            {
                result = 1;
            }
            SendResult(errMsg, result);
           
        }

        /// <summary>
        /// idx is a zero-based position in the cached list. With 3 cached apps, 0 to 2 launch,
        /// while 3 or -1 report the out-of-bounds message with result 0. Before any successful
        /// GetApps, every index is out of bounds.
        /// </summary>
        public void SetActiveApp(int idx)
        {
            if (!lic.GetLicenceState())
            {
                quateLix.CommandLogger.LogError(AppName, "SetActiveApp", "Not sending command - Licence is invalid");
                return;
            }
       
      
            string errMsg = "";

            ushort result = 0;
            if (apps != null && idx >= 0 && idx < apps.Count)
            {
                string uri = apps[idx].uri;
                if (_sonyClient.SetActiveApp(uri, out errMsg))
                {
                    result = 1;
                }
            }
            else
            {
                errMsg = $"{AppName}: SetActiveApp Failed. Signal index out of bounds";
                ErrorLog.Notice(errMsg);
            }
            SendResult(errMsg, result);
          
        }

        public void SetCustomApp(string uri)
        {
            if (!lic.GetLicenceState())
            {
                quateLix.CommandLogger.LogError(AppName, "SetCustomApp", "Not sending command - Licence is invalid");
                return;
            }
           
    
            string errMsg = "";

            ushort result = 0;
            if (_sonyClient.SetActiveApp(uri, out errMsg))
            {
                result = 1;
            }
            else
            {
                // Any client failure, including a dispatch error, replaces the client's message
                // with this invalid-URI text, so the callback does not carry the underlying cause.
                // The client's own message is still in the error log.
                errMsg = $"{AppName}: SetCustomApp Failed. Invalid URI";
                ErrorLog.Notice(errMsg);
            }
          
            SendResult(errMsg, result);
          
        }

        /// <summary>
        /// Does nothing when no callback is assigned.
        /// </summary>
        private void SendResult(string msg, ushort result)
        {
            CommandResult?.Invoke(msg, result);
        }


        #endregion

        #region Public Queries
        /// <summary>
        /// Returns 1 only when the licence is valid and Initialise has created the client.
        /// </summary>
        public ushort IsRegistered()
        {
            if (lic.GetLicenceState() && _sonyClient != null)
            {
                return 1;
            }
            return 0;
        }

        public int AppCount()
        {
            if (apps != null)
            {
                return apps.Count;
            }
            return 0;
        }

        public SimplSharpString GetAppTitle(int idx)
        {
            // An out-of-range index, or any index before GetApps succeeds, returns an empty string
            // and logs a notice instead of throwing. GetAppIcon and GetAppUri follow the same
            // rule.
            if (apps != null && idx >= 0 && idx < apps.Count)
            {
                return apps[idx].title;
            }
            ErrorLog.Notice($"{AppName}: GetAppTitle Failed. Signal index out of bounds");
            return "";
        }

        public SimplSharpString GetAppIcon(int idx)
        {
            if (apps != null && idx >= 0 && idx < apps.Count)
            {
                return apps[idx].icon;
            }
            ErrorLog.Notice($"{AppName}: GetAppIcon Failed. Signal index out of bounds");
            return "";
        }

        public SimplSharpString GetAppUri(int idx)
        {
            if (apps != null && idx >= 0 && idx < apps.Count)
            {
                return apps[idx].uri;
            }
            ErrorLog.Notice($"{AppName}: GetAppURI Failed. Signal index out of bounds");
            return "";
        }

        #endregion
        #region IDisposable
        /// <summary>
        /// Only the licence checker is released. It is then set to null, so a second Dispose does
        /// nothing.
        /// </summary>
        public void Dispose()
        {
            if (lic != null)
            {
                lic.Dispose();
                lic = null;
            }
        }
        #endregion
    }
}
