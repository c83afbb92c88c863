/*
 * Stand-in for the XNA assemblies of the Windows Phone 7.1 SDK: FrameworkDispatcher, SoundEffect (reads
 * the WAV; playing it tells the host a sound of that length played, there is no audio device), the
 * media library's camera roll (a folder under the phone's storage folder) and the store's trial state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Microsoft.Xna.Framework
{
    public static class FrameworkDispatcher
    {
        /// <summary>Pumps XNA's audio on a phone; the stand-in's sounds need no pumping.</summary>
        public static void Update() { }
    }
}

namespace Microsoft.Xna.Framework.Audio
{
    public class SoundEffect
    {
        SoundEffect(TimeSpan duration) { Duration = duration; }

        public TimeSpan Duration { get; }

        /// <summary>Reads a RIFF WAVE file; its length is the data chunk over the format's bytes per second.</summary>
        public static SoundEffect FromStream(Stream stream)
        {
            byte[] wav = WindowsPhone.Phone.ReadAll(stream);
            if (wav.Length < 12 || Encoding.ASCII.GetString(wav, 0, 4) != "RIFF" || Encoding.ASCII.GetString(wav, 8, 4) != "WAVE")
                throw new ArgumentException("Not a WAV file.");
            int bytesPerSecond = 0;
            for (int at = 12; at + 8 <= wav.Length; at += 8 + BitConverter.ToInt32(wav, at + 4))
            {
                string chunk = Encoding.ASCII.GetString(wav, at, 4);
                if (chunk == "fmt ") bytesPerSecond = BitConverter.ToInt32(wav, at + 16);
                if (chunk == "data") return new SoundEffect(TimeSpan.FromSeconds((double)BitConverter.ToInt32(wav, at + 4) / bytesPerSecond));
            }
            throw new ArgumentException("The WAV file has no data.");
        }

        public bool Play(float volume, float pitch, float pan)
        {
            WindowsPhone.Phone.Output("sound " + Duration.TotalSeconds.ToString("0.00", CultureInfo.InvariantCulture) + " s");
            return true;
        }
    }
}

namespace Microsoft.Xna.Framework.Media
{
    public class Picture
    {
        readonly string path;

        internal Picture(string path) { this.path = path; }

        public string Name => Path.GetFileName(path);

        public Stream GetImage() => File.OpenRead(path);
    }

    public class MediaLibrary
    {
        static string CameraRoll => Directory.CreateDirectory(Path.Combine(WindowsPhone.Phone.Storage, "CameraRoll")).FullName;

        public IEnumerable<Picture> Pictures => Directory.GetFiles(CameraRoll).Select(f => new Picture(f));

        public Picture SavePictureToCameraRoll(string name, Stream source)
        {
            string path = Path.Combine(CameraRoll, name);
            File.WriteAllBytes(path, WindowsPhone.Phone.ReadAll(source));
            return new Picture(path);
        }
    }
}

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        /// <summary>The store stand-in: the app is never bought, so it is always in trial. Only the tests set it.</summary>
        public static bool IsTrialMode { get; internal set; } = true;
    }
}
