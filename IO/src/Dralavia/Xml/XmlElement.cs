using System.Collections.Generic;

namespace Dralavia.Xml
{
    public class XmlElement : XmlNode
    {
        internal List<XmlAttribute> m_Attributes = new List<XmlAttribute>();

        internal XmlElement(string _Name)
            : base(_Name, XmlNodeType.Element, null)
        {
        }

        public IEnumerable<XmlAttribute> Attributes
        {
            get { return m_Attributes.AsReadOnly(); }
        }

        /// <summary>
        /// The attribute's value, or "" when the element has no such attribute.
        /// </summary>
        public string GetAttribute(string _Name)
        {
            foreach (XmlAttribute attribute in m_Attributes)
            {
                if (attribute.Name == _Name)
                    return attribute.InnerText;
            }
            return "";
        }

        /// <summary>
        /// All descendant elements with the tag, in document order.
        /// </summary>
        public XmlNodeList GetElementsByTagName(string _Name)
        {
            List<XmlNode> found = new List<XmlNode>();
            CollectElements(this, _Name, found);
            return new XmlNodeList(found);
        }

        /// <summary>
        /// Only the direct child elements with the tag, in document order.
        /// </summary>
        public XmlNodeList GetChildElements(string _Name)
        {
            List<XmlNode> found = new List<XmlNode>();
            foreach (XmlNode child in m_ChildNodes)
            {
                if (child.NodeType == XmlNodeType.Element && child.Name == _Name)
                    found.Add(child);
            }
            return new XmlNodeList(found);
        }

        internal static void CollectElements(XmlNode _Parent, string _Name, List<XmlNode> _Found)
        {
            foreach (XmlNode child in _Parent.m_ChildNodes)
            {
                if (child.NodeType != XmlNodeType.Element)
                    continue;
                if (child.Name == _Name)
                    _Found.Add(child);
                CollectElements(child, _Name, _Found);
            }
        }

        /// <summary>
        /// Orders nodes by the inner text of their first child: numerically when both texts are
        /// integers (so id 9 comes before id 10), else ordinally. A node without children counts as "".
        /// </summary>
        public static int SortByFirstChildInnerText(XmlNode _A, XmlNode _B)
        {
            string a = FirstChildText(_A);
            string b = FirstChildText(_B);
            long na, nb;
            if (long.TryParse(a, out na) && long.TryParse(b, out nb))
                return na.CompareTo(nb);
            return string.CompareOrdinal(a, b);
        }

        private static string FirstChildText(XmlNode _Node)
        {
            if (_Node.m_ChildNodes.Count == 0)
                return "";
            return _Node.m_ChildNodes[0].InnerText.Trim();
        }
    }
}
