/*
 * Sends GET and POST requests with WebClient under a JSON content type and returns the response
 * string, passing the HTTP status back by ref. On success the status is set to 200. A protocol
 * error takes the status from the number in the exception message and records it with the shared
 * error handler, while other web failures are recorded without changing the status. On any
 * WebException the returned body is empty, and the request and outcome are logged in both cases.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace CustomerPluginApp
{
    class HTTPUtils
    {
        /// <summary>
        /// Builds the query from data as key=value pairs joined by &amp;. For {a:1, b:2} the URL
        /// becomes webApiUrl?a=1&amp;b=2, and null or empty data leaves a trailing ?.
        /// </summary>
        public static String HttpGetReq(Uri webApiUrl, Dictionary<string, string> data, ref int http_status_code)
        {
            String retVal = "";
            string req_url_with_params = "";
            try
            {                
                WebClient client = new WebClient();
                client.Headers[System.Net.HttpRequestHeader.ContentType] = "application/json";
                string dataString = "";
                
                if (data != null) { 
                    foreach (KeyValuePair<string, string> param in data)
                    {
                        if (dataString.Length != 0)
                        {
                            dataString += "&";
                        }
                        dataString = dataString + param.Key + "=" + param.Value;
                    }
                }

                req_url_with_params = webApiUrl + "?" + dataString;
                // Only WebException is caught below; any other exception from the request leaves
                // this method.
                retVal = client.DownloadString(req_url_with_params);
                http_status_code = 200;
            }
            catch (System.Net.WebException exp)
            {                
                if (exp.Status == System.Net.WebExceptionStatus.ProtocolError)
                {
                    App.log.Info(String.Format("Exception occurred :{0}", exp.Message));
                    http_status_code = GetStatusCodeFromWebExceptionMsg(exp.Message);

                    ErrorCodeHandler.GetErrorCodeHandlerInstance().setErrorCodeAndMsg(ErrorCodeHandler.ERRORCODE_TYPE.HTTP_ERROR, exp.GetType().ToString(), exp.Message, http_status_code);
                }
                else
                {
                    // Failures that are not protocol errors, such as timeouts, carry no status
                    // code, so http_status_code keeps the caller's value.
                    ErrorCodeHandler.GetErrorCodeHandlerInstance().setErrorCodeAndMsg(ErrorCodeHandler.ERRORCODE_TYPE.HTTP_ERROR, exp.GetType().ToString(), exp.Message);
                }

            }
            App.log.Info(String.Format("Req_url:{0} - http_status:{1} - response:{2}", req_url_with_params, http_status_code, retVal));
            return retVal;
        }

        public static String HttpPostReq(Uri webApiUrl, String json_data, ref int http_status_code)
        {
            String retVal = "";
            try
            {
                WebClient client = new WebClient();
                client.Headers[System.Net.HttpRequestHeader.ContentType] = "application/json";

                // UploadString sends json_data as the body of a POST, since no method is given.
                retVal = client.UploadString(webApiUrl, json_data);
                http_status_code = 200;
            }
            catch (System.Net.WebException exp)
            {
                if (exp.Status == System.Net.WebExceptionStatus.ProtocolError)
                {
                    App.log.Info(String.Format("Exception occurred :{0}", exp.Message));
                    http_status_code = GetStatusCodeFromWebExceptionMsg(exp.Message);
                    ErrorCodeHandler.GetErrorCodeHandlerInstance().setErrorCodeAndMsg(ErrorCodeHandler.ERRORCODE_TYPE.HTTP_ERROR, exp.GetType().ToString(), exp.Message, http_status_code);

                }
                else
                {
                    ErrorCodeHandler.GetErrorCodeHandlerInstance().setErrorCodeAndMsg(ErrorCodeHandler.ERRORCODE_TYPE.HTTP_ERROR, exp.GetType().ToString(), exp.Message);
                }
            }
            App.log.Info(String.Format("Req_url:{0} - http_status:{1} - response:{2}", webApiUrl+" data_to_post:"+json_data, http_status_code, retVal));
            return retVal;
        }

        /// <summary>
        /// Reads the digits between the first ( and the first ). For "The remote server returned an
        /// error: (404) Not Found." it returns 404.
        /// </summary>
        public static int GetStatusCodeFromWebExceptionMsg(string exception_msg)
        {
            // Returned when the message is empty, null, has no parentheses or holds no number,
            // because the failed parse is caught.
            int http_status_code = 400;
            try
            {
                if (exception_msg.Length > 0)
                {
                    int start_pos = exception_msg.IndexOf('(');
                    int end_pos = exception_msg.IndexOf(')');
                    http_status_code = int.Parse(exception_msg.Substring(start_pos + 1, end_pos - start_pos - 1));
                }
            }
            catch (Exception exp)
            {
                App.log.Info(String.Format("Exception occurred msg:{0} - exc:{1} - inn_exc:{2}", exp.Message, exp.ToString(), exp.InnerException?.ToString()));
                ErrorCodeHandler.GetErrorCodeHandlerInstance().setErrorCodeAndMsg(ErrorCodeHandler.ERRORCODE_TYPE.WIN_ERROR, exp.GetType().ToString(), exp.Message);
            }
            return http_status_code;
        }

    }
}
