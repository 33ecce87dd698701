/*
 * Runs the built player as a separate dotnet process in a fresh temporary folder: the commands are
 * written to its standard input, which is then closed so the player stops after the last one, and
 * the test reads everything it printed. Each screen the player prints starts with the scene in
 * brackets and lists active objects by path, and the assertions match those lines exactly.
 * SeedModule zips a module made by RecordingTests.NewModuleFolder into Modules/animals.module
 * before the run, and ModuleFiles lists that archive's entries with their sizes afterwards.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

//Runs the player stand-in as a user does: commands in, screen and files out
public class PlayerTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so every test gets its own empty working folder.
    /// </summary>
    string folder = Directory.CreateTempSubdirectory().FullName;

    string Run(params string[] commands)
    {
        ProcessStartInfo start = new ProcessStartInfo("dotnet", AppContext.BaseDirectory + "Player.dll");
        start.WorkingDirectory = folder;
        start.RedirectStandardInput = true;
        start.RedirectStandardOutput = true;
        // Puts the stubs folder first on PATH, joined with the Unix ':' separator, so a program
        // the player starts by name is looked up there first.
        start.Environment["PATH"] = Path.GetFullPath(AppContext.BaseDirectory + "../../../../stubs") + ":" + start.Environment["PATH"];

        Process player = Process.Start(start);
        player.StandardInput.Write(string.Join("\n", commands) + "\n");
        player.StandardInput.Close();
        // Reading all output before WaitForExit keeps the player from stalling on a full output
        // pipe.
        string output = player.StandardOutput.ReadToEnd();
        player.WaitForExit();
        return output;
    }

    //Modules/animals.module, holding the word "cat" with both recordings, and the other words given without any
    void SeedModule(string otherWords = "")
    {
        Directory.CreateDirectory(folder + "/Modules");
        ZipFile.CreateFromDirectory(RecordingTests.NewModuleFolder(folder + "/Seed", otherWords), folder + "/Modules/animals.module");
    }

    string[] ModuleFiles()
    {
        using(ZipArchive archive = ZipFile.OpenRead(folder + "/Modules/animals.module"))
            return archive.Entries.Select(entry => entry.FullName + " " + entry.Length).OrderBy(name => name).ToArray();
    }

    static string LastScreen(string output)
    {
        // Everything from the last echoed command on: that command's messages and the screens
        // printed after it.
        return output.Substring(output.LastIndexOf("\n> "));
    }

    [Fact]
    public void CreateModuleAndOnesWhoseNameIsTakenOrLeadsOutOfTheFolder()
    {
        // The second AddModule types nothing new and expects the taken-name message; the third
        // tries a name that holds a path.
        string output = Run("call NewModule", "type ModuleName_Input birds", "call AddModule", "call NewModule", "call AddModule",
                            "call NewModule", "type ModuleName_Input ../Modules", "call AddModule");

        Assert.Equal(new[] { "birds.module" }, Directory.GetFiles(folder + "/Modules").Select(Path.GetFileName));
        Assert.Contains("> call AddModule\nbirds.module\n[Menu]\n  Content/birds (button)\n  Content/birds/Text: birds\n", output);
        Assert.Contains("> call AddModule\nA module with the same name already exits\n", output);
        Assert.Contains("A module name cannot contain a path", LastScreen(output));
    }

    [Fact]
    public void CancelCreatesNoModuleAndEmptiesTheName()
    {
        string output = Run("call NewModule", "type ModuleName_Input birds", "call CancelAddModule", "call NewModule");

        Assert.Empty(Directory.GetFiles(folder + "/Modules"));
        Assert.Contains("> call CancelAddModule\n[Menu]\n> call NewModule", output);
        Assert.EndsWith("ModuleName_Input (input): \n", output);
    }

    [Fact]
    public void OpenModuleListsItsWords()
    {
        SeedModule();
        string output = Run("click animals");

        Assert.EndsWith("[Module]\n  Title: animals\n  Content/cat (button)\n  Content/cat/Text: cat\n", output);
    }

    [Fact]
    public void AddWordWithBothRecordings()
    {
        SeedModule();
        // The expected 52 bytes are SavWav's 44-byte header plus four 16-bit samples: read at
        // 44100 Hz, each 22050 Hz sample 0, 0.5, -0.5, 0 comes twice, and trimming the quiet
        // samples around them leaves 0.5, 0.5, -0.5, -0.5.
        SavWav.Save(folder + "/voice.wav", RecordingTests.Tone(new[] { 0f, 0.5f, -0.5f, 0f }, 1, 22050));
        // Each wait holds the next command for 3.5 s while frames keep running, so the recording
        // started before it can end.
        string output = Run("mic voice.wav", "click animals", "call AddWord", "type WordText_Input dog",
                            "call StartRecordPronunciation", "wait 3.5", "call StartRecordPhonetics", "wait 3.5", "call SaveWord");

        Assert.Contains("Info_Text: This word is perfect !", output);
        Assert.Contains("Content/dog (button)", LastScreen(output));
        //What the microphone heard, at 44100 Hz, without the silence around it
        Assert.Contains("audio/dog_Phonetics.wav 52", ModuleFiles());
        Assert.Contains("audio/dog_Pronunciation.wav 52", ModuleFiles());
    }

    [Fact]
    public void WordChecksShowWhatIsWrong()
    {
        SeedModule();
        // Splitting on the echoed "> call " gives one piece per call, with the type commands
        // staying in the piece before; piece 2 is the first WordNameChange, on the still empty
        // field.
        string[] screens = Run("click animals", "call AddWord", "call WordNameChange", "type WordText_Input", "call WordNameChange",
                               "type WordText_Input big dog", "call WordNameChange", "type WordText_Input cat", "call WordNameChange",
                               "type WordText_Input dog", "call WordNameChange", "call SaveWord").Split("> call ");

        Assert.Contains("Info_Text: A word requires text.", screens[2]);
        Assert.Contains("Info_Text: A word requires text.", screens[3]);
        Assert.Contains("Info_Text: A word cannot contain spaces.", screens[4]);
        Assert.Contains("Info_Text: This word already exists within the module.", screens[5]);
        Assert.Contains("Info_Text: This word requires a pronunciation audio file.", screens[6]);
        Assert.StartsWith("SaveWord\n[Word]", screens[7]);
    }

    [Fact]
    public void OpenSavedWordLoadsItsClips()
    {
        SeedModule();
        string output = Run("click animals", "click cat", "call PlayPronunciation");

        // Neither play button is marked not interactable once the cat's saved clips are loaded.
        Assert.Contains("  PlayPronunciation_Button (button)\n  PlayPhonetics_Button (button)\n", output);
        Assert.Contains("Loudspeaker plays cat_Pronunciation: 3 samples, 1 channel(s), 44100 Hz", output);
    }

    [Fact]
    public void RenameWordMovesItsClipsButNotOntoAnotherWord()
    {
        SeedModule(", \"dog\"");
        string output = Run("click animals", "click cat", "type WordText_Input dog", "call SaveWord", "type WordText_Input kitten", "call SaveWord");

        // Renaming to the other seeded word is refused, and the title still shows cat.
        Assert.Contains("> call SaveWord\n[Word]\n  Title_Text: cat\n  Info_Text: This word already exists within the module.\n", output);
        Assert.Contains("Content/kitten (button)", LastScreen(output));
        Assert.Equal(new[] { "audio/kitten_Phonetics.wav", "audio/kitten_Pronunciation.wav" }, ModuleFiles().Where(file => file.StartsWith("audio/")).Select(file => file.Split(' ')[0]));
    }

    [Fact]
    public void DeleteModule()
    {
        SeedModule();
        string output = Run("click animals", "call DeleteModule");

        Assert.False(File.Exists(folder + "/Modules/animals.module"));
        Assert.EndsWith("> call DeleteModule\n[Menu]\n", output);
    }

    [Fact]
    public void ShowModulesFolder()
    {
        SeedModule();
        string output = Run("call ShowModulesFolder");

        Assert.Contains("Explorer: " + folder + "/Modules\nanimals.module\n", output);
    }

    [Fact]
    public void ExitEndsThePlayer()
    {
        string output = Run("call ExitApplication", "call NewModule");

        // The player ends during ExitApplication, so the NewModule after it is never echoed.
        Assert.EndsWith("> call ExitApplication\n", output);
    }

    [Fact]
    public void ExportShowsTheModulesFolderHoldingTheModule()
    {
        SeedModule();
        string output = Run("click animals", "call ExportModule");

        Assert.Contains("Explorer: " + folder + "/Modules\nanimals.module\n", output);
    }

    [Fact]
    public void DeletedWordStaysDeletedWhenTheModuleIsOpenedAgain()
    {
        SeedModule();
        string output = Run("click animals", "click cat", "call DeleteWord", "call NavigateMenu", "click animals");

        // No word button follows the title.
        Assert.EndsWith("> click animals\n[Module]\n  Title: animals\n", output);
    }
}
