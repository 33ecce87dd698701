/*
 * Runs the start menu. It shows each module archive that ModuleManager reports as a button and
 * opens the chosen one in the Module scene. It also shows or hides the panel used to name a new
 * module. Start must run first, because it caches the content container and the hidden button
 * template that every rebuild clones. RefreshModules rebuilds the list at startup and after a
 * module is added.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MenuScreen : MonoBehaviour
{
    Transform    content;
    GameObject   button;
    GameObject   newModuleScreen;

    List<GameObject> moduleButtonList = new List<GameObject>();

    void Start()
    {
        content   = GameObject.Find("Content").transform;
        button    = content.Find("Module_Button").gameObject;
        button.SetActive(false);

        newModuleScreen = GameObject.Find("NewModule_Screen");
        newModuleScreen.SetActive(false);

        RefreshModules();
    }

    void RefreshModules()
    {
        string[] moduleList = ModuleManager.instance.GetModuleList();
        ConstructContent(moduleList);
    }

    void ConstructContent(string[] moduleList)
    {
        //Destroy module buttons list
        for(int x = 0; x < moduleButtonList.Count; ++x)
            Destroy(moduleButtonList[x]);
        
        moduleButtonList.Clear();

        // Each button sits 70 plus its index times its height plus 10 units below the container
        // top; with a height of 100, the third button (x = 2) lands at y = -280.
        int offsetY = 70;
        //Create module list
        for(int x = 0; x < moduleList.Length; ++x)
        {
            GameObject newButton = Instantiate(button);
            newButton.transform.SetParent(content, false);
            newButton.SetActive(true);

            newButton.transform.Find("Text").GetComponent<Text>().text = moduleList[x];
            newButton.name = moduleList[x];
            // newButton is declared inside the loop, so each listener captures its own clone and
            // reads that clone's name, the module name, when clicked.
            newButton.GetComponent<Button>().onClick.AddListener(() => { ModuleSelect(newButton.name); });

            moduleButtonList.Add(newButton);

            RectTransform buttonRect = newButton.GetComponent<RectTransform>();
            buttonRect.anchoredPosition = new Vector2(0, offsetY + x * buttonRect.rect.height + 10) * (-1);
        }
        
        // Content height is a flat 200 units per button, e.g. 600 for three modules, so the scroll
        // range grows with the list.
        content.GetComponent<RectTransform>().sizeDelta = new Vector2(content.GetComponent<RectTransform>().sizeDelta.x, moduleButtonList.Count * 200);
    }

    void ModuleSelect(string selectedModule)
    {
        ModuleScreen.moduleHandler = ModuleManager.instance.OpenModule(selectedModule);
        // A null handler means the archive was missing; a null manifest means the extracted folder
        // lacked its manifest or audio folder, and either way the menu stays put.
        if(ModuleScreen.moduleHandler == null || ModuleScreen.moduleHandler.manifest == null) return;
        SceneManager.LoadScene("Module");
    }

    public void NewModule()
    {
        newModuleScreen.SetActive(true);
    }

    public void AddModule()
    {
        newModuleScreen.SetActive(false);

        string moduleName = newModuleScreen.transform.Find("NewModuleInner_Panel").Find("ModuleName_Input").GetComponent<InputField>().text;
        ModuleManager.instance.CreateModule(moduleName);
        RefreshModules();
    }

    public void CancelAddModule()
    {
        newModuleScreen.transform.Find("NewModuleInner_Panel").Find("ModuleName_Input").GetComponent<InputField>().text = string.Empty;
        newModuleScreen.SetActive(false);
    }

    public void ShowModulesFolder()
    {
        ModuleManager.instance.ShowModulesFolder();
    }

    public void ExitApplication()
    {
        Application.Quit();
    }
}
