using System;
using System.IO;
using UnityEngine;

//Saves an AudioClip into a 16-bit PCM WAV file, and trims the silence around a recording

public static class SavWav
{
    public static void Save(string filename, AudioClip clip)
    {
        float[] samples = new float[clip.samples * clip.channels];
        clip.GetData(samples, 0);

        //Replaces the file if it is already there
        BinaryWriter writer = new BinaryWriter(File.Create(filename));
        writer.Write("RIFF".ToCharArray());
        writer.Write(36 + samples.Length * 2);
        writer.Write("WAVEfmt ".ToCharArray());
        writer.Write(16);
        writer.Write((short)1);
        writer.Write((short)clip.channels);
        writer.Write(clip.frequency);
        writer.Write(clip.frequency * clip.channels * 2);
        writer.Write((short)(clip.channels * 2));
        writer.Write((short)16);
        writer.Write("data".ToCharArray());
        writer.Write(samples.Length * 2);

        for(int x = 0; x < samples.Length; ++x)
            writer.Write((short)(Mathf.Clamp(samples[x], -1f, 1f) * 32767));

        writer.Close();
    }

    //Returns a new clip without the leading and trailing samples quieter than min
    public static AudioClip TrimSilence(AudioClip clip, float min)
    {
        float[] samples = new float[clip.samples * clip.channels];
        clip.GetData(samples, 0);

        int start = 0;
        while(start < samples.Length && Mathf.Abs(samples[start]) < min)
            ++start;

        int end = samples.Length;
        while(end > start && Mathf.Abs(samples[end - 1]) < min)
            --end;

        //Keep whole frames of all channels
        start -= start % clip.channels;
        end   += (clip.channels - end % clip.channels) % clip.channels;

        float[] trimmed = new float[end - start];
        Array.Copy(samples, start, trimmed, 0, trimmed.Length);

        AudioClip newClip = AudioClip.Create(clip.name, trimmed.Length / clip.channels, clip.channels, clip.frequency, false);
        newClip.SetData(trimmed, 0);
        return newClip;
    }
}
