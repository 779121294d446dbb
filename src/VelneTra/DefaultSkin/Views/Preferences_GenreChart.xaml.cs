/*
 * Declares a user control whose constructor does nothing beyond loading its markup-defined
 * content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Ink;
using VelneTra;

namespace VelneTra.DefaultSkin.Views {
	public sealed partial class Preferences_GenreChart : UserControl {

		public Preferences_GenreChart() {
			// Must run first; the control's named child elements exist only after this call.
			this.InitializeComponent();
		}


	}
}
