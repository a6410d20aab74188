/*
 * Keeps a named set of materials read from an XML file. Each Material element names a material and
 * may give a Shader element naming its class; the class is then built by reflection. The material
 * reads its own settings from that element. Reload reads the file again and applies settings onto
 * the materials that already exist, so references handed out through the indexer stay valid.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace TalneTix.GameFramework
{
    public class MaterialSetComponent : FrameworkComponent
    {
        private Dictionary<string, Material> m_Materials;
        private string m_MaterialsPath;
        
        public Material this[string name]
        {
            get
            {
                // An unknown name throws KeyNotFoundException from the dictionary.
                return m_Materials[name];
            }
        }

        public MaterialSetComponent( GameObject owner, string materialsPath )
        {
            // The component registers with its owner before loading, so a file error throws from
            // this constructor after registration.
            owner.AddComponent(this);
            m_MaterialsPath = materialsPath;
            m_Materials = new Dictionary<string, Material>();
            LoadMaterialSet(materialsPath);
        }

        public void Reload()
        {
            LoadMaterialSet(m_MaterialsPath);
        }

        private void LoadMaterialSet( string materialsPath )
        {
            using StreamReader fileReader = File.OpenText(materialsPath);
            XmlReaderSettings readerSettings = new XmlReaderSettings();
            readerSettings.DtdProcessing = DtdProcessing.Ignore;
            readerSettings.XmlResolver = null;
            XDocument doc = XDocument.Load(XmlReader.Create(fileReader, readerSettings));

            IEnumerable<XElement> materialNodes = doc.Descendants("Material");

            foreach( XElement materialNode in materialNodes )
            {
                string materialName = materialNode.Element("Name").Value;
                Material curMaterial = null;

                // A name that already exists is reused, so Reload updates it in place. Entries no
                // longer in the file stay in the dictionary.
                if( m_Materials.ContainsKey(materialName) )
                {
                    curMaterial = m_Materials[materialName];
                }

                if( curMaterial == null )
                {
                    string typeName = "Material";

                    XElement shaderNode = materialNode.Element("Shader");
                    if( shaderNode != null )
                    {
                        typeName = shaderNode.Value;
                    }

                    // The name is resolved inside this namespace, with "Material" as the default.
                    // An unknown name makes Type.GetType return null, so the next line throws.
                    Type curType = Type.GetType("TalneTix.GameFramework." + typeName);
                    // The material class must have a public constructor that takes exactly one
                    // MaterialSetComponent.
                    System.Reflection.ConstructorInfo curConstructor = (curType.GetConstructor( new Type[] { typeof(MaterialSetComponent) } ));
                    curMaterial = (Material)(curConstructor.Invoke(new object[] { this }));
                    m_Materials.Add(materialName, curMaterial);
                }

                // If a name appears twice in the file, both elements apply their settings to the
                // same object in document order.
                curMaterial.LoadSettings(materialNode);
            }

            fileReader.Close();
        }
    }
}
