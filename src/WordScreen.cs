/*
 * Edits one word of a module in the Word scene, using the handler and word name that ModuleScreen
 * puts in the static fields before loading the scene. It loads the word's two existing recordings
 * and lets the user record new ones through Recorder, with a progress bar on each record button.
 * Validation checks the typed name and both recordings before saving. Saving creates or renames
 * the word, writes both recordings under the new name, then saves the module, which rewrites the
 * manifest and repacks the archive.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class WordScreen : MonoBehaviour
{
    public static ModuleHandler moduleHandler;
    public static string        word;

    AudioClip               pronunciationClip;
    AudioClip               phoneticsClip;

    RectTransform recordProProgressRT;
    Text          recordProText;

    RectTransform recordPhoProgressRT;
    Text          recordPhoText;

    void Start()
    {
        GameObject.Find("Title_Text").GetComponent<Text>().text = word;
        GameObject.Find("WordText_Input").GetComponent<InputField>().text = word; 

        // Each clip is null when no recording exists, which disables its play button and fails
        // Validation.
        pronunciationClip = moduleHandler.GetWordPronunciation(word);
        phoneticsClip     = moduleHandler.GetWordPhonetics(word);

        recordProProgressRT = GameObject.Find("RecordPronunciation_Button").transform.Find("Progress").GetComponent<RectTransform>();
        recordProText       = GameObject.Find("RecordPronunciation_Button").transform.Find("Text").GetComponent<Text>();
        recordProProgressRT.gameObject.SetActive(false);

        recordPhoProgressRT = GameObject.Find("RecordPhonetics_Button").transform.Find("Progress").GetComponent<RectTransform>();
        recordPhoText       = GameObject.Find("RecordPhonetics_Button").transform.Find("Text").GetComponent<Text>();
        recordPhoProgressRT.gameObject.SetActive(false);

        Refresh();
    }

    void Refresh()
    {
        if(pronunciationClip == null)
        {
            GameObject.Find("PlayPronunciation_Button").GetComponent<Button>().interactable = false;
        }
        else
        {
            GameObject.Find("PlayPronunciation_Button").GetComponent<Button>().interactable = true;
        }

        if(phoneticsClip == null)
        {
            GameObject.Find("PlayPhonetics_Button").GetComponent<Button>().interactable = false;
        }
        else
        {
            GameObject.Find("PlayPhonetics_Button").GetComponent<Button>().interactable = true;
        }

        // Validation runs here so the info text reflects the latest recordings.
        Validation();
    }

    void Update()
    {
        //Recording progression
        if(recordProProgressRT.gameObject.activeSelf)
        {
            // Both bars read the same Recorder progress, so only one may be active at a time;
            // width grows from 20 to 250 units, e.g. 135 at halfway.
            float width = 20 + Recorder.instance.GetNormilizedProgress() * 230f;
            width = Mathf.Clamp(width, 20, 250);
            recordProProgressRT.sizeDelta = new Vector2(width, recordProProgressRT.sizeDelta.y);
            recordProText.text = "Recording..";
        }
        else
        {
            recordProText.text = "Record";
        }

        //Recording progression
        if(recordPhoProgressRT.gameObject.activeSelf)
        {
            float width = 20 + Recorder.instance.GetNormilizedProgress() * 230f;
            width = Mathf.Clamp(width, 20, 250);
            recordPhoProgressRT.sizeDelta = new Vector2(width, recordPhoProgressRT.sizeDelta.y);
            recordPhoText.text = "Recording..";
        }
        else
        {
            recordPhoText.text = "Record";
        }
    }

    public void PlayPronunciation()
    {
        GetComponent<AudioSource>().clip = pronunciationClip;
        GetComponent<AudioSource>().Play();
    }

    public void StartRecordPronunciation()
    {
        // Either bar being visible means a recording is underway, so a second request is ignored
        // until it finishes.
        if(recordProProgressRT.gameObject.activeSelf || recordPhoProgressRT.gameObject.activeSelf) return;
        Recorder.instance.Record(RecordingPronunciationFinished);
        recordProProgressRT.gameObject.SetActive(true);
    }

    void RecordingPronunciationFinished()
    {
        // The raw three-second recording is passed through SavWav.TrimSilence with 0.02 before
        // replacing the current clip; nothing is written to disk until SaveWord.
        AudioClip newClip = SavWav.TrimSilence(Recorder.instance.GetAudioClip(), 0.02f);
        pronunciationClip = newClip;
        recordProProgressRT.gameObject.SetActive(false);
        Refresh();
    }

    public void PlayPhonetics()
    {
        GetComponent<AudioSource>().clip = phoneticsClip;
        GetComponent<AudioSource>().Play();
    }

    public void StartRecordPhonetics()
    {
        if(recordProProgressRT.gameObject.activeSelf || recordPhoProgressRT.gameObject.activeSelf) return;
        Recorder.instance.Record(RecordingPhoneticsFinished);
        recordPhoProgressRT.gameObject.SetActive(true);
    }

    void RecordingPhoneticsFinished()
    {
        AudioClip newClip = SavWav.TrimSilence(Recorder.instance.GetAudioClip(), 0.02f);
        phoneticsClip = newClip;
        recordPhoProgressRT.gameObject.SetActive(false);
        Refresh();
    }

    public void WordNameChange()
    {
        Validation();
    }

    public void SaveWord()
    {
        // Validation is re-run because the clips or input may have changed since the info text was
        // last updated.
        if(!Validation()) return;

        string updatedWord = GameObject.Find("WordText_Input").GetComponent<InputField>().text;

        // New Word marks a word not yet in the module; an existing word is renamed in place, which
        // also moves its recording files.
        if(word == "New Word")
        {
            moduleHandler.CreateWord(updatedWord);
        }
        else if(moduleHandler.WordExists(word))
        {
            moduleHandler.UpdateWordName(word, updatedWord);
        }

        // Clips are written under the new name after any rename, so they replace the moved files
        // with the current recordings.
        moduleHandler.SetWordPronunciation(updatedWord, pronunciationClip);
        moduleHandler.SetWordPhonetics(updatedWord, phoneticsClip);

        moduleHandler.SaveModule();

        NavigateModule();
    }

    public void DeleteWord()
    {
        //Delete word
        moduleHandler.DeleteWord(word);
        // The word and its files are gone from the working folder right away; saving carries the
        // change into the archive.
        moduleHandler.SaveModule();

        SceneManager.LoadScene("Module");
    }

    public void NavigateModule()
    {
        SceneManager.LoadScene("Module");
    }

    bool Validation()
    {
        // Checks stop at the first failure, so the info text always shows one message.
        string updatedWord = GameObject.Find("WordText_Input").GetComponent<InputField>().text;
        Text infoText = GameObject.Find("Info_Text").GetComponent<Text>();

        //Empty word
        if(updatedWord == string.Empty)
        {
            infoText.color = Color.red;
            infoText.text  = "A word requires text.";
            return false;
        }

        // Keeping the placeholder New Word as the name of a new word is refused like empty text.
        if(word == "New Word")
        {
            if(updatedWord == "New Word")
            {
                infoText.color = Color.red;
                infoText.text  = "A word requires text.";
                return false;
            }
        }

        //Word must not contain spaces
        if(updatedWord.Contains(" "))
        {
            infoText.color = Color.red;
            infoText.text  = "A word cannot contain spaces.";
            return false;
        }

        //Check if updated word exists
        if(updatedWord != word && moduleHandler.WordExists(updatedWord))
        {
            // Reached only for a different name already in the list; an unchanged name skips the
            // duplicate check.
            infoText.color = Color.red;
            infoText.text  = "This word already exists within the module.";
            return false;
        }

        if(pronunciationClip == null)
        {
            infoText.color = Color.red;
            infoText.text  = "This word requires a pronunciation audio file.";
            return false;
        }

        if(phoneticsClip == null)
        {
            infoText.color = Color.red;
            infoText.text  = "This word requires a phonetics audio file.";
            return false;
        }

        infoText.color = Color.green;
        infoText.text  = "This word is perfect !";
        return true;
    }
}
