/*
 * Loads key=value texts from an embedded resource into a dictionary and serves them by key, with
 * optional formatting. It also expands templates by substituting named request fields. When a
 * template is a single service-method placeholder, it asks the request client for the text
 * instead. A companion class holds string constants used as keys, paths and query pieces.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace VelneTra.Common
{
    /// <summary>
    /// The user-visible texts by key, from the embedded Strings.txt.
    /// </summary>
    public sealed class GlobalRes
    {
        static readonly GlobalRes instance = new GlobalRes();
        readonly Dictionary<string, string> texts;

        GlobalRes()
        {
            // Each line that contains "=" is split at the first one, so "Hi=a=b\r" gives key "Hi"
            // and value "a=b". A written \n becomes a newline, and a repeated key makes
            // ToDictionary throw.
            using (StreamReader reader = new StreamReader(typeof(GlobalRes).Assembly.GetManifestResourceStream("VelneTra.Strings.txt")))
                texts = reader.ReadToEnd().Split('\n').Where(l => l.Contains('=')).ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1).TrimEnd('\r').Replace("\\n", "\n"));
        }

        public static GlobalRes GetInstance(bool reload)
        {
            // A reload builds a fresh instance from the resource, but GetString always reads the
            // cached one.
            return reload ? new GlobalRes() : instance;
        }

        public static string GetString(string key, object args)
        {
            string text = instance.texts.TryGetValue(key, out string value) ? value : "";
            // A missing key yields empty text. args fills only {0}, because it binds to the
            // single-argument Format overload.
            return args == null ? text : string.Format(text, args);
        }

        public string Expand(string key, RequestFields args, object fallback)
        {
            string text = texts.TryGetValue(key, out string value) ? value : key;
            // A text that names a service method, such as {collection/name}, is the service's answer to the arguments.
            Match method = Regex.Match(text, "^{(\\w+/\\w+)}$");
            if (method.Success)
                return RequestClient.GetInstance(false).Send(method.Groups[1].Value, args, null).Trim();
            foreach (KeyValuePair<string, string> arg in args)
                text = text.Replace("{" + arg.Key + "}", arg.Value);
            // A "{" left after substitution means a field was not supplied, so "Hi {name}" with no
            // name field returns the fallback if it is a string, or empty text otherwise.
            return text.Contains('{') ? fallback as string ?? "" : text;
        }
    }

    public static class Globals
    {
        /// <summary>
        /// This is the same text as ResourceStrings id 59181, but the two are separate literals and
        /// do not change together.
        /// </summary>
        public const string BROWSE_LOCAL = "velnetra:genre:local";
        public const string BROWSE_LOCAL_ALL = "velnetra:genre:localall";
        public const string EXPRESSION_KEY = "path";
        public const string COLLECTION_MISSING_MESSAGE = "CollectionMissingMessage";
        public const string COLLECTION_MISSING_CAPTION = "CollectionMissingCaption";
        public const string COLLECTION_ADD_QUESTION = "CollectionAddQuestion";
        public const string COLLECTION_ADD_CAPTION = "CollectionAddCaption";
        public const string FRIENDLY_PATH_KEY = "friendly";
        public const string COLLECTION_NAME_KEY = "name";
        public const string COLLECTION_LOCATION_TEMPLATE = "CollectionLocation";
        public const string COLLECTION_ICON_KEY = "collection";
        public const string COLLECTION_GROUP_KEY = "Collections";
        public const string REMOVE_MESSAGE = "RemoveMessage";
        public const string MESSAGE_COMPOSE_PATH = "messages/compose?app=";
        public const string ApplicationId = "velnetra";
        public const string MESSAGE_QUERY_KEY = "&text=";
        public const string RECIPIENT_QUERY_KEY = "&to=";
    }
}
