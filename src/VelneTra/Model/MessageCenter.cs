/*
 * Keeps one shared, observable list that mixes messages fetched from the service with system
 * messages created locally. The two kinds are told apart by MessageID, which is null only for
 * system messages. Load swaps in fresh service messages and keeps the system ones, and
 * AddSystemMessage puts new ones at the top. DeleteAll and Mark send the change to the service
 * before they touch the local list or flags.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace VelneTra.Model
{
    /// <summary>
    /// The user's messages from the service, and the program's own system messages.
    /// </summary>
    public sealed class MessageCenter
    {
        public static MessageCenter Instance { get; } = new MessageCenter();

        public ObservableCollection<Message> Messages { get; } = new ObservableCollection<Message>();

        public void Load()
        {
            // The request runs before the lock is taken, so a failing request throws and leaves
            // the list unchanged. Each record needs at least eleven '|'-separated fields: the id
            // comes first, then eight constructor values, then the category and the type.
            Message[] loaded = RequestClient.Records(RequestClient.GetInstance(false).Send("messages", new RequestFields(), null))
                .Select(f => new Message(f[1], f[2], f[3], f[4], f[5], f[6], f[7], f[8]) { MessageID = f[0], MessageCategoryID = f[9], MessageType = f[10] }).ToArray();
            lock (Messages)
            {
                // Only service messages are removed, so system messages keep their places and the
                // reloaded messages are appended after them.
                foreach (Message m in Messages.Where(m => m.MessageID != null).ToList())
                    Messages.Remove(m);
                foreach (Message m in loaded)
                    Messages.Add(m);
            }
        }

        public void AddSystemMessage(string text, string link, bool unread)
        {
            // The message is inserted at index 0, so the newest system message comes first; its
            // date is today's local date.
            lock (Messages) Messages.Insert(0, new Message("VelneTra", System.DateTime.Now.ToString("yyyy-MM-dd"), text, text, link, unread ? "false" : "true", null, null));
        }

        public void DeleteAll()
        {
            // The service call comes first, so if it throws, the local list is left as it was; the
            // clear also removes system messages.
            RequestClient.GetInstance(false).Send("messages/deleteall", new RequestFields(), null);
            lock (Messages) Messages.Clear();
        }

        public void Mark(IEnumerable<Message> messages, bool read)
        {
            // Distinct drops repeated references, so a message passed twice is sent and flagged
            // once.
            List<Message> list = messages.Distinct().ToList();
            RequestFields args = new RequestFields();
            // Only messages with a MessageID go to the service. For message A (id "3") passed
            // twice plus one system message, ids is "3".
            args["ids"] = string.Join(",", list.Where(m => m.MessageID != null).Select(m => m.MessageID));
            args["read"] = read ? "true" : "false";
            // With no service ids at all, no request is sent, but the local Read flags below are
            // still set.
            if (args["ids"] != "")
                RequestClient.GetInstance(false).Send("messages/mark", args, null);
            foreach (Message m in list)
                m.Read = read;
        }
    }
}
