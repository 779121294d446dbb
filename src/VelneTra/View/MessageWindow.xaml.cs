/*
 * Dialog for writing a message to a friend. The constructor fills the title, recipient and a
 * suggested body, and OnSend collects the fields and closes the dialog with a true result.
 */
using System.Windows;
using VelneTra.Common;

namespace VelneTra.View
{
    /// <summary>
    /// Writes a message to a friend; <see cref="Request"/> holds it once sent.
    /// </summary>
    public partial class MessageWindow : Window
    {
        readonly string to;

        public MessageWindow(string mode, string to, string name, string favorite, string friendly)
        {
            InitializeComponent();
            this.to = to;
            Title = GlobalRes.GetString(mode, null);
            Recipient.Text = name;
            // The friendly text is used when present, and otherwise the favourite text.
            Body.Text = string.IsNullOrEmpty(friendly) ? favorite : friendly;
        }

        public RequestFields Request { get; private set; }

        private void OnSend(object sender, RoutedEventArgs e)
        {
            // Request stays null if the window closes without sending.
            Request = new RequestFields { { "to", to }, { "title", Subject.Text }, { "body", Body.Text } };
            // Setting DialogResult closes a window opened with ShowDialog, which then returns
            // true.
            DialogResult = true;
        }
    }
}
