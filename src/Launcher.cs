/*
 * Updates the program in place from a server. Player.Start calls AfterStart once the save is
 * loaded. If the New_Launcher flag is set, it copies the working folder into the saved
 * Initial_Path, clears the flag, runs a script and quits. Otherwise it deletes a leftover temp
 * folder and compares the server's version text with the saved one. On a mismatch it shows the
 * update panel, and StartDownload then downloads and unpacks the archive, saves the new version
 * and flag, runs a script and quits.
 */
using System.Collections;
using UnityEngine.Networking;
using UnityEngine;
using System.IO;
using UnityEngine.UI;
using System.Diagnostics;

public class Launcher : MonoBehaviour {

    [Header("Launcher")]
    public string versionUrl = "URL_DEL_FILE_VERSIONE";
    public string downloadUrl = "URL_DEL_FILE_PROGRAMMA";

    [Header("EXTRA")]
    private Player _player;
    /// <summary>
    /// Must carry the Player component, read in Start.
    /// </summary>
    public GameObject Target;
    [Header("Extra Link")]
    public string Web_Site;
    public string News_1;
    public string News_2;
    public string Social_1;
    public string Social_2;
    public string Social_3;

    /// <summary>
    /// Set only by CheckVersion and saved by DownloadAndUpdate, so a download must follow a check.
    /// </summary>
    string latestVersion;

    public Slider progressBar;
    public Text Kb;
    public GameObject New_Version;
    public Transform Loading;
    /// <summary>
    /// True only after a version mismatch, and it drives the status label and the spinner.
    /// </summary>
    bool Start_Loading = false;

    public Text Launcher_Version;

    public GameObject Button_Games;

    void Start()
    {
        Screen.SetResolution(1920, 1080, false);

        _player = Target.GetComponent<Player>();
    }

    public void AfterStart()
    {
        StartCoroutine(InstallOrCheckVersion());
    }

    void Update()
    {
        if (Start_Loading)
        {
            Kb.text = "Download Patch : " + progressBar.value + " %";
        }
        else
        {
            Kb.text = "Current Version";
        }

        if (Start_Loading)
        {
            // Turns the spinner one degree per frame, so its speed follows the frame rate, for
            // example 60 degrees per second at 60 fps.
            Loading.rotation = Loading.rotation * Quaternion.Euler(0, 0, -1f);
        }

        // Refreshed every frame, so the version loaded or saved by Player shows up without any
        // other call.
        Launcher_Version.text = _player.Version_Launcher;
    }

    IEnumerator InstallOrCheckVersion()
    {
        yield return new WaitForSeconds(0.1f);

        // A previous run that finished a download sets this flag and stores its own working folder
        // as Initial_Path.
        if (_player.New_Launcher)
        {
            // LAUNCHER
            if (!Directory.Exists(_player.Initial_Path))
            {
                Directory.CreateDirectory(_player.Initial_Path);
            }

            string sourceDirectory = Directory.GetCurrentDirectory();

            string[] files = Directory.GetFiles(sourceDirectory);
            foreach (string file in files)
            {
                string destFile = Path.Combine(_player.Initial_Path, Path.GetFileName(file));
                File.Copy(file, destFile, true); // true per sovrascrivere i file esistenti
            }

            // The folders are created before the recursive copy so that every target path exists;
            // each path is mapped by replacing the source prefix with Initial_Path.
            string[] directories = Directory.GetDirectories(sourceDirectory, "*", SearchOption.AllDirectories);
            foreach (string dirPath in directories)
            {
                Directory.CreateDirectory(dirPath.Replace(sourceDirectory, _player.Initial_Path));
            }

            string[] allFiles = Directory.GetFiles(sourceDirectory, "*.*", SearchOption.AllDirectories);
            foreach (string filePath in allFiles)
            {
                File.Copy(filePath, filePath.Replace(sourceDirectory, _player.Initial_Path), true);
            }

            // The flag is cleared and saved before the relaunch, so the next start takes the
            // version check branch instead of copying again.
            _player.New_Launcher = false;
            _player.SavePlayer();

            Process.Start(Path.Combine(_player.Initial_Path, "RMLauncher.bat"));

            Application.Quit();

            // LAUNCHER
        }
        else
        {
            // This is the same sibling folder DownloadAndUpdate extracts into; it is cleared here
            // so that the next extraction starts empty.
            string temp = Directory.GetParent(Directory.GetCurrentDirectory()).FullName + "/tempDownload";
            if (Directory.Exists(temp))
            {
                Directory.Delete(temp, true);
            }

            StartCoroutine(CheckVersion());
        }
    }

