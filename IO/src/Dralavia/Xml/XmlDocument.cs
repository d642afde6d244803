using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Dralavia.Xml
{
    /// <summary>
    /// An XML file as a tree of XmlNode. System.Xml reads and writes the text; whitespace between
    /// elements is not kept, and Save indents with tabs.
    /// </summary>
    public class XmlDocument
    {
        // Top-level nodes in order: comments and the document element.
        private List<XmlNode> m_TopNodes = new List<XmlNode>();
        private XmlElement m_DocumentElement;

        public XmlDocument()
        {
        }

        public XmlElement DocumentElement
        {
            get { return m_DocumentElement; }
        }

        /// <summary>
        /// Reads the file; throws when it is missing or not well-formed XML.
        /// </summary>
        public void Load(string _Filename)
        {
            using (FileStream stream = new FileStream(_Filename, FileMode.Open, FileAccess.Read))
            {
                Read(System.Xml.XmlReader.Create(stream, ReaderSettings()));
            }
        }

        /// <summary>
        /// Reads the document from XML text; throws when it is not well-formed.
        /// </summary>
        public void LoadXml(string _Xml)
        {
            Read(System.Xml.XmlReader.Create(new StringReader(_Xml), ReaderSettings()));
        }

        public void Save(string _Filename)
        {
            System.Xml.XmlWriterSettings settings = new System.Xml.XmlWriterSettings();
            settings.Indent = true;
            settings.IndentChars = "\t";
            settings.Encoding = new UTF8Encoding(false);
            using (System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(_Filename, settings))
            {
                writer.WriteStartDocument();
                foreach (XmlNode node in m_TopNodes)
                    Write(writer, node);
                writer.WriteEndDocument();
            }
        }

        /// <summary>
        /// A new element that belongs to no parent yet; AppendChild places it.
        /// </summary>
        public XmlElement CreateElement(string _Name)
        {
            return new XmlElement(_Name);
        }

        /// <summary>
        /// All elements with the tag, the document element included, in document order.
        /// </summary>
        public XmlNodeList GetElementsByTagName(string _Name)
        {
            List<XmlNode> found = new List<XmlNode>();
            if (m_DocumentElement != null)
            {
                if (m_DocumentElement.Name == _Name)
                    found.Add(m_DocumentElement);
                XmlElement.CollectElements(m_DocumentElement, _Name, found);
            }
            return new XmlNodeList(found);
        }

        private static System.Xml.XmlReaderSettings ReaderSettings()
        {
            System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings();
            settings.IgnoreWhitespace = true;
            settings.IgnoreProcessingInstructions = true;
            settings.DtdProcessing = System.Xml.DtdProcessing.Ignore;
            return settings;
        }

        private void Read(System.Xml.XmlReader _Reader)
        {
            List<XmlNode> topNodes = new List<XmlNode>();
            XmlElement documentElement = null;
            XmlNode current = null;
            using (_Reader)
            {
                while (_Reader.Read())
                {
                    XmlNode node = null;
                    switch (_Reader.NodeType)
                    {
                        case System.Xml.XmlNodeType.Element:
                            XmlElement element = new XmlElement(_Reader.Name);
                            bool isEmpty = _Reader.IsEmptyElement;
                            while (_Reader.MoveToNextAttribute())
                                element.m_Attributes.Add(new XmlAttribute(_Reader.Name, _Reader.Value));
                            Add(topNodes, current, element);
                            if (current == null && documentElement == null)
                                documentElement = element;
                            if (!isEmpty)
                                current = element;
                            break;
                        case System.Xml.XmlNodeType.EndElement:
                            current = current.ParentNode;
                            break;
                        case System.Xml.XmlNodeType.Text:
                        case System.Xml.XmlNodeType.CDATA:
                        case System.Xml.XmlNodeType.SignificantWhitespace:
                            node = new XmlNode("#text", XmlNodeType.Text, _Reader.Value);
                            break;
                        case System.Xml.XmlNodeType.Comment:
                            node = new XmlNode("#comment", XmlNodeType.Comment, _Reader.Value);
                            break;
                    }
                    if (node != null)
                        Add(topNodes, current, node);
                }
            }
            if (documentElement == null)
                throw new System.Xml.XmlException("The document has no root element.");
            m_TopNodes = topNodes;
            m_DocumentElement = documentElement;
        }

        private static void Add(List<XmlNode> _TopNodes, XmlNode _Parent, XmlNode _Node)
        {
            if (_Parent != null)
                _Parent.AppendChild(_Node);
            else
                _TopNodes.Add(_Node);
        }

        private static void Write(System.Xml.XmlWriter _Writer, XmlNode _Node)
        {
            switch (_Node.NodeType)
            {
                case XmlNodeType.Element:
                    _Writer.WriteStartElement(_Node.Name);
                    foreach (XmlAttribute attribute in ((XmlElement)_Node).Attributes)
                        _Writer.WriteAttributeString(attribute.Name, attribute.InnerText);
                    foreach (XmlNode child in _Node.m_ChildNodes)
                        Write(_Writer, child);
                    _Writer.WriteEndElement();
                    break;
                case XmlNodeType.Text:
                    _Writer.WriteString(_Node.InnerText);
                    break;
                case XmlNodeType.Comment:
                    _Writer.WriteComment(_Node.InnerText);
                    break;
            }
        }
    }
}
