/*
 * Exports the attributes of one element. It first looks up the element's floor in
 * ElementToFloorMap and returns false if the element has none. It then walks a copy of the Revit
 * parameter map. Four known keys become standard attributes, and three others compete by priority
 * for one system-type value. A fixed "Type" attribute is added last, and the list in
 * m_listTypeProp goes to CALMELIOWriter under EdoId.
 */
using Autodesk.Revit.DB;
using GeoPool;
using CALMELIOExporterUtil.Properties;
using Microsoft.VisualC.StlClr;
using cliext;
using cliext.impl;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CALMELIOExporterForRevit
{
    public class UnKnowElementTypeHandler : ElementHandler
    {
        protected override bool HandleProperty(ElementData eData)
        {
            // The list is a field reused across calls, so it is emptied first; otherwise
            // attributes of the previous element would be sent again with this one.
            if (m_listTypeProp == null)
            {
                m_listTypeProp = new List<stElementTypeProp>();
            }
            else
            {
                m_listTypeProp.Clear();
            }

            // find yields an iterator on the head sentinel when the element has no entry, so an
            // end iterator built on _Myhead is needed to compare against.
            ElementMapIterator map = App.Rules.ElementsMatching.ElementToFloorMap.find(eData.Element_D);
            ElementMapIterator mapEnd = new ElementMapIterator();
            mapEnd._Mynode = App.Rules.ElementsMatching.ElementToFloorMap._Myhead;
            // Elements without a floor get no attributes and report false.
            if (map.equal_to(ref mapEnd))
            {
                return false;
            }

            this.m_hFloor = map._Mynode._Value.second;
            CollectionEdoMetadata(eData);

            using (cliext.PropertyMap attrMap = new cliext.PropertyMap(RevitPropertySet.Instance.parameterMap))
            {
                string strSystemType = null;
                string strClassification = null;
                string strComment = null;
                TreeNode2 head = attrMap._Myhead;
                TreeIterator2 attrEnd = new TreeIterator2();
                attrEnd._Mynode = head;
                TreeIterator2 it = new TreeIterator2();
                // The walk starts at the node linked from head._Left and advances with next_node
                // until it reaches the head sentinel again.
                it._Mynode = head._Left;
                while (!it.equal_to(ref attrEnd))
                {
                    TreeNode2 node = it._Mynode;
                    GenericPair<string, stProperty> kv = node._Value;
                    string keyName = kv.first;
                    stProperty data = kv.second;

                    // An empty "系统类型" is skipped so strSystemType stays null and the "系统分类" or
                    // "注释" fallbacks below can still supply the system type.
                    bool skip = keyName == "系统类型" && (data.data == null || data.data.ToString() == "");
                    if (!skip && data.data != null)
                    {
                        string strval = data.data.ToString();
                        // Values are capped below 255 characters, so a 300-character value keeps
                        // only its first 254.
                        if (strval.Length >= 255)
                        {
                            strval = strval.Substring(0, 254);
                        }
                        string systemStandardName = null;
                        int systemtype = 0;
                        // Only these four keys are emitted directly, with codes 1, 2, 4 and 6; any
                        // other key matters only if it is one of the three that feed the
                        // system-type choice below.
                        if (keyName == "族名称")
                        {
                            systemStandardName = "Description";
                            systemtype = 1;
                        }
                        else if (keyName == "类型名称")
                        {
                            systemStandardName = "Class";
                            systemtype = 2;
                        }
                        else if (keyName == "材质和装饰")
                        {
                            systemStandardName = "Material";
                            systemtype = 4;
                        }
                        else if (keyName == "规则型号")
                        {
                            systemStandardName = "Stander";
                            systemtype = 6;
                        }
                        if (systemStandardName != null)
                        {
                            CreateAttribute(systemStandardName, keyName, (uint)data.dataType, systemtype, strval);
                        }

                        if (keyName == "系统类型")
                        {
                            strSystemType = strval;
                        }
                        else if (keyName == "系统分类")
                        {
                            strClassification = strval;
                        }
                        else if (keyName == "注释")
                        {
                            strComment = strval;
                        }
                    }

                    it._Mynode = node.next_node();
                }

                // The first non-null value wins, in the order "系统类型", "系统分类", "注释"; with only "注释"
                // = "x" present, SystemType becomes "x".
                string SystemType = null;
                if (strSystemType != null)
                {
                    SystemType = strSystemType;
                }
                else if (strClassification != null)
                {
                    SystemType = strClassification;
                }
                else if (strComment != null)
                {
                    SystemType = strComment;
                }
                if (App.Manager.IsMep)
                {
                    // The chosen system type is written here; empty fallbacks are not written.
                    if (SystemType != null && !SystemType.Equals(""))
                    {
                        CreateAttribute("SystemType", "系统类型", 0, 5, SystemType);
                    }
                }
                // Added for every element that gets this far, with code 3 and the resource text as
                // its value.
                CreateAttribute("Type", "类别", 0, 3, Resources.mainForm_unknow);

                CALMELIOWriter.Instance.SetEdoAttribute(EdoId, m_listTypeProp);
            }

            return true;
        }
    }
}
