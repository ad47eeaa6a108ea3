// Stand-in for the phone plug-in's sign-in and saved games (GooglePlayConnection,
// GooglePlayConnectionResult, GooglePlaySavedGamesManager, GP_Snapshot, GP_SnapshotMeta,
// GP_SpanshotLoadResult, GP_SnapshotConflict, GooglePlayResult): state kept in memory, answers on
// the next frame, sign-in always succeeds; the host can make saved games unreachable.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GooglePlayResult
{
	public bool IsSucceeded;
}

public class GooglePlayConnectionResult
{
	public bool IsSuccess;
}

public class GP_SnapshotMeta
{
	public string Title;
}

public class GP_Snapshot
{
	public GP_SnapshotMeta meta;
	public string stringData;
}

public class GP_SpanshotLoadResult : GooglePlayResult
{
	public GP_Snapshot Snapshot;
}

public class GP_SnapshotConflict
{
	public GP_Snapshot Snapshot;

	/// <summary>Keeps the given snapshot as the saved one.</summary>
	public void Resolve(GP_Snapshot snapshot) { GooglePlaySavedGamesManager.Instance.Keep(snapshot); }
}

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
	public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived;

	static GooglePlayConnection()
	{
		Engine.Resetting += () => ActionConnectionResultReceived = null;
	}

	GPConnectionState m_state = GPConnectionState.STATE_UNCONFIGURED;

	public static GPConnectionState State { get { return instance.m_state; } }

	/// <summary>Connects on the next frame and reports success.</summary>
	public void Connect()
	{
		if (m_state == GPConnectionState.STATE_CONNECTED || m_state == GPConnectionState.STATE_CONNECTING)
			return;
		m_state = GPConnectionState.STATE_CONNECTING;
		Engine.Later(() =>
		{
			if (m_state != GPConnectionState.STATE_CONNECTING)
				return;
			m_state = GPConnectionState.STATE_CONNECTED;
			if (ActionConnectionResultReceived != null)
				ActionConnectionResultReceived(new GooglePlayConnectionResult { IsSuccess = true });
		});
	}

	public void Disconnect() { m_state = GPConnectionState.STATE_DISCONNECTED; }
}

public class GooglePlaySavedGamesManager : SA_Singleton<GooglePlaySavedGamesManager>
{
	public static event Action<GP_SpanshotLoadResult> ActionGameSaveLoaded;
	public static event Action<GP_SpanshotLoadResult> ActionGameSaveResult;
	public static event Action<GP_SnapshotConflict> ActionConflict;
	public static event Action<GooglePlayResult> ActionAvailableGameSavesLoaded;

	static GooglePlaySavedGamesManager()
	{
		Engine.Resetting += () =>
		{
			ActionGameSaveLoaded = null;
			ActionGameSaveResult = null;
			ActionConflict = null;
			ActionAvailableGameSavesLoaded = null;
		};
	}

	readonly Dictionary<string, GP_Snapshot> m_snapshots = new Dictionary<string, GP_Snapshot>();
	List<GP_SnapshotMeta> m_available = new List<GP_SnapshotMeta>();

	/// <summary>Host: while set, loading and listing answer failure, as without a network.</summary>
	public bool unreachable;

	/// <summary>The saves found by the last LoadAvailableSavedGames.</summary>
	public List<GP_SnapshotMeta> AvailableGameSaves { get { return m_available; } }

	internal void Keep(GP_Snapshot snapshot) { m_snapshots[snapshot.meta.Title] = snapshot; }

	/// <summary>Host: the data saved under that name, or null.</summary>
	public string SavedData(string name)
	{
		GP_Snapshot snapshot;
		return m_snapshots.TryGetValue(name, out snapshot) ? snapshot.stringData : null;
	}

	/// <summary>Saves (or replaces) the snapshot of that name.</summary>
	public void CreateNewSnapshot(string name, string description, Texture2D coverImage, string spanshotData, long PlayedTime)
	{
		GP_Snapshot snapshot = new GP_Snapshot { meta = new GP_SnapshotMeta { Title = name }, stringData = spanshotData };
		Keep(snapshot);
		Engine.Later(() =>
		{
			if (ActionGameSaveResult != null)
				ActionGameSaveResult(new GP_SpanshotLoadResult { IsSucceeded = true, Snapshot = snapshot });
		});
	}

	/// <summary>Answers with the snapshot of that name, or a failure when there is none.</summary>
	public void LoadSpanshotByName(string name)
	{
		Engine.Later(() =>
		{
			GP_Snapshot snapshot = null;
			bool found = !unreachable && m_snapshots.TryGetValue(name, out snapshot);
			if (ActionGameSaveLoaded != null)
				ActionGameSaveLoaded(new GP_SpanshotLoadResult { IsSucceeded = found, Snapshot = snapshot });
		});
	}

	public void LoadAvailableSavedGames()
	{
		Engine.Later(() =>
		{
			m_available = new List<GP_SnapshotMeta>();
			if (!unreachable)
				foreach (GP_Snapshot snapshot in m_snapshots.Values)
					m_available.Add(snapshot.meta);
			if (ActionAvailableGameSavesLoaded != null)
				ActionAvailableGameSavesLoaded(new GooglePlayResult { IsSucceeded = !unreachable });
		});
	}
}
