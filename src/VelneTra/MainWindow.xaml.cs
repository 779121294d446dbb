/*
 * Forwards left panel selection to the controller's SelectLeftPanelItem, switches to the Music tab
 * whenever a page is shown, and starts drag operations from the left panel.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using VelneTra.Controllers;
using VelneTra.Model;

namespace VelneTra
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void OnLeftPanelSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A selection that is not a LeftPanelDataItem passes null, which SelectLeftPanelItem
            // ignores.
            MainWindowController.Instance.SelectLeftPanelItem(LeftPanelMenu.SelectedItem as LeftPanelDataItem);
        }

        private void OnPageShown(object sender, DataTransferEventArgs e)
        {
            MusicTab.IsSelected = true;
        }

        private void OnLeftPanelMouseMove(object sender, MouseEventArgs e)
        {
            // Only collections that are not folder lists can be dragged. The payload wraps the
            // single selected item under the "MusicItemLeft" format and allows copy or move.
            if (e.LeftButton == MouseButtonState.Pressed && LeftPanelMenu.SelectedItem is TrackCollectionDataItem item && item.TrackCollection.Type != TrackCollectionType.FolderList)
                DragDrop.DoDragDrop(LeftPanelMenu, new DataObject("MusicItemLeft", new DragPayload<LeftPanelDataItem>(LeftPanelMenu, new List<LeftPanelDataItem> { item })), DragDropEffects.Copy | DragDropEffects.Move);
        }
    }
}