    IEnumerator CheckVersion()
    {
        // Ottieni la versione più recente dal server
        UnityWebRequest versionRequest = UnityWebRequest.Get(versionUrl);
        yield return versionRequest.SendWebRequest();

        // The text is trimmed so a trailing newline does not count as a version difference.
        latestVersion = versionRequest.downloadHandler.text.Trim();

        // On a request error this falls to the else branch and shows the game button as if no
        // update were needed.
        if (versionRequest.error == null && latestVersion != _player.Version_Launcher)
        {
            /* Caricamento patch*/
            New_Version.SetActive(true);

            Start_Loading = true;

            /* Caricamento patch*/
        }
        else
        {
            Start_Loading = false;
            Button_Games.SetActive(true);
        }
    }

    public void StartDownload()
    {
        Loading.gameObject.SetActive(true);

        StartCoroutine(DownloadAndUpdate());
    }

    IEnumerator DownloadAndUpdate()
    {
        string Temp_Path = Directory.GetParent(Directory.GetCurrentDirectory()).FullName + "/tempDownload";
        Directory.CreateDirectory(Temp_Path);

        UnityWebRequest downloadRequest = UnityWebRequest.Get(downloadUrl);
        string zipFilePath = Path.Combine(Temp_Path, "RizzMaker-Test.zip");
        // Writes the response straight to the zip file instead of holding it in memory.
        downloadRequest.downloadHandler = new DownloadHandlerFile(zipFilePath);
        yield return downloadRequest.SendWebRequest();
        // On failure only the spinner is hidden; Start_Loading stays true.
        if (downloadRequest.error != null)
        {
            Loading.gameObject.SetActive(false);
            yield break;
        }

        // ExtractToDirectory throws if a target file already exists, so it relies on the temp
        // folder having been cleared at startup.
        System.IO.Compression.ZipFile.ExtractToDirectory(zipFilePath, Temp_Path);

        string programPath = Temp_Path + "/RizzMaker-Test";
        string dataPath = Temp_Path + "/RizzMaker-Test/RizzMakerProgram_Data";

        // The two nested archives are unpacked in place and then deleted.
        System.IO.Compression.ZipFile.ExtractToDirectory(programPath + "/UnityDll.zip", programPath);
        File.Delete(programPath + "/UnityDll.zip");

        System.IO.Compression.ZipFile.ExtractToDirectory(dataPath + "/sharedassets0.assets.resS.zip", dataPath);
        File.Delete(dataPath + "/sharedassets0.assets.resS.zip");

        // Stores the current folder as the copy target that the next run with New_Launcher set
        // uses.
        _player.Initial_Path = Directory.GetCurrentDirectory();
        _player.New_Launcher = true;
        _player.Version_Launcher = latestVersion;
        _player.SavePlayer();

        Process.Start(_player.Initial_Path + "/DeleteFiles.bat");

        Application.Quit();
    }

    /// <summary>
    /// Each link method opens one configured URL with the system's default handler.
    /// </summary>
    public void WebSite()
    {
        Application.OpenURL(Web_Site);
    }

    public void News1()
    {
        Application.OpenURL(News_1);
    }

    public void News2()
    {
        Application.OpenURL(News_2);
    }

    public void Facebook()
    {
        Application.OpenURL(Social_1);
    }

    public void Discord()
    {
        Application.OpenURL(Social_2);
    }

    public void Youtube()
    {
        Application.OpenURL(Social_3);
    }
}
