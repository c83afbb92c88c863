/*
 * Loads one XNA SoundEffect for each constant of CamSounds and plays them on request. The
 * constructor walks the enum's literal fields and loads sounds/<name>.wav for each into a
 * dictionary keyed by that constant. It also starts a 50 ms timer that keeps calling
 * FrameworkDispatcher.Update, which XNA audio needs when it runs inside Silverlight.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Devices;
using System.Windows.Resources;
using System.Windows;
using System.Windows.Threading;

namespace SelfTimer
{
    public class CamSoundEffects
    {
        public CamSoundEffects()
        {
            Sounds = new Dictionary<CamSounds, SoundEffect>();

            Type enumType = typeof(CamSounds);

            if (enumType.IsEnum)
            {
                var fields = enumType.GetFields();

                foreach (var item in fields)
                {
                    if (item.IsLiteral)
                    {
                        // When the resource is missing, LoadSound returns null, so the key is
                        // still added, with a null value.
                        SoundEffect se = LoadSound("sounds/" + item.Name + ".wav");
                        Sounds.Add((CamSounds)Enum.Parse(enumType, item.Name, false), se);
                    }
                }
            }

            DispatcherTimer frame = new DispatcherTimer();
            frame.Interval = TimeSpan.FromMilliseconds(50);
            frame.Tick += delegate
            {
                try
                {
                    // Exceptions from the update are swallowed, so the timer keeps ticking.
                    FrameworkDispatcher.Update();
                }
                catch {}
            };
            frame.Start();

        }

        private Dictionary<CamSounds, SoundEffect> Sounds;

        private SoundEffect LoadSound(string SoundFilePath)
        {
            try
            {
                StreamResourceInfo sri = Application.GetResourceStream(new Uri(SoundFilePath, UriKind.Relative));
                using (System.IO.Stream stream = sri.Stream)
                {
                    return SoundEffect.FromStream(stream);
                }
            }
            catch (NullReferenceException)
            {
                return null;
            }
        }

        public void PlaySound(CamSounds s)
        {
            try
            {
                // Plays at volume 1, pitch 0 and pan 0. A null entry throws
                // NullReferenceException, which is caught, so that sound is skipped without
                // notice.
                Sounds[s].Play(1.0f, 0, 0);
            }
            catch (NullReferenceException) { }
        }
    }
}
