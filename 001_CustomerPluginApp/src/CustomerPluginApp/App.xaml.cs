/*
 * Starts a single-instance desktop application and keeps a process-wide record of the last error.
 * On startup the logger is created, then a named mutex decides whether another copy already runs.
 * If one does, that copy's window is brought forward and this one shuts down. Otherwise the
 * command line is scanned for "-org" and "-wsn" values, which rewrite the window title and the web
 * server name held in static fields before the main window is shown. Each catch block logs the
 * exception and stores its type and message in the shared ErrorCodeHandler singleton instead of
 * rethrowing.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using static CustomerPluginApp.SimpleLogger;

namespace CustomerPluginApp {
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application {
        public static String       APP_TITLE_SUB_STR   = CustomerPluginApp.Properties.Resources.STR_CX_PLUGIN;
        private static String      org_name            = CustomerPluginApp.Properties.Resources.STR_EVDEZA_ASSIST;
        /// <summary>
        /// Static initializers run in textual order, so this title is first built from the resource
        /// default of org_name; ProcessCmdLineArgs rebuilds it when "-org" is given.
        /// </summary>
        private static String      app_title           = org_name + " - " + APP_TITLE_SUB_STR;
        /// <summary>
        /// Stays empty unless a "-wsn" argument supplies a value.
        /// </summary>
        public  static String      webserver_name      = "";
        public  static SimpleLogger log;

        /// <summary>
        /// Kept in a static field so the mutex stays alive for the whole process and can be
        /// released on exit.
        /// </summary>
        private static System.Threading.Mutex one_app_mutex = null;

        [DllImport("user32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);


        public static List<String>           supported_languages   = new List<string> { "en" };

        //Constructor
        private App() {
            SetUICultureBasedOnSystemLocale();
        }

        private static void InitLogger()
        {
            try {
                // If this constructor throws, log stays null, which is why the catch below uses a
                // null-conditional call.
                log = new SimpleLogger(true);
            }
            catch(Exception e) {
                log?.Info(String.Format("Exception occurred msg:{0} - exc:{1} - inn_exc:{2}", e.Message, e.ToString(), e.InnerException?.ToString()));
                ErrorCodeHandler.GetErrorCodeHandlerInstance().setErrorCodeAndMsg(ErrorCodeHandler.ERRORCODE_TYPE.WIN_ERROR, e.GetType().ToString(), e.Message);
            }
        }

        private static Dictionary<String, String> ProcessCommandLineAndConvertAsDict(string[] cmdline_args)
        {
            Dictionary<String, String> cmdlineargs = new Dictionary<string, string>();
            try {
                // Element 0 of Environment.GetCommandLineArgs is the program itself, so at least
                // two entries are needed before any option can be present.
                if (cmdline_args.Length > 1) {
                    for (int i = 0; i < cmdline_args.Length; ++i) {
                        // Only "-org" and "-wsn" are recognised, and a flag in last position with
                        // no following value is ignored. E.g. ["app.exe", "-org", "My%20Org",
                        // "-wsn", "srv"] yields {"-org": "My%20Org", "-wsn": "srv"}.
                        if (cmdline_args[i].Equals("-org") || cmdline_args[i].Equals("-wsn")) {
                            if (i + 1 < cmdline_args.Length) {
                                // A repeated flag makes Add throw on the duplicate key; the catch
                                // then returns the entries gathered so far.
                                cmdlineargs.Add(cmdline_args[i], cmdline_args[i + 1]);
                                // Skips past the consumed value so it is never read as a flag
                                // itself.
                                ++i;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                log.Info(String.Format("Exception occurred msg:{0} - exc:{1} - inn_exc:{2}", e.Message, e.ToString(), e.InnerException?.ToString()));
                ErrorCodeHandler.GetErrorCodeHandlerInstance().setErrorCodeAndMsg(ErrorCodeHandler.ERRORCODE_TYPE.WIN_ERROR, e.GetType().ToString(), e.Message);
            }
            return cmdlineargs;
        }

        private static void ProcessCmdLineArgs()
        {
            try {
                Dictionary<String, String> cmdlineargs = ProcessCommandLineAndConvertAsDict(Environment.GetCommandLineArgs());
                foreach (KeyValuePair<String, String> entry in cmdlineargs) {
                    if (entry.Key.Equals("-org")) {
                        // The value arrives percent-encoded, so "My%20Org" becomes "My Org" and
                        // the title becomes "My Org - " followed by the sub-title.
                        org_name = Uri.UnescapeDataString(entry.Value);
                        app_title = org_name + " - " + APP_TITLE_SUB_STR;
                    }
                    if (entry.Key.Equals("-wsn")) {
                        webserver_name = entry.Value;
                    }
                }
            }
            catch (Exception e)
            {
                log.Info(String.Format("Exception occurred msg:{0} - exc:{1} - inn_exc:{2}", e.Message, e.ToString(), e.InnerException?.ToString()));
                ErrorCodeHandler.GetErrorCodeHandlerInstance().setErrorCodeAndMsg(ErrorCodeHandler.ERRORCODE_TYPE.WIN_ERROR, e.GetType().ToString(), e.Message);
            }
        }

        /*There can be only one*/
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            try {
                InitLogger();
                bool created_new;
                // initiallyOwned true takes the named mutex at once; created_new comes back false
                // when the mutex already exists, meaning another copy holds it.
                one_app_mutex = new System.Threading.Mutex(true, @"EVDEZA_ASSIST_CXPLUGIN_APP", out created_new);
                if (!created_new) {

                    // This process does not own the mutex, so OnAppExit has none to release.
                    one_app_mutex = null;
                    log.Info("Already an instance of the app running. So quitting the current instance");

                    // Processes sharing this assembly's name are scanned and the first one with a
                    // main window handle is shown; ShowWindowAsync posts the request without
                    // waiting on that process.
                    foreach (System.Diagnostics.Process process in System.Diagnostics.Process.GetProcessesByName(Assembly.GetExecutingAssembly().GetName().Name))
                    {
                        IntPtr handle = process.MainWindowHandle;
                        if (handle != IntPtr.Zero)
                        {
                            log.Info("Restoring existing instance for user preview");
                            ShowWindowAsync(handle, 9);
                            break;
                        }
                    }
                    Application.Current.Shutdown();
                    // Shutdown does not stop this handler, so the return keeps the rest of startup
                    // from running in this instance.
                    return;
                }
                // Set before the window is created so that connections opened from then on use TLS
                // 1.2.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                MainWindow main_window = new MainWindow();
                // Arguments are read after the window is constructed but before its title is set,
                // so the title below reflects any "-org" value.
                ProcessCmdLineArgs();
                log.Info(String.Format("Title:{0} - orgname:{1}", app_title, org_name));
                main_window.Title = " " + app_title;
                // A missing icon resource makes this line throw, and the catch then leaves the
                // window unshown.
                main_window.Icon = BitmapFrame.Create(Application.GetResourceStream(new Uri("..\\Icons\\Assist-512-2.ico", UriKind.RelativeOrAbsolute)).Stream);
                main_window.Show();
            }
            catch (Exception ex) {
                log.Info(String.Format("Exception occurred msg:{0} - exc:{1} - inn_exc:{2}", ex.Message, ex.ToString(), ex.InnerException?.ToString()));
                ErrorCodeHandler.GetErrorCodeHandlerInstance().setErrorCodeAndMsg(ErrorCodeHandler.ERRORCODE_TYPE.WIN_ERROR, ex.GetType().ToString(), ex.Message);
            }
        }

        private void OnAppExit(object sender, ExitEventArgs e)
        {
            log.Info("Exiting the app");
            // ReleaseMutex must run on the thread that acquired the mutex; Startup and Exit are
            // both raised on the application's UI thread.
            one_app_mutex?.ReleaseMutex();
        }

        private static void SetUICultureBasedOnSystemLocale()
        {
            String installerLang = System.Globalization.CultureInfo.InstalledUICulture.TwoLetterISOLanguageName;
        }



        /// <summary>
        /// Maps only the major.minor pair to a family label, so releases sharing a pair share a
        /// label. E.g. version 6.1 gives "6.1" and returns "7/Server 2008 R2", while any unlisted
        /// pair returns "Unknown".
        /// </summary>
        public static String GetOsName(System.OperatingSystem os_info)
        {
            StringBuilder os_name = new StringBuilder();
            os_name.Append(os_info.Version.Major.ToString() + "." + os_info.Version.Minor.ToString());
            switch (os_name.ToString()) {
                case "10.0":
                    return "10/Server 2016";
                case "6.3":
                    return "8.1/Server 2012 R2";
                case "6.2":
                    return "8/Server 2012";
                case "6.1":
                    return "7/Server 2008 R2";
                case "6.0":
                    return "Server 2008/Vista";
                case "5.2":
                    return "Server 2003 R2/Server 2003/XP 64-Bit Edition";
                case "5.1":
                    return "XP";
                case "5.0":
                    return "2000";
                default:
                    return "Unknown";
            }
        }
    }

    /// <summary>
    /// Process-wide singleton holding one error at a time: each setErrorCodeAndMsg overwrites the
    /// type, class string, message and code together, so only the most recent failure is kept.
    /// </summary>
    public sealed class ErrorCodeHandler
    {
        public enum ERRORCODE_TYPE
        {
            WIN_ERROR = 0,
            HTTP_ERROR = 1
        }

        private static ErrorCodeHandler errorCodeHandler_Instance = null;
        private static readonly object padlock = new object();

        private Int32 error_code  = 0;
        private String error_msg = "";
        private ERRORCODE_TYPE error_type;
        private String error_class_str = "";

        private ErrorCodeHandler() {
            error_type  = ERRORCODE_TYPE.WIN_ERROR;
            // -1 is the "no code" marker that getErrorCodeAndMsgAsStr checks to leave the code out
            // of its text.
            error_code  = -1;
            error_msg   = "Unknown error occurred.";
            error_class_str = "";
        }

        public Int32 GetErrorCode()
        {
            return error_code;
        }
        public void SetErrorCode(Int32 errorcode)
        {
            error_code = errorcode;
        }
        public String GetErrorMsg()
        {
            return error_msg;
        }
        public void SetErrorMsg(String msg)
        {
            error_msg = msg;
        }
        /// <summary>
        /// errorcode defaults to -1, so callers that pass no code get a string without the "error:"
        /// part.
        /// </summary>
        public void setErrorCodeAndMsg(ERRORCODE_TYPE errortype, String error_class_str_val, String errormsg, Int32 errorcode = -1)
        {
            error_type  = errortype;
            error_class_str = error_class_str_val;
            error_msg   = errormsg;
            error_code  = errorcode;
        }
        public String getErrorCodeAndMsgAsStr()
        {
            String error_code_msg_str = "";
            // E.g. HTTP_ERROR, "WebException", "Not found", 404 gives "[HTTP_ERROR]
            // (WebException): Not found - error:404"; with code -1 the " - error:" suffix is
            // dropped.
            if (error_code != -1)
            {
                error_code_msg_str = String.Format("[{0}] ({1}): {2} - error:{3}", error_type.ToString(), error_class_str, error_msg, error_code.ToString());
            }
            else
            {
                error_code_msg_str = String.Format("[{0}] ({1}): {2}", error_type.ToString(), error_class_str, error_msg);
            }
            return error_code_msg_str;
        }

        public static ErrorCodeHandler GetErrorCodeHandlerInstance()
        {
            // locking code once for thread safety
            lock (padlock) {
                // The first caller creates the instance and later callers get the same one; the
                // lock covers only this creation and lookup, not the getters and setters.
                if (errorCodeHandler_Instance == null) {
                    errorCodeHandler_Instance = new ErrorCodeHandler();
                }
                return errorCodeHandler_Instance;
            }
        }
    }
}
