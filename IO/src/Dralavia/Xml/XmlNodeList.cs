using System;
using System.Collections;
using System.Collections.Generic;

namespace Dralavia.Xml
{
    /// <summary>
    /// An ordered list of nodes from a document.
    /// </summary>
    public class XmlNodeList : IEnumerable<XmlNode>
    {
        private List<XmlNode> m_Nodes;

        internal XmlNodeList(List<XmlNode> _Nodes)
        {
            m_Nodes = new List<XmlNode>(_Nodes);
        }

        public int Count
        {
            get { return m_Nodes.Count; }
        }

        public XmlNode this[int _Index]
        {
            get { return m_Nodes[_Index]; }
        }

        /// <summary>
        /// Sorts the list (stable: equal nodes keep their order) and moves the nodes in the document
        /// too: under each parent, the places its listed children held are refilled in the sorted
        /// order, so a later Save writes the new order.
        /// </summary>
        public void Sort(Comparison<XmlNode> _Comparison)
        {
            List<KeyValuePair<int, XmlNode>> indexed = new List<KeyValuePair<int, XmlNode>>();
            for (int i = 0; i < m_Nodes.Count; ++i)
                indexed.Add(new KeyValuePair<int, XmlNode>(i, m_Nodes[i]));
            indexed.Sort(delegate(KeyValuePair<int, XmlNode> a, KeyValuePair<int, XmlNode> b)
            {
                int result = _Comparison(a.Value, b.Value);
                return result != 0 ? result : a.Key.CompareTo(b.Key);
            });
            for (int i = 0; i < indexed.Count; ++i)
                m_Nodes[i] = indexed[i].Value;

            List<XmlNode> parentsDone = new List<XmlNode>();
            foreach (XmlNode node in m_Nodes)
            {
                XmlNode parent = node.ParentNode;
                if (parent == null || parentsDone.Contains(parent))
                    continue;
                parentsDone.Add(parent);

                List<int> places = new List<int>();
                for (int i = 0; i < parent.m_ChildNodes.Count; ++i)
                {
                    if (m_Nodes.Contains(parent.m_ChildNodes[i]))
                        places.Add(i);
                }
                int next = 0;
                foreach (XmlNode sorted in m_Nodes)
                {
                    if (sorted.ParentNode == parent)
                        parent.m_ChildNodes[places[next++]] = sorted;
                }
            }
        }

        public IEnumerator<XmlNode> GetEnumerator()
        {
            return m_Nodes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
