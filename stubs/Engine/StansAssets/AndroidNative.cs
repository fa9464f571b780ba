// Stand-in for Stan's Assets Android Native Google Play saved games (GooglePlaySavedGamesManager and its
// results): snapshots are kept in saved_games.json in the data folder, so a backup can be restored later.
using System;
using System.Collections.Generic;
using SA.Common;
using SA.Common.Pattern;
using UnityEngine;

public class GooglePlaySavedGamesManager : Singleton<GooglePlaySavedGamesManager>
{
	const string FileName = "saved_games.json";

	public static event Action<GooglePlayResult> ActionAvailableGameSavesLoaded;
	public static event Action<GP_SpanshotLoadResult> ActionGameSaveLoaded;
	public static event Action<GP_SpanshotLoadResult> ActionGameSaveResult;
	public static event Action<GP_SnapshotConflict> ActionConflict;

	public List<GP_SnapshotMeta> AvailableGameSaves { get; } = new List<GP_SnapshotMeta>();

	public void LoadAvailableSavedGames()
	{
		AvailableGameSaves.Clear();
		foreach (KeyValuePair<string, object> e in DataFile.Load(FileName)) AvailableGameSaves.Add(Read(e.Value).meta);
		if (ActionAvailableGameSavesLoaded != null) ActionAvailableGameSavesLoaded(new GooglePlayResult(true, "Saved games loaded"));
	}

	public void CreateNewSnapshot(string name, string description, Texture2D image, string data, long playedTime)
	{
		Dictionary<string, object> all = DataFile.Load(FileName);
		long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		all[name] = new Dictionary<string, object> { { "data", data }, { "modified", now } };
		DataFile.Save(FileName, all);
		if (ActionGameSaveResult != null) ActionGameSaveResult(new GP_SpanshotLoadResult(true, "Snapshot saved", Read(all[name])));
	}

	public void LoadSpanshotByName(string name)
	{
		object entry;
		GP_SpanshotLoadResult r = DataFile.Load(FileName).TryGetValue(name, out entry)
			? new GP_SpanshotLoadResult(true, "Snapshot loaded", Read(entry))
			: new GP_SpanshotLoadResult(false, "Snapshot not found: " + name, null);
		if (ActionGameSaveLoaded != null) ActionGameSaveLoaded(r);
	}

	internal static void Resolved(GP_Snapshot chosen)
	{
		if (ActionGameSaveLoaded != null) ActionGameSaveLoaded(new GP_SpanshotLoadResult(true, "Conflict resolved", chosen));
	}

	static GP_Snapshot Read(object entry)
	{
		Dictionary<string, object> d = (Dictionary<string, object>)entry;
		return new GP_Snapshot { stringData = (string)d["data"], meta = new GP_SnapshotMeta { LastModifiedTimestamp = (long)d["modified"] } };
	}
}

public class GooglePlayResult
{
	public GooglePlayResult(bool succeeded, string message) { IsSucceeded = succeeded; Message = message; }

	public bool IsSucceeded { get; private set; }
	public string Message { get; private set; }
}

public class GP_SpanshotLoadResult : GooglePlayResult
{
	public GP_SpanshotLoadResult(bool succeeded, string message, GP_Snapshot snapshot) : base(succeeded, message) { Snapshot = snapshot; }

	public GP_Snapshot Snapshot { get; private set; }
}

public class GP_SnapshotMeta
{
	public long LastModifiedTimestamp { get; set; }
}

public class GP_Snapshot
{
	public GP_SnapshotMeta meta { get; set; }
	public string stringData { get; set; }
}

// Only one device writes here, so no conflict is ever raised.
public class GP_SnapshotConflict
{
	public GP_Snapshot Snapshot { get; set; }
	public GP_Snapshot ConflictingSnapshot { get; set; }

	public void Resolve(GP_Snapshot chosen) { GooglePlaySavedGamesManager.Resolved(chosen); }
}
