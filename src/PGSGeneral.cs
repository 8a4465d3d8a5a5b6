/*
 * Keeps the game data dictionary from GameData in step with the Google Play Games saved game
 * "game_save". Every operation first opens the slot through ReadSavedGame and continues only
 * inside callbacks, so results arrive asynchronously and only on success. loadGame reads the
 * bytes, deserializes them with a BinaryFormatter limited by SaveGameBinder and compares them with
 * the device copy; saveGame serializes the device copy and commits it through WriteSavedGame.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using System.Collections.Generic;
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Text;
using GooglePlayGames.BasicApi.SavedGame;

public class PGSGeneral
{
	/// <summary>
	/// Equal copies do nothing; unequal copies go to callback as (device, cloud) when the cloud
	/// copy has an "Init" key, and otherwise the device copy is uploaded by saveGame.
	/// </summary>
	public static void loadGame(System.Action<Dictionary<string, int>, Dictionary<string, int>> callback)
	{
		ISavedGameMetadata currentGame = null;
		
		System.Action<SavedGameRequestStatus, ISavedGameMetadata> writeCallback = (status, game) => {
			
			Debug.Log("Saved Game Write: " + status);
		};

		System.Action<SavedGameRequestStatus, byte[]> readBinaryCallback = (status, data) => {
			
			Debug.Log("Saved Game Binary Read: " + status);
			
			if (status == SavedGameRequestStatus.Success) {
				
				BinaryFormatter bf = new BinaryFormatter();
				bf.Binder = new SaveGameBinder();
				// The bytes are copied into a new stream and rewound so Deserialize reads from the
				// start.
				MemoryStream mStream = new MemoryStream();
				mStream.Write(data, 0, data.Length);
				mStream.Position = 0;
				
				// A new slot holds no bytes and counts as an empty copy.
				Dictionary<string, int> cloudGameData = data.Length == 0 ? new Dictionary<string, int>() : bf.Deserialize(mStream) as Dictionary<string, int>;
				Dictionary<string, int> deviceGameData = GameData.getGameData();
				if(!DictionaryEqual(cloudGameData, deviceGameData))
				{
					int dummy = 0;
					// Only the presence of "Init" counts, not its value; a fresh empty slot lacks
					// it, so the device copy is uploaded.
					if(cloudGameData.TryGetValue("Init", out dummy))
						callback(deviceGameData, cloudGameData);	//device and cloud save mismatch !
						else
							saveGame();
				}
			}
			
			
		}; 
		
		System.Action<SavedGameRequestStatus, ISavedGameMetadata> readCallback = (status, game) => {
			
			Debug.Log("Saved Game Read: " + status);
			
			if (status == SavedGameRequestStatus.Success) {
				currentGame = game;
				// Bytes can only be read through the metadata of an opened slot.
				PlayGamesPlatform.Instance.SavedGame.ReadBinaryData(game,readBinaryCallback);
				
		}};
		
		PGSGeneral.ReadSavedGame("game_save", readCallback);
	}
	
	public static void saveGame()
	{
		// Without a signed-in user it returns without saving and without any callback.
		if(!Social.localUser.authenticated)
		{
			return;
		}
		BinaryFormatter bf = new BinaryFormatter();
		MemoryStream mStream = new MemoryStream();
		
		ISavedGameMetadata currentGame = null;
		
		Dictionary<string, int> toSerialize = GameData.getGameData();
		
		// The data is serialized before the slot opens, so the upload holds the values as they
		// were at the call.
		bf.Serialize(mStream, toSerialize);
		
		System.Action<SavedGameRequestStatus, ISavedGameMetadata> writeCallback = (status, game) => {
			
			Debug.Log("Saved Game Write: " + status);
		};
		
		System.Action<SavedGameRequestStatus, ISavedGameMetadata> readCallback = (status, game) => {
			if (status == SavedGameRequestStatus.Success) {
				currentGame = game;
				PGSGeneral.WriteSavedGame(currentGame, mStream.ToArray(), writeCallback);
			}
		}; 
		
		PGSGeneral.ReadSavedGame("game_save", readCallback);
	}

	
	static void ReadSavedGame(string filename, System.Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
	{
		
		ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
		// The slot may come from the cache; if versions conflict, the one with the longest played
		// time is kept.
		savedGameClient.OpenWithAutomaticConflictResolution(
			filename, 
			DataSource.ReadCacheOrNetwork,
			ConflictResolutionStrategy.UseLongestPlaytime, 
			callback);
	}
	
	public static void WriteSavedGame(ISavedGameMetadata game, byte[] savedData, System.Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
	{
		
		var builder = new SavedGameMetadataUpdate.Builder();
		builder = builder  
			.WithUpdatedPlayedTime(TimeSpan.FromMinutes(game.TotalTimePlayed.TotalMinutes + 1)) 
				.WithUpdatedDescription("Saved at: " + System.DateTime.Now);
		
		
		
		SavedGameMetadataUpdate updatedMetadata = builder.Build();
		
		ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
		savedGameClient.CommitUpdate(game, updatedMetadata, savedData, callback);
	}

	/// <summary>
	/// Reads the slot as UTF-8 decimal text and commits the number back as text. A slot that does
	/// not parse, such as the binary save, is left as it is.
	/// </summary>
	public static void WriteUpdatedScore()
	{
		ISavedGameMetadata currentGame = null;

		System.Action<SavedGameRequestStatus, ISavedGameMetadata> writeCallback = (status, game) => {
			
			Debug.Log("Saved Game Write: " + status);
		};

		System.Action<SavedGameRequestStatus, byte[]> readBinaryCallback = (status, data) => {
			
			Debug.Log("Saved Game Binary Read: " + status);
			
			if (status == SavedGameRequestStatus.Success) {				
				int currentValue = 0;

				try{
					string s32 = System.Text.Encoding.UTF8.GetString(data);
					// Empty data gives an empty string, which fails to parse, so an empty slot is
					// also left alone.
					currentValue = Convert.ToInt32(s32);

				}catch (Exception) {
					Debug.Log("(Lollygagger) Saved Game Write: convert exception");
					return;
				}
				int newValue = currentValue;
				string s = System.Convert.ToString(newValue);
				byte[] b = System.Text.Encoding.UTF8.GetBytes(s);
				PGSGeneral.WriteSavedGame(currentGame, b, writeCallback);
				
			}
		};
		
		System.Action<SavedGameRequestStatus, ISavedGameMetadata> readCallback = (status, game) => {
			Debug.Log("(Lollygagger) Saved Game Read: " + status);
			if (status == SavedGameRequestStatus.Success) {
				currentGame = game;
				PlayGamesPlatform.Instance.SavedGame.ReadBinaryData(game,readBinaryCallback);
				
			} 
		}; 
		
		PGSGeneral.ReadSavedGame("game_save", readCallback);
	}
	
	/// <summary>
	/// The same reference, including both null, counts as equal, and one null does not; otherwise
	/// counts must match and every key of first must map to the same value in second, in any order.
	/// </summary>
	static bool DictionaryEqual(Dictionary<string, int> first, IDictionary<string, int> second)
	{
		if (first == second) return true;
		if ((first == null) || (second == null)) return false;
		
		if (first.Count != second.Count) return false;
		
		foreach (var kvp in first)
		{
			int secondValue;
			if (!second.TryGetValue(kvp.Key, out secondValue)) return false;
			if (kvp.Value != secondValue) return false;
		}
		return true;
	}

	/// <summary>
	/// Limits deserialization to the types a Dictionary&lt;string, int&gt; needs; any other type
	/// throws SerializationException out of Deserialize.
	/// </summary>
	sealed class SaveGameBinder : SerializationBinder
	{
		static readonly HashSet<Type> allowedTypes = new HashSet<Type> {
			typeof(Dictionary<string, int>),
			typeof(KeyValuePair<string, int>),
			typeof(KeyValuePair<string, int>[]),
			typeof(string),
			typeof(int)
		};

		public override Type BindToType(string assemblyName, string typeName)
		{
			// Names that don't resolve give null and fall through to the exception.
			Type type = Type.GetType(typeName + ", " + assemblyName);
			if (type != null)
			{
				if (allowedTypes.Contains(type))
					return type;
				// Also admits string comparers from the core library, since a serialized
				// dictionary carries its comparer.
				if (type.Assembly == typeof(object).Assembly && typeof(IEqualityComparer<string>).IsAssignableFrom(type))
					return type;
			}
			throw new SerializationException("Unexpected type in saved game: " + typeName);
		}
	}
}
