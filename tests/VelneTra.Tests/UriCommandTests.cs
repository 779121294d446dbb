/*
 * Tests command label parsing, web-address labels, the presence of displayed texts and template
 * expansion, and MainWindowController's page history. Most expected strings come from
 * ResourceStrings.Lookup by numeric id, so the assertions check how labels split and rejoin rather
 * than literal text. The history test builds the controller without its constructor, fills two of
 * its private fields through reflection, and calls private methods by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Sentinels;
using VelneTra.Commands;
using VelneTra.Common;
using VelneTra.Controllers;
using Xunit;

namespace VelneTra.Tests
{
    public class UriCommandTests
    {
        /// <summary>
        /// The names these ids look up must all differ and contain no ':', so splitting a label on
        /// ':' never cuts a command name apart.
        /// </summary>
        static readonly int[] CommandIds = { 59767, 17526, 59790, 17541, 17550, 64099, 18149, 18158, 24069, 18113, 18122, 18102, 18140, 18131, 3162, 64112, 64123, 64132, 5513, 64145, 64158, 18167, 64173, 64196 };

        [Fact]
        public void LabelSplitsIntoCommandAndArguments()
        {
            // The input has surrounding spaces, percent-encoded colons and a trailing query part;
            // the normalized label must start and end with fixed resource strings.
            string label = CommandLabel.Normalize(" velnetra%3Agenre%3Arock&history=true ");
            Assert.StartsWith(ResourceStrings.Lookup(7139), label);
            Assert.EndsWith(ResourceStrings.Lookup(64020), label);
            // The suffix is cut off by the length of another resource string, and only then is the
            // label split.
            label = label.Substring(0, label.Length - ResourceStrings.Lookup(13957).Length);
            string[] bits = label.Split(':');
            // The second ':' segment must be the command name stored under id 3162, which is also
            // in the command table.
            Assert.Equal(ResourceStrings.Lookup(3162), bits[1]);
            // Rejoining the first three segments must rebuild the trimmed label; string.Join with
            // a count of 3 throws if there are fewer than three segments.
            Assert.Equal(label, string.Join(ResourceStrings.Lookup(2835), bits, 0, 3));
            Assert.Equal(CommandIds.Length, CommandIds.Select(ResourceStrings.Lookup).Distinct().Count());
            Assert.DoesNotContain(CommandIds.Select(ResourceStrings.Lookup), name => name.Contains(':'));
        }

        [Fact]
        public void WebAddressCommandLeavesTheAddress()
        {
            // The label is made of the prefix, a command name from the table, ':' and a bare
            // address.
            string label = ResourceStrings.Lookup(7139) + ResourceStrings.Lookup(64099) + ":example.org/page";
            Assert.Equal(ResourceStrings.Lookup(64099), label.Split(':')[1]);
            // Removing the resource string under id 64213 must leave only the address, so that
            // string has to match everything before it.
            Assert.Equal("example.org/page", label.Replace(ResourceStrings.Lookup(64213), ""));
            // This checks the resource under id 35573 against a full http address.
            Assert.StartsWith(ResourceStrings.Lookup(35573), "http://example.org");
        }

        [Fact]
        public void EveryTextTheProgramShowsExistsAndTemplatesExpand()
        {
            // Each key, whether a resource lookup, a Globals constant or a literal path, must give
            // non-empty text.
            foreach (string key in new[] { ResourceStrings.Lookup(3251), ResourceStrings.Lookup(3365), ResourceStrings.Lookup(28573), ResourceStrings.Lookup(28781),
                ResourceStrings.Lookup(29020), ResourceStrings.Lookup(29354), ResourceStrings.Lookup(64112), ResourceStrings.Lookup(64123), ResourceStrings.Lookup(64132),
                Globals.COLLECTION_MISSING_MESSAGE, Globals.COLLECTION_MISSING_CAPTION, Globals.COLLECTION_ADD_QUESTION, Globals.COLLECTION_ADD_CAPTION,
                Globals.REMOVE_MESSAGE, "RefreshFriendlist", "Favourites", @"\UI\", @"\SnimakFromLog\AllPrices\" })
                Assert.NotEqual("", GlobalRes.GetString(key, null));
            GlobalRes res = GlobalRes.GetInstance(false);
            // With both fields present, the template expands to the friendly path "rock"; the name
            // "Rock" does not appear in the result.
            Assert.Equal("rock", res.Expand(Globals.COLLECTION_LOCATION_TEMPLATE, new RequestFields { { Globals.FRIENDLY_PATH_KEY, "rock" }, { Globals.COLLECTION_NAME_KEY, "Rock" } }, null));
            // With no fields, expansion gives an empty string.
            Assert.Equal("", res.Expand(Globals.COLLECTION_LOCATION_TEMPLATE, new RequestFields(), null));
        }

        [Fact]
        public void PageHistoryGoesBackAndForward()
        {
            // GetUninitializedObject skips the constructor, so only the two lookup fields that the
            // history needs are set, each to a new instance of its declared type.
            MainWindowController controller = (MainWindowController)RuntimeHelpers.GetUninitializedObject(typeof(MainWindowController));
            foreach (FieldInfo field in typeof(MainWindowController).GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Where(f => f.Name == "entriesByKey" || f.Name == "labelsByEntry"))
                field.SetValue(controller, Activator.CreateInstance(field.FieldType));
            List<string> shown = new List<string>();
            MainWindowController.CommandEventHandler show = (s, label) => shown.Add(label);
            // Call invokes a private instance method by name and returns its result as object.
            object Call(string name, params object[] args) => typeof(MainWindowController).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(controller, args);

            Assert.False((bool)Call("CanNavigateBack"));
            Call("AddToHistory", "Back", show, "velnetra:genre:rock");
            // A single entry gives nothing to go back to.
            Assert.False((bool)Call("CanNavigateBack"));
            Call("AddToHistory", "Back", show, "velnetra:genre:jazz");
            Assert.True((bool)Call("CanNavigateBack"));
            Assert.False((bool)Call("CanNavigateForward"));
            Call("NavigateBack");
            // Going back reports the earlier label through the handler passed to AddToHistory.
            Assert.Equal(new[] { "velnetra:genre:rock" }, shown);
            Assert.False((bool)Call("CanNavigateBack"));
            Assert.True((bool)Call("CanNavigateForward"));
            Call("NavigateForward");
            Call("RefreshPage");
            // Going forward shows jazz again, and refreshing shows the current entry, jazz, a
            // second time; forward is then empty.
            Assert.Equal(new[] { "velnetra:genre:rock", "velnetra:genre:jazz", "velnetra:genre:jazz" }, shown);
            Assert.False((bool)Call("CanNavigateForward"));
        }
    }
}
