/*
 * Stores single values in child elements of a "root" element in a small XML file; CreateXml must
 * run first, since every other method loads the file, and each write saves the whole document
 * back.
 */
using System.IO;
using System.Xml.Linq;

namespace Torvavan.Common
{
    /// <summary>
    /// 登录缓存等简单 Xml 文件：根节点下每个子节点存一个值
    /// </summary>
    public static class XmlHelper
    {
        /// <summary>
        /// 文件不存在时创建只有根节点的 Xml 文件
        /// </summary>
        public static void CreateXml(string file)
        {
            if (!File.Exists(file))
            {
                new XDocument(new XElement("root")).Save(file);
            }
        }

        /// <summary>
        /// 节点是否存在
        /// </summary>
        public static bool IsExitXmlNode(string file, string node)
        {
            // Element finds only the first child with this name.
            return XDocument.Load(file).Root.Element(node) != null;
        }

        /// <summary>
        /// 添加节点
        /// </summary>
        public static void AddXmlNode(string file, string node, string value)
        {
            var doc = XDocument.Load(file);
            // There is no duplicate check: adding the same name twice creates a second element,
            // and reads still return the first.
            doc.Root.Add(new XElement(node, value));
            doc.Save(file);
        }

        /// <summary>
        /// 读取节点的值，节点不存在时为空
        /// </summary>
        public static string ReadXmlNodeValue(string file, string node)
        {
            var element = XDocument.Load(file).Root.Element(node);
            return element == null ? string.Empty : element.Value;
        }

        /// <summary>
        /// 修改节点的值；clear 为 true 时存空值，节点保留
        /// </summary>
        public static void ChangedXml(string file, string node, string value, bool clear)
        {
            var doc = XDocument.Load(file);
            // The value is never null here, so SetElementValue creates the node if it is missing
            // or overwrites it, and never removes it.
            doc.Root.SetElementValue(node, clear ? string.Empty : value ?? string.Empty);
            doc.Save(file);
        }
    }
}
