/*
 * Shows a selectable list of file names from one directory that have a given extension, with the
 * extension removed. init builds the names and a fresh GUICompList. The draw methods copy the
 * list's selected name into Entry after each pass. UpdateLevels rescans the directory, which
 * replaces the list and resets the selection.
 */
using System;
using System.IO;
using UnityEngine;

public class GUICompFileList : GUIComp
{
    private FileInfo[] fileInfos;

    private string[] files;

    private GUICompList compList;

    private string extension;

    private string entry=string.Empty;

    private string prefixIngored;
    private string directoy;
    public string Entry => entry;

    public GUICompFileList(string _addExtension, string _ignorePrefix,string _directoy, Rect _rect)
    {
        rect = _rect;
        extension = _addExtension;
        prefixIngored = _ignorePrefix;
        this.directoy = _directoy;
        init();
    }

    public override void OnGUI()
    {
        compList.OnGUI();
        if (compList.SelectedItemIndex != -1)
        {
            // Entry changes only while an item is selected; after Unselect it keeps its last
            // value.
            entry = files[compList.SelectedItemIndex];
        }
    }

    public override void OnGUILayout()
    {
        compList.OnGUILayout();
        if (compList.SelectedItemIndex != -1)
        {
            entry = files[compList.SelectedItemIndex];
        }
    }

    public bool OnListClicked()
    {
        return compList.OnListClicked();
    }

    public void SelectEntry(string _entry)
    {
        compList.SelectEntry(_entry);
    }

    public void Unselect()
    {
        compList.SelectedItemIndex = -1;
    }

    public void UpdateLevels()
    {
        init();
    }

    private void init()
    {
        System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
        foreach (object item in GameUtils.GetFiles(directoy, "*" + extension))
        {
            string name;
            // On a dedicated server each item is read by its name as a Unity object rather than as
            // a FileInfo.
            if (GameConstants.IsDedicatedServer)
            {
				name = ((UnityEngine.Object)item).name;
            }
            else
            {
                name = ((FileInfo)item).Name;
            }
            // Names ending in prefixIngored are skipped; a null or empty value skips nothing.
            if ((prefixIngored != null) && (prefixIngored.Length > 0) && name.EndsWith(prefixIngored))
            {
                continue;
            }
            list.Add(GameUtils.RemoveExtension(name, extension));
        }
        files = list.ToArray();
        compList = new GUICompList(rect, files);
        // Selects the first entry by default, or -1 when no file matched.
        compList.SelectedItemIndex = ((files.Length > 0) ? 0 : (-1));
    }
}
