/*
 * Shared string constants and a check for last.fm URLs.
 */
using System;

namespace VelneTra.Utils
{
    public static class Constants
    {
        public const string TYPE_USER_PROFILE_VALUE = "user";
        public const string GET_PROFILE = "profile";
        public const string FACEBOOK_USER_ID = "facebook_id";
        public const string STATUS = "status";
    }

    public static class UrlLib
    {
        public static bool IsLastFM(string url)
        {
            return Uri.TryCreate(url, UriKind.Absolute, out Uri uri) && uri.Host.EndsWith("last.fm");
        }
    }
}
