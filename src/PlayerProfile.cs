/*
 * Holds one player's profile and persists it with ES3 to a file named Name + ".sav". LoadData
 * reads inventory, fishing sets, caught fish, records, money and the last chapter into shared Soap
 * variables and lists, and SaveData writes them back. The Money setter, selling, record updates
 * and set removal call SaveData immediately, while AddItem and AddFish save only when AutoSave is
 * on. Items and fish are stored as database IDs plus durability or mass, and loading rebuilds them
 * from ItemDatabase and FishDatabase, so stored IDs depend on database list order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Obvious.Soap;
using UFS3;
using UnityEngine;

public class PlayerProfile : ScriptableObject
{
    /// <summary>
    /// Raised at the end of a successful LoadData, once every value is in place.
    /// </summary>
    public event Action OnLoadData;
    /// <summary>
    /// Raised after TryCreateProfile has written the new profile's file.
    /// </summary>
    public event Action OnProfileCreated;
    public bool IsDebugModeOn;

    /// <summary>
    /// Only AddItem and AddFish consult this flag; other mutators save regardless of it.
    /// </summary>
    public bool AutoSave;

    /// <summary>
    /// Also selects the save file: SaveData and LoadData use Name + ".sav".
    /// </summary>
    public string Name = "Angler";
    public int Level = 1;
    public int XP;
    public int TotalXP = 50;

    /// <summary>
    /// Backing store for Money. LoadData and TryCreateProfile write it directly, which skips the
    /// save the Money setter would trigger.
    /// </summary>
    public FloatVariable MoneyVar;

    /// <summary>
    /// Raised both when a name to create is already taken and when a name to load has no file.
    /// </summary>
    public ScriptableEventNoParam OnPlayerProfileNameExist;
    public ScriptableEventNoParam OnFishRemovedFromNet;

    public ScriptableListItemData Inventory;
    public ScriptableListFishingSetData FishingSets;
    public ItemDatabase ItemDatabase;

    public FishDatabase FishDatabase;
    public BoolVariable IsFishRecordRegistred;
    public StringVariable LastLoadedChapterID;

    /// <summary>
    /// Caught fish in the net, stored as ID and mass; a fish's position in this list is the id
    /// SellFish takes.
    /// </summary>
    [SerializeField] private List<FishSerialized> _FishInNet;
    /// <summary>
    /// Best weight per fish ID, one entry per ID as CheckFishRecord keeps it.
    /// </summary>
    [SerializeField] private List<FishSerialized> _FishRecords;

    public float Money
    {
        get => MoneyVar.Value;
        // Every assignment saves the whole profile, so `Money += x` costs one full save.
        set
        {
            MoneyVar.Value = value;
            SaveData();
        }
    }

    public List<FishData> FishRecords
    {
        // Each read builds a new list from _FishRecords via FishDatabase, setting Weight from the
        // stored mass. Adding to or removing from the returned list does not change _FishRecords.
        get
        {
            List<FishData> fishRecords = new();

            foreach (FishSerialized fishSerial in _FishRecords)
            {
                FishData fish = FishDatabase.GetNewInstanceByID(fishSerial.ID);
                fish.Weight = fishSerial.Mass;
                fishRecords.Add(fish);
            }

            return fishRecords;
        }
    }

    public List<FishData> FishInNet
    {
        // Built the same way as FishRecords, but from the fish in the net.
        get
        {
            List<FishData> fishInNet = new();

            foreach (FishSerialized fishSerial in _FishInNet)
            {
                FishData fish = FishDatabase.GetNewInstanceByID(fishSerial.ID);
                fish.Weight = fishSerial.Mass;
                fishInNet.Add(fish);
            }

            return fishInNet;
        }
    }

    void AddFishDebug(FishData fish)
    {
        // Passes overrideAutoSave as false, so the fish is saved when AutoSave is on.
        AddFish(fish, false);
    }

    public void SaveData()
    {
        // Setting the default path first routes every following ES3.Save to this profile's file.
        // PlayerPrefs then records the name as the last loaded profile.
        ES3Settings.defaultSettings.path = Name + ".sav";
        PlayerPrefs.SetString("PlayerLastProfileLoaded", Name);
        // Reads through the Money getter, which does not save, so this does not re-enter SaveData.
        ES3.Save("Money", Money);

        InventorySave();
        FishingSetsSave();
        //need to ValidateIDs, because fish ID can be changed during development.
        FishDatabase.ValidateIDs();
        // Both fish lists are stored whole under the keys that LoadData reads back.
        ES3.Save<List<FishSerialized>>("Fish", _FishInNet);
        ES3.Save<List<FishSerialized>>("FishRecords", _FishRecords);
        ES3.Save("LastLoadedChapterID", LastLoadedChapterID.Value);
    }

    void InventorySave()
    {
        List<InventorySerialized> serializeItems = new List<InventorySerialized>();

        //need to ValidateIDs, because items ID can be changed during development.
        ItemDatabase.ValidateIDs();

        // Each entry saves the item's own ID field. An item copied at load therefore keeps the ID
        // it was loaded with.
        foreach (var item in Inventory)
        {
            int id = item.ID;
            float durability = item.Durabilty;
            serializeItems.Add(new InventorySerialized(id, durability));
        }

        ES3.Save("Inventory", serializeItems);
    }

    void FishingSetsSave()
    {
        List<FishingSetSerialize> serializeFishingSets = new();

        // Each set is stored as separate keys indexed by its position in FishingSets.
        // LoadFishingSets reads back only indices 0 and 1.
        int i = 0;
        foreach (FishingSetData fishingSet in FishingSets)
        {
            ES3.Save($"FishingSet_{i}_MethodType", fishingSet.SetType);
            SetItemSave(fishingSet.Rod, $"{i}_Rod");
            SetItemSave(fishingSet.Reel, $"{i}_Reel");
            SetItemSave(fishingSet.Line, $"{i}_Line");
            SetItemSave(fishingSet.Bobber, $"{i}_Bobber");
            SetItemSave(fishingSet.Lure, $"{i}_Lure");
            SetItemSave(fishingSet.Hook, $"{i}_Hook");
            SetItemSave(fishingSet.Bait, $"{i}_Bait");
            SetItemSave(fishingSet.Weight, $"{i}_Weight");
            
            i++;
        }
    }

    /// <summary>
    /// Keys are FishingSet_ plus the set index and slot name, for example FishingSet_0_Rod. An
    /// empty slot is written with ID -1 and durability 0.
    /// </summary>
    void SetItemSave(BaseItemData item, string key)
    {
        if (item != null)
        {
            ES3.Save($"FishingSet_{key}", new InventorySerialized(item.ID, item.Durabilty));
        }
        else
        {
            ES3.Save($"FishingSet_{key}", new InventorySerialized(-1, 0));
        }
    }

    void LoadInventoryData()
    {
        // A missing Inventory key yields an empty list, so the inventory ends up empty.
        List<InventorySerialized> inventoryItems = ES3.Load("Inventory", new List<InventorySerialized>());
        Inventory.Clear();
        foreach (InventorySerialized invItem in inventoryItems)
        {
            int id = invItem.ID;
            var itemFromDatabase = ItemDatabase.GetItemById(id);
            // A null database slot is logged and skipped, so the loaded inventory can be shorter
            // than the saved one.
            if (itemFromDatabase != null)
            {
                var item = Instantiate(itemFromDatabase);
                item.ID = id;
                // The copy takes the saved ID and durability, which InventorySave later writes
                // back as they are.
                item.Durabilty = invItem.Durability;
                Inventory.Add(item);
            }
            else
            {
                Debug.LogError($"Item with ID {id} not found!, check database where empty row, or ignore");
            }
        }
    }

    public float GetMoneyFromProfile(string name)
    {
        // Reads from another profile's file by explicit path, leaving the default path unchanged.
        return ES3.Load<float>("Money", name + ".sav");
    }

    public bool LoadData()
    {
        // The default path is switched before the existence check, so it stays on the requested
        // file even when false is returned.
        ES3Settings.defaultSettings.path = Name + ".sav";

        if (!ES3.FileExists(Name + ".sav"))
        {
            OnPlayerProfileNameExist.Raise();
            Debug.Log("Profile with same name not exists! Create new Profile!");
            return false;
        }

        PlayerPrefs.SetString("PlayerLastProfileLoaded", Name);

        // Inventory loads before the fishing sets; both rebuild items from ItemDatabase using the
        // saved IDs.
        LoadInventoryData();
        LoadFishingSets();

        _FishInNet.Clear();
        // The list is replaced by a new one loaded from ES3, which is empty when the key is
        // missing.
        _FishInNet = ES3.Load<List<FishSerialized>>("Fish", new List<FishSerialized>());

        _FishRecords.Clear();
        _FishRecords = ES3.Load<List<FishSerialized>>("FishRecords", new List<FishSerialized>());

        // Assigned on the variable rather than through Money, so loading does not trigger a save.
        MoneyVar.Value = ES3.Load<float>("Money");

        if (ES3.KeyExists("GameVersion"))
        {
            string version = ES3.Load<string>("GameVersion");
            Debug.Log("Loaded Game, save in version: " + version);
        }    
        else
        {
            Debug.Log("No Game Version found!, it's look an old save file!");
        }

        // Saves without this key load an empty chapter ID.
        LastLoadedChapterID.Value = ES3.Load("LastLoadedChapterID", "");

        // Listeners run only after all fields above are loaded.
        OnLoadData?.Invoke();
        return true;
    }

    public void SellFish(int id)
    {
        // id is a position in the net list, not a fish database ID. The sale price equals the
        // stored mass: a fish of mass 2.5 adds 2.5 money.
        FishSerialized fish = _FishInNet[id];
        // The setter saves here, before the fish is removed; the SaveData at the end writes the
        // file again without it.
        Money += fish.Mass;

        Debug.Log($"Fish sell for: {fish.Mass}$");

        _FishInNet.RemoveAt(id);

        //invoke event also if fish is out of cage.
        OnFishRemovedFromNet.Raise();

        SaveData();
    }

    public void SellItemFromInventory(BaseItemData itemToRemove)
    {
        // The item must be in Inventory, because its IndexOf position is passed to RemoveAt. Money
        // is raised and saved before the removal.
        int id = Inventory.IndexOf(itemToRemove);

        Money += itemToRemove.Price;

        Debug.Log($"Item sell for: {itemToRemove.Price}$");

        Inventory.RemoveAt(id);
        SaveData();
    }

    public string[] GetProfiles()
    {
        // Profile names are the .sav files ES3 lists, with the extension stripped; files with any
        // other extension are ignored.
        string[] allFiles = ES3.GetFiles();

        List<string> savFiles = new List<string>();
        foreach (string file in allFiles)
        {
            if (Path.GetExtension(file) == ".sav")
            {
                string fileName = Path.GetFileNameWithoutExtension(file);
                savFiles.Add(fileName);
            }
        }

        return savFiles.ToArray();
    }

    public bool TryCreateProfile(string name)
    {
        //if file with same name already exists, then save not happen!
        if (ES3.FileExists(name + ".sav"))
        {
            OnPlayerProfileNameExist.Raise();
            Debug.Log("Profile with same name already exists!");
            return false;
        }

        // The field is set only after the existence check, so a refused name leaves the current
        // profile untouched.
        Name = name;
        Inventory.Clear();
        FishingSets.Clear();
        _FishInNet.Clear();
        _FishRecords.Clear();
        // A new profile starts with 1000000 money. The two empty sets below match the two sets
        // LoadFishingSets reads.
        MoneyVar.Value = 1000000f;

        for (int i = 0; i < 2; i++)
        {
            //add 2 empty set, because, its add as Reference, or add same set 2 times, so need add 2 items with different
            //reference!
            FishingSets.Add(ScriptableObject.CreateInstance<FishingSetData>());
        }

        LastLoadedChapterID.Value = "";

        // SaveData switches the default path to the new name, so GameVersion, saved next, lands in
        // the new file.
        SaveData();
        ES3.Save("GameVersion", Application.version);

        OnProfileCreated?.Invoke();

        return true;
    }

    /// <summary>
    /// The parameter shadows the Name field, which stays unchanged. Unlike LoadData, this only
    /// checks the file and raises no event.
    /// </summary>
    public bool CheckIsExistProfile(string Name)
    {
        if (!ES3.FileExists(Name + ".sav"))
        {
            Debug.Log("Profile with same name not exists! Create new Profile!");
            return false;
        }

        return true;
    }

    public bool LoadData(string name)
    {
        // A failed load keeps the current profile's name, so its next save does not go to the
        // missing file.
        string currentName = Name;
        Name = name;
        if (LoadData()) return true;
        Name = currentName;
        return false;
    }

    /// <summary>
    /// Saved form of an item: its ItemDatabase index and durability. An ID of -1 marks an empty set
    /// slot.
    /// </summary>
    [Serializable]
    struct InventorySerialized
    {
        public int ID;
        public float Durability;

        public InventorySerialized(int id, float durability)
        {
            ID = id;
            Durability = durability;
        }
    }

    /// <summary>
    /// Saved form of a fish: its FishDatabase ID and weight, used for both the net and the records.
    /// </summary>
    [Serializable]
    public struct FishSerialized
    {
        public int ID;
        public float Mass;

        public FishSerialized(int id, float mass)
        {
            ID = id;
            Mass = mass;
        }
    }


    [Serializable]
    struct FishingSetSerialize
    {
        public InventorySerialized Rod;
        public InventorySerialized Reel;
        public InventorySerialized Line;
        public InventorySerialized Bobber;
        public InventorySerialized Lure;
    }

    [Serializable]
    struct ProfileSerialize
    {
        public int ID;
        public string Name;
        public int Level;
        public int XP;
        public int TotalXP;
        public float Money;
    }

    public void DeleteProfile(string name)
    {
        string fileName = name + ".sav";
        if (!ES3.FileExists(fileName))
        {
            Debug.LogError("Profile does not exist!");
        }

        // Only the file is deleted; the in-memory profile and the PlayerPrefs entry are left as
        // they are.
        ES3.DeleteFile(fileName);
    }

    /// <summary>
    /// Returns every filled slot's item to Inventory, then empties all eight slots and saves. The
    /// set object itself stays in FishingSets.
    /// </summary>
    public void RemoveFishingSet(FishingSetData fishingSet)
    {
        if (fishingSet.Rod)
        {
            Inventory.Add(fishingSet.Rod);
        }

        if (fishingSet.Reel)
        {
            Inventory.Add(fishingSet.Reel);
        }

        if (fishingSet.Line)
        {
            Inventory.Add(fishingSet.Line);
        }

        if (fishingSet.Bobber)
        {
            Inventory.Add(fishingSet.Bobber);
        }

        if (fishingSet.Hook)
        {
            Inventory.Add(fishingSet.Hook);
        }

        if (fishingSet.Weight)
        {
            Inventory.Add(fishingSet.Weight);
        }

        if (fishingSet.Lure)
        {
            Inventory.Add(fishingSet.Lure);
        }

        if (fishingSet.Bait)
        {
            Inventory.Add(fishingSet.Bait);
        }

        fishingSet.Rod = null;
        fishingSet.Reel = null;
        fishingSet.Line = null;
        fishingSet.Bobber = null;
        fishingSet.Hook = null;
        fishingSet.Weight = null;
        fishingSet.Lure = null;
        fishingSet.Bait = null;
        SaveData();
    }
    
    public void AddItem(BaseItemData itemData, bool overrideAutoSave = false)
    {
        Inventory.Add(itemData);

        // Passing overrideAutoSave as true skips the save even with AutoSave on, so several adds
        // can be followed by a single SaveData.
        if (AutoSave && !overrideAutoSave)
        {
            SaveData();
        }
    }

    public void AddFish(FishData fishData, bool overrideAutoSave = false)
    {
        // Only the ID and weight are stored, and the ID must resolve in FishDatabase when the net
        // is read. A negative ID is therefore rejected before anything is added.
        if (fishData.ID < 0)
        {
            Debug.LogError("Fish ID is negative check if fish in database ");
            return;
        }

        _FishInNet.Add(new FishSerialized(fishData.ID, fishData.Weight));

        if (AutoSave && !overrideAutoSave)
        {
            SaveData();
        }
    }

    void LoadFishingSets()
    {
        // Always rebuilds exactly two sets, each slot from its own key. A missing slot key gives
        // ID -1 and so an empty slot; a missing method key gives NotComplete.
        FishingSets.Clear();

        InventorySerialized defaultSerial = new InventorySerialized(-1, 0f);

        for (int i = 0; i < 2; i++)
        {
            FishingSets.Add(ScriptableObject.CreateInstance<FishingSetData>());
            FishingSets[i].SetType = ES3.Load($"FishingSet_{i}_MethodType", FishingMethodType.NotComplete);
            
            // Each saved ID must refer to an item of the slot's type, or the cast throws
            // InvalidCastException.
            FishingSets[i].Rod =    (RodData)LoadItem(ES3.Load($"FishingSet_{i}_Rod", defaultSerial));
            FishingSets[i].Reel =   (ReelData)LoadItem(ES3.Load($"FishingSet_{i}_Reel", defaultSerial));
            FishingSets[i].Line =   (LineData)LoadItem(ES3.Load($"FishingSet_{i}_Line", defaultSerial));
            FishingSets[i].Bobber = (BobberData)LoadItem(ES3.Load($"FishingSet_{i}_Bobber", defaultSerial));
            FishingSets[i].Lure =   (LureData)LoadItem(ES3.Load($"FishingSet_{i}_Lure", defaultSerial));
            FishingSets[i].Bait =   (BaitData)LoadItem(ES3.Load($"FishingSet_{i}_Bait", defaultSerial));
            FishingSets[i].Hook =   (HookData)LoadItem(ES3.Load($"FishingSet_{i}_Hook", defaultSerial));
            FishingSets[i].Weight = (WeightData)LoadItem(ES3.Load($"FishingSet_{i}_Weight", defaultSerial));
        }
    }

    /// <summary>
    /// Each loaded item is a new copy of the database asset, so durability changes never touch the
    /// shared catalogue asset. An item whose database slot is empty loads as an empty slot.
    /// </summary>
    BaseItemData LoadItem(InventorySerialized invItem)
    {
        // Turns the -1 that SetItemSave writes for empty slots back into null.
        if (invItem.ID < 0) return null;

        var itemFromDatabase = ItemDatabase.GetItemById(invItem.ID);
        if (itemFromDatabase == null) return null;

        var item = Instantiate(itemFromDatabase);

        item.ID = invItem.ID;
        item.Durabilty = invItem.Durability;

        return item;
    }

    public void CheckFishRecord(FishData fishData)
    {
        // The first pass only finds whether this fish ID already has a record, and logs if it
        // appears more than once. The second pass updates the record only when the new weight is
        // heavier. Example: with a record of 3.0, a catch of 3.5 stores 3.5, sets the flag and
        // saves; a catch of 2.0 changes nothing and does not save.
        bool fishExist = false;
        foreach (var record in _FishRecords)
        {
            if (record.ID == fishData.ID)
            {
                if (fishExist)
                {
                    Debug.LogError("Fish record already exists in save check why!");
                }

                fishExist = true;
            }
        }

        if (fishExist)
        {
            for (int i = 0; i < _FishRecords.Count; i++)
            {
                var record = _FishRecords[i];
                if (record.ID == fishData.ID && fishData.Weight > record.Mass)
                {
                    record.Mass = fishData.Weight;
                    // FishSerialized is a struct, so the modified copy must be written back into
                    // the list.
                    _FishRecords[i] = record;
                    // Set true on a new or beaten record; nothing in this class resets it.
                    IsFishRecordRegistred.Value = true;
                    SaveData();
                    return;
                }
            }
        }
        else
        {
            _FishRecords.Add(new FishSerialized(fishData.ID, fishData.Weight));
            IsFishRecordRegistred.Value = true;
            SaveData();
        }
    }

    public void DestroyItem(BaseItemData itemData)
    {
    }
}
