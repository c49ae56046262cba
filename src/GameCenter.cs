/*
 * Defines result wrappers that pair a success flag or error data from ResultBase with a typed
 * value, plus the match and participant models built from string data, and a helper that runs a
 * callback once the in-app store is loaded. MatchSnapshot splits a delimited string and turns
 * player ids into players through GameCenterManager. Participant parses its fields from strings
 * and looks its Player up again on each access. Match decodes base64 data and finds participants
 * by player id. StoreReadyWaiter either calls back at once or waits for the store's init event,
 * starting a load only if none is pending.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The success constructor passes true to the base; the error constructor leaves the snapshot null,
/// as the other match-carrying results here do.
/// </summary>
public class MatchSnapshotResult : ResultBase {
	private MatchSnapshot snapshot;
	public MatchSnapshotResult(MatchSnapshot matchSnapshot) : base(true) {
		snapshot = matchSnapshot;
	}

	public MatchSnapshotResult(string errorData) : base(errorData) {
	}

	public MatchSnapshot Value {
		get {
			return snapshot;
		}
	}
}

public class IntegerResult : ResultBase {
	private int value;
	public IntegerResult(int resultValue) : base(true) {
		value = resultValue;
	}

	public IntegerResult(string errorData) : base(errorData) {
	}

	public int Value {
		get {
			return value;
		}
	}
}

public class MatchSnapshot {
	private int version;
	private List<Player> players = new List<Player>();
	public MatchSnapshot(string snapshotData) {
		// For "3|%|x", parts[0] is "3", so version is 3, and parts[1] goes to
		// DataParser.ParseArray; input without the separator throws IndexOutOfRangeException, and
		// a non-numeric version throws FormatException.
		string[] parts = snapshotData.Split(new string[]{"|%|"}, StringSplitOptions.None);
		version = Convert.ToInt32(parts[0]);
		string[] playerIds = DataParser.ParseArray(parts[1]);
		foreach(string playerId in playerIds) {
			// Each id adds one entry in the parsed order, whatever the lookup returns.
			Player player = GameCenterManager.GetPlayerById(playerId);
			players.Add(player);
		}
	}

	public int Version {
		get {
			return version;
		}
	}

	public List<Player> Players {
		get {
			return players;
		}
	}
}

public class GameDataResult : ResultBase {
	private Match match;
	public GameDataResult(Match resultMatch) : base(true) {
		match = resultMatch;
	}

	public GameDataResult(string errorData) : base(errorData) {
	}

	public Match Value {
		get {
			return match;
		}
	}
}

public class GameDataFetchResult : ResultBase {
	private Match match;
	public GameDataFetchResult(Match resultMatch) : base(true) {
		match = resultMatch;
	}

	public GameDataFetchResult(string errorData) : base(errorData) {
	}

	public Match Value {
		get {
			return match;
		}
	}
}

public class GameDataMapResult : ResultBase {
	/// <summary>
	/// Starts empty even when the result succeeded; callers fill it after construction.
	/// </summary>
	public Dictionary<string, Match> DataByKey = new Dictionary<string, Match>();
	public GameDataMapResult(bool isSucceeded) : base(isSucceeded) {
	}

	public GameDataMapResult(string errorData) : base(errorData) {
	}
}

public class GameDataQueryResult : ResultBase {
	private Match match;
	/// <summary>
	/// Marks failure with no error data, and Value stays null.
	/// </summary>
	public GameDataQueryResult() : base(false) {
	}

	public GameDataQueryResult(Match resultMatch) : base(true) {
		match = resultMatch;
	}

	public GameDataQueryResult(string errorData) : base(errorData) {
	}

	public Match Value {
		get {
			return match;
		}
	}
}

public class GameDataUploadResult : ResultBase {
	private Match match;
	public GameDataUploadResult(Match resultMatch) : base(true) {
		match = resultMatch;
	}

	public GameDataUploadResult(string errorData) : base(errorData) {
	}

	public Match Value {
		get {
			return match;
		}
	}
}

public class GameDataDownloadResult : ResultBase {
	private Match match;
	public GameDataDownloadResult(Match resultMatch) : base(true) {
		match = resultMatch;
	}

	public GameDataDownloadResult(string errorData) : base(errorData) {
	}

	public Match Value {
		get {
			return match;
		}
	}
}

public class StringResult : ResultBase {
	private string value;
	public StringResult(string resultValue) : base(true) {
		value = resultValue;
	}

	/// <summary>
	/// Failure carries no error text here, only a null Value.
	/// </summary>
	public StringResult() : base(false) {
	}

	public string Value {
		get {
			return value;
		}
	}
}

public class TextResult : ResultBase {
	private string value;
	public TextResult(string resultValue) : base(true) {
		value = resultValue;
	}

	public TextResult() : base(false) {
	}

	public string Value {
		get {
			return value;
		}
	}
}

public class GameDataSaveResult : ResultBase {
	private Match match;
	public GameDataSaveResult(Match resultMatch) : base(true) {
		match = resultMatch;
	}

	public GameDataSaveResult(string errorData) : base(errorData) {
	}

	public Match Value {
		get {
			return match;
		}
	}
}

public class GameDataDeleteResult : ResultBase {
	private Match match;
	public GameDataDeleteResult(Match resultMatch) : base(true) {
		match = resultMatch;
	}

	public GameDataDeleteResult(string errorData) : base(errorData) {
	}

	public Match Value {
		get {
			return match;
		}
	}
}

public class Match {
	public string Id;
	public string DisplayName;
	public Participant LocalParticipant;
	public DateTime LastUpdated;
	public byte[] Data;
	public ScreenMode State;
	public List<Participant> Participants;
	public Match() {
	}

	public void SetData(string base64Data) {
		// Non-base64 input throws FormatException before the assignment, so Data keeps its old
		// value.
		Data = Convert.FromBase64String(base64Data);
	}

	public string DataText {
		get {
			// Null Data reads as an empty string rather than null.
			if(Data != null) {
				return System.Text.Encoding.UTF8.GetString(Data);
			}
			return string.Empty;
		}
	}

	public Participant GetParticipantByPlayerId(string playerId) {
		// Participants must be set first or the loop throws; the first match in list order wins.
		foreach(Participant participant in Participants) {
			if(participant.Player == null) {
				// A participant whose player cannot be resolved matches only an empty playerId, so
				// "" returns the first such participant.
				if(playerId.Length == 0) {
					return participant;
				}
			} else {
				if(playerId.Equals(participant.Player.Id)) {
					return participant;
				}
			}
		}
		return null;
	}

	public Participant CurrentParticipant {
		get {
			foreach(Participant participant in Participants) {
				// Participants without a resolved Player are skipped, and the stored id is
				// compared with the local player's id.
				if(participant.Player != null && participant.PlayerId.Equals(GameCenterManager.LocalPlayer.Id)) {
					return participant;
				}
			}
			return null;
		}
	}
}

public class Participant {
	private string playerId;
	private string matchId;
	private DateTime createdAt;
	private DateTime updatedAt;
	private LevelStage status;
	private TileKind outcome;
	public Participant(string participantPlayerId, string participantStatus, string participantOutcome, string created, string updated) {
		playerId = participantPlayerId;
		// DateTime.Parse uses the current culture; status and outcome are cast from integers with
		// no range check, so unknown numbers are kept as they are.
		createdAt = DateTime.Parse(created);
		updatedAt = DateTime.Parse(updated);
		status = (LevelStage)Convert.ToInt32(participantStatus);
		outcome = (TileKind)Convert.ToInt32(participantOutcome);
	}

	public void SetOutcome(TileKind participantOutcome) {
		// Unresolved participants ignore the call and keep their outcome.
		if(Player == null) {
			return;
		}
		outcome = participantOutcome;
		// Sends the match id, the outcome as an int and the player id; MatchId stays null unless
		// SetMatchId ran first.
		ISN_Singleton<GameCenter_TBM>.Instance.UpdateParticipantOutcome(MatchId, (int)outcome, playerId);
	}

	public void SetMatchId(string id) {
		matchId = id;
	}

	public string PlayerId {
		get {
			return playerId;
		}
	}
	public Player Player {
		get {
			// Looked up again on every access, not cached.
			return GameCenterManager.GetPlayerById(playerId);
		}
	}
	public string MatchId {
		get {
			return matchId;
		}
	}
	public DateTime CreatedAt {
		get {
			return createdAt;
		}
	}
	public DateTime UpdatedAt {
		get {
			return updatedAt;
		}
	}
	public LevelStage Status {
		get {
			return status;
		}
	}
	public TileKind Outcome {
		get {
			return outcome;
		}
	}
}

public class StoreReadyWaiter {
	private StoreReadyWaiter.ReadyCallback callback;
	public StoreReadyWaiter(StoreReadyWaiter.ReadyCallback readyCallback) {
		callback = readyCallback;
		if(ISN_Singleton<IOSInAppPurchaseManager>.Instance.IsStoreLoaded) {
			// When the store is already loaded, the callback runs synchronously inside the
			// constructor.
			callback.Invoke();
		} else {
			// Subscribes before starting a load, and skips LoadStore while a load is pending, so
			// only one load is requested.
			IOSInAppPurchaseManager.OnStoreKitInitComplete += new Action<ResultBase>(HandleOnStoreKitInitComplete);
			if(!ISN_Singleton<IOSInAppPurchaseManager>.Instance.IsWaitingLoadResult) {
				ISN_Singleton<IOSInAppPurchaseManager>.Instance.LoadStore();
			}
		}
	}

	private void HandleOnStoreKitInitComplete(ResultBase result) {
		// A new delegate for the same method and target removes the earlier one; the callback then
		// runs once whether or not the result succeeded.
		IOSInAppPurchaseManager.OnStoreKitInitComplete -= new Action<ResultBase>(HandleOnStoreKitInitComplete);
		callback.Invoke();
	}

	public delegate void ReadyCallback();
}
