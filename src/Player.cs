/*
 * Holds the saved launcher state: version, pending-copy flag and install path. On the first run it
 * writes a default save with version 0.0.1; otherwise it loads the existing file. Either way it
 * then calls Launcher.AfterStart, so the version check always sees loaded values.
 */
using UnityEngine;
using System.IO;

public class Player : MonoBehaviour
{
    Launcher _launcher;
    public GameObject Target;

    public string Version_Launcher;
    public bool New_Launcher;
    public string Initial_Path;

    void Start()
    {
        _launcher = Target.GetComponent<Launcher>();

        // Must match the folder that SaveSystem hardcodes; creating it here lets the first save
        // succeed.
        string path = "C:/Users/Public/RizzMaker";
        if (!File.Exists(path + "/player.rzz"))
        {
            Directory.CreateDirectory(path);

            Version_Launcher = "0.0.1";
            New_Launcher = false;
            SavePlayer();
            _launcher.AfterStart();
        }
        else
        {
            LoadPlayer();
            _launcher.AfterStart();
        }
    }

    public void SavePlayer()
    {
        SaveSystem.SavePlayer(this);
    }

    public void LoadPlayer()
    {
        PlayerData data = SaveSystem.LoadPlayer();

        Version_Launcher = data.Version_Launcher;
        New_Launcher = data.New_Launcher;
        Initial_Path = data.Initial_Path;
    }
}
