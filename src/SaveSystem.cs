/*
 * Saves and loads PlayerData as JSON in one fixed file. A save overwrites the whole file, and a
 * load returns null when the file is missing.
 */
using UnityEngine;
using System.IO;

public class SaveSystem
{
   public static void SavePlayer (Player player)
    {
        string path = "C:/Users/Public/RizzMaker/player.rzz";

        File.WriteAllText(path, JsonUtility.ToJson(new PlayerData(player)));
    }

    public static PlayerData LoadPlayer()
    {
        string path = "C:/Users/Public/RizzMaker/player.rzz";
        if (File.Exists(path))
        {
            return JsonUtility.FromJson<PlayerData>(File.ReadAllText(path));
        }
        else
        {
            return null;
        }
    }
}
