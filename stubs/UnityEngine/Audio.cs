//Stands in for Unity's audio: clips, the audio source that plays them on a loudspeaker stand-in,
//the microphone stand-in, and WWW, which loads a local WAV file into a clip
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public enum AudioDataLoadState
    {
        Unloaded,
        Loading,
        Loaded,
        Failed
    }

    public class AudioClip : Object
    {
        float[] data;

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }

        //Every clip here holds all of its samples from the start
        public AudioDataLoadState loadState => AudioDataLoadState.Loaded;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip { samples = lengthSamples, channels = channels, frequency = frequency };
            clip.name = name;
            clip.data = new float[lengthSamples * channels];
            return clip;
        }

        public bool GetData(float[] data, int offsetSamples)
        {
            Array.Copy(this.data, offsetSamples * channels, data, 0, Math.Min(data.Length, this.data.Length - offsetSamples * channels));
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            Array.Copy(data, 0, this.data, offsetSamples * channels, Math.Min(data.Length, this.data.Length - offsetSamples * channels));
            return true;
        }
    }

    public class AudioSource : Component
    {
        public AudioClip clip;

        //The loudspeaker stand-in says what it plays
        public void Play()
        {
            if(clip == null) Console.WriteLine("Loudspeaker: no clip to play");
            else             Console.WriteLine("Loudspeaker plays " + clip.name + ": " + clip.samples + " samples, " + clip.channels + " channel(s), " + clip.frequency + " Hz");
        }
    }

    public static class Microphone
    {
        //The WAV file that the microphone stand-in hears, named by the player; silence when null
        internal static string file;

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            AudioClip clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
            if(file == null) return clip;

            AudioClip heard = WWW.ReadWav(file);
            float[] heardData = new float[heard.samples * heard.channels];
            heard.GetData(heardData, 0);

            //Resample the first channel to the clip's frequency
            float[] data = new float[clip.samples];
            for(int x = 0; x < data.Length; ++x)
            {
                long frame = (long)x * heard.frequency / frequency;
                if(frame < heard.samples) data[x] = heardData[frame * heard.channels];
            }
            clip.SetData(data, 0);
            return clip;
        }
    }

    public class WWW
    {
        AudioClip clip;

        //Reads the whole file at once: the request is done when it is made
        public WWW(string url)
        {
            clip = ReadWav(url.Substring("file://".Length));
        }

        public bool isDone => clip != null;

        public AudioClip GetAudioClip()
        {
            return clip;
        }

        //Reads a 16-bit PCM WAV file
        internal static AudioClip ReadWav(string path)
        {
            using(BinaryReader reader = new BinaryReader(File.OpenRead(path)))
            {
                reader.ReadBytes(12);
                int channels = 1;
                int frequency = 44100;

                while(true)
                {
                    string chunk = Encoding.ASCII.GetString(reader.ReadBytes(4));
                    int size = reader.ReadInt32();

                    if(chunk == "fmt ")
                    {
                        reader.ReadInt16();
                        channels = reader.ReadInt16();
                        frequency = reader.ReadInt32();
                        reader.ReadBytes(size - 8);
                    }
                    else if(chunk == "data")
                    {
                        byte[] bytes = reader.ReadBytes(size);
                        float[] data = new float[bytes.Length / 2];
                        for(int x = 0; x < data.Length; ++x)
                            data[x] = BitConverter.ToInt16(bytes, x * 2) / 32768f;

                        AudioClip clip = AudioClip.Create(Path.GetFileNameWithoutExtension(path), data.Length / channels, channels, frequency, false);
                        clip.SetData(data, 0);
                        return clip;
                    }
                    else
                    {
                        reader.ReadBytes(size + size % 2);
                    }
                }
            }
        }
    }
}
