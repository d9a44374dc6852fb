using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using UnityEngine;

/// <summary>
/// The persistent hub of the game: loads the player's save (PlayerData) from persistentDataPath or
/// creates a new one, keeps the running session (SessionData), saves on savePlayerData() and answers
/// the economy, progress, session and settings calls. The first scene holds it; it takes the
/// program to the main menu once the save is loaded.
/// </summary>
public class GameData : MonoBehaviour
{
    public const string SAVE_FILE_NAME = "playerData.dat";
    private const int SAVE_DATA_VERSION = 3;

    private static GameData _instance = null;

    public static GameData Instance
    {
        get { return _instance; }
    }

    public event Action<int> CoinsAmountChanged;
    public event Action<int> GemsAmountChanged;
    public event Action NotEnoughCoins;
    public event Action NotEnoughGems;

    private PlayerData playerData;
    private SessionData sessionData;

    private void Awake()
    {
        // The first copy survives scene loads; copies placed in later scenes destroy themselves.
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }
        _instance = this;
        DontDestroyOnLoad(gameObject);
        sessionData = new SessionData();
        loadPlayerData();
    }

    private void Start()
    {
        playerData.sessionCount++;
        savePlayerData();
        if (TransitionManager.Instance != null)
        {
            TransitionManager.Instance.transitionTo("MainMenu");
        }
    }

    // ---- save ----

    public static string SaveFilePath
    {
        get { return Path.Combine(Application.persistentDataPath, SAVE_FILE_NAME); }
    }

    public int getSaveVersion()
    {
        return SAVE_DATA_VERSION;
    }

    private void loadPlayerData()
    {
        playerData = null;
        if (File.Exists(SaveFilePath))
        {
            try
            {
                playerData = deserialize(File.ReadAllBytes(SaveFilePath));
            }
            catch (Exception e)
            {
                Debug.LogError("Could not read the save, a new profile is created: " + e.Message);
            }
        }
        if (playerData == null)
        {
            playerData = new PlayerData();
            playerData.migrateSaveData();
            playerData.PostConstruct();
        }
        else
        {
            playerData.migrateSaveData();
        }
    }

    public void savePlayerData()
    {
        File.WriteAllBytes(SaveFilePath, serialize(playerData));
    }

    public void resetPlayerProgress()
    {
        playerData = new PlayerData();
        playerData.migrateSaveData();
        playerData.PostConstruct();
        savePlayerData();
    }

    private static byte[] serialize(PlayerData data)
    {
        using (var stream = new MemoryStream())
        {
            new DataContractSerializer(typeof(PlayerData)).WriteObject(stream, data);
            return stream.ToArray();
        }
    }

    private static PlayerData deserialize(byte[] bytes)
    {
        using (var stream = new MemoryStream(bytes))
        {
            return (PlayerData)new DataContractSerializer(typeof(PlayerData)).ReadObject(stream);
        }
    }

    /// <summary>The profile packed with LZPacker, as the text that is uploaded to the cloud.</summary>
    public string getPlayerDataAsBase64()
    {
        byte[] raw = serialize(playerData);
        byte[] packed;
        int length = LZPacker.Encode(raw, raw.Length, out packed);
        byte[] result = new byte[length];
        Array.Copy(packed, result, length);
        return Convert.ToBase64String(result);
    }

    public void setPlayerDataFromBase64(string profile)
    {
        byte[] packed = Convert.FromBase64String(profile);
        byte[] raw;
        int length = LZPacker.Decode(packed, packed.Length, out raw);
        byte[] data = new byte[length];
        Array.Copy(raw, data, length);
        playerData = deserialize(data);
        playerData.migrateSaveData();
        savePlayerData();
    }

    // ---- economy ----

    public int getCoins() { return playerData.coins; }
    public int getGems() { return playerData.gems; }
    public int getCrystals() { return playerData.crystals; }
    public int getSpendCoins() { return playerData.totalCoins; }
    public int getSpendGems() { return playerData.totalGems; }
    public int getSpendCrystals() { return playerData.totalCrystals; }

    public void addCoins(int amount, string source, bool sendEvent)
    {
        playerData.coins += amount;
        if (CoinsAmountChanged != null) CoinsAmountChanged(playerData.coins);
    }

    public void addGems(int amount, string source, bool sendEvent)
    {
        playerData.gems += amount;
        if (GemsAmountChanged != null) GemsAmountChanged(playerData.gems);
    }

    public void addCrystals(int amount, string source)
    {
        playerData.crystals += amount;
    }

    /// <summary>False, and nothing spent, when the player has too few coins.</summary>
    public bool spendCoins(int amount)
    {
        if (playerData.coins < amount)
        {
            if (NotEnoughCoins != null) NotEnoughCoins();
            return false;
        }
        playerData.coins -= amount;
        playerData.totalCoins += amount;
        if (CoinsAmountChanged != null) CoinsAmountChanged(playerData.coins);
        return true;
    }

    public bool spendGems(int amount)
    {
        if (playerData.gems < amount)
        {
            notEnoughGemsForPurchase();
            return false;
        }
        playerData.gems -= amount;
        playerData.totalGems += amount;
        if (GemsAmountChanged != null) GemsAmountChanged(playerData.gems);
        return true;
    }

    public bool spendCrystals(int amount)
    {
        if (playerData.crystals < amount)
        {
            return false;
        }
        playerData.crystals -= amount;
        playerData.totalCrystals += amount;
        return true;
    }

    public void notEnoughGemsForPurchase()
    {
        if (NotEnoughGems != null) NotEnoughGems();
    }

    // ---- player ----

    public string getPlayerName() { return playerData.playerName; }
    public void setPlayerName(string name) { playerData.playerName = name; savePlayerData(); }
    public string GetPlayerFaceBookID() { return playerData.playerFaceBookID ?? string.Empty; }
    public void SetPlayerFaceBookID(string id) { playerData.playerFaceBookID = id; savePlayerData(); }
    public int GetLastValidSWIMAccountID() { return playerData.lastSWIMValidAccountId; }
    public long getProfileCreationTimestamp() { return playerData.profileCreationTimestamp; }
    public int getPlayerLevel() { return playerData.level; }
    public int getTotalKillCount() { return playerData.totalKills; }
    public int getTotalDeaths() { return playerData.totalDeaths; }
    public int getStarsCount() { return playerData.starsCount; }
    public int getSessionCount() { return playerData.sessionCount; }

    /// <summary>Zero-based index of the highest completed mission, -1 for a new player.</summary>
    public int getHighestCompletedLevel() { return playerData.completedLevels.Count - 1; }

    // ---- purchases ----

    public long getLastIAPTimestamp() { return playerData.lastIAPTimestamp; }
    public int getTotalNumberOfPurchasedIAPS() { return playerData.totalNumberOfPurchasedIAPS; }
    public bool IsPayingUser() { return playerData.totalNumberOfPurchasedIAPS > 0; }

    // ---- settings ----

    public string GetPlayerLanguage() { return playerData.language; }
    public void SetPlayerLanguage(string language) { playerData.language = language; savePlayerData(); }
    public bool isSoundEnabled() { return playerData.soundEnabled; }
    public bool isMusicEnabled() { return playerData.musicEnabled; }
}
