using System.Collections.Generic;
using System.Text;

namespace Dralavia.Xml
{
    /// <summary>
    /// A node of the tree: an element, a piece of text or a comment.
    /// </summary>
    public class XmlNode
    {
        private string m_Name;
        private XmlNodeType m_NodeType;
        private string m_Value;
        private XmlNode m_ParentNode;
        internal List<XmlNode> m_ChildNodes = new List<XmlNode>();

        internal XmlNode(string _Name, XmlNodeType _NodeType, string _Value)
        {
            m_Name = _Name;
            m_NodeType = _NodeType;
            m_Value = _Value;
        }

        /// <summary>
        /// The tag of an element; "#text" or "#comment" otherwise.
        /// </summary>
        public string Name
        {
            get { return m_Name; }
        }

        public XmlNodeType NodeType
        {
            get { return m_NodeType; }
        }

        public XmlNode ParentNode
        {
            get { return m_ParentNode; }
        }

        /// <summary>
        /// The children in document order. The list is a copy, so the tree may change while it is
        /// walked; its Sort writes the new order back into the tree.
        /// </summary>
        public XmlNodeList ChildNodes
        {
            get { return new XmlNodeList(m_ChildNodes); }
        }

        /// <summary>
        /// Get: the text of the node and all its descendants (comments excluded).
        /// Set: replaces all children with one text node.
        /// </summary>
        public string InnerText
        {
            get
            {
                if (m_NodeType != XmlNodeType.Element)
                    return m_Value;
                StringBuilder sb = new StringBuilder();
                AppendText(sb);
                return sb.ToString();
            }
            set
            {
                if (m_NodeType != XmlNodeType.Element)
                {
                    m_Value = value;
                    return;
                }
                foreach (XmlNode child in m_ChildNodes)
                    child.m_ParentNode = null;
                m_ChildNodes.Clear();
                if (!string.IsNullOrEmpty(value))
                    AppendChild(new XmlNode("#text", XmlNodeType.Text, value));
            }
        }

        /// <summary>
        /// Adds the node as last child, taking it out of its former parent first.
        /// </summary>
        public XmlNode AppendChild(XmlNode _NewChild)
        {
            if (_NewChild.m_ParentNode != null)
                _NewChild.m_ParentNode.m_ChildNodes.Remove(_NewChild);
            _NewChild.m_ParentNode = this;
            m_ChildNodes.Add(_NewChild);
            return _NewChild;
        }

        private void AppendText(StringBuilder _Sb)
        {
            foreach (XmlNode child in m_ChildNodes)
            {
                if (child.m_NodeType == XmlNodeType.Text)
                    _Sb.Append(child.m_Value);
                else if (child.m_NodeType == XmlNodeType.Element)
                    child.AppendText(_Sb);
            }
        }
    }
}
