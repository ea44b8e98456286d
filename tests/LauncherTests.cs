/*
 * Drives the launcher end to end through the Scene helper, each test in a fresh temporary folder.
 * Tests seed the save file with Player.SavePlayer and pass the version text and update archive as
 * file URIs, which the web request stub reads from disk. The batch files the launcher runs are
 * written as shell scripts under the .bat names, and each script leaves a marker file when it
 * runs. The static quit flag is hooked once to Application.quitting and records whether the
 * launcher asked to exit.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Threading;
using UnityEngine;
using Xunit;
using static System.IO.UnixFileMode;

// One class: the working folder is the process's, so these never run at once.
public class LauncherTests : IDisposable
{
    static bool quit;
    static LauncherTests() { Application.quitting += () => quit = true; }

    /// <summary>
    /// Field initializers run before the constructor, so each test instance gets its own temporary
    /// root.
    /// </summary>
    readonly string root = Directory.CreateTempSubdirectory().FullName;
    readonly string install;

    // root/install is the working folder; updates unpack into root/tempDownload.
    public LauncherTests()
    {
        install = Directory.CreateDirectory(root + "/install").FullName;
        Directory.SetCurrentDirectory(install);
        // quit is static and shared by every test, so each test resets it to false.
        quit = false;
    }

    public void Dispose() => Directory.Delete(root, true);

    string VersionUrl(string version)
    {
        File.WriteAllText(root + "/version.txt", version);
        // new Uri on an absolute path gives a file URI, so the request reads the text straight
        // from disk.
        return "versionUrl=" + new Uri(root + "/version.txt");
    }

    static void Save(string version, bool newLauncher, string initialPath = null)
    {
        // This path has no Unix root, so it resolves inside the working folder and is deleted
        // along with root.
        Directory.CreateDirectory("C:/Users/Public/RizzMaker");
        Player player = new GameObject().AddComponent<Player>();
        player.Version_Launcher = version;
        player.New_Launcher = newLauncher;
        player.Initial_Path = initialPath;
        player.SavePlayer();
    }

    // An executable script that leaves path.ran when it runs.
    static void Script(string path)
    {
        File.WriteAllText(path, "#!/bin/sh\ntouch \"$0.ran\"\n");
        // Without the execute bit, the script couldn't be started.
        File.SetUnixFileMode(path, UserRead | UserWrite | UserExecute);
    }

    /// <summary>
    /// The script runs as its own process, so this polls for its marker for up to five seconds.
    /// </summary>
    static bool Ran(string path) => SpinWait.SpinUntil(() => File.Exists(path + ".ran"), 5000);

    static void Zip(string path, string entry)
    {
        using ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create);
        zip.CreateEntry(entry);
    }

    [Fact]
    public void FirstStartSavesVersionAndShowsGames()
    {
        Directory.CreateDirectory(root + "/tempDownload");
        Launcher launcher = Scene.Build(VersionUrl("0.0.1\n"));

        PlayerData data = SaveSystem.LoadPlayer();
        Assert.Equal(("0.0.1", false), (data.Version_Launcher, data.New_Launcher));
        // A tempDownload folder left from an earlier update is removed on start.
        Assert.False(Directory.Exists(root + "/tempDownload"));
        Assert.Equal("Current Version | 0.0.1 | New_Version False | Loading False | Button_Games True", Scene.Frame(launcher));
        File.Delete("C:/Users/Public/RizzMaker/player.rzz");
        // Deleting the save makes the next build a first start again, and version text without the
        // trailing newline gives the same frame, so the newline is ignored.
        Assert.Equal(Scene.Frame(launcher), Scene.Frame(Scene.Build(VersionUrl("0.0.1"))));
    }

    [Fact]
    public void NewVersionShowsPatchPanel()
    {
        Save("0.0.1", false);
        Launcher launcher = Scene.Build(VersionUrl("0.0.2\n"));

        Assert.Equal("Download Patch : 0 % | 0.0.1 | New_Version True | Loading False | Button_Games False", Scene.Frame(launcher));
        Assert.True(Scene.Build().Button_Games.activeSelf);
    }

    [Fact]
    public void StartDownloadUnpacksUpdateAndHandsOver()
    {
        Save("0.0.1", false);
        string build = Directory.CreateDirectory(root + "/zip/RizzMaker-Test/RizzMakerProgram_Data").Parent.FullName;
        Zip(build + "/UnityDll.zip", "UnityPlayer.dll");
        Zip(build + "/RizzMakerProgram_Data/sharedassets0.assets.resS.zip", "sharedassets0.assets.resS");
        Script(install + "/DeleteFiles.bat");
        Launcher launcher = Scene.Build(VersionUrl("0.0.2"), "downloadUrl=" + new Uri(root + "/update.zip"));

        // update.zip doesn't exist yet, so this fetch fails: the loading panel stays hidden and
        // nothing quits.
        Scene.Call(launcher, "StartDownload");
        Assert.False(launcher.Loading.gameObject.activeSelf || quit);
        // With includeBaseDirectory set to true, every entry goes under RizzMaker-Test/, which is
        // the folder checked inside tempDownload.
        ZipFile.CreateFromDirectory(build, root + "/update.zip", CompressionLevel.Fastest, true);
        Scene.Call(launcher, "StartDownload");

        string unpacked = root + "/tempDownload/RizzMaker-Test";
        // The inner archives, at the top level and in the data folder, are unpacked beside
        // themselves and then removed.
        Assert.True(File.Exists(unpacked + "/UnityPlayer.dll"));
        Assert.True(File.Exists(unpacked + "/RizzMakerProgram_Data/sharedassets0.assets.resS"));
        Assert.False(File.Exists(unpacked + "/UnityDll.zip"));
        Assert.False(File.Exists(unpacked + "/RizzMakerProgram_Data/sharedassets0.assets.resS.zip"));
        PlayerData data = SaveSystem.LoadPlayer();
        // The save now holds the new version, flags a new launcher and records the install folder
        // as Initial_Path.
        Assert.Equal(("0.0.2", true, install), (data.Version_Launcher, data.New_Launcher, data.Initial_Path));
        Assert.True(Ran(install + "/DeleteFiles.bat"));
        Assert.True(quit);
    }

    [Fact]
    public void NewLauncherInstallsIntoInitialPath()
    {
        string target = root + "/target";
        // This save matches what StartDownload leaves: a pending new launcher and the folder it
        // should go into.
        Save("0.0.2", true, target);
        File.WriteAllText("game.txt", "game");
        Directory.CreateDirectory("data");
        File.WriteAllText("data/level.txt", "level");
        Script(install + "/RMLauncher.bat");

        // Start copies the working folder's files and subfolders into Initial_Path, clears the
        // flag, runs RMLauncher.bat from there and quits.
        Scene.Build();

        Assert.Equal("game", File.ReadAllText(target + "/game.txt"));
        Assert.Equal("level", File.ReadAllText(target + "/data/level.txt"));
        Assert.False(SaveSystem.LoadPlayer().New_Launcher);
        Assert.True(Ran(target + "/RMLauncher.bat"));
        Assert.True(quit);
    }

    [Fact]
    public void LinkButtonsOpenTheirOwnAddresses()
    {
        string[] links = { "Web_Site", "News_1", "News_2", "Social_1", "Social_2", "Social_3" };
        Launcher launcher = Scene.Build(Array.ConvertAll(links, f => $"{f}=https://{f}.test/"));
        StringWriter output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        foreach (string button in new[] { "WebSite", "News1", "News2", "Facebook", "Discord", "Youtube" })
            Scene.Call(launcher, button);
        Console.SetOut(console);

        // OpenURL prints each address on its own line, so the order shows which field each button
        // opened; RemoveEmptyEntries drops the empty piece after the last newline.
        Assert.Equal(Array.ConvertAll(links, f => $"https://{f}.test/"), output.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
    }
}
