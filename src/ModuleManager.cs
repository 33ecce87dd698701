/*
 * Keeps module archives (.module zip files) in a Modules folder beside the application's data
 * folder. It unpacks them into a scratch WorkingFolder beside it for editing. One instance
 * survives scene loads and is reached through the static instance field. A module is created by
 * writing a manifest and an empty audio folder and zipping them. It is opened by extracting its
 * archive into WorkingFolder/name and is saved by replacing the archive with a fresh zip of that
 * folder.
 */
using System;
using System.IO;
using System.IO.Compression;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine;

public class ModuleManager : MonoBehaviour
{
    public static ModuleManager instance;

    string moduleListPath;
    string workingFolderPath;

    void Awake()
    {
        // The first instance becomes the shared one and persists across scenes; any later copy,
        // such as one in a reloaded scene, destroys itself before touching the folders.
        if(instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        moduleListPath   = Application.dataPath;
        // Dropping the last path segment steps up from the data folder, e.g. X/Game_Data becomes
        // X/Modules.
        moduleListPath   = moduleListPath.Remove(moduleListPath.LastIndexOf("/"));
        moduleListPath   = moduleListPath + "/Modules";

        if(!Directory.Exists(moduleListPath))
        {
            Debug.Log("Modules folder not found. A new folder has been created.");
            Debug.Log(moduleListPath);
            Directory.CreateDirectory(moduleListPath);
        }

        workingFolderPath   = Application.dataPath;
        workingFolderPath   = workingFolderPath.Remove(workingFolderPath.LastIndexOf("/"));
        workingFolderPath   = workingFolderPath + "/WorkingFolder";

        // WorkingFolder is wiped on every start, so extracted copies from a previous run never
        // carry over.
        if(Directory.Exists(workingFolderPath))
        {
            Directory.Delete(workingFolderPath, true);
        }
        
        Directory.CreateDirectory(workingFolderPath);
    }

    public string GetModuleListPath()
    {
        return moduleListPath;
    }

    public string GetWorkingFolderPath()
    {
        return workingFolderPath;
    }

    public string[] GetModuleList()
    {
        List<string> moduleList = new List<string>();

        string listPath   = GetModuleListPath();

        if(!Directory.Exists(listPath))
        {
            Directory.CreateDirectory(listPath);
        }

        DirectoryInfo directoryInfo    = new DirectoryInfo(listPath);
        FileInfo[] items = directoryInfo.GetFiles("*.module");

        foreach(var item in items)
        {
            // Only the text after the last dot is stripped, so Animals.module gives Animals and
            // a.b.module gives a.b.
            moduleList.Add(item.Name.Remove(item.Name.LastIndexOf(".")));
            Debug.Log(item.Name);
        }

        return moduleList.ToArray();
    }

    public ModuleHandler OpenModule(string moduleName)
    {
        string moduleZipPath = GetModuleListPath() + "/" + moduleName + ".module";
        string modulePath    = GetWorkingFolderPath() + "/" + moduleName;

        if(!File.Exists(moduleZipPath))
        {
            Debug.Log("Module does not exist. Path : " + moduleZipPath);
            return null;
        }

        //Empty working folder
        if(Directory.Exists(modulePath))
            Directory.Delete(modulePath, true);

        // Starting from a freshly created empty folder keeps stale files from an earlier
        // extraction out of the new handler.
        Directory.CreateDirectory(modulePath);

        //Extract archive to working path
        ZipFile.ExtractToDirectory(moduleZipPath, modulePath);

        ModuleHandler module = new ModuleHandler(modulePath);

        return module;
    }

    public void CreateModule(string moduleName)
    {
        string modulesListPath = GetModuleListPath();
        string moduleZipPath = modulesListPath + "/" + moduleName + ".module";
        // The check below accepts only a name whose full path has the working folder as its direct
        // parent: a/b resolves under WorkingFolder/a and ../x resolves beside WorkingFolder, so
        // both are refused.
        string modulePath    = GetWorkingFolderPath() + "/" + moduleName;

        //Module name must not lead out of the modules and working folders
        if(Path.GetDirectoryName(Path.GetFullPath(modulePath)) != Path.GetFullPath(GetWorkingFolderPath()))
        {
            Debug.Log("A module name cannot contain a path");
            return;
        }

        //Check if a module by this name already exists
        if(File.Exists(moduleZipPath))
        {
            Debug.Log("A module with the same name already exits");
            return;
        }

        //Empty working folder
        if(Directory.Exists(modulePath))
            Directory.Delete(modulePath, true);

        Directory.CreateDirectory(modulePath);

        //Create module manifest
        ModuleManifest manifest = new ModuleManifest();
        // This name is what ModuleHandler.SaveModule later passes back to find the working folder
        // and archive.
        manifest.name = moduleName;

        //Create Manifest file
        string manifestContents = JsonConvert.SerializeObject(manifest, Formatting.Indented);
        // The manifest file written here and the audio folder made below are the two items
        // ModuleHandler's constructor checks for after extraction.
        StreamWriter writer = new StreamWriter(modulePath + "/ModuleManifest.json");
        writer.Write(manifestContents);
        writer.Close();

        //Create audio folder
        Directory.CreateDirectory(modulePath + "/audio");

        //Create Module file
        ZipFile.CreateFromDirectory(modulePath, moduleZipPath);
    }

    public void DeleteModule(string moduleName)
    {
        string modulesListPath = GetModuleListPath();
        string moduleZipPath = modulesListPath + "/" + moduleName + ".module";

        if(!File.Exists(moduleZipPath))
        {
            Debug.Log("This module doesn't exist");
            return;
        }

        // Only the archive is removed; an extracted copy in WorkingFolder stays until the next
        // start clears it.
        File.Delete(moduleZipPath);
    }

    public void SaveModule(string moduleName)
    {
        string modulesListPath = GetModuleListPath();
        string moduleZipPath = modulesListPath + "/" + moduleName + ".module";
        string modulePath    = GetWorkingFolderPath() + "/" + moduleName;

        // Without an extracted folder there is nothing to pack, and the existing archive is left
        // untouched.
        if(!Directory.Exists(modulePath))
        {
            Debug.Log("Module could not be found in working directory. Module not saved.");
            return;
        }

        //Delete archive previous version
        if(File.Exists(moduleZipPath))
            File.Delete(moduleZipPath);

        //Create a fresh archive from working path
        ZipFile.CreateFromDirectory(modulePath, moduleZipPath);
    }

    public void ShowModulesFolder()
    {
        OpenExplorer(GetModuleListPath());
    }

    void OpenExplorer(string itemPath)
    {
        // explorer.exe is the Windows file browser, so this path only opens on Windows.
        itemPath = itemPath.Replace(@"/", @"\");   // explorer doesn't like front slashes
        System.Diagnostics.Process.Start("explorer.exe", itemPath);
    }
}
