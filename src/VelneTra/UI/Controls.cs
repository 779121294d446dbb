/*
 * Small WPF controls and a value converter. StaticResourceConverter looks up a converter in the
 * application's resources by the binding's ConverterParameter on every call and delegates to it.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace VelneTra.UI
{
    public class ImageButton : Button
    {
    }

    public class ImageTextBox : TextBox
    {
    }
}

namespace VelneTra.Controllers
{
    public class LeftPanelMenuControl : ListBox
    {
        public void SelectIndex(int index)
        {
            // ListBox treats -1 as clearing the selection.
            SelectedIndex = index;
        }
    }
}

namespace VelneTra.Views
{
    public sealed class PanelSlot
    {
    }
}

namespace VelneTra.Converters
{
    /// <summary>
    /// Converts through the converter resource named by the parameter.
    /// </summary>
    public sealed class StaticResourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // FindResource throws when the key is missing, and the cast throws if the resource is
            // not an IValueConverter. The inner converter is always given a null parameter.
            return ((IValueConverter)Application.Current.FindResource(parameter)).Convert(value, targetType, null, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((IValueConverter)Application.Current.FindResource(parameter)).ConvertBack(value, targetType, null, culture);
        }
    }
}
