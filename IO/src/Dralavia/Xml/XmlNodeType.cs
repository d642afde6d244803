namespace Dralavia.Xml
{
    public enum XmlNodeType
    {
        Element,
        Text,
        Comment
    }
}
