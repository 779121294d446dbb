/*
 * Wraps a single bool, int or string in a BindableObject subclass so it can be bound; each setter
 * stores a new value and calls NotifyChange with "Value" only when the value differs.
 */
namespace VelneTra.Model
{
    public sealed class BindableBool : BindableObject
    {
        private bool m_value = false;
        public BindableBool(bool value) { m_value = value; }

        public bool Value
        {
            get { return m_value; }
            set
            {
                // Assigning the current value returns early, so it raises no notification.
                if (m_value == value)
                    return;

                m_value = value;
                NotifyChange(nameof(Value));
            }
        }
    }

    public sealed class BindableInt : BindableObject
    {
        private int m_value = 0;
        public BindableInt(int value) { m_value = value; }

        public int Value
        {
            get { return m_value; }
            set
            {
                if (m_value == value)
                    return;

                m_value = value;
                NotifyChange(nameof(Value));
            }
        }
    }

    public sealed class BindableString : BindableObject
    {
        private string m_value = "";
        public BindableString(string value) { m_value = value; }

        public string Value
        {
            get { return m_value; }
            set
            {
                // String == compares contents, so an equal string from a different instance
                // changes nothing and notifies nothing.
                if (m_value == value)
                    return;

                m_value = value;
                NotifyChange(nameof(Value));
            }
        }
    }
}
