/*
 * Describes one component read from or written to XML: its element name, the attributes on that
 * element, and its units. Each unit is a list of field sections. operateXML builds these objects
 * when reading and walks them when saving.
 */
using System.Collections.Generic;

namespace BaseModule
{
    /// <summary>
    /// InfoFileModule存放文件的model名称 、     model中的参数
    /// </summary>
    public class InfoFileModule
    {
        private string configName;
        private Dictionary<string, string> configAttribute;
        /// <summary>
        /// The outer list holds units, which are child elements of the component, and each inner
        /// list holds one unit's fields. The template readers GetListInfoFileModule and ReadXML2
        /// always put exactly one unit here.
        /// </summary>
        private List<List<ConfigSection>> moduleList;

        public string ConfigName
        {
            get { return configName; }
            set { configName = value; }
        }

        public Dictionary<string, string> ConfigAttribute
        {
            get { return configAttribute; }
            set { configAttribute = value; }
        }

        public List<List<ConfigSection>> ModuleList
        {
            get { return moduleList; }
            set { moduleList = value; }
        }
    }
}
