/*
 * Holds one field of a component: the attribute name it has in an XML data file, a PDM name, a CAD
 * name and the field's value. operateXML fills these from template and data files and writes each
 * xmlName and ConfigValue pair back as an XML attribute.
 */
namespace BaseModule
{
    public class ConfigSection
    {
        private string xmlname;
        private string pdmname;
        private string cadname;
        /// <summary>
        /// Starts as an empty string, so a section built with the default constructor has a
        /// non-null value, and CreateXML writes it as an empty attribute.
        /// </summary>
        private string configvalue="";

        public string xmlName
        {
            get { return xmlname; }
            set { xmlname = value; }
        }

        public string PDMName
        {
            get { return pdmname; }
            set { pdmname = value; }
        }

        public string CADName
        {
            get { return cadname; }
            set { cadname = value; }
        }
        public string ConfigValue
        {
            get
            {
                return configvalue;
            }
            set
            {
                configvalue = value;
            }
        }

        public ConfigSection()
        { }
        public ConfigSection(string xmlname, string pdmname, string cadname,string configvalue)
        {
            this.xmlName = xmlname;
            this.PDMName = pdmname;
            this.CADName = cadname;
            this.ConfigValue = configvalue;
        }
    }
}
