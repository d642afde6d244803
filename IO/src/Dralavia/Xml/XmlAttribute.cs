namespace Dralavia.Xml
{
    /// <summary>
    /// A name="value" pair of an element.
    /// </summary>
    public class XmlAttribute
    {
        private string m_Name;
        private string m_Value;

        internal XmlAttribute(string _Name, string _Value)
        {
            m_Name = _Name;
            m_Value = _Value;
        }

        public string Name
        {
            get { return m_Name; }
        }

        public string InnerText
        {
            get { return m_Value; }
        }
    }
}
