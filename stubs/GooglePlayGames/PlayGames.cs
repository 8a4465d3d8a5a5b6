// Stand-in for the Google Play Games plug-in, a sign-in service with saved games. Sign-in
// succeeds with a local account unless a test's own call has it refuse; saved games keep each
// slot's bytes and played time in memory. Every callback arrives on a later frame, as the
// plug-in delivers its results on the main thread.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesPlatform instance;

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance => instance ?? (instance = new PlayGamesPlatform());

        readonly PlayGamesLocalUser user = new PlayGamesLocalUser();
        readonly SavedGameClient savedGames;

        PlayGamesPlatform()
        {
            savedGames = new SavedGameClient(user);
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            // The configuration is ignored here, unlike the plug-in, which applies it when
            // initializing.
            if (instance == null) instance = new PlayGamesPlatform();
        }

        /// <summary>Makes this the platform behind UnityEngine.Social.</summary>
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser => user;
        public ISavedGameClient SavedGame => savedGames;

        public void SignOut()
        {
            user.authenticated = false;
            Debug.Log("Play Games: signed out");
        }

        /// <summary>
        /// Only logs, unlike the plug-in, which opens the achievements screen.
        /// </summary>
        public void ShowAchievementsUI() => Debug.Log("Play Games: achievements screen shown");
    }

    public class PlayGamesLocalUser : ILocalUser
    {
        public bool authenticated { get; internal set; }

        /// <summary>Set only by a test: every sign-in then fails.</summary>
        public bool Refuses { get; set; }

        public void Authenticate(Action<bool> callback, bool silent)
        {
            EngineHost.Later(() =>
            {
                authenticated = !Refuses;
                Debug.Log(authenticated ? "Play Games: signed in" + (silent ? " silently" : "") : "Play Games: sign-in failed");
                callback(authenticated);
            });
        }
    }

    sealed class SavedGameClient : ISavedGameClient
    {
        readonly Dictionary<string, Slot> slots = new Dictionary<string, Slot>();
        readonly PlayGamesLocalUser user;

        public SavedGameClient(PlayGamesLocalUser user) { this.user = user; }

        sealed class Slot : ISavedGameMetadata
        {
            public string Filename { get; set; }
            public byte[] Data = new byte[0];
            public TimeSpan TotalTimePlayed { get; set; }
        }

        SavedGameRequestStatus Status => user.authenticated ? SavedGameRequestStatus.Success : SavedGameRequestStatus.AuthenticationError;

        /// <summary>
        /// The data source and conflict strategy are ignored here, whereas the plug-in uses them
        /// when opening a save.
        /// </summary>
        public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            if (!slots.TryGetValue(filename, out Slot slot)) slots[filename] = slot = new Slot { Filename = filename };
            SavedGameRequestStatus status = Status;
            EngineHost.Later(() => callback(status, slot));
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> callback)
        {
            byte[] data = (byte[])((Slot)metadata).Data.Clone();
            SavedGameRequestStatus status = Status;
            EngineHost.Later(() => callback(status, data));
        }

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            var slot = (Slot)metadata;
            SavedGameRequestStatus status = Status;
            if (status == SavedGameRequestStatus.Success)
            {
                slot.Data = (byte[])updatedBinaryData.Clone();
                if (updateForMetadata.UpdatedPlayedTime.HasValue) slot.TotalTimePlayed = updateForMetadata.UpdatedPlayedTime.Value;
            }
            EngineHost.Later(() => callback(status, slot));
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum DataSource { ReadCacheOrNetwork, ReadNetworkOnly }

    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            /// <summary>
            /// Records nothing in this stub, unlike the plug-in, where it turns saved games on in
            /// the built configuration.
            /// </summary>
            public Builder EnableSavedGames() => this;

            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }
}

namespace GooglePlayGames.BasicApi.Multiplayer { }

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus { Success = 1, TimeoutError = -1, InternalError = -2, AuthenticationError = -3, BadInputError = -4 }

    public enum ConflictResolutionStrategy { UseLongestPlaytime, UseOriginal, UseUnmerged }

    public interface ISavedGameMetadata
    {
        string Filename { get; }
        TimeSpan TotalTimePlayed { get; }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
    }

    public struct SavedGameMetadataUpdate
    {
        public TimeSpan? UpdatedPlayedTime { get; private set; }
        public string UpdatedDescription { get; private set; }

        public class Builder
        {
            TimeSpan? playedTime;
            string description;

            public Builder WithUpdatedPlayedTime(TimeSpan newPlayedTime)
            {
                playedTime = newPlayedTime;
                return this;
            }

            public Builder WithUpdatedDescription(string newDescription)
            {
                description = newDescription;
                return this;
            }

            public SavedGameMetadataUpdate Build() => new SavedGameMetadataUpdate { UpdatedPlayedTime = playedTime, UpdatedDescription = description };
        }
    }
}
