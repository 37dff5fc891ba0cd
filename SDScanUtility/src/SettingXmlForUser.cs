/*
 * Holds the user settings that XmlSerializer maps to the elements drive, popup and autoupdate.
 * Elements missing from the XML keep the constructor defaults: no drive, with popups and update
 * checks on.
 */
using System.Xml;

using System.Xml.Serialization;

namespace Sony.SDScanUtility
{
    public class SettingXmlForUser
    {
        public SettingXmlForUser()
        {
            Drive = string.Empty;
            Popup = true;
            AutoUpdateCheck = true;
        }

        [XmlElement("drive")]
        public string Drive { set; get; }

        [XmlElement("popup")]
        public bool Popup { set; get; }

        [XmlElement("autoupdate")]
        public bool AutoUpdateCheck { set; get; }
    }
}
