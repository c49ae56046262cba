// Stand-in for Google Play Games saved games (GooglePlayGames.BasicApi.SavedGame): each saved game
// is kept in a file in the data folder (Application.persistentDataPath), with its played time beside
// it, as the account's cloud keeps them across starts; open, commit and read answer Success once
// signed in.
using System;
using System.IO;
using GooglePlayGames.BasicApi;
using UnityEngine;

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus
    {
        Success,
        AuthenticationError
    }

    public enum ConflictResolutionStrategy
    {
        UseLongestPlaytime
    }

    public enum SelectUIStatus
    {
    }

    public interface ISavedGameMetadata
    {
        string Filename { get; }
        TimeSpan TotalTimePlayed { get; }
    }

    // Of the metadata only the played time is kept: nothing here reads the description back.
    public class SavedGameMetadataUpdate
    {
        internal TimeSpan playedTime;

        public class Builder
        {
            TimeSpan playedTime;

            public Builder WithUpdatedPlayedTime(TimeSpan playedTime)
            {
                this.playedTime = playedTime;
                return this;
            }

            public Builder WithUpdatedDescription(string description)
            {
                return this;
            }

            public SavedGameMetadataUpdate Build()
            {
                return new SavedGameMetadataUpdate { playedTime = playedTime };
            }
        }
    }

    public class SavedGameClient
    {
        class Metadata : ISavedGameMetadata
        {
            public string Filename { get; set; }
            public TimeSpan TotalTimePlayed { get; set; }
        }

        static string FilePath(string filename)
        {
            return Path.Combine(Application.persistentDataPath, "SavedGame_" + Uri.EscapeDataString(filename));
        }

        static SavedGameRequestStatus Status()
        {
            return PlayGamesPlatform.Instance.IsAuthenticated() ? SavedGameRequestStatus.Success : SavedGameRequestStatus.AuthenticationError;
        }

        public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            // Source and strategy are ignored: with one local copy there is never a conflict to
            // resolve.
            SavedGameRequestStatus status = Status();
            string timePath = FilePath(filename) + "_playedTime";
            TimeSpan played = File.Exists(timePath) ? TimeSpan.FromTicks(long.Parse(File.ReadAllText(timePath))) : TimeSpan.Zero;
            callback(status, status == SavedGameRequestStatus.Success ? new Metadata { Filename = filename, TotalTimePlayed = played } : null);
        }

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            SavedGameRequestStatus status = Status();
            if (status == SavedGameRequestStatus.Success)
            {
                File.WriteAllBytes(FilePath(metadata.Filename), updatedBinaryData);
                File.WriteAllText(FilePath(metadata.Filename) + "_playedTime", updateForMetadata.playedTime.Ticks.ToString());
            }
            callback(status, metadata);
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            SavedGameRequestStatus status = Status();
            string path = FilePath(metadata.Filename);
            completedCallback(status, status == SavedGameRequestStatus.Success && File.Exists(path) ? File.ReadAllBytes(path) : new byte[0]);
        }
    }
}
