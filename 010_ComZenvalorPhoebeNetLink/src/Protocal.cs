using System;
using System.Configuration;
using System.Net;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.NetLink
{
    public enum ProtocalType
    {
        PROTOCAL_HTTP = 0
    }

    /// <summary>
    /// Transport blocks the calling worker thread until the request ends: progress calls first, then
    /// exactly one response or one error on the callback.
    /// </summary>
    public abstract class Protocal
    {
        public abstract void Transport(Guid guid, RequestData requestData, Callback callback);
    }

    public static class NetLinkManager
    {
        /// <summary>
        /// The appSettings key of the program's .config that sends the requests for the ".example"
        /// hosts to another server, e.g. value="http://127.0.0.1:5180/"; path and query are kept.
        /// </summary>
        public const string s_ServerSettingKey = "PhoebeServer";

        private static HttpProtocal s_httpProtocal = new HttpProtocal();
        private static string s_sServerAddress = null;

        /// <summary>
        /// Read from the setting on first use; empty sends every request to its own host.
        /// </summary>
        public static string ServerAddress
        {
            get
            {
                if (s_sServerAddress == null)
                {
                    string sValue = null;
                    try
                    {
                        sValue = ConfigurationManager.AppSettings[s_ServerSettingKey];
                    }
                    catch (ConfigurationErrorsException)
                    {
                    }
                    s_sServerAddress = sValue == null ? string.Empty : sValue.Trim();
                }
                return s_sServerAddress;
            }
            set
            {
                s_sServerAddress = value;
            }
        }

        public static bool AvaliableProtocal(ProtocalType protocalType)
        {
            return protocalType == ProtocalType.PROTOCAL_HTTP;
        }

        public static Protocal GetProtocalIf(ProtocalType protocalType)
        {
            if (protocalType == ProtocalType.PROTOCAL_HTTP)
            {
                return s_httpProtocal;
            }
            return null;
        }

        /// <summary>
        /// Adds "http://" to a scheme-less URL and sends a ".example" host to ServerAddress when set.
        /// </summary>
        public static string GetRequestUrl(string sUrl)
        {
            if (sUrl.IndexOf("://") < 0)
            {
                sUrl = "http://" + sUrl;
            }
            string sServer = ServerAddress;
            if (sServer.Length == 0)
            {
                return sUrl;
            }
            Uri uri = new Uri(sUrl);
            if (!uri.Host.EndsWith(".example", StringComparison.OrdinalIgnoreCase))
            {
                return sUrl;
            }
            return sServer.TrimEnd('/') + uri.PathAndQuery;
        }
    }

    /// <summary>
    /// The proxy of the options dialog, applied to every request after ResetProxy.
    /// </summary>
    public static class Proxy
    {
        private static bool s_bSet = false;
        private static IWebProxy s_webProxy = null;

        public static void ResetProxy()
        {
            IWebProxy webProxy = null;
            switch (OptionsManager.Proxy_Type)
            {
                case ProxyTypes.Automatic:
                    webProxy = WebRequest.GetSystemWebProxy();
                    break;
                case ProxyTypes.HTTP:
                    int nPort;
                    if (!string.IsNullOrEmpty(OptionsManager.Proxy_ServerAddr) && int.TryParse(OptionsManager.Proxy_Port, out nPort))
                    {
                        WebProxy httpProxy = new WebProxy(OptionsManager.Proxy_ServerAddr, nPort);
                        if (!string.IsNullOrEmpty(OptionsManager.Proxy_Username))
                        {
                            httpProxy.Credentials = new NetworkCredential(OptionsManager.Proxy_Username, OptionsManager.Proxy_Password, OptionsManager.Proxy_Domain);
                        }
                        webProxy = httpProxy;
                    }
                    break;
                default:
                    // NONE; HttpWebRequest has no SOCKS proxy, so SOCK4/SOCK5 go direct too.
                    webProxy = null;
                    break;
            }
            s_webProxy = webProxy;
            s_bSet = true;
        }

        internal static void Apply(HttpWebRequest request)
        {
            if (s_bSet)
            {
                request.Proxy = s_webProxy;
            }
        }
    }
}
