/*
 * Loads sound cues from an XML file into a name-keyed table, each cue owning a fixed pool of
 * SoundEffectInstance objects sized by its polyphony. Play starts the first pooled instance that
 * is not playing, so at most polyphony copies of a cue sound at once and a call made while all are
 * busy is dropped. SetVolume and both Stop methods act only on the pool's first instance, and
 * Dispose releases every pooled instance.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using System.Xml.Linq;
using System.IO;
using System;

namespace TalneTix.GameFramework
{
    public class SoundBankComponent : FrameworkComponent, IDisposable
    {
        private Dictionary<string, SoundCueInstance[]> m_CueMappings;

        private GameObject m_Owner;

        public SoundBankComponent(GameObject owner, string cueFilePath)
        {
            m_Owner = owner;

            m_CueMappings = new Dictionary<string, SoundCueInstance[]>();
            using StreamReader sr = File.OpenText(cueFilePath);
            XDocument xml = XDocument.Load(sr);

            IEnumerable<XElement> cues =
                xml.Descendants("Cue");

            // Parse cue definitions
            foreach (XElement cueElement in cues)
            {
                // Defaults for a cue unless the parse calls below overwrite them: full volume, one
                // instance, not looped, 3D not ignored.
                string cueName = "";
                SoundEffect effect = null;
                float volume = 1f;
                int polyphony = 1;
                bool looped = false;
                bool ignore3d = false;

                ParsingUtilities.GetXmlStringValue(cueElement, "Name", ref cueName);
                ParsingUtilities.GetXmlAssetPathAndLoadAsset<SoundEffect>(cueElement, "AssetPath", m_Owner.GetContentManager(), ref effect);
                ParsingUtilities.GetXmlFloatValue(cueElement, "Volume", ref volume);
                ParsingUtilities.GetXmlInt32Value(cueElement, "Polyphony", ref polyphony);
                ParsingUtilities.GetXmlBoolValue(cueElement, "IsLooped", ref looped);
                ParsingUtilities.GetXmlBoolValue(cueElement, "Ignore3d", ref ignore3d);

                // Dictionary.Add throws on a repeated cue name, so names in the file must be
                // unique; a polyphony of 3 gives three independent instances, while 0 leaves an
                // empty pool that Play never sounds.
                m_CueMappings.Add(cueName, new SoundCueInstance[polyphony]);
                for (int i = 0; i < polyphony; i++)
                {
                    SoundCueInstance cue = new SoundCueInstance();
                    cue.DefaultVolume = volume;
                    // If the asset did not load, effect is still null and this call throws.
                    cue.Instance = effect.CreateInstance();
                    cue.Instance.Volume = volume;
                    cue.Instance.IsLooped = looped;
                    cue.Ignore3d = ignore3d;
                    m_CueMappings[cueName][i] = cue;
                }
            }

            sr.Close();
        }

        #region IDisposable Members

        public virtual void Dispose()
        {
            foreach (SoundCueInstance[] cues in m_CueMappings.Values)
            {
                for (int i = 0; i < cues.Length; i++)
                {
                    // The IsDisposed check keeps a second Dispose call from disposing an instance
                    // again.
                    if (!cues[i].Instance.IsDisposed)
                    {
                        cues[i].Instance.Dispose();
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// An unknown cue name throws from the dictionary lookup; volume and pitch are reset so
        /// that values from an earlier scaled Play on this instance don't carry over.
        /// </summary>
        public void Play(string cueName)
        {
            for (int i = 0; i < m_CueMappings[cueName].Length; i++)
            {
                if (m_CueMappings[cueName][i].Instance.State != SoundState.Playing)
                {
                    m_CueMappings[cueName][i].Instance.Volume = m_CueMappings[cueName][i].DefaultVolume;
                    m_CueMappings[cueName][i].Instance.Pitch = 0;
                    m_CueMappings[cueName][i].Instance.Play();
                    break;
                }
            }
        }

        /// <summary>
        /// volume scales the cue's default, so a default of 0.8 with volume 0.5 plays at 0.4; pitch
        /// is passed to the instance unchanged.
        /// </summary>
        public void Play(string cueName, float volume, float pitch)
        {
            for (int i = 0; i < m_CueMappings[cueName].Length; i++)
            {
                if (m_CueMappings[cueName][i].Instance.State != SoundState.Playing)
                {
                    m_CueMappings[cueName][i].Instance.Volume = m_CueMappings[cueName][i].DefaultVolume * volume;
                    m_CueMappings[cueName][i].Instance.Pitch = pitch;
                    m_CueMappings[cueName][i].Instance.Play();
                    break;
                }
            }
        }

        /// <summary>
        /// Only instance 0 changes, so a copy playing in another pool slot keeps its volume.
        /// </summary>
        public void SetVolume(string cueName, float volume)
        {
            SoundCueInstance cue = m_CueMappings[cueName][0];
            cue.Instance.Volume = volume * cue.DefaultVolume;
        }

        public void Stop(string cueName)
        {
            // Stop(false) lets the instance end as authored rather than cutting it off as
            // StopImmediately does; again only instance 0 is affected.
            m_CueMappings[cueName][0].Instance.Stop(false);
        }

        public void StopImmediately(string cueName)
        {
            m_CueMappings[cueName][0].Instance.Stop(true);
        }

        public void Update(GameTime gameTime)
        {
        }
    }
}
