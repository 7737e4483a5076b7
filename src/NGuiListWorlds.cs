/*
 * Fills a list control with one white entry per immediate subdirectory of the chosen folder, and
 * rebuilds the list on every SetDirectory call.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class NGuiListWorlds : NGuiList {
    protected GUICompList listBox;
    protected string directoy;

    public void SetDirectory(string _directoy) {
        this.directoy = _directoy;
        this.updateDirectoryList();
    }
    protected virtual void updateDirectoryList() {
        List<NGuiListItem> _items = new List<NGuiListItem>();
        // GetDirectories throws if the folder does not exist, so SetDirectory needs an existing
        // path.
        DirectoryInfo directoryInfo = new DirectoryInfo(this.directoy);
        foreach (DirectoryInfo directory in directoryInfo.GetDirectories()) {
            _items.Add(new NGuiListItem(directory.Name, (Color) Color.white));
        }
        this.SetContent(_items.ToArray());
    }
}
