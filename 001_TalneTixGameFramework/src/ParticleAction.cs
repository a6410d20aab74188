/*
 * A named sequence of particle steps that runs in order with one position and velocity. Initialize
 * rebuilds the steps from XML, one emit step per Emit element. Each step takes its particle system
 * by name from the bank given to the constructor, plus an emit count.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.Collections;
using System.Xml.Linq;

namespace TalneTix.GameFramework
{
    public class ParticleAction
    {
        public string Name;
        public List<ParticleActionStep> Steps;
        private ParticleBankComponent m_ParticleBank;

        public ParticleAction(ParticleBankComponent bank)
        {
            Name = "";
            Steps = new List<ParticleActionStep>();
            m_ParticleBank = bank;
        }
       
        
        public void Do(Vector3 position, Vector3 velocity)
        {
            for (int i=0; i < Steps.Count; i++)
            {
                Steps[i].DoStep(position, velocity);
            }
        }
        /// <summary>
        /// The shorter overloads pass zero for the omitted position and velocity.
        /// </summary>
        public void Do(Vector3 position)
        {
            Do(position, Vector3.Zero);
        }

        public void Do()
        {
            Do(Vector3.Zero, Vector3.Zero);
        }

        public void Initialize(XElement actionNode)
        {
            // Steps are cleared first, so a throw part way through leaves only the steps parsed
            // before it.
            this.Steps.Clear();

            IEnumerable<XElement> steps = actionNode.Elements("Emit");
            ParticleEmitStep step;
            string systemName;
            foreach (XElement xstep in steps)
            {
                step = new ParticleEmitStep();
                // An Emit element with no System child makes Element return null, and reading
                // Value then throws.
                systemName = xstep.Element("System").Value;
                step.ParticleSystem = this.m_ParticleBank.Systems[systemName];
                ParsingUtilities.GetXmlInt32Value(xstep, "Count", ref step.EmitCount);
                this.Steps.Add(step);
            }
        }

    }
}
