/*
 * Holds fixed server-relative paths, two address prefixes and executable file names as static
 * readonly strings.
 */
namespace CustomerPluginApp
{
    class Globals
    {
        /// <summary>
        /// Each archive is listed in both .zip and .7z form. These are paths only and need a host
        /// in front of them to form a full address.
        /// </summary>
        public static readonly string WEB_RS_ZIPDOWNLOAD_PAGE_ZIP = "/agent/RemoteSupport/EvdezaMeeting.zip";
        public static readonly string WEB_RS_ZIPDOWNLOAD_PAGE_7Z = "/agent/RemoteSupport/EvdezaMeeting.7z";
        public static readonly string WEB_CX_PLUGIN_DOWNLOAD_7z = "/agent/CustomerpluginApp/CustomerpluginApplication.7z";
        public static readonly string WEB_CX_PLUGIN_DOWNLOAD_ZIP = "/agent/CustomerpluginApp/CustomerpluginApplication.zip";
        public static readonly string CHECKSESSIONID_URL = "/api/public/json/meetings/checkSessionID";
        public static readonly string EXE_VERSION_URL = "/api/v1/agent/versions";
        /// <summary>
        /// Both prefixes end with a dot, so they are not complete host names until more text is
        /// appended.
        /// </summary>
        public static readonly string ASSIST_URL_PREFIX = "https://assist.evdeza.";
        public static readonly string JOIN_URL_PREFIX = "https://join.evdeza.";


        public static readonly string CONNECT_EXE_NAME = "Connect.exe";
        public static readonly string CX_PLUGIN_EXE_NAME = "CustomerPluginApp.exe";
        public static readonly string CX_PLUGIN_TEMP_EXE_NAME = "CustomerPluginAppTemp.exe";
    }
}
