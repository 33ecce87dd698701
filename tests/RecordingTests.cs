/*
 * Tests that recordings survive a round trip through ModuleHandler, that SavWav.TrimSilence cuts
 * only quiet edges, and that a word name cannot place a file outside the module's audio folder.
 * Each handler test builds a fresh module folder in a new temporary directory, so no test sees
 * another's files.
 */
using System.IO;
using UnityEngine;
using Xunit;

//Engine state is static: the tests run one after another
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RecordingTests
{
    //A module folder as ModuleManager extracts it, holding the word "cat" with both recordings, and the other words given without any
    public static string NewModuleFolder(string parent, string otherWords = "")
    {
        string modulePath = parent + "/animals";
        Directory.CreateDirectory(modulePath + "/audio");
        File.WriteAllText(modulePath + "/ModuleManifest.json", "{\"name\": \"animals\", \"wordList\": [\"cat\"" + otherWords + "]}");
        AudioClip recording = Tone(new[] { 0.5f, -0.25f, 0.75f }, 1, 44100);
        SavWav.Save(modulePath + "/audio/cat_Pronunciation.wav", recording);
        SavWav.Save(modulePath + "/audio/cat_Phonetics.wav", recording);
        return modulePath;
    }

    public static AudioClip Tone(float[] samples, int channels, int frequency)
    {
        // The length argument counts frames per channel, so six interleaved samples over two
        // channels give 3, the value the first test asserts.
        AudioClip clip = AudioClip.Create("tone", samples.Length / channels, channels, frequency, false);
        clip.SetData(samples, 0);
        return clip;
    }

    static float[] Samples(AudioClip clip)
    {
        // GetData fills interleaved samples for every channel, so the buffer needs frames times
        // channels slots.
        float[] samples = new float[clip.samples * clip.channels];
        clip.GetData(samples, 0);
        return samples;
    }

    [Fact]
    public void SavedClipLoadsBackWithTheSameSamples()
    {
        ModuleHandler handler = new ModuleHandler(NewModuleFolder(Directory.CreateTempSubdirectory().FullName));
        handler.SetWordPronunciation("dog", Tone(new[] { 0.5f, -0.5f, 0.25f, 0f, -1f, 1f }, 2, 22050));

        AudioClip loaded = handler.GetWordPronunciation("dog");

        Assert.Equal(3, loaded.samples);
        Assert.Equal(2, loaded.channels);
        Assert.Equal(22050, loaded.frequency);
        // The comparison allows a small tolerance because the samples are read back from a saved
        // file.
        Assert.Equal(new[] { 0.5f, -0.5f, 0.25f, 0f, -1f, 1f }, Samples(loaded), (a, b) => System.Math.Abs(a - b) < 0.001f);
    }

    [Fact]
    public void TrimSilenceDropsTheQuietEndsOnly()
    {
        // At a 0.02 threshold the leading 0 and 0.01 and the trailing -0.01 and 0 are cut, while
        // the inner 0 stays between louder samples.
        AudioClip trimmed = SavWav.TrimSilence(Tone(new[] { 0f, 0.01f, 0.5f, 0f, -0.3f, -0.01f, 0f }, 1, 44100), 0.02f);

        Assert.Equal(new[] { 0.5f, 0f, -0.3f }, Samples(trimmed));
        Assert.Equal(44100, trimmed.frequency);
    }

    [Fact]
    public void WordNameLeadingOutOfTheAudioFolderWritesNoFile()
    {
        string parent = Directory.CreateTempSubdirectory().FullName;
        ModuleHandler handler = new ModuleHandler(NewModuleFolder(parent));

        // Resolved from the audio folder, this name climbs two levels to the parent directory, the
        // spot the assertion checks.
        handler.SetWordPhonetics("../../dog", Tone(new[] { 0.5f }, 1, 44100));

        Assert.False(File.Exists(parent + "/dog_Phonetics.wav"));
    }
}
