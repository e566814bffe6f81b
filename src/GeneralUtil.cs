/*
 * Shortcuts to the running MicroStation session: the COM application object, the full path of the
 * active design file, and the active model and file.
 */
using Bentley.DgnPlatformNET;
using Bentley.Interop.MicroStationDGN;
using Bentley.MstnPlatformNET;
using Bentley.MstnPlatformNET.InteropServices;

namespace milavan.BIMDesign.Core
{
    public class GeneralUtil
    {
        public static Bentley.Interop.MicroStationDGN.Application ComApp
        {
            get
            {
                return Utilities.ComApp;
            }
        }

        public static string CurrentDgnPath()
        {
            return ComApp.ActiveDesignFile.FullName;
        }
        public static DgnModel ActiveModel
        {
            get
            {
                // Each access asks the session again, so the value follows any change of active
                // model.
                return Session.Instance.GetActiveDgnModel();
            }
        }

        public static DgnFile ActiveFile
        {
            get
            {
                return Session.Instance.GetActiveDgnFile();
            }
        }
    }
}
