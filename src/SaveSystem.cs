using UnityEngine;
using System.IO;

public class SaveSystem
{
   public static void SavePlayer (Player player)
    {
        string path = "C:/Users/Public/RizzMaker/player.rzz";

        PlayerData data = new PlayerData(player);

        // Overwrites the whole file. The folder must already exist, which Player.Start ensures.
        File.WriteAllText(path, JsonUtility.ToJson(data));
    }

    public static PlayerData LoadPlayer()
    {
        string path = "C:/Users/Public/RizzMaker/player.rzz";
        if (File.Exists(path))
        {
            PlayerData data = JsonUtility.FromJson<PlayerData>(File.ReadAllText(path));

            return data;
        }
        else
        {
            // Player.Start loads only after checking that the file exists.
            return null;
        }
    }
}
