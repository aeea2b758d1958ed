using UnityEngine;

namespace Dralavia.Xml
{
    /// <summary>
    /// An XML file read into the framework's tree.
    /// </summary>
    public class XmlDocument
    {
        private XmlElement m_DocumentElement = null;

        public XmlElement DocumentElement
        {
            get { return m_DocumentElement; }
        }

        /// <summary>
        /// With _bFromResources (builds) the asset path is read as a Resources asset:
        /// "Assets/Data/Resources/Data/GameSettings.xml" is the TextAsset "Data/GameSettings".
        /// Otherwise (editor) the file is read from disk. The last flag is false at every caller and
        /// changes nothing here.
        /// </summary>
        public void Load(string _Path, bool _bFromResources, bool _bFlag)
        {
            if (!_bFromResources)
            {
                LoadXml(System.IO.File.ReadAllText(_Path));
                return;
            }

            TextAsset asset = Resources.Load(CDralaviaFileLoader.GetResourceName(_Path)) as TextAsset;
            if (asset == null)
            {
                throw new System.IO.FileNotFoundException("XML resource not found", _Path);
            }
            LoadXml(asset.text);
        }

        public void LoadXml(string _Xml)
        {
            System.Xml.XmlDocument document = new System.Xml.XmlDocument();
            document.LoadXml(_Xml);
            m_DocumentElement = new XmlElement(document.DocumentElement);
        }
    }
}
