/*
 * Lists saved games found under a base directory, newest first. updateDirectoryList scans each
 * level folder's Saves subfolders for a main.ttw file, reads its world header for the label, sorts
 * by the file's last write time and fills three parallel arrays. Row i of the list matches
 * arrDirectories[i] and arrGames[i], which Select, GetGameName and GetLevelName rely on.
 * SetDirectory must be called before these lookups, since the arrays are only filled by a scan.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class NGuiListSavedGames : NGuiList
{
	protected GUICompList listBox;

	protected string directoy;

	/// <summary>
	/// Level folder name per row, same order as the list rows.
	/// </summary>
	protected string[] arrDirectories;

	/// <summary>
	/// Save folder name per row, same order as the list rows.
	/// </summary>
	protected string[] arrGames;

    public NGuiListSavedGames()
	{
	}

	public void SetDirectory(string _directoy)
	{
		directoy = _directoy;
		updateDirectoryList();
	}
	public void Select(string _sLevelName, string _sGameName)
	{
		// Linear search over the parallel arrays; when nothing matches, the selection is left
		// unchanged.
		for (int i = 0; i < arrGames.Length; i++)
		{
			if (arrDirectories[i].Equals(_sLevelName) && arrGames[i].Equals(_sGameName))
			{
				Select(i);
				break;
			}
		}
	}
	public string GetGameName()
	{
		// Returns null when nothing is selected or the index is past the last row.
		if (SelectedListIndex >= 0 && SelectedListIndex < arrGames.Length)
		{
			return arrGames[SelectedListIndex];
		}
		return null;
	}
	public string GetLevelName()
	{
		if (SelectedListIndex >= 0 && SelectedListIndex < arrDirectories.Length)
		{
			return arrDirectories[SelectedListIndex];
		}
		return null;
	}
	protected virtual void updateDirectoryList()
	{
		List<NGuiListItem> list = new List<NGuiListItem>();
		List<string> list2 = new List<string>();
		List<string> list3 = new List<string>();
		DirectoryInfo directoryInfo = new DirectoryInfo(directoy);
		DirectoryInfo[] directories = directoryInfo.GetDirectories();
		List<SavedGameEntry> list4 = new List<SavedGameEntry>();
		DirectoryInfo[] array = directories;
		foreach (DirectoryInfo directoryInfo2 in array)
		{
			// Only level folders that have a Saves subfolder are searched, and only save folders
			// holding main.ttw are listed.
			string text = directoryInfo2.FullName + "/Saves";
			if (Directory.Exists(text))
			{
				DirectoryInfo[] directories2 = new DirectoryInfo(text).GetDirectories();
				foreach (DirectoryInfo directoryInfo3 in directories2)
				{
					string text2 = directoryInfo3.FullName + "/main.ttw";
					if (GameUtils.FileExists(text2))
					{
						try
						{
							WorldFileHeader worldFileHeader = new WorldFileHeader();
							worldFileHeader.Load(text2);
							// Hour and minute are zero-padded, e.g. hour 7 and minute 5 show as
							// "07:05".
							string listItem = string.Format("{0} - {1}\nDay: {2} Time: {3}:{4} - Last played: {5} - {6}", directoryInfo2.Name, directoryInfo3.Name, WorldUtils.GetWorldDay(worldFileHeader.worldTime), WorldUtils.GetWorldHour(worldFileHeader.worldTime).ToString("D2"), WorldUtils.GetWorldMinute(worldFileHeader.worldTime).ToString("D2"), File.GetLastWriteTimeUtc(text2).ToShortDateString(), File.GetLastWriteTimeUtc(text2).ToShortTimeString());
							list4.Add(new SavedGameEntry(File.GetLastWriteTimeUtc(text2), listItem, directoryInfo2.Name, directoryInfo3.Name));
						}
						catch (Exception ex)
						{
							// A save whose header fails to load is logged and left out of the
							// list.
							Debug.LogWarning("Error reading header of level '" + text2 + "'. Ignoring. Msg: " + ex.Message);
						}
					}
				}
			}
		}
		// Negating the comparison sorts by last write time descending, so the most recently
		// written save is row 0.
		list4.Sort((SavedGameEntry _e1, SavedGameEntry _e2) => -1 * _e1.dateTime.CompareTo(_e2.dateTime));
		// All three lists are filled in the same sorted order, keeping them index-aligned.
		foreach (SavedGameEntry item in list4)
		{
			list.Add(new NGuiListItem(item.listItem, Color.white));
			list2.Add(item.dir);
			list3.Add(item.game);
		}
		arrDirectories = list2.ToArray();
		arrGames = list3.ToArray();
		SetContent(list.ToArray());
	}
	/// <summary>
	/// Keeps the sort key together with the label and folder names, so sorting moves them as one.
	/// </summary>
	private struct SavedGameEntry
	{
		public DateTime dateTime;
		public string listItem;
		public string dir;
		public string game;

		public SavedGameEntry(DateTime _dateTime, string _listItem, string _dir, string _game)
		{
			dateTime = _dateTime;
			listItem = _listItem;
			dir = _dir;
			game = _game;
		}
	}
}
