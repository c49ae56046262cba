// Stand-in for Google Play Games saved games (GooglePlayGames.BasicApi.SavedGame): each file is
// kept in memory for this run; open, commit and read answer Success once signed in.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;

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
    }

    // Metadata (played time, description) is not kept: nothing here reads it back.
    public class SavedGameMetadataUpdate
    {
        public class Builder
        {
            public Builder WithUpdatedPlayedTime(TimeSpan playedTime)
            {
                return this;
            }

            public Builder WithUpdatedDescription(string description)
            {
                return this;
            }

            public SavedGameMetadataUpdate Build()
            {
                return new SavedGameMetadataUpdate();
            }
        }
    }

    public class SavedGameClient
    {
        class Metadata : ISavedGameMetadata
        {
            public string Filename { get; set; }
        }

        readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();

        static SavedGameRequestStatus Status()
        {
            return PlayGamesPlatform.Instance.IsAuthenticated() ? SavedGameRequestStatus.Success : SavedGameRequestStatus.AuthenticationError;
        }

        public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            SavedGameRequestStatus status = Status();
            callback(status, status == SavedGameRequestStatus.Success ? new Metadata { Filename = filename } : null);
        }

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            SavedGameRequestStatus status = Status();
            if (status == SavedGameRequestStatus.Success)
                files[metadata.Filename] = (byte[])updatedBinaryData.Clone();
            callback(status, metadata);
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            SavedGameRequestStatus status = Status();
            byte[] data;
            if (status != SavedGameRequestStatus.Success || !files.TryGetValue(metadata.Filename, out data))
                data = new byte[0];
            completedCallback(status, (byte[])data.Clone());
        }
    }
}
