using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BanFile
{
	private Stream stream;
	private List<BanEntry> banList;
	private bool bModified;
	private bool bEnableWrites;

	public BanFile() {
		// The file stays open from construction until Close, which rewrites it in place; one line
		// per ban, fields joined by '#'.
		string fileName = GameUtils.GetDataDir() + "/" + GamePrefs.GetString(EnumGamePrefs.BanFileName);
		try {
			stream = File.Open(fileName, FileMode.OpenOrCreate);
			banList = new List<BanEntry>();
			bModified = false;
			bEnableWrites = true;

			StreamReader reader = new StreamReader(stream);
			while (!reader.EndOfStream) {
				string[] banLine = reader.ReadLine().Split('#');
				// Each line must hold name, IP and date separated by '#'; a short line or bad date
				// is skipped and loading continues with the next line.
				DateTime lineDate;
				if (banLine.Length >= 3 && DateTime.TryParse(banLine[2], out lineDate))
					Add(banLine[0], banLine[1], lineDate);
				else
					Debug.LogWarning("Skipping invalid line in ban file " + fileName);
			}
		}
		catch (Exception ex) {
			Debug.LogError("Error in accessing ban file " + fileName + ":" + ex.Message);
		}
	}

	// Method for adding a ban to the banList
	public void Add(string name, string ip, DateTime unBanDate) {
		BanEntry newBan = new BanEntry();

		newBan.PlayerName = name;
		newBan.IP = ip;
		newBan.unBanDate = unBanDate;

		banList.Add(newBan);
		bModified = true;
	}

	// Method for removing expired bans from banList
	public void CleanupBans() {
		// Bans expiring exactly now are kept here, while IsBanned already treats them as expired.
		var itemsToRemove = banList.Where(b => (b.unBanDate < DateTime.Now)).ToArray();

		for (int i = 0; i < itemsToRemove.Length; i++) {
			banList.Remove(itemsToRemove[i]);
		}
		bModified = true;

		// Cleanup always ends by writing and closing the file, so the object cannot be written
		// again afterwards.
		Close();
	}

	public bool IsBanned(string name, string ip, out DateTime unBanDate) {
		// Matches on either name or IP; with several active bans the latest expiry wins.
		var items = banList.Where(b => (b.PlayerName == name || b.IP == ip) && b.unBanDate > DateTime.Now).OrderByDescending(b => b.unBanDate).ToArray();
		if (items.Length > 0) {
			unBanDate = items[0].unBanDate;
			return true;
		}

		// On false the out value is just the current time and carries no meaning.
		unBanDate = DateTime.Now;
		return false;
	}

	// Remove all bans for player with specified name or IP
	public void RemoveBan(string name, string ip) {
		var itemsToRemove = banList.Where(b => (b.PlayerName == name || b.IP == ip)).ToArray();
		for (int i = 0; i < itemsToRemove.Length; i++) {
			banList.Remove(itemsToRemove[i]);
		}
		bModified = true;
	}

	// This will update and close the file
	public void Close() {
		try {
			// An unchanged file is released unwritten, so it can be opened again.
			if (!bModified || !bEnableWrites) {
				stream.Close();
				return;
			}

			// Truncate before writing so a shorter list leaves no stale tail from the old
			// contents.
			stream.Position = 0;
			stream.SetLength(0);

			StreamWriter writer = new StreamWriter(stream);
			for (int i = 0; i < banList.Count; i++) {
				// The date uses the current culture's format, and DateTime.TryParse reads it back
				// with the same culture.
				writer.WriteLine(String.Concat(new string[] { banList[i].PlayerName, "#", banList[i].IP, "#", banList[i].unBanDate.ToString() }));
			}
			writer.Flush();

			stream.Flush();
			stream.Close();
			bModified = false;
		}
		catch (Exception e) {
			Debug.LogError("Error in closing ban file: " + e.Message);
		}
	}

	// Structure for storing ban info
	private struct BanEntry
	{
		public string PlayerName;
		public string IP;
		public DateTime unBanDate;
	}
}
