using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// <para>
    /// This component allows Particle Actions -- strings referring
    /// to particle system definitions in the root object's assets folder
    /// -- to be defined in XML. Particle Actions can then be used with the
    /// <see cref="ParticleManagerComponent"/>.
    /// </para>
    /// </summary>
    public class ParticleBankComponent : FrameworkComponent
    {
        #region Public Fields

        /// <summary>
        /// All loaded particle names and the individual
        /// actions associated with them.
        /// </summary>
        public Dictionary<String, ParticleAction> Actions;

        /// <summary>
        /// All loaded particle systems and their descriptions.
        /// </summary>
        public Dictionary<String, Particle3DSample.ParticleSystem> Systems;

        #endregion
        #region Private Fields

        /// <summary>
        /// The path to the particle definitions. Useful for reloading.
        /// </summary>
        private string m_DefinitionsPath;

        #endregion
        #region Indexers

        /// <summary>
        /// Gets the <see cref="ParticleAction"/> with the specified name.
        /// </summary>
        /// <param name="name">The name assigned to the action in the particle definitions file.</param>
        /// <returns>The the <see cref="ParticleAction"/> with the specified name.</returns>
        public ParticleAction this[string name]
        {
            get { return Actions[name]; }
        }

        #endregion
        #region Constructors

        /// <summary>
        /// Attaches a new ParticleComponent to a <see cref="GameObject"/>.
        /// </summary>
        public ParticleBankComponent(GameObject owner)
        {
            // The component is registered with its owner before the dictionaries are created.
            owner.AddComponent(this);
            Actions = new Dictionary<string, ParticleAction>();
            Systems = new Dictionary<string, Particle3DSample.ParticleSystem>();
        }

        /// <summary>
        /// Creates a new particle component, attaching it to
        /// the owning <see cref="GameObject"/> and loading from an XML file.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="path">The path.</param>
        public ParticleBankComponent(GameObject owner, string path) : this(owner)
        {
            LoadParticleConfiguration(path);
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Loads a particle file and defines all the
        /// <see cref="ParticleAction"/> and
        /// <see cref="Particle3DSample.ParticleSystem"/> instances associated with it.
        /// </summary>
        public void LoadParticleConfiguration(string path)
        {
            // The path is stored before the file is opened, so Reload retries the same path even
            // if this load fails.
            m_DefinitionsPath = path;

            using StreamReader reader = File.OpenText(path);

            // DTD processing is prohibited and there is no resolver. A file that declares a DTD
            // fails to load instead of pulling in outside content.
            XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            XDocument doc = XDocument.Load(XmlReader.Create(reader, settings));
            
            var systemNodes = doc.Root.Elements("ParticleSystem");
            foreach (XElement systemNode in systemNodes)
            {
                // Every ParticleSystem node needs a Name child. Without one, .Value is read from
                // null and throws.
                string systemName = systemNode.Element("Name").Value;
                // An existing system is reused and re-initialised rather than replaced. Reload
                // then updates objects held elsewhere in place. Systems missing from the new file
                // stay in the dictionary.
                if (!Systems.ContainsKey(systemName))
                {
                    Systems[systemName] = new Particle3DSample.ParticleSystem(Owner);
                }

                Particle3DSample.ParticleSettings systemSettings = new Particle3DSample.ParticleSettings();
                systemSettings.Parse(systemNode);
                // If two nodes share a name, the later node's settings win.
                Systems[systemName].Initialize(systemSettings);
            }

            // All systems in the file exist before any action is initialised.
            var actionNodes = doc.Root.Elements("ParticleAction");
            foreach (XElement actionNode in actionNodes)
            {
                string actionName = actionNode.Element("Name").Value;
                // Actions follow the same rule as systems: they are reused on reload, and
                // duplicate names keep the last definition.
                if(!Actions.ContainsKey(actionName))
                {
                    Actions[actionName] = new ParticleAction(this);
                }

                Actions[actionName].Initialize(actionNode);
            }

            reader.Close();
        }

        /// <summary>
        /// Reloads the last particle file specified.
        /// </summary>
        public void Reload()
        {
            LoadParticleConfiguration(m_DefinitionsPath);
        }

        #endregion
    }
}
