/*
 * Keeps per-level progress in a ScriptableObject and stores it as JSON under the "Data" key of
 * ObscuredPrefs. LoadData must run before data is used; with nothing saved it builds a fresh table
 * and saves it at once. Both methods can also be run from the inspector context menu.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[CreateAssetMenu(fileName ="Data", menuName ="SaveData", order =1)]
public class LevelsData : ScriptableObject
{
    [ContextMenu("Load")]
    public void LoadData()
    {
        string dataString = ObscuredPrefs.GetString ("Data", "");
        // An empty string is the default for a missing key, so a first launch builds 48 levels
        // with ids 0 to 47, none completed.
        if (dataString == "") 
        {
            data = new LevelsData.Data ();
            data.levelsData = new LevelsData.Data.levelData[48];
            for (int i = 0; i < data.levelsData.Length; i++) 
            {
                // Only the first level starts opened.
                data.levelsData [i] = new Data.levelData (i, false, i == 0);
            }
            SaveData ();
        } 
        else 
        {
            data = JsonUtility.FromJson<LevelsData.Data>(dataString);
        }
    }

    [ContextMenu("Save")]
    public void SaveData()
    {
        // Serializes the whole data object, replacing any earlier save.
        ObscuredPrefs.SetString ("Data", JsonUtility.ToJson(data));
    }

    public Data data;
    [System.Serializable]
    public class Data
    {
        public levelData[] levelsData;
        [System.Serializable]
        public class levelData
        {
            public ObscuredInt levelId;
            public ObscuredBool completed;
            public ObscuredBool opened;
            public levelData(int id, bool isCompleted, bool isOpened)
            {
                levelId = id;
                completed = isCompleted;
                opened = isOpened;
            }
        }
    }
}
