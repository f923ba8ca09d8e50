/*
 * Holds a set of component version strings inside a root object that has a single representation
 * member, with no logic of its own.
 */
namespace CustomerPluginApp
{
    public class AgentVersionRootObject
    {
        /// <summary>
        /// Null unless it was set, so readers must check it before reading any version.
        /// </summary>
        public Representation representation { get; set; }
    }
    /// <summary>
    /// Every version is a plain string, so it has to be parsed before ordering; as text, "10.2"
    /// sorts before "9.9" because '1' comes before '9'.
    /// </summary>
    public class Representation
    {
        public string CLIENTSOCKET_DLL_VERSION { get; set; }
        public string EXE_VERSION { get; set; }
        public string SERVICE_EXE_VERSION { get; set; }
        public string TRAY_EXE_VERSION { get; set; }
        public string AGENTCONTROLLIBRARY_DLL_VERSION { get; set; }
        public string SOM_ADUTILS_DLL_VERSION { get; set; }
        public string AGENT_UI_EXE_VERSION { get; set; }
        public string PAEXEC_VERSION { get; set; }
        public string UPGRADER_EXE_VERSION { get; set; }
        public string XPSDOCSPRINT_DLL_VERSION { get; set; }
        public string XDMESSAGING_DLL_VERSION { get; set; }
        public string PRINT_DRIVER_VERSION { get; set; }
        public string ASSIST_MIN_AGENT_EXE_VERSION { get; set; }
        public string AGENT_EXE_VERSION { get; set; }
        public string ZA_ACCESS_EXE_VERSION { get; set; }
        public string ZCHANGENOTIFIER_DLL_VERSION { get; set; }
        public string FALLBACK_EXE_VERSION { get; set; }
        public string ZA_CONNECT_EXE_VERSION { get; set; }
        public string CX_PLUGIN_EXE_VERSION { get; set; }
    }
}
