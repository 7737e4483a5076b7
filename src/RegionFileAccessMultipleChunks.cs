/*
 * Stores world chunks in shared region files, each covering a 32 by 32 block of chunks, instead of
 * one file per chunk. Chunk coordinates are mapped to a region by floor division by 32. The
 * matching RegionFile is fetched or opened through a per-directory cache guarded by a lock. Reads
 * fill one shared reader stream, and writes go through one shared writer initialized with this
 * object and the chunk position. Close saves and closes every cached region, and a static pass
 * moves per-chunk .ttc files into region files.
 */
using System.IO;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// World Chunk serialization class that writes many chunks to a shared region file instead of individual files per chunk.
/// Extracting and writing of chunks is done through a RegionFile
/// </summary>
public class RegionFileAccessMultipleChunks : RegionFileAccessSingleChunks
{
    #region Properties
    /// <summary>
    /// The region file extension name to use (multiple chunks per file)
    /// </summary>
    public static string regionFileExt = "7rg";

	#endregion Properties

	#region Fields
	private const int kFileSectorSize = 256;
	private const int kMaxFileSectors = 4096;
	private const int kNumXchunksPerRegion = 32;
	private const int kNumZchunksPerRegion = 32;
	/// <summary>
	/// One writer and one reader are created once and handed out for every chunk, so a stream
	/// returned earlier is reused by the next call.
	/// </summary>
	private ChunkMemoryStreamWriter femStreamWriter;
	private ChunkMemoryStreamReader femStreamReader;
	/// <summary>
	/// Cache of opened region files, keyed first by save directory and then by region coordinates;
	/// entries stay until Close.
	/// </summary>
	private Dictionary<string, Dictionary<Vector2, RegionFile>> fmRegions = new Dictionary<string, Dictionary<Vector2, RegionFile>>();
	#endregion Fields

	#region ConstructorAndDestructor
	public RegionFileAccessMultipleChunks()
	{
		femStreamWriter = new ChunkMemoryStreamWriter();
		femStreamReader = new ChunkMemoryStreamReader();
	}
	#endregion ConstructorAndDestructor

	#region PublicMethods

	public override void ReadDirectory(string _dir, HashSet<long> _chunksList)
	{
		if (_dir != null)
		{
            // gets all files in the game save directory
			if (!Directory.Exists(_dir))
			{
				// A missing directory is created and nothing is added to the list, since it cannot
				// hold region files yet.
				Directory.CreateDirectory(_dir);
			}
			else
			{
				DirectoryInfo di = new DirectoryInfo(_dir);
				foreach (FileInfo fi in di.GetFiles("*."+ regionFileExt))
				{
					//region r.0.0.7rg
					string spln = System.IO.Path.GetFileNameWithoutExtension(fi.Name.Replace("r.", string.Empty));
					int regionX = Convert.ToInt32(spln.Split('.')[0]);
					int regionZ = Convert.ToInt32(spln.Split('.')[1]);
				
					RegionFile r = GetRegion(regionX, regionZ, _dir);

					// Region 1 covers chunk columns 32 through 63, so each region file is checked
					// for all 1024 of its chunk slots.
					for (int chunkX = regionX * kNumXchunksPerRegion; chunkX < regionX * kNumXchunksPerRegion + kNumXchunksPerRegion; chunkX++)
					{
						for (int chunkZ = regionZ * kNumZchunksPerRegion; chunkZ < regionZ * kNumZchunksPerRegion + kNumZchunksPerRegion; chunkZ++)
						{
							short locationOffset = 0;
							byte numPages = 0;
							r.GetLocation(chunkX, chunkZ, out locationOffset, out numPages);
							// Only slots with both a positive offset and a positive page count are
							// counted as stored chunks.
							if (locationOffset > 0 && numPages > 0)
							{
								_chunksList.Add(WorldChunkCache.makeKey(chunkX, chunkZ));
							}
						}
					}
				}
			}
		}
	}

	private RegionFile GetRegion(int _regionX, int _regionZ, string _dir)
	{
		// The lock keeps concurrent callers from adding the same directory or region twice, which
		// would open one file twice.
		lock (fmRegions)
		{
			Dictionary<Vector2, RegionFile> rs = null;
			if (!fmRegions.ContainsKey(_dir))
			{
				rs = new Dictionary<Vector2, RegionFile>();
				fmRegions.Add(_dir, rs);
			}
			else
			{
				rs = fmRegions[_dir];
			}

			Vector2 regionPos = new Vector2((float)_regionX, (float)_regionZ);
			if (!rs.ContainsKey(regionPos))
			{
				RegionFile wc = new RegionFile(_dir, _regionX, _regionZ);
				rs.Add(regionPos, wc);
				return wc;
			}

			return rs[regionPos];
		}
	}
	private struct ChunkLocalOffset
	{
		public int X;
		public int Z;
	}
	private ChunkLocalOffset GetRegionPos(int _chunkX, int _chunkZ)
	{
		ChunkLocalOffset _pos = new ChunkLocalOffset();
		// For non-negative coordinates this is the plain remainder, so chunk 40 maps to local slot
		// 8.
		_pos.X = _chunkX < 0 ? (kNumXchunksPerRegion - 1) - Math.Abs(_chunkX % kNumXchunksPerRegion) : _chunkX % kNumXchunksPerRegion;
		_pos.Z = _chunkZ < 0 ? (kNumZchunksPerRegion - 1) - Math.Abs(_chunkZ % kNumZchunksPerRegion) : _chunkZ % kNumZchunksPerRegion;

		return _pos;
	}
	public override Stream GetOutputStream(string _dir, int _chunkX, int _chunkZ)
	{
		// Each call re-initializes the same writer with this accessor, directory and chunk, so
		// only one chunk can be written through it at a time.
		femStreamWriter.Init(this, _dir, _chunkX, _chunkZ);
		return femStreamWriter;
	}

