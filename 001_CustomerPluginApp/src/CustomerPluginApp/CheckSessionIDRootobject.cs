/*
 * Plain data classes nest into one tree: CheckSessionIDRootobject holds a Response, which holds a
 * Result, an Error and a uri string, and Result holds one Meeting of session, server, gateway,
 * version and download details. The classes have no behavior or validation, and every property is
 * a public settable auto-property that stays null until assigned.
 */
namespace CustomerPluginApp
{
    public class CheckSessionIDRootobject
    {
        public Response response { get; set; }
    }

    public class Response
    {
        /// <summary>
        /// Result and Error sit side by side and nothing here makes them exclusive, so a reader has
        /// to null-check each one.
        /// </summary>
        public Result result { get; set; }
        public Error error { get; set; }
        public string uri { get; set; }
    }

    public class Error
    {
        public string code { get; set; }
        public string message { get; set; }
    }

    public class Result
    {
        public Meeting meeting { get; set; }
    }

    public class Meeting
    {
        /// <summary>
        /// Every Meeting field is a string, so ports, versions and flags such as isvalid or
        /// update_needed arrive as text and must be parsed or compared as text.
        /// </summary>
        public string role { get; set; }
        public string web_server { get; set; }
        public string gateway_port { get; set; }
        public string isvalid { get; set; }
        public string service_exe_version { get; set; }
        public string exe_version { get; set; }
        public string web_server_port { get; set; }
        public string sessiontype { get; set; }
        public string gatewayHost { get; set; }
        public string download_script { get; set; }
        public string update_needed { get; set; }
        public string version { get; set; }
        public string download_url_7z { get; set; }
        public string gatewayHost1 { get; set; }
        public string gateway_server { get; set; }
        public string aws_server_download_url { get; set; }
        public string aws_server_download_url_7z { get; set; }
        public string download_url { get; set; }
        public string aws_server { get; set; }
        public string print_drv_version { get; set; }
        public string print_drv_update_needed { get; set; }
        public string sessionid { get; set; }
        public string group { get; set; }
        public string see_other { get; set; }
    }

}
