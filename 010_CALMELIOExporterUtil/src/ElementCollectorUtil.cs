/*
 * Gathers the model elements of a Revit document that should be exported, pairing each with a
 * level from a caller-supplied array and a label taken from its type element. Collect narrows the
 * document with an OR of class and category filters. It then drops elements that are hidden by
 * workset, hidden in the active view, in an invisible category, or in the stair-baluster category,
 * and passes each remaining element to checkElement. checkElement runs PassFilter, which uses
 * GetLevel. It records the element and adds the ids of parts it contains (family subcomponents,
 * group and assembly members, an insulation's host pipe) to a list shared across the loop. After
 * the loop, Collect removes results whose ids are in that list, so those parts do not appear as
 * separate entries.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Plumbing;

using System;
using System.Collections.Generic;
using System.Linq;

namespace CALMELIOExporterUtil
{
    public class ElementCollectorUtil
    {
        /// <summary>
        /// DebugContain checks an id string against this array by exact, case-sensitive match.
        /// </summary>
        public static string[] DebugElements =
        {
            "423551c3-9488-490a-b5c2-eaf77032c438-0038d5fb"
        };


        /// <summary>
        /// One output record: the element, the level PassFilter resolved for it, and the ToString
        /// of its type element; TypeName stays null when the element has no type.
        /// </summary>
        public class CollectedItem
        {
            public Element Element { get; set; }
            public Level Level { get; set; }
            public string TypeName { get; set; }
        }

        /// <summary>
        /// The body is empty, so a closing document triggers no work here.
        /// </summary>
        public static void HandlerRegistry(object sender, Autodesk.Revit.DB.Events.DocumentClosingEventArgs e)
        {
        }
        /// <summary>
        /// Each call adds another subscription, so calling it twice on one document registers
        /// HandlerRegistry twice.
        /// </summary>
        public static void RegDocEvent(Document doc)
        {
            doc.DocumentClosing += HandlerRegistry;
        }
        /// <summary>
        /// Takes a base height (the grid curve's start Z, the first member grid's start Z for a
        /// multi-segment grid, otherwise the bounding box minimum Z) and returns null when that
        /// height cannot be read. It then walks levels from last to first. If that finds nothing,
        /// it falls back to the element's own LevelId or the slot where the walk stopped.
        /// </summary>
        public static Level GetLevel(Element element, Level[] levels)
        {
            Level lvl = null;
            // After the backward walk, idx is the slot of the level that stopped the walk, or -1
            // when every level passed.
            int idx = levels.Length;
            if (lvl == null)
            {
                double offset;
                if (element is Grid)
                {
                    Grid grid = element as Grid;
                    offset = grid.Curve.GetEndPoint(0).Z;
                }
                else if (element is MultiSegmentGrid)
                {
                    MultiSegmentGrid msGrid = element as MultiSegmentGrid;
                    ICollection<ElementId> ids = msGrid.GetGridIds();
                    if (ids.Count > 0)
                    {
                        Grid grid = element.Document.GetElement(ids.First()) as Grid;
                        if (grid != null)
                        {
                            offset = grid.Curve.GetEndPoint(0).Z;
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    BoundingBoxXYZ boundXYZ = element.get_BoundingBox(null);
                    if (boundXYZ == null)
                    {
                        return null;
                    }
                    offset = boundXYZ.Min.Z;
                }

                lvl = null;
                // Each level at or below the base height overwrites lvl, and the first level above
                // it ends the loop. With elevations [0, 10, 20] and a base of 25, all three pass,
                // so lvl is the 0 level and idx is -1. With a base of 15, the 20 level stops the
                // walk at once, so lvl stays null and idx is 2.
                foreach (var lvl2 in levels.AsEnumerable().Reverse())
                {
                    --idx;
                    // The 0.00001 tolerance, in Revit internal units, lets a level sitting a hair
                    // above the base height still count as at or below it.
                    if (lvl2.ProjectElevation - offset <= 0.00001)
                    {
                        lvl = lvl2;
                    }
                    else
                    {
                        break;
                    }
                }
            }

            if (lvl == null)
            {
                // Reached only when the walk found nothing.
                lvl = element.Document.GetElement(element.LevelId) as Level;
                // In the base-15 example, if the element has no level of its own, this returns
                // levels[2], the level that stopped the walk.
                if (lvl == null && idx != -1)
                {
                    lvl = levels[idx];
                    return lvl;
                }
                bool find = false;
                // The element's own level is kept only if a level with the same Id is in the
                // supplied array; otherwise the result is null.
                foreach (var l in levels.AsEnumerable().Reverse())
                {
                    if (l.Id == lvl.Id)
                    {
                        find = true;
                        break;
                    }
                }
                if (!find)
                    lvl = null;
            }
            return lvl;
        }
        public static bool DebugContain(string uid)
        {
            return DebugElements.Contains<string>(uid);
        }
        /// <summary>
        /// Returns true and sets level only for elements that should be exported; a null level
        /// always means rejection.
        /// </summary>
        private static bool PassFilter(Element element, ref Level[] levels, out Level level)
        {
            level = null;
            // These are exact type comparisons, so subclasses of Grid or MultiSegmentGrid do not
            // take this branch.
            if (element.GetType() == typeof(Grid) || element.GetType() == typeof(MultiSegmentGrid))
            {
                level = GetLevel(element, levels);
                return (level == null) ? false : true;
            }
            // Levels are never exported, including subclasses, since this uses a cast test.
            if (element as Level != null)
                return false;
            if (element.GetType() == typeof(AssemblyInstance))
            {
                // An assembly hidden in the active view is rejected before its members are looked
                // at.
                if (element.IsHidden(element.Document.ActiveView))
                    return false;
                AssemblyInstance ai = (AssemblyInstance)element;
                // The level comes from the first member that resolves to an element, and the
                // method returns right away, skipping the bounding-box, view-specific and hidden
                // checks below. An assembly with no resolvable member falls through to those
                // checks.
                foreach (var id in ai.GetMemberIds())
                {
                    var e = element.Document.GetElement(id);
                    if (e != null)
                    {
                        level = GetLevel(e, levels);
                        return (level == null) ? false : true;
                    }
                }

            }

            // Elements with no model bounding box, view-specific elements, and elements hidden in
            // the active view are excluded before a level is looked up.
            if (element.get_BoundingBox(null) == null)
            {
                return false;
            }
            if (element.ViewSpecific)
            {
                return false;
            }
            if (element.IsHidden(element.Document.ActiveView))
                return false;
            level = GetLevel(element, levels);
            return (level == null) ? false : true;
        }
        /// <summary>
        /// Appends the ids of a group's non-group members to ret, recursing into nested groups. The
        /// nested groups' own ids are not added, only the elements they finally contain.
        /// </summary>
        private static void GetGroupMember(Group group, ref List<ElementId> ret)
        {
            foreach (var idGroup in group.GetMemberIds())
            {
                Element e = group.Document.GetElement(idGroup);
                if (e.GetType() == typeof(Group))
                {
                    GetGroupMember((Group)e, ref ret);
                }
                else
                {
                    ret.Add(idGroup);
                }
            }
        }
        /// <summary>
        /// Mutates the caller's lists. ret gets collected items, listComponent gets ids to strip
        /// from ret later, and listExtrusion records extrusion-combination members already emitted.
        /// </summary>
        private static void checkElement(Element element, ref Level[] levels, ref List<CollectedItem> ret, ref List<ElementId> listComponent, ref List<ElementId> listExtrusion)
        {
            Level level;
            if (PassFilter(element, ref levels, out level))
            {

                if (element.GetType() == typeof(FamilyInstance))
                {
                    FamilyInstance instanse = (FamilyInstance)element;
                    FamilySymbol symbol = instanse.Symbol;
                    if (symbol != null)
                    {
                        // Instances of the two listed family names are skipped entirely, so
                        // neither they nor their subcomponents are recorded.
                        if (symbol.Family.Name == "栏杆 - 圆形" || symbol.Family.Name == "栏杆 - 正方形")
                        {
                            return;
                        }
                    }
                    if (symbol != null && symbol != null)
                    {
                        // A family name or symbol name containing any of the listed substrings
                        // counts as a match. For a match, subcomponent ids are not queued, so
                        // those subcomponents stay in the output as their own items.
                        bool isPileCap = symbol.Family.Name.Contains("桩基承台");
                        if (!isPileCap)
                        {
                            isPileCap = symbol.Name.Contains("承台") || symbol.Name.Contains("zct");
                        }
                        if (!isPileCap)
                        {
                            // Queued subcomponent ids are removed from the results at the end of
                            // Collect, whatever order they were collected in.
                            foreach (var item in instanse.GetSubComponentIds())
                            {
                                listComponent.Add(item);
                            }
                        }
                    }
                }
                else if (element.GetType() == typeof(Extrusion))
                {
                    Extrusion extrusion = (Extrusion)element;
                    bool bCombination = false;
                    // Each member of the extrusion's geometry combinations becomes its own item,
                    // carrying the extrusion's level rather than one looked up for the member.
                    foreach (Autodesk.Revit.DB.Element ele in extrusion.Combinations)
                    {
                        if (ele.GetType() == typeof(Autodesk.Revit.DB.GeomCombination))
                        {
                            Autodesk.Revit.DB.GeomCombination geo1 = (Autodesk.Revit.DB.GeomCombination)ele;
                            if (geo1 != null)
                            {
                                foreach (Autodesk.Revit.DB.Element geo in geo1.AllMembers)
                                {
                                    // geo1.AllMembers 返回的Element也可能包含重复的
                                    if (!listExtrusion.Contains(geo.Id))
                                    {
                                        // listExtrusion persists across calls, so a member shared
                                        // by several extrusions' combinations is emitted once,
                                        // with the level of the first extrusion processed.
                                        listExtrusion.Add(geo.Id);
                                        CollectedItem newElem = new CollectedItem();
                                        newElem.Element = geo;
                                        newElem.Level = level;
                                        Element eType = element.Document.GetElement(geo.GetTypeId());
                                        if (eType != null)
                                        {
                                            newElem.TypeName = element.Document.GetElement(geo.GetTypeId()).ToString();
                                        }
                                        ret.Add(newElem);
                                        bCombination = true;
                                    }
                                }
                            }
                        }
                    }
                    // When at least one combination member was emitted, the extrusion itself is
                    // not added.
                    if (bCombination)
                    {
                        return;
                    }
                }
                else if (element.GetType() == typeof(Group))
                {
                    Group group = (Group)element;
                    // Group members, flattened through nested groups, are queued for removal,
                    // leaving the group to stand for them.
                    GetGroupMember(group, ref listComponent);
                }
                else if (element.GetType() == typeof(AssemblyInstance))
                {
                    AssemblyInstance ins = (AssemblyInstance)element;
                    foreach (var item in ins.GetMemberIds())
                    {
                        listComponent.Add(item);
                    }
                }
                else if (element.GetType() == typeof(PipeInsulation))
                {
                    PipeInsulation insulation = (PipeInsulation)element;
                    // The insulation's host pipe, when it resolves, is queued for removal, so only
                    // the insulation stays in the output.
                    Element hostPipe = insulation.Document.GetElement(insulation.HostElementId);
                    if (hostPipe != null)
                    {
                        listComponent.Add(hostPipe.Id);
                    }
                }
                // Every element that passed the filter and was not returned early is recorded
                // here, including groups, assemblies and insulation.
                CollectedItem item1 = new CollectedItem();
                item1.Element = element;
                item1.Level = level;
                Element eType1 = element.Document.GetElement(element.GetTypeId());
                if (eType1 != null)
                {
                    item1.TypeName = eType1.ToString();
                }
                ret.Add(item1);
            }
        }
        /// <summary>
        /// Returns the export list in collector order, minus queued component ids. isExportGrid
        /// adds grids and multi-segment grids to the candidate filter.
        /// </summary>
        public static List<CollectedItem> Collect(Document document, Level[] levels, bool isExportGrid)
        {
            List<CollectedItem> resultItems = new List<CollectedItem>();
            ElementClassFilter famfilter = new ElementClassFilter(typeof(FamilyInstance));
            ElementClassFilter hostfilter = new ElementClassFilter(typeof(HostObject));
            ElementClassFilter groupfilter = new ElementClassFilter(typeof(Group));
            ElementClassFilter assemblyInstancefilter = new ElementClassFilter(typeof(AssemblyInstance));
            ElementClassFilter exfilter = new ElementClassFilter(typeof(Extrusion));
            ElementClassFilter stafilter = new ElementClassFilter(typeof(Stairs));
            ElementClassFilter railfilter = new ElementClassFilter(typeof(Railing));
            ElementClassFilter swpfilter = new ElementClassFilter(typeof(Autodesk.Revit.DB.Sweep));
            ElementClassFilter mtfilter = new ElementClassFilter(typeof(Autodesk.Revit.DB.ModelText));

            ElementCategoryFilter stacatfilter = new ElementCategoryFilter(BuiltInCategory.OST_Stairs);
            ElementCategoryFilter rampfilter = new ElementCategoryFilter(BuiltInCategory.OST_Ramps);
            ElementCategoryFilter ductfilter = new ElementCategoryFilter(BuiltInCategory.OST_DuctCurves);
            ElementCategoryFilter topofilter = new ElementCategoryFilter(BuiltInCategory.OST_Topography);


            IList<ElementFilter> filter = new List<ElementFilter>();
            filter.Add(stacatfilter);
            filter.Add(rampfilter);
            filter.Add(ductfilter);
            filter.Add(topofilter);
            filter.Add(famfilter);
            filter.Add(hostfilter);
            filter.Add(groupfilter);
            filter.Add(assemblyInstancefilter);
            filter.Add(exfilter);
            filter.Add(stafilter);
            filter.Add(railfilter);
            filter.Add(swpfilter);
            filter.Add(mtfilter);
            if (isExportGrid)
            {
                ElementFilter gridfilter = new ElementClassFilter(typeof(Grid));
                ElementFilter msGridfilter = new ElementClassFilter(typeof(MultiSegmentGrid));
                filter.Add(gridfilter);
                filter.Add(msGridfilter);


            }
            // An element passes if it matches any single class or category filter in the list.
            LogicalOrFilter Logfilter = new LogicalOrFilter(filter);
            FilteredElementCollector collector = new FilteredElementCollector(document);
            collector.WherePasses(Logfilter);
            // The elements are materialized here, before the next line adds another filter to the
            // same collector.
            var all_elements = collector.ToElements();
            // OfCategory narrows this same collector, so lineWorks holds only elements that passed
            // the OR filter and are also in the stair-baluster category.
            ICollection<Autodesk.Revit.DB.Element> lineWorks = collector.OfCategory(BuiltInCategory.OST_StairsRailingBaluster).ToElements();
            List<ElementId> listComponent = new List<ElementId>();
            List<ElementId> listExtrusion = new List<ElementId>();
            Autodesk.Revit.DB.View view = document.ActiveView;
            // Maps a workset's integer id to whether its elements are kept, so each workset is
            // looked up once.
            Dictionary<int, bool> dicWokset = new Dictionary<int, bool>();
            foreach (var element in all_elements)
            {
                //排除幕墙网格
                if (element.GetType() == typeof(Autodesk.Revit.DB.CurtainGridLine))
                {
                    continue;
                }

                #region 过滤视图中可见的构件
                // 根据workset可见性
                Parameter para = element.get_Parameter(BuiltInParameter.ELEM_PARTITION_PARAM);
                int wkid = para.AsInteger();
                if (dicWokset.ContainsKey(wkid))
                {
                    if (!dicWokset[wkid])
                    {
                        continue;
                    }
                }
                else
                {
                    // If there is no workset table or no such workset, nothing is cached and the
                    // element goes on. The lookup is repeated for the next element with the same
                    // id.
                    WorksetTable workTable = document.GetWorksetTable();
                    if (workTable != null)
                    {
                        WorksetId worksetID = new WorksetId(wkid);
                        if (worksetID != null)
                        {
                            Workset w = workTable.GetWorkset(worksetID);
                            if (w != null)
                            {
                                // The cache stores visible-by-default or open. The element being
                                // checked now is skipped by the same rule as later elements.
                                dicWokset[wkid] = (w.IsVisibleByDefault || w.IsOpen);

                                if (!dicWokset[wkid])
                                {
                                    continue;
                                }
                            }
                        }
                    }
                }
                // 根据工作集可见性 end


                // 根据隐藏图元
                if (element.IsHidden(view))
                {
                    continue;
                }
                // 根据隐藏图元  end


                // 根据类型的可见性 
                if (element.Category != null)
                {
                    try
                    {
                        // A category whose visibility query throws is treated as visible, and the
                        // element is kept.
                        if (!element.Category.get_Visible(view))
                        {
                            continue;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                // 根据类型的可见性  end

                if (lineWorks.Count != 0)
                {
                    // A matched baluster is removed from lineWorks, so later scans are shorter and
                    // each baluster is skipped once.
                    bool removed = false;
                    foreach (Autodesk.Revit.DB.Element lineWork in lineWorks)
                    {
                        if (lineWork.Id == element.Id)
                        {
                            lineWorks.Remove(lineWork);
                            removed = true;
                            break;
                        }
                    }

                    if (removed)
                    {
                        continue;
                    }
                }
                #endregion


                // Groups and assemblies are processed only when they have no type or their type
                // name contains the listed text; all others are dropped here.
                if (element.GetType() == typeof(Group) ||
                (element.GetType() == typeof(AssemblyInstance)))
                {
                    ElementType type = element.Document.GetElement(element.GetTypeId()) as ElementType;
                    if (type == null || type.Name.ToString().Contains("组合构件"))
                    {
                        checkElement(element, ref levels, ref resultItems, ref listComponent, ref listExtrusion);
                    }
                }
                else
                {
                    checkElement(element, ref levels, ref resultItems, ref listComponent, ref listExtrusion);
                }
            }
            #region 剔除Group中可重用的构件
            // Example: results [G, A, B, C] with listComponent [A, B] become [G, C]. The loop
            // stops early once every queued id has been used.
            var index = 0;
            while (index < resultItems.Count)
            {
                if (listComponent.Count == 0)
                {
                    break;
                }
                // Each match uses up one occurrence from listComponent. index is not advanced
                // after RemoveAt because the next item shifts into that slot.
                if (listComponent.Contains(resultItems[index].Element.Id))
                {
                    listComponent.Remove(resultItems[index].Element.Id);
                    resultItems.RemoveAt(index);
                }
                else
                {
                    index = index + 1;
                }
            }
            #endregion



            return resultItems;
        }
    }
}