	public override Stream GetInputStream(string _dir, int _chunkX, int _chunkZ)
	{
		// Floor division sends chunk 40 to region 1 and chunk -1 to region -1, where integer
		// truncation would put chunk -1 in region 0.
		int _regionX = (int)Math.Floor((double)_chunkX / kNumXchunksPerRegion);
		int _regionZ = (int)Math.Floor((double)_chunkZ / kNumZchunksPerRegion);
		RegionFile r = GetRegion(_regionX, _regionZ, _dir);

		ChunkLocalOffset pos = GetRegionPos(_chunkX, _chunkZ);
		r.GetChunk(pos.X, pos.Z, femStreamReader);
		// Rewinding makes the caller read the chunk from its first byte, wherever filling the
		// reader left its position.
		femStreamReader.Position = 0;
		return femStreamReader;
	}

	public void Write(string _dir, int _chunkX, int _chunkZ, byte[] _buf, int _bufLength)
	{
		int _regionX = (int)Math.Floor((double)_chunkX / kNumXchunksPerRegion);
		int _regionZ = (int)Math.Floor((double)_chunkZ / kNumZchunksPerRegion);
		RegionFile r = GetRegion(_regionX, _regionZ, _dir);
		r.WriteChunk(_chunkX, _chunkZ, _bufLength, 0, _buf, true);
	}

	private int HtoL3B(byte[] _b)
	{
		return _b[0] | (_b[1] << 8) | (_b[2] << 16);
	}

	public override void Remove(string _dir, int _chunkX, int _chunkZ)
	{
		int _regionX = (int)Math.Floor((double)_chunkX / kNumXchunksPerRegion);
		int _regionZ = (int)Math.Floor((double)_chunkZ / kNumZchunksPerRegion);
		RegionFile r = GetRegion(_regionX, _regionZ, _dir);
		r.RemoveChunk(_chunkX, _chunkZ);
	}

	public override void Close()
	{
		lock (fmRegions)
		{
			foreach (Dictionary<Vector2, RegionFile> rs in fmRegions.Values)
			{
				foreach (RegionFile r in rs.Values)
				{
					// Each region is saved before it is closed, and clearing the cache afterwards
					// makes later calls open the files anew.
					r.Save();
					r.Close();
				}
			}
			fmRegions.Clear();
		}
	}

	/// <summary>
	/// Returns true when the directory holds at least one .ttc per-chunk file.
	/// </summary>
	public static bool NeedsConversation(string _dir) {
		DirectoryInfo di = new DirectoryInfo(_dir);
		FileInfo[] ttcs = di.GetFiles("*.ttc");
		return ttcs.Length > 0;
	}

	public delegate void ConversionCallback(float value);

	/// <summary>
	/// Reads each file named r.X.Z.ttc, where X and Z are chunk coordinates, whole and writes it
	/// into the region that contains it. It uses a local region cache separate from fmRegions and
	/// does nothing if the directory does not exist.
	/// </summary>
	public static void ConvertChunkFilesToRegionFile(ConversionCallback _callback, string _dir) {
		var regions = new Dictionary<Vector2, RegionFile>();
		DirectoryInfo di = new DirectoryInfo(_dir);
		if (!di.Exists)
			return;
		FileInfo[] ttcs = di.GetFiles("*.ttc");
		int ttcsLength = ttcs.Length;
		int currentFile = -1;
		foreach (FileInfo fi in ttcs) {
			string spln = fi.Name.Replace("r.", string.Empty).Replace(".ttc", string.Empty);
			int chunkX = Convert.ToInt32(spln.Split('.')[0]);
			int chunkZ = Convert.ToInt32(spln.Split('.')[1]);
			int regionX = (int)Math.Floor((double)chunkX / kNumXchunksPerRegion);
			int regionZ = (int)Math.Floor((double)chunkZ / kNumZchunksPerRegion);
			Vector2 regionPos = new Vector2((float)regionX, (float)regionZ);
			if (!regions.ContainsKey(regionPos)) {
				RegionFile wc = new RegionFile(_dir, regionX, regionZ);
				regions.Add(regionPos, wc);
			}
			FileStream fs = File.Open(fi.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
			int bufLength = (int)fs.Length;
			byte[] _buf = new byte[bufLength];
			fs.Read(_buf, 0, bufLength);
			fs.Close();
			regions[regionPos].WriteChunk(chunkX, chunkZ, bufLength, 0, _buf, false);
			++currentFile;
			if (_callback != null)
			{
				// currentFile starts at -1 and is incremented first, so with 4 files the callback
				// receives 0, 0.25, 0.5 and 0.75.
				float progress = (float)currentFile / (float)ttcsLength;
				_callback(progress);
			}
		}
		foreach (RegionFile r in regions.Values)
		{
			r.Save();
			r.Close();
		}
		// Old chunk files are removed only once their data is stored in the saved regions.
		foreach (FileInfo fi in ttcs)
		{
			fi.Delete();
		}
	}
	#endregion PublicMethods
}
