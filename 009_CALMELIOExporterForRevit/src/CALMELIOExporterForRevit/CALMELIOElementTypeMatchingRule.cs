/*
 * Holds one element-matching rule built around a condition string, which is tested against an
 * element either through an expression evaluator or, when the condition starts with "layer",
 * through the layers of the element's type. IsMatch and IsMatchEx both lower-case the stored
 * condition and then take one of two paths. One path hands off to DoLayerBasedMatch. The other
 * passes the family and type names as the variables "family" and "type" to
 * CALMELIOExporterUtil.ElementCalculator, and only the text "True" counts as a match.
 * DoLayerBasedMatch records the matched layer indices per element, which GetLayersToSplit reads
 * back and Clear or Dispose empties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GeoPool;
using Autodesk.Revit.DB;
using System.Text.RegularExpressions;
using cliext;
using Microsoft.VisualC.StlClr;

namespace CALMELIOExporterForRevit
{
    public class CALMELIOElementTypeMatchingRule : IDisposable
    {
        public string m_family;
        public string m_specName;
        public string m_ElementName;
        public bool m_isBlur;
        public bool m_isMep;
        public int m_edoType;
        private string m_condition=string.Empty;
        /// <summary>
        /// Words of the condition, lower-cased; rebuilt on every layer-based match, so it reflects
        /// only the last call.
        /// </summary>
        private readonly List<string> m_Filter = new List<string>();
        /// <summary>
        /// Layer indices chosen for each element by DoLayerBasedMatch, kept until Clear or Dispose.
        /// </summary>
        private readonly Dictionary<Element, LayerList> m_layersToSplit = new Dictionary<Element, LayerList>();
        ElementTypeEnum m_ElementType = ElementTypeEnum.ELE_UNKNOWN;
        private readonly List<stElementTypeProp> m_elementTypeProps = new List<stElementTypeProp>();//all properties
        ElementHandler m_elementHandler;

        public bool DoLayerBasedMatch(Element element)
        {
            m_Filter.Clear();
            // Each word run becomes one filter entry, e.g. "layer under structure" gives ["layer",
            // "under", "structure"].
            string Pattern = "\\b(\\w+)\\b";
            Regex rRun = new Regex(Pattern);
            Match mResult = Regex.Match(m_condition, Pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled);
            if (mResult.Success)
            {
                do
                {
                    if (mResult.Value.Length > 0)
                        m_Filter.Add(mResult.Value.ToLower()); //Add substring to filter
                    mResult = mResult.NextMatch();
                }
                while (mResult.Success);
            }

            ElementType elementType = (ElementType)element.Document.GetElement(element.GetTypeId());
            if (elementType != null && elementType.IsValidObject)
            {
                HostObjAttributes hostObjAttributes = elementType as HostObjAttributes;
                bool bMatch = false;
                GenericPair<IntTreeIterator, bool> insertResult = default(GenericPair<IntTreeIterator, bool>);
                LayerList layers;
                // The list is created before any test, so an element that matches nothing still
                // gets an empty entry, and repeated calls for the same element add to the same
                // list.
                if (m_layersToSplit.TryGetValue(element, out layers) == false)
                {
                    layers = new LayerList();
                    m_layersToSplit[element] = layers;
                }
                // Without a compound structure, the words "0", "1" and "2" select those fixed
                // indices; e.g. "layer 0 2" inserts 0 and 2.
                if (hostObjAttributes == null || hostObjAttributes.GetCompoundStructure() == null)
                {
                    if (m_Filter.Contains("0"))
                    {
                        bMatch = true;
                        layers.insert(ref insertResult, 0);
                    }

                    if (m_Filter.Contains("1"))
                    {
                        bMatch = true;
                        layers.insert(ref insertResult, 1);
                    }

                    if (m_Filter.Contains("2"))
                    {
                        bMatch = true;
                        layers.insert(ref insertResult, 2);
                    }
                }
                else
                {
                    CompoundStructure compoundStructure = hostObjAttributes.GetCompoundStructure();

                    // The second word chooses the mode, so this branch expects the condition to
                    // have at least two words.
                    if (m_Filter[1] == "under")
                    {
                        // Keeps the last layer whose function appears in the filter and selects
                        // every layer after it; with five layers matching at 1 and 3, only index 4
                        // is inserted.
                        int iNeedSplitIndex = -1;
                        int i;
                        for (i = 0; i < compoundStructure.LayerCount; i++)
                        {
                            // The layer function enum name is lower-cased so it can be compared
                            // with the lower-cased filter words.
                            string sLayerfunction = compoundStructure.GetLayerFunction(i).ToString().ToLower();

                            sLayerfunction = sLayerfunction.ToLower();
                            if (m_Filter.Contains(sLayerfunction))
                                iNeedSplitIndex = i;
                        }

                        if (iNeedSplitIndex != -1)
                        {
                            i = iNeedSplitIndex + 1;

                            for (; i < compoundStructure.LayerCount; i++)
                            {
                                bMatch = true;
                                layers.insert(ref insertResult, i);
                            }
                        }

                        // Returns here, so the shared bMatch check at the end is only reached from
                        // the plain-list branch.
                        return bMatch;
                    }
                    else if (m_Filter[1] == "above")
                    {
                        // Stops at the first layer whose function matches and selects every layer
                        // before it; a first match at index 2 inserts 0 and 1.
                        int j = 0;
                        for (; j < compoundStructure.LayerCount; j++)
                        {
                            string sLayerfunction = compoundStructure.GetLayerFunction(j).ToString().ToLower();

                            sLayerfunction = sLayerfunction.ToLower();
                            if (m_Filter.Contains(sLayerfunction))
                                break;
                        }

                        // j equals LayerCount when no layer matched, and a match at index 0
                        // selects nothing, so both cases return false.
                        if (j < compoundStructure.LayerCount)
                        {
                            for(int i = 0; i < j; i++ )
                            {
                                bMatch = true;
                                layers.insert(ref insertResult, i);
                            }
                        }
                        return bMatch;
                    }
                    else
                    {
                        // Any other second word selects each layer whose function is named
                        // anywhere in the filter.
                        for (int i = 0; i < compoundStructure.LayerCount; i++)
                        {
                            string sLayerfunction = compoundStructure.GetLayerFunction(i).ToString().ToLower();

                            sLayerfunction = sLayerfunction.ToLower();
                            if (m_Filter.Contains(sLayerfunction))
                            {
                                bMatch = true;
                                layers.insert(ref insertResult, i);
                            }
                        }
                    }
                }

                if (bMatch)
                    return true;
            }

            return false;
        }

        public bool IsMatch(Element element, string familyName, string typeName, ref bool bIsEqual)
        {
            // The stored condition is lower-cased in place, so later reads of Condition return the
            // lower-cased text.
            m_condition = m_condition.ToLower();
            typeName = typeName.ToLower();
            familyName = familyName.ToLower();
            // The condition must be longer than five characters; "layer" alone goes to the
            // evaluator.
            if (m_condition.Length > 5 && m_condition.Substring(0, 5) == "layer")
                return DoLayerBasedMatch(element);
            else
            {
                string result;

                Dictionary<string, object> fVariables = new Dictionary<string, object>();
                Dictionary<string, byte> fFunctions = new Dictionary<string, byte>();

                if (familyName == null)
                    familyName = "G_O_N_N_U_L_L";
                if (typeName == null)
                    typeName = "G_O_N_N_U_L_L";
                // The condition can refer to the lower-cased names through the variables "type"
                // and "family".
                fVariables["type"] = typeName;
                fFunctions["type"] = 12;
                fVariables["family"] = familyName;
                fFunctions["family"] = 12; //12:string type
                result = "False";

                try
                {
                    // The data is set right before Evaluator, so the condition is evaluated
                    // against this element's names.
                    CALMELIOExporterUtil.ElementCalculator.SetExpressionData(fVariables, fFunctions);
                    result = CALMELIOExporterUtil.ElementCalculator.Evaluator(m_condition, 0UL, 0).ToString();
                }
                catch (System.Exception)
                {
                    result = "False";
                }

                // The evaluator result is compared as text, so only a value printing exactly
                // "True" matches.
                if (result == "True")
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Same test as IsMatch, but the names and element come from ElementData, a null argument
        /// gives false, and no type-code map is passed.
        /// </summary>
        public bool IsMatchEx(ElementData eData)
        {
            if (eData == null)
                return false;

            m_condition = m_condition.ToLower();
            string typeName = eData.TypeName.ToLower();
            string familyName = eData.FamilyName.ToLower();
            if (m_condition.Length > 5)
            {
                string preStr = m_condition.Substring(0, 5);
                preStr=preStr.ToLower();
                // preStr is already lower-case since m_condition was lowered just above.
                if (preStr == "layer")
                    return DoLayerBasedMatch(eData.Element_D);  
            }
    
            {
                string result;

                Dictionary<string, object> fVariables = new Dictionary<string, object>();

                if (familyName == null)
                    familyName = "G_O_N_N_U_L_L";
                if (typeName == null)
                    typeName = "G_O_N_N_U_L_L";

                fVariables["type"] = typeName;
                fVariables["family"] = familyName;

                result = "False";

                try
                {
                    // Passes null where IsMatch passes the map of type codes.
                    CALMELIOExporterUtil.ElementCalculator.SetExpressionData(fVariables, null);
                    result = CALMELIOExporterUtil.ElementCalculator.Evaluator(m_condition, 0UL, 0).ToString();
                }
                catch (System.Exception)
                {
                    result = "False";
                }

                // Only the exact text "True" counts as a match.
                if (result == "True")
                    return true;
                else
                    return false;
            }
        }

        public ElementTypeEnum ElementType
        {
            get { return m_ElementType; }
            set { m_ElementType = value; }
        }

        /// <summary>
        /// The enum's name, e.g. "ELE_UNKNOWN" before a type is assigned.
        /// </summary>
        public string ElementTypeName { get { return m_ElementType.ToString(); } }

        /// <summary>
        /// The list is returned directly, so callers add properties to it in place.
        /// </summary>
        public List<stElementTypeProp> ElementTypeProps { get { return m_elementTypeProps; } }

        public string Condition
        {
            get { return m_condition; }
            set { m_condition = value; }
        }

        /// <summary>
        /// Returned directly, so callers see the words from the most recent layer-based match.
        /// </summary>
        public List<string> Filter
        {
            get { return m_Filter; }
        }

        public ElementHandler Element_Handler
        {
            get { return m_elementHandler; }
            set { m_elementHandler = value; }
        }

        /// <summary>
        /// Returns null when DoLayerBasedMatch never ran for this element, and an empty list when
        /// it ran without selecting anything.
        /// </summary>
        public LayerList GetLayersToSplit(Element element)
        {
            if (m_layersToSplit.ContainsKey(element))
            {
                return m_layersToSplit[element];
            }
            return null;
        }

        public void Clear()
        {
            // Drops the recorded layer selections so the next round of matches starts fresh.
            m_layersToSplit.Clear();
        }

        public void DoNothing()
        {
        }

        // managed resource clean up
        protected virtual void Dispose(bool disposing)
        {
            // clean up managed resources
            if (disposing)
            {
                // Only the per-element layer map holds state that is released here.
                m_layersToSplit.Clear();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Finalization is suppressed because Dispose(true) has already cleared the map.
            GC.SuppressFinalize(this);
        }
    }
}
