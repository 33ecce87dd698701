/*
 * Records three seconds from the default microphone into the attached AudioSource and calls back
 * when the time is up. It also tracks elapsed time for progress bars, and Awake sets the static
 * instance.
 */
using System.Collections;
using UnityEngine;

//This class is used to be able to record as microphone input, surprisingly
//Simply call Record() at any time to begin the microphone recording

public class Recorder : MonoBehaviour
{
    public delegate void RecordingFinishedCallback();

    public static Recorder instance;

    bool recording = false;
    float time;

    void Awake()
    {
        instance = this;
    }

    void Update()
    {
        if(recording) time += Time.deltaTime;
        else          time = 0;
    }

    public void Record(RecordingFinishedCallback callback)
    {
        StartCoroutine(ERecord(callback));
    }

    IEnumerator ERecord(RecordingFinishedCallback callback)
    {
        AudioSource audioSource = GetComponent<AudioSource>();
        // An empty device name picks the default microphone; the clip does not loop, lasts 3
        // seconds and samples at 44100 Hz.
        audioSource.clip = Microphone.Start(string.Empty, false, 3, 44100);
        audioSource.Play();

        recording = true;

        yield return new WaitForSecondsRealtime(3f);

        recording = false;

        callback();
    }

    public float GetRecordingTime()
    {
        return time;
    }

    public float GetMaxRecordingTime()
    {
        return 3f;
    }

    public float GetNormilizedProgress()
    {
        // E.g. 1.5 s into a recording gives 0.5.
        return GetRecordingTime() / GetMaxRecordingTime();
    }

    public AudioClip GetAudioClip()
    {
        return GetComponent<AudioSource>().clip;
    }
}
