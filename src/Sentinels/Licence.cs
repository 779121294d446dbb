/*
 * Reads the licence service address from the application settings and builds a fixed set of
 * request parameters. It also sends a parameter dictionary over HTTP, as a GET query or as a
 * form-encoded POST body, and returns the response as text.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace Sentinels
{
    static class HttpXianAPI
    {
        /// <summary>
        /// Read once when the type is first used; it stays null if the setting is absent.
        /// </summary>
        public static string URL_API = ConfigurationManager.AppSettings["LicenceUrl"];
    }

    static class Tencent
    {
        public static Dictionary<string, object> GetParam()
        {
            return new Dictionary<string, object> { { "app", "VelneTra" }, { "version", typeof(Tencent).Assembly.GetName().Version.ToString() }, { "time", DateTimeOffset.UtcNow.ToUnixTimeSeconds() } };
        }
    }
}

namespace Web
{
    static class HttpClientHelper
    {
        public static string Client(string url, Dictionary<string, object> parameters, bool useCookies, bool post)
        {
            // Keys and values are percent-encoded after Convert.ToString, so a value "a b" becomes
            // "a%20b". An empty dictionary gives empty text, and a GET address then ends in a bare
            // "?".
            string form = string.Join("&", parameters.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(Convert.ToString(p.Value))));
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(post ? url : url + "?" + form);
            request.Method = post ? "POST" : "GET";
            // A new container is made on each call, so cookies are not carried from one call to
            // the next.
            if (useCookies) request.CookieContainer = new CookieContainer();
            if (post)
            {
                request.ContentType = "application/x-www-form-urlencoded";
                byte[] body = Encoding.UTF8.GetBytes(form);
                using (Stream s = request.GetRequestStream()) s.Write(body, 0, body.Length);
            }
            // The POST body is written before GetResponse is called, and HttpWebRequest throws
            // WebException here for an error status.
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                return reader.ReadToEnd();
        }
    }
}
