/*
 * Shows one module's words as a list of buttons in the Module scene. It uses the handler that
 * MenuScreen stores in the static moduleHandler field before loading the scene. Selecting or
 * adding a word hands that handler and a word name to WordScreen's static fields and loads the
 * Word scene. The screen can also delete the module's archive, or save it and show its folder.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ModuleScreen : MonoBehaviour
{
    public static ModuleHandler moduleHandler;

    Transform  content;
    GameObject button;

    List<GameObject> moduleButtonList = new List<GameObject>();

    void Start()
    {
        content   = GameObject.Find("Content").transform;
        button    = content.Find("Button").gameObject;
        button.SetActive(false);

        // Start relies on moduleHandler already holding a loaded manifest, since it reads the
        // title and word list straight from it.
        GameObject.Find("Title").GetComponent<Text>().text = moduleHandler.manifest.name;
        ConstructContent(moduleHandler.manifest.wordList.ToArray());
    }

    void Update()
    {
        
    }

    void ConstructContent(string[] wordList)
    {
        //Destroy module buttons list
        for(int x = 0; x < moduleButtonList.Count; ++x)
            Destroy(moduleButtonList[x]);
        
        moduleButtonList.Clear();

        int offsetY = 70;
        //Create word list
        for(int x = 0; x < wordList.Length; ++x)
        {
            GameObject newButton = Instantiate(button);
            newButton.transform.SetParent(content, false);
            newButton.SetActive(true);

            newButton.transform.Find("Text").GetComponent<Text>().text = wordList[x];
            newButton.name = wordList[x];
            newButton.GetComponent<Button>().onClick.AddListener(() => { WordSelect(newButton.name); });

            moduleButtonList.Add(newButton);

            RectTransform buttonRect = newButton.GetComponent<RectTransform>();
            // This is the same layout as the menu list: button x sits 80 + x * height units down.
            buttonRect.anchoredPosition = new Vector2(0, offsetY + x * buttonRect.rect.height + 10) * (-1);
        }
        
        content.GetComponent<RectTransform>().sizeDelta = new Vector2(content.GetComponent<RectTransform>().sizeDelta.x, moduleButtonList.Count * 200);
    }

    void WordSelect(string selectedWord)
    {
        WordScreen.moduleHandler = moduleHandler;
        WordScreen.word = selectedWord;
        SceneManager.LoadScene("Word");
    }

    public void DeleteModule()
    {
        // Only the archive is deleted, then the menu is shown.
        ModuleManager.instance.DeleteModule(moduleHandler.manifest.name);
        NavigateMenu();
    }

    public void AddWord()
    {
        WordScreen.moduleHandler = moduleHandler;
        // New Word is the marker WordScreen treats as a word not yet in the module.
        WordScreen.word = "New Word";
        SceneManager.LoadScene("Word");
    }

    public void ExportModule()
    {
        moduleHandler.SaveModule();
        ModuleManager.instance.ShowModulesFolder();
    }

    public void NavigateMenu()
    {
        SceneManager.LoadScene("Menu");
    }
}
