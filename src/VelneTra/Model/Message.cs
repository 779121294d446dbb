/*
 * Holds one message's fields, mostly as strings, for binding through its BindableObject base. The
 * constructor copies its arguments, parses the read flag from text and derives PersonURI from
 * Sender. Only the Read setter calls NotifyChange, so only changes to Read are reported.
 */
#region Using Directives

using System;

#endregion

namespace VelneTra.Model
{
    public sealed class Message: BindableObject
    {
        #region Fields and Properties
        string m_sender, m_date, m_title, m_body;
        bool m_read;
        string m_link, m_classID, m_senderClassID, m_personUri;
        #endregion

        public Message(string sender, string date, string title, string body, string link,
                       string read, string classID, string senderClassID)
        {
            Sender = sender;
            Date = date;
            Title = title;
            Body = body;
            Link = link;
            // Only the exact lowercase string "true" gives true; "True", null or any other text
            // gives false. The field is set directly, so construction sends no notification.
            m_read = ( read == "true" );
            ClassID = classID;
            SenderClassID = senderClassID;

            // Formatting with "{0}" produces Sender's text, and a null Sender produces an empty
            // string, so PersonURI starts non-null.
            PersonURI = String.Format( "{0}", Sender );
        }

        public string Sender
        {
            get { return m_sender; }
            set { m_sender = value; }
        }

        public string Date
        {
            get { return m_date; }
            set { m_date = value; }
        }

        public string Title
        {
            get { return m_title; }
            set { m_title = value; }
        }

        public string Body
        {
            get { return m_body; }
            set { m_body = value; }
        }

        public bool Read
        {
            get { return m_read; }
            set
            {
                m_read = value;
                // Changes to any other property of Message are not reported this way.
                NotifyChange("Read");
            }
        }

        public string Link
        {
            get { return m_link; }
            set { m_link = value; }
        }

        public string ClassID
        {
            get { return m_classID; }
            set { m_classID = value; }
        }

        public string SenderClassID
        {
            get { return m_senderClassID; }
            set { m_senderClassID = value; }
        }

        public string PersonURI
        {
            get { return m_personUri; }
            set { m_personUri = value; }
        }

        /// <summary>
        /// The constructor does not set these four properties, so they stay null or false until
        /// assigned.
        /// </summary>
        public string MessageID { get; set; }
        public string MessageType { get; set; }
        public string MessageCategoryID { get; set; }
        public bool PrebaciAnimacija { get; set; }
    }
}
