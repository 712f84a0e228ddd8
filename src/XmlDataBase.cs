using System.IO;
using System.Xml;

namespace GenericHid
{
    /// <summary>
    /// BootTriger.xml: the keyboard's IDs, the auto-check limits, the PCB level and the current mode.
    /// </summary>
    public class XmlDataBase
    {
        public string VID_XData;
        public string PID_XData;
        public string MI_XData;
        public string COL_XData;
        public string Curmindata;
        public string Curmaxdata;
        public string Curmydata;

        /// <summary>
        /// Writes the file only when it is missing.
        /// </summary>
        public void CreateDataBaseXML(string path, string mi, string col, string vid, string pid, string product)
        {
            if (File.Exists(path))
            {
                return;
            }
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("BootTriger");
            doc.AppendChild(root);
            string[,] items = { { "MI", mi }, { "COL", col }, { "VID", vid }, { "PID", pid }, { "Product", product },
                { "MinData", "20" }, { "MaxData", "230" }, { "MyData", "100" }, { "CurrentMode", "1" } };
            for (int i = 0; i < items.GetLength(0); i++)
            {
                root.AppendChild(doc.CreateElement(items[i, 0])).InnerText = items[i, 1];
            }
            doc.Save(path);
        }

        public string ReadDataBase(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XmlElement root = doc.DocumentElement;
            MI_XData = root["MI"].InnerText;
            COL_XData = root["COL"].InnerText;
            VID_XData = root["VID"].InnerText;
            PID_XData = root["PID"].InnerText;
            Curmindata = root["MinData"].InnerText;
            Curmaxdata = root["MaxData"].InnerText;
            Curmydata = root["MyData"].InnerText;
            return doc.OuterXml;
        }

        public void EditCurrentMode(string path, string mode)
        {
            EditData(path, "CurrentMode", mode);
        }

        public void EditData(string path, string name, string value)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            doc.DocumentElement[name].InnerText = value;
            doc.Save(path);
        }
    }
}
