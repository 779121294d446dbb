/*
 * Sends a client key and encoded hardware id to the API endpoint and extracts a value from the
 * ampersand-separated reply. TryFetchParameter builds the request on top of Tencent.GetParam,
 * calls Web.HttpClientHelper.Client, scans the split response, and returns true only when a
 * segment yields a key.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Forms;

namespace Sentinels
{
    /// <summary>
    /// 密钥服务
    /// </summary>
    public sealed class ParameterLookup
    {

        /// <summary>
        /// 从服务器验证密钥
        /// </summary>
        /// <param name="key">返回的key</param>
        static internal bool TryFetchParameter(string velneTraKey, string velneTraEncodeHwid, out string key)
        {
            Dictionary<string, object> dic = null;
            string result = null;
            string[] keys = null;
            string tempKey = null;
            Dictionary<string, object> optionalParameters = Tencent.GetParam();
            optionalParameters.Add("api_type", "3");
            optionalParameters.Add("restore", "0");
            optionalParameters.Add("encode_hwid", velneTraEncodeHwid);
            optionalParameters.Add("client_key", velneTraKey);
            dic = optionalParameters;
            // Starting from null lets the check after the loop detect that no segment matched.
            key = null;
            result = Web.HttpClientHelper.Client(HttpXianAPI.URL_API, dic, false, true);
            // For a reply "code1&resultXYZ", the second segment matches and key becomes "XYZ".
            string[] resultSplit = result.Split('&');
            keys = resultSplit;
            foreach (string _k in keys)
            {
                tempKey = _k;
                // The first matching segment wins because the loop breaks on it.
                if (tempKey.Contains("result"))
                {
                    key = tempKey.Substring("result".Length);
                    break;
                }
            }
            // On no match, the raw reply is printed to the console for diagnosis.
            if (key == null)
            {
                Console.Out.WriteLine("API callback error:" + result);
                return false;
            }
            return true;
        }
    }
}
