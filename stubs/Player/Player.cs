//Stands in for the Unity player and its three scenes: builds the Menu, Module and Word scenes' objects,
//runs the frames, and takes typed commands from standard input in place of the mouse and keyboard
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public static class Player
{
    static string sceneName;
    static MonoBehaviour screen;
    static float resumeTime;

    static void Main()
    {
        BlockingCollection<string> commands = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while((line = Console.ReadLine()) != null)
                commands.Add(line);
            commands.CompleteAdding();
        }) { IsBackground = true }.Start();

        PlayerLoop.buildScene = BuildScene;
        SceneManager.LoadScene("Menu");

        //Frames run on while the player waits for the next command
        bool printPending = false;
        do
        {
            bool loaded = PlayerLoop.Frame();
            bool ready = Time.realtimeSinceStartup >= resumeTime;
            if(loaded || (printPending && ready))
            {
                PrintScreen();
                printPending = !ready;
            }

            string line;
            if(ready && commands.TryTake(out line))
            {
                Console.WriteLine("> " + line);
                try
                {
                    Run(line);
                }
                catch(Exception exception)
                {
                    Debug.Log(exception);
                }
                printPending = true;
            }
            else
            {
                Thread.Sleep(15);
            }
        }
        while(printPending || !commands.IsCompleted);
    }

    static void Run(string line)
    {
        string[] words = line.Split(' ', 2);
        string argument = words.Length > 1 ? words[1] : string.Empty;

        if(words[0] == "click")
        {
            Button button = FindActive<Button>(argument);
            if(button != null && button.interactable) button.onClick.Invoke();
            else if(button != null) Console.WriteLine(argument + " is not interactable");
        }
        else if(words[0] == "call")
        {
            MethodInfo handler = screen.GetType().GetMethod(argument, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            if(handler == null) Console.WriteLine(screen.GetType().Name + " has no handler " + argument);
            else                handler.Invoke(screen, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
        else if(words[0] == "type")
        {
            string[] nameAndText = argument.Split(' ', 2);
            InputField input = FindActive<InputField>(nameAndText[0]);
            if(input != null) input.text = nameAndText.Length > 1 ? nameAndText[1] : string.Empty;
        }
        else if(words[0] == "mic")
        {
            if(File.Exists(argument)) Microphone.file = argument;
            else                      Console.WriteLine("No file " + argument);
        }
        else if(words[0] == "wait")
        {
            resumeTime = Time.realtimeSinceStartup + float.Parse(argument, CultureInfo.InvariantCulture);
        }
        else
        {
            Console.WriteLine("Unknown command " + words[0] + ": click NAME, call HANDLER, type NAME TEXT, mic FILE or wait SECONDS");
        }
    }

    static T FindActive<T>(string name) where T : Component
    {
        GameObject found = PlayerLoop.ActiveObjects().Find(gameObject => gameObject.name == name && gameObject.GetComponent<T>() != null);
        if(found == null) Console.WriteLine("No active " + typeof(T).Name + " named " + name);
        return found?.GetComponent<T>();
    }

    static void PrintScreen()
    {
        Console.WriteLine("[" + sceneName + "]");
        foreach(GameObject gameObject in PlayerLoop.ActiveObjects())
        {
            string path = gameObject.name;
            for(Transform parent = gameObject.transform.parent; parent != null; parent = parent.parent)
                path = parent.gameObject.name + "/" + path;

            Text text = gameObject.GetComponent<Text>();
            InputField input = gameObject.GetComponent<InputField>();
            Button button = gameObject.GetComponent<Button>();

            if(text != null)   Console.WriteLine("  " + path + ": " + text.text);
            if(input != null)  Console.WriteLine("  " + path + " (input): " + input.text);
            if(button != null) Console.WriteLine("  " + path + (button.interactable ? " (button)" : " (button, not interactable)"));
        }
    }

    static void BuildScene(string scene)
    {
        sceneName = scene;

        // A scene name other than these three leaves an empty scene, because only kept objects
        // survive the load, whereas Unity's LoadScene reports an error for a scene it does not
        // have and loads nothing.
        if(scene == "Menu")
        {
            new GameObject("ModuleManager").AddComponent<ModuleManager>();
            screen = new GameObject("MenuScreen").AddComponent<MenuScreen>();
            Add("Text", Add("Module_Button", new GameObject("Content").transform).AddComponent<Button>()).AddComponent<Text>();
            Add("ModuleName_Input", Add("NewModuleInner_Panel", new GameObject("NewModule_Screen").transform).transform).AddComponent<InputField>();
        }
        else if(scene == "Module")
        {
            screen = new GameObject("ModuleScreen").AddComponent<ModuleScreen>();
            new GameObject("Title").AddComponent<Text>();
            Add("Text", Add("Button", new GameObject("Content").transform).AddComponent<Button>()).AddComponent<Text>();
        }
        else if(scene == "Word")
        {
            GameObject wordScreen = new GameObject("WordScreen");
            wordScreen.AddComponent<AudioSource>();
            screen = wordScreen.AddComponent<WordScreen>();

            GameObject recorder = new GameObject("Recorder");
            recorder.AddComponent<AudioSource>();
            recorder.AddComponent<Recorder>();

            new GameObject("Title_Text").AddComponent<Text>();
            new GameObject("Info_Text").AddComponent<Text>();
            new GameObject("WordText_Input").AddComponent<InputField>();

            foreach(string recordButton in new[] { "RecordPronunciation_Button", "RecordPhonetics_Button" })
            {
                Transform parent = new GameObject(recordButton).transform;
                Add("Progress", parent);
                Add("Text", parent).AddComponent<Text>();
            }

            new GameObject("PlayPronunciation_Button").AddComponent<Button>();
            new GameObject("PlayPhonetics_Button").AddComponent<Button>();
        }
    }

    static GameObject Add(string name, Component parent)
    {
        GameObject gameObject = new GameObject(name);
        gameObject.transform.SetParent(parent.transform, false);
        return gameObject;
    }
}
