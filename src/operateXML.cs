/*
 * Converts between XML component files and lists of InfoFileModule objects, and reads a table that
 * maps names to values from a block template file. A data file holds a BaseInfo element that names
 * its template, alongside component elements whose child elements are units with one attribute per
 * field. ReadXML finds the template through GetModleFileName and uses it to attach PDM and CAD
 * names to each field. GetListInfoFileModule and ReadXML2 read a template on its own and produce
 * one unit of empty-valued fields per component, and CreateXML writes such lists back out. Every
 * public method catches its own exceptions, shows a message box and returns false, an empty string
 * or an empty collection instead of throwing.
 */
using System;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

namespace BaseModule
{
    /// <summary>
    /// 实现对OPFile的XML的操作方法
    /// </summary>
    public class operateXML
    {
        /// <summary>
        /// OP文件的保存
        /// </summary>
        /// <param name="listFileInfo">存储OP中特征类对象列表</param>
        /// <param name="strSaveXMLFilePath"></param>
        /// <returns></returns>
        public bool CreateXML(List<InfoFileModule> listFileInfo, string strSaveXMLFilePath)
        {
            // Any exception is caught below, for example a null ModuleList or a ConfigName shorter
            // than four characters. Save runs only after the whole tree is built, so such a
            // failure writes no file and the method returns false.
            try
            {
                XmlDocument doc = new XmlDocument();
                //1 创建XmlDeclaration
                XmlDeclaration xmlDeclaration = doc.CreateXmlDeclaration("1.0", Encoding.UTF8.BodyName, "yes");
                //添加上面创建的语句
                doc.AppendChild(xmlDeclaration);
                //2 创建根节点
                XmlElement root = doc.CreateElement("root");
                //添加到XmlDocument中
                doc.AppendChild(root);
                // Each InfoFileModule becomes one child of root named by its ConfigName, so
                // ConfigName must be a valid XML element name.
                for (int i = 0; i < listFileInfo.Count; i++)
                {
                    InfoFileModule info = listFileInfo[i];
                    string model = info.ConfigName;
                    //3 创建model节点CreateElement()
                    XmlElement node = doc.CreateElement(model);
                    //添加到root中
                    root.AppendChild(node);
                    Dictionary<string, string> UnitAttribute = info.ConfigAttribute;
                    //为model节点添加属性
                    if (info.ConfigAttribute != null)
                    {
                        // A null attribute dictionary is allowed and leaves the component element
                        // without attributes.
                        Dictionary<string, string>.KeyCollection keyCol = info.ConfigAttribute.Keys;
                        string strKey = "";
                        string strValue = "";
                        foreach (string item in keyCol)
                        {
                            strKey = item;
                            UnitAttribute.TryGetValue(strKey, out strValue);
                            //将属性的名称和属性添加到model节点中
                            node.SetAttribute(strKey, strValue);
                            // The node is already the last child of root, so appending it again
                            // moves it to the position it already holds and the element order
                            // stays the same.
                            root.AppendChild(node);
                        }
                    }
                    //为每个Unit创建节点
                    for (int j = 0; j < info.ModuleList.Count; j++)
                    {
                        // Unit elements take the component name without its last four characters.
                        // For example, a component named PumpList gives units named Pump. ReadXML
                        // reads units by position and never checks their names.
                        XmlElement UnitElement = doc.CreateElement(model.Substring(0, model.Length - 4));
                        List<ConfigSection> UnitSectionList = info.ModuleList[j];
                        //为Unit中的子元素添加属性
                        for (int iUnit = 0; iUnit < UnitSectionList.Count; iUnit++)
                        {
                            ConfigSection ConfigUnit = UnitSectionList[iUnit];
                            // Sections with a null value are skipped, but an empty string still
                            // writes an empty attribute. A repeated xmlName within one unit
                            // overwrites the value set earlier.
                            if (ConfigUnit.ConfigValue != null)
                            {
                                UnitElement.SetAttribute(ConfigUnit.xmlName, ConfigUnit.ConfigValue);
                            }
                        }
                        node.AppendChild(UnitElement);
                    }
                }
                //Save方法保存到文件
                doc.Save(strSaveXMLFilePath);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// OP文件的查询
        /// </summary>
        /// <param name="strXMLFilePath"></param>
        /// <returns></returns>
        public List<InfoFileModule> ReadXML(string strXMLFilePath)
        {
            try
            {
                // 取得临时文件模板
                string strModuleFilePath = GetModleFileName(strXMLFilePath);
                // GetModleFileName returns an empty string both when the data file is missing and
                // when it names no template, so both cases end here with an empty list. After a
                // read error, GetModleFileName has already shown its own message before this one
                // appears.
                if (strModuleFilePath == "")
                {
                    System.Windows.Forms.MessageBox.Show("模板文件不存在.", "提示");
                    return new List<InfoFileModule>();
                }
                var doc = new XmlDocument();
                var doc1 = new XmlDocument();
                // Setting XmlResolver to null stops Load from fetching external DTDs or entities
                // referenced by either file.
                doc.XmlResolver = null;
                doc1.XmlResolver = null;
                // doc is the template and doc1 is the data file. The template path is used exactly
                // as it is written in the data file.
                doc.Load(strModuleFilePath);
                doc1.Load(strXMLFilePath);
                var root = doc.DocumentElement;
                var root1 = doc1.DocumentElement;
                // model holds the template's components and components holds the data file's. Only
                // the data file decides which components and units come out.
                var model = root.ChildNodes;
                var components = root1.ChildNodes;
                List<InfoFileModule> listIFM = new List<InfoFileModule>();
                // Every root child of the data file becomes an InfoFileModule, including the
                // BaseInfo element that holds the template path, so callers receive BaseInfo as a
                // component too.
                for (int i = 0; i < components.Count; i++)
                {
                    var component = components.Item(i);
                    InfoFileModule ifm = new InfoFileModule();
                    ifm.ConfigAttribute = new Dictionary<string, string>();
                    ifm.ModuleList = new List<List<ConfigSection>>();  // UnitList           
                    var modelName = component.Name;
                    ifm.ConfigName = modelName;
                    var attrs = component.Attributes;
                    for (int j = 0; j < attrs.Count; j++)
                    {
                        var attr = attrs[j];
                        // Attribute names on one element are unique, so Add never meets a key that
                        // is already present here.
                        ifm.ConfigAttribute.Add(attr.Name, attr.Value);
                    }
                    // Each child node of a component is one unit, and its attributes become that
                    // unit's fields in document order.
                    var unit = component.FirstChild;
                    while (unit != null) 
                    {
                        List<ConfigSection> listConfig = new List<ConfigSection>();
                        var unitAttrs = unit.Attributes;
                        var name = "";
                        var value = "";
                        // 将属性的子属性getATTRIBUTE存放到listConfig中
                        for (int j = 0; j < unitAttrs.Count; j++)
                        {
                            var unitAttr = unitAttrs[j];
                            name = unitAttr.Name;
                            value = unitAttr.Value;
                            ConfigSection unitConfig = new ConfigSection();
                            unitConfig.xmlName = name;
                            unitConfig.ConfigValue = value;
                            // judge records whether any template field matched this attribute
                            // name. A value of 0 means none did.
                            int judge = 0;
                            // Every template component is checked for one of the same name.
                            for (int n = 0; n < model.Count; n++)
                            {
                                var templateComponent = model.Item(n);
                                // CompareTo is a culture-sensitive comparison, and a result of 0
                                // means the two element names are treated as equal.
                                if (templateComponent.Name.CompareTo(modelName) == 0)
                                {
                                    var child = templateComponent.FirstChild;
                                    while (child != null)
                                    {
                                        var childAttrs = child.Attributes;
                                        // Template fields are read by attribute position, not by
                                        // name. The first attribute must hold the field name, the
                                        // second the PDM name and the third the CAD name. For
                                        // example, Name="len" PDMName="Length" CADName="L" gives a
                                        // unit attribute len the names Length and L. A template
                                        // field with fewer attributes makes the indexer throw,
                                        // which the catch below turns into an empty result.
                                        if (childAttrs[0].Value.CompareTo(name) == 0)
                                        {
                                            // No break follows a match, so when several template
                                            // fields or components share the name, the last match
                                            // wins.
                                            judge = 1;
                                            unitConfig.PDMName = childAttrs[1].Value;
                                            unitConfig.CADName = childAttrs[2].Value;
                                        }
                                        child = child.NextSibling;
                                    }
                                }
                            }
                            // Without a match, the attribute name itself is used as both the PDM
                            // name and the CAD name.
                            if (judge == 0)
                            {
                                unitConfig.PDMName = name;
                                unitConfig.CADName = name;
                            }
                            listConfig.Add(unitConfig);
                        }
                        unit = unit.NextSibling;
                        // A unit without attributes still adds an empty list, so ModuleList gets
                        // one entry per child node of the component.
                        ifm.ModuleList.Add(listConfig); // 把值添加到infofilemodel的丢一个列表中
                    }
                    listIFM.Add(ifm);  //多个infofilemodel组成一个列表
                }
                return listIFM;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return new List<InfoFileModule>();
            }
        }
        /// <summary>
        /// 返回根据文件生成的信息列表
        /// </summary>
        /// <param name="strModuleFilePath"></param>
        /// <returns></returns>
        public List<InfoFileModule> GetListInfoFileModule(string strModuleFilePath)
        {
            try
            {
                // Unlike ReadXML, this loads the template directly and needs no data file, so
                // every ConfigValue stays at its empty default.
                var listIFM = new List<InfoFileModule>();
                var doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(strModuleFilePath);
                var root = doc.DocumentElement;
                var components = root.ChildNodes;
                // Every child of the root is a component.
                for (int i = 0; i < components.Count; i++)
                {
                    InfoFileModule info = new InfoFileModule();
                    info.ModuleList = new List<List<ConfigSection>>();
                    info.ConfigAttribute = new Dictionary<string, string>();
                    var component = components.Item(i);
                    var name = component.Name;
                    info.ConfigName = name;
                    var attrs = component.Attributes;
                    for (int j = 0; j < attrs.Count; j++)
                    {
                        var attr = attrs[j];
                        info.ConfigAttribute.Add(attr.Name, attr.Value);//添加读取到的节点的属性
                    }
                    // All of a component's children go into this one list, so ModuleList always
                    // gets exactly one unit, even an empty one when the component has no children.
                    List<ConfigSection> list = new List<ConfigSection>();
                    var child = component.FirstChild;
                    while (child != null)
                    {
                        ConfigSection configSection = new ConfigSection();
                        var attrs1 = child.Attributes;
                        // Only the Name, PDMName and CADName attributes are read, in any order.
                        // Other attributes are ignored, and a missing one leaves its property
                        // null.
                        for (int j = 0; j < attrs1.Count; j++)
                        {
                            var attr = attrs1[j];
                            string attrName = attr.Name;
                            if (attrName.CompareTo("Name") == 0)
                            {
                                configSection.xmlName = attr.Value;
                            }
                            if (attrName.CompareTo("PDMName") == 0)
                            {
                                configSection.PDMName = attr.Value;
                            }
                            if (attrName.CompareTo("CADName") == 0)
                            {
                                configSection.CADName = attr.Value;
                            }
                        }
                        list.Add(configSection);
                        child = child.NextSibling;
                    }
                    info.ModuleList.Add(list);
                    listIFM.Add(info);
                }
                return listIFM;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return new List<InfoFileModule>();
            }
        }
        /// <summary>
        /// 根据读取的文件得到文件模型的路径
        /// </summary>
        /// <param name="strXMLFileName"></param>
        /// <returns></returns>
        public string GetModleFileName(string strXMLFileName)
        {
            try
            {
                // Stays empty unless an attribute named ModelFilePath is found, so a missing file
                // and a missing attribute both return an empty string.
                var filePath = "";
                // 模板文件路径
                
                if (System.IO.File.Exists(strXMLFileName))
                {
                    var document = System.Xml.Linq.XDocument.Load(strXMLFileName);
                    var root = document.Root;
                    // BaseInfo must be a direct child of the root. If it is absent, Element
                    // returns null and the loop throws, which the catch turns into a message and
                    // an empty string.
                    var baseNode = root.Element("BaseInfo");
                    foreach (var item in baseNode.Elements())
                    {
                        foreach (var attritem in item.Attributes())
                        {
                            if (attritem.Name.ToString().CompareTo("ModelFilePath") == 0)
                            {
                                filePath = attritem.Value;
                                // The break leaves only the attribute loop. The outer loop goes
                                // on, so a later child of BaseInfo that has ModelFilePath
                                // overrides an earlier one.
                                break;
                            }
                        }
                    }
                }
                return filePath;
            }
            catch (Exception ex)
            {
                // Shows the full exception text, where the other methods show only the message.
                MessageBox.Show(ex.ToString());
                return "";
            }
        }
        /// <summary>
        /// 获取ACD整合CAD组装模板的块信息
        /// </summary>
        /// <param name="strXmlFileName"></param>
        /// <returns></returns>
        public Hashtable ReadAcdIntegrateVerInfo(string strXmlFileName)
        {
            try
            {
                // Only an empty string is rejected here. A path to a missing file reaches Load,
                // which throws, and the catch reports the error.
                if (strXmlFileName == "")
                {
                    System.Windows.Forms.MessageBox.Show("PVCAD块模板文件不存在.", "提示");
                    return new Hashtable();
                }
                // Maps each field's name attribute to its value attribute, flattened across all
                // components of the file into one table.
                Hashtable ht = new Hashtable();
                var doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(strXmlFileName);
                var root = doc.DocumentElement;
                var components = root.ChildNodes;
                for (int i = 0; i < components.Count; i++)
                {
                    var component = components.Item(i);
                    var child = component.FirstChild;
                    while (child != null)
                    {
                        var attrs = child.Attributes;
                        // A field that lacks either attribute keeps an empty string for it. For
                        // example, a field with only name="A" gives the entry A mapped to an empty
                        // string.
                        var pdmName = "";
                        var cadName = "";
                        for (int j = 0; j < attrs.Count; j++)
                        {
                            var attr = attrs[j];
                            if (attr.Name.CompareTo("name") == 0)
                            {
                                pdmName = attr.Value;
                            }
                            if (attr.Name.CompareTo("value") == 0)
                            {
                                cadName = attr.Value;
                            }
                        }
                        // Add throws on a key that is already present, so two fields with the same
                        // name, or two fields with no name, anywhere in the file end the read with
                        // a message and an empty table.
                        ht.Add(pdmName, cadName);
                        child = child.NextSibling;
                    }
                }
                return ht;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return new Hashtable();
            }
        }

        /// <summary>
        /// Reads a template file directly, giving each component one unit of fields
        /// with names taken from its Name, PDMName and CADName attributes and no values.
        /// </summary>
        public List<InfoFileModule> ReadXML2(string strXMLFilePath)
        {
            try
            {
                // 取得临时文件模板
                string strModuleFilePath = strXMLFilePath;
                // The given path is itself the template, so the empty-string check is the only
                // guard. A missing file fails in Load and is caught below.
                if (strModuleFilePath == "")
                {
                    System.Windows.Forms.MessageBox.Show("模板文件不存在.", "提示");
                    return new List<InfoFileModule>();
                }
                var doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(strModuleFilePath);
                var root = doc.DocumentElement;
                var model = root.ChildNodes;
                List<InfoFileModule> listIFM = new List<InfoFileModule>();
                // Every child of the root is a component, as in GetListInfoFileModule.
                for (int i = 0; i < model.Count; i++)
                {
                    var component = model.Item(i);
                    InfoFileModule ifm = new InfoFileModule();
                    ifm.ConfigAttribute = new Dictionary<string, string>();
                    ifm.ModuleList = new List<List<ConfigSection>>();  // UnitList           
                    var modelName = component.Name;
                    ifm.ConfigName = modelName;
                    var attrs = component.Attributes;
                    for (int j = 0; j < attrs.Count; j++)
                    {
                        var attr = attrs[j];
                        ifm.ConfigAttribute.Add(attr.Name, attr.Value);
                    }
                    // One list per component collects every field, giving the same single-unit
                    // shape as GetListInfoFileModule.
                    List<ConfigSection> listConfig = new List<ConfigSection>();
                    var field = component.FirstChild;
                    var name = "";
                    var value = "";
                    while (field != null)
                    {
                        var fieldAttrs = field.Attributes;
                        // 将属性的子属性getATTRIBUTE存放到listConfig中
                        name = "";
                        value = "";
                        ConfigSection unitConfig = new ConfigSection();
                        for (int j = 0; j < fieldAttrs.Count; j++)
                        {
                            var attr = fieldAttrs[j];
                            name = attr.Name;
                            value = attr.Value;
                            if (name.CompareTo("Name") == 0)
                            {
                                unitConfig.xmlName = value;
                            }
                            if (name.CompareTo("PDMName") == 0)
                            {
                                unitConfig.PDMName = value;
                            }
                            if (name.CompareTo("CADName") == 0)
                            {
                                unitConfig.CADName = value;
                            }
                                
                        }
                        // Only Name, PDMName and CADName set properties; other attributes are read
                        // into name and value but otherwise ignored.
                        listConfig.Add(unitConfig);
                        field = field.NextSibling;
                        
                    }

                    ifm.ModuleList.Add(listConfig); // 把值添加到infofilemodel的丢一个列表中
                    listIFM.Add(ifm);  //多个infofilemodel组成一个列表
                }
                return listIFM;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return new List<InfoFileModule>();
            }
        }
    }
}
