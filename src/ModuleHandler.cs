/*
 * Works on one module that has already been extracted into a folder. It loads the JSON manifest
 * that lists the module's words and keeps the list in memory. It reads, writes, renames and
 * deletes the two WAV recordings kept for each word in the audio subfolder, and every audio path
 * goes through GetClipPath. List edits reach the archive only when SaveModule writes the manifest
 * and asks ModuleManager to repack the folder. ModuleManifest is the plain shape Json.NET reads
 * and writes.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine;

public class ModuleHandler
{
    public ModuleManifest manifest;

    string modulePath;
    string manifestPath;
    string audioPath;

    public ModuleHandler(string modulePath)
    {
        this.modulePath = modulePath;
        this.manifestPath = modulePath + "/ModuleManifest.json";
        this.audioPath = modulePath + "/audio";

        // On a missing manifest or audio folder the constructor returns early and manifest stays
        // null, which MenuScreen checks before using the handler.
        if(!File.Exists(manifestPath))
        {
            Debug.Log("ModuleManifest could not be found");
            return;
        }

        if(!Directory.Exists(audioPath))
        {
            Debug.Log("Audio folder could not be found");
            return;
        }

        StreamReader reader = new StreamReader(manifestPath);
        string manifestData = reader.ReadToEnd();
        reader.Close();

        manifest = JsonConvert.DeserializeObject<ModuleManifest>(manifestData);
    }

    public void SaveModule()
    {
        // The manifest is rewritten first so the repacked archive carries the current word list;
        // ModuleManager finds the working folder by manifest.name, so that name must match the
        // folder this module was extracted to.
        if(File.Exists(manifestPath)) File.Delete(manifestPath);
        
        string manifestContents = JsonConvert.SerializeObject(manifest, Formatting.Indented);
        StreamWriter writer = new StreamWriter(manifestPath);
        writer.Write(manifestContents);
        writer.Close();

        //Save work to zip module
        ModuleManager.instance.SaveModule(manifest.name);
    }

    public void CreateWord(string wordName)
    {
        if(manifest.wordList.Contains(wordName))
        {
            Debug.Log("Word already exists");
            return;
        }

        //Add new definition to module
        manifest.wordList.Add(wordName);
    }

    public bool WordExists(string wordName)
    {
        return manifest.wordList.Contains(wordName);
    }

    public void UpdateWordName(string wordName, string newName)
    {
        if(!manifest.wordList.Contains(wordName))
        {
            Debug.Log("Word not found");
            return;
        }

        int index = manifest.wordList.IndexOf(wordName);
        // Renaming keeps the word at the same index, so list order is preserved.
        manifest.wordList[index] = newName;

        string clipName = GetClipPath(wordName + "_Pronunciation");
        string newClipName = GetClipPath(newName + "_Pronunciation");

        // Each recording is moved only if its file exists, e.g. cat_Pronunciation.wav becomes
        // dog_Pronunciation.wav when cat is renamed to dog.
        if(clipName != null && newClipName != null && File.Exists(clipName))
            File.Move(clipName, newClipName);

        clipName = GetClipPath(wordName + "_Phonetics");
        newClipName = GetClipPath(newName + "_Phonetics");

        if(clipName != null && newClipName != null && File.Exists(clipName))
            File.Move(clipName, newClipName);
    }

    public void DeleteWord(string wordName)
    {
        //Check that the word exists in the module
        if(!manifest.wordList.Contains(wordName))
        {
            Debug.Log("Word not found");
            return;
        }

        // The recordings are removed from disk right away, while the list change only reaches the
        // archive once SaveModule runs.
        manifest.wordList.Remove(wordName);

        string clipName = GetClipPath(wordName + "_Pronunciation");

        if(clipName != null && File.Exists(clipName))
            File.Delete(clipName);

        clipName = GetClipPath(wordName + "_Phonetics");

        if(clipName != null && File.Exists(clipName))
            File.Delete(clipName);
    }

    //Save AudioClip into pronunciation file
    public void SetWordPronunciation(string wordName, AudioClip clip)
    {
        SaveAudioClip(wordName + "_Pronunciation", clip);
    }

    public AudioClip GetWordPronunciation(string wordName)
    {
        return LoadAudioClip(wordName + "_Pronunciation");
    }

    //Save AudioClip into phonetics file
    public void SetWordPhonetics(string wordName, AudioClip clip)
    {
        SaveAudioClip(wordName + "_Phonetics", clip);
    }

    public AudioClip GetWordPhonetics(string wordName)
    {
        return LoadAudioClip(wordName + "_Phonetics");
    }

    string GetClipPath(string clipName)
    {
        // The base gets exactly one trailing separator so a sibling folder whose name merely
        // starts with the same letters, such as audio2, fails the prefix test.
        string basePath = Path.GetFullPath(audioPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        string fullPath = Path.GetFullPath(audioPath + "/" + clipName + ".wav");

        // GetFullPath resolves any .. segments first; a name like ../x climbs out of the audio
        // folder and yields null, while cat_Phonetics resolves to audio/cat_Phonetics.wav.
        if(!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
        {
            Debug.Log("Audio file path is outside the audio folder");
            return null;
        }

        return fullPath;
    }

    void SaveAudioClip(string clipName, AudioClip clip)
    {
        clipName = GetClipPath(clipName);
        if(clipName == null) return;
        SavWav.Save(clipName, clip);
    }

    AudioClip LoadAudioClip(string clipName)
    {
        clipName = GetClipPath(clipName);

        if(clipName == null || !File.Exists(clipName))
        {
            Debug.Log("This file doesn't exist");
            return null;
        }

        WWW audioFileRequest = new WWW("file://" + clipName);
        float requestTimeout = Time.realtimeSinceStartup;
        while(!audioFileRequest.isDone && Time.realtimeSinceStartup - requestTimeout < 1.0f)
        {
            Debug.Log("Wating for request");
        }

        if(!audioFileRequest.isDone)
        {
            Debug.Log("Audio file failed to load");
            return null;
        }

        AudioClip audioClip = audioFileRequest.GetAudioClip();
        requestTimeout = Time.realtimeSinceStartup;
        // A second one-second wait covers decoding; after it the clip is returned whatever its
        // load state.
        while(audioClip.loadState != AudioDataLoadState.Loaded && Time.realtimeSinceStartup - requestTimeout < 1.0f)
        {
            Debug.Log("Waiting for audio. State : " + audioClip.loadState.ToString());
        }

        return audioClip;
    }
}

public class ModuleManifest
{
    /// <summary>
    /// Json.NET fills these public fields from the manifest file; a new manifest starts with an
    /// empty word list.
    /// </summary>
    public string name = "no name";
    public List<string> wordList = new List<string>();
}
