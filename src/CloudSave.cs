/*
 * Saves and loads Google Play Games saved-game files by name. Each request first authenticates
 * through VSManager, then opens the file with automatic conflict resolution that keeps the copy
 * with the longest playtime. The open callback receives only the file's metadata, so the bytes to
 * write, or the read callback, are kept in static dictionaries keyed by file name and looked up by
 * game.Filename when the open finishes. A save then commits the bytes with an updated played time
 * and description, and a load hands the stored callback to ReadBinaryData.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using System;
using System.Collections.Generic;
using UnityEngine;

public class CloudSave {
	
	/// <summary>
	/// Bytes waiting to be written, keyed by file name; a later save of the same file replaces the
	/// earlier entry, so the commit uses whichever bytes were stored last.
	/// </summary>
	static Dictionary<string,byte[]> A_savedDataRefs;
	/// <summary>
	/// Read callbacks keyed by file name, filled by LoadFromCloud and consumed by
	/// OnSavedGameOpendToRead; entries are overwritten here, never removed.
	/// </summary>
	static Dictionary<string,Action<SavedGameRequestStatus,byte[]>> A_saveLoadCallbackRefs;
	/// <summary>
	/// Unscaled game time at the last commit, used to add the play since then to the saved total.
	/// </summary>
	static float F_lastPlayedTimeMark = 0f;

	/// <summary>
	/// Saves to savde game
	/// </summary>
	/// <param name="s_file">S_file.</param>
	/// <param name="a_savedDataRef">A_saved data ref.</param>
	public static void SaveToCloude (string s_file, byte[] a_savedDataRef){
		
		Debug.Log("----------------------VSCloud>SaveToCloud  s_file:"+s_file+"  a_savedDataRef.len:"+a_savedDataRef.Length+ "  isLogined :" + ChkLogin());
		

		VSManager.Instance.Authenticdate(delegate(bool bSuccess) {
			// If authentication fails, the save is dropped with no callback or message.
			if(bSuccess){
				//{ Open
				if(A_savedDataRefs == null)
					A_savedDataRefs = new Dictionary<string, byte[]>();
				if(!A_savedDataRefs.ContainsKey(s_file))
					A_savedDataRefs.Add(s_file, a_savedDataRef);
				else
					A_savedDataRefs[s_file] = a_savedDataRef;
				
				PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution(
					s_file, DataSource.ReadCacheOrNetwork, 
					ConflictResolutionStrategy.UseLongestPlaytime, OnSavedGameOpendToSave);
			}
		});
	}


	public static void OnSavedGameOpendToSave(SavedGameRequestStatus status, ISavedGameMetadata game){
		
		if(status == SavedGameRequestStatus.Success){
			
			SavedGameMetadataUpdate.Builder builder;
			
			// Played time is the saved total plus the play since the last commit.
			float f_now = Time.unscaledTime;
			// Example: a saved total of 10 min, a mark at 100 s and now at 160 s give 10 min 60 s;
			// Math.Max keeps the added span from going negative. The mark starts at 0, so the
			// first commit adds all unscaled time since startup.
			TimeSpan playedTime = game.TotalTimePlayed + TimeSpan.FromSeconds(Math.Max(0f, f_now - F_lastPlayedTimeMark));
			F_lastPlayedTimeMark = f_now;
			builder = new SavedGameMetadataUpdate.Builder().WithUpdatedPlayedTime(playedTime).WithUpdatedDescription("Saved game at " + DateTime.Now);
			
			SavedGameMetadataUpdate metadataUpdate = builder.Build();
			
			byte[] a_savedDataRef = null;
			// If no bytes are stored for this file, the save ends here with a message and no
			// commit.
			if(A_savedDataRefs.ContainsKey(game.Filename)) {
				a_savedDataRef = A_savedDataRefs[game.Filename];
			} else {
				MessageBox.GetInstance().ShowMessage("VSCloud>OnSavedGameOpendToSave exception save raw data is null ! ");
				return;
			}
			
			PlayGamesPlatform.Instance.SavedGame.CommitUpdate(game, metadataUpdate, a_savedDataRef, OnSavedGameWritten);
			
			
		}else{
			MessageBox.GetInstance().ShowMessage("VSCloud>OnSavedGameOpendToSave exception :" +status.ToString());
		}
		
	}

	public static void OnSavedGameWritten(SavedGameRequestStatus status, ISavedGameMetadata game){
		Debug.Log("VSCloud>OnSavedGameWritten status :" + status + "  isSuccess :" + (status == SavedGameRequestStatus.Success));
	}
	
	/// <summary>
	/// Load from savde game
	/// </summary>
	/// <param name="s_file">S_file.</param>
	/// <param name="callbackMethod">Callback method.</param>
	public static void LoadFromCloud (string s_file, Action<SavedGameRequestStatus,byte[]> callbackMethod){
		
		Debug.Log("----------------------VSCloud>LoadFromCloud  s_file:"+s_file + "  isLogined :" + ChkLogin());
		
		
		VSManager.Instance.Authenticdate(delegate(bool bSuccess) {
			if(bSuccess){
				if(A_saveLoadCallbackRefs == null)
					A_saveLoadCallbackRefs = new Dictionary<string, Action<SavedGameRequestStatus, byte[]>>();
				if(!A_saveLoadCallbackRefs.ContainsKey(s_file))
					A_saveLoadCallbackRefs.Add(s_file, callbackMethod);
				else
					A_saveLoadCallbackRefs[s_file] = callbackMethod;
				
				
				PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution(
					s_file, DataSource.ReadCacheOrNetwork, 
					ConflictResolutionStrategy.UseLongestPlaytime, OnSavedGameOpendToRead); 
			}
		});
	}

	public static void OnSavedGameOpendToRead(SavedGameRequestStatus status, ISavedGameMetadata game){
		
		if(status == SavedGameRequestStatus.Success){
			if(A_saveLoadCallbackRefs.ContainsKey(game.Filename)) {
				Action<SavedGameRequestStatus,byte[]> controlScript = A_saveLoadCallbackRefs[game.Filename];
				// The stored callback itself receives the read status and bytes; this class never
				// sees the data.
				PlayGamesPlatform.Instance.SavedGame.ReadBinaryData(game, controlScript);
			} else {
				MessageBox.GetInstance().ShowMessage("VSCloud>OnSavedGameOpendToRead exception read callback is null ! ");
			}


		}else{
			MessageBox.GetInstance().ShowMessage("VSCloud>OnSavedGameOpendToRead exception :" +status.ToString());
		}
		
	}

	private void RemoveCallback (string s_file) {
	}

	
	/// <summary>
	/// Checks the login.
	/// </summary>
	/// <returns><c>true</c>, if login was chked, <c>false</c> otherwise.</returns>
	public static bool ChkLogin (){
		return PlayGamesPlatform.Instance.IsAuthenticated();
	}
}
