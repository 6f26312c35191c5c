/*
 * Runs a step-by-step wizard inside Revit that writes the active document's elements to an .E5D
 * file through CALMELIOWriter. Handle sets up the dialog pages and event hooks, then execCurStep
 * shows the page for the main form's current step. The pages are floor selection, then collection
 * and rule matching into m_vecElementData, then the system-type and spec pages for MEP exports.
 * The step buttons move the main form's step counter and call execCurStep again. The export button
 * applies the user's choices to each ElementData, writes known then unknown elements, saves the
 * file and restarts the wizard.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using GeoPool;
using CALMELIOExporterUtil;
using CALMELIOExporterUtil.Properties;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using cliext;
using MessageBox = System.Windows.Forms.MessageBox;

namespace CALMELIOExporterForRevit
{
    public partial class CALMELIOElementTypeManager : CALMELIOElementTypeManagerBase
    {
        /// <summary>
        /// Wizard pages. initDlg creates each one when it is missing, and doc_Closing disposes
        /// them. Every page except the main form is docked into m_dlgMainForm as a borderless child
        /// when its step is shown.
        /// </summary>
        protected CALMELIOExporterUtil.ElementTypeSet m_dlgEleTypeSet;
        protected CALMELIOExporterUtil.MainForm m_dlgMainForm;
        protected CALMELIOExporterUtil.PolysemyConfigure m_dlgConfig;
        protected CALMELIOExporterUtil.MepConfigure m_dlgConfigMep;
        protected CALMELIOExporterUtil.ElementSystemType_Spec m_dlgEleType_Spe;
        protected CALMELIOExporterUtil.SelectFloorForm m_dlgFloor;

        /// <summary>
        /// All five maps are cleared at the start of step 1 and disposed in Dispose. In step 3,
        /// m_mapElementRes and m_mapElement_SystemType receive the candidate rules and system type
        /// of each element whose rule could not be resolved to one.
        /// </summary>
        private readonly cliext.MetaMap m_mapMeta=new cliext.MetaMap();
        private readonly cliext.ElementObjectMap m_mapElementRes=new cliext.ElementObjectMap();
        private readonly cliext.ElementStringMap m_mapElement_SystemType = new cliext.ElementStringMap();
        private readonly cliext.ElementObjectMap m_mapElement_Mep= new cliext.ElementObjectMap();
        private readonly cliext.ElementObjectMap m_mapElement_Simlar = new cliext.ElementObjectMap();
        /// <summary>
        /// Output path. Once set by Handle or by step 1, it always ends in .E5D. It stays null
        /// until a path is given.
        /// </summary>
        private string m_strFilePath;
        /// <summary>
        /// Progress reporter over the main form. Each pass creates a new one and disposes it when
        /// done. HandlKnownElements and HandleUnknownElements expect button_Exprot_Click to have
        /// created it before they run.
        /// </summary>
        private ProgressWorker m_progress;
        /// <summary>
        /// Matched elements of the current export. Step 1 fills it, and every later step and the
        /// export read it. Clear disposes and empties it before each new collection.
        /// </summary>
        private readonly cliext.ElementDataVector m_vecElementData=new cliext.ElementDataVector();

        /// <summary>
        /// Entry point of the command. It returns true on every path. If the wizard window is
        /// already visible it returns at once, so a second invocation does not restart a running
        /// wizard.
        /// </summary>
        public bool Handle(string calmelioFilePath, ref ExternalCommandData commandData)
        {
            // When the meta configuration asked for a reload, the rules are reinitialised and the
            // manager's expansion data is dropped. The flag is then reset, so the reload happens
            // once per request.
            App.InitBRITETIX();
            if (MetaConfigForm.isNeedReLoad) {
                App.reInitBRITETIX();
                MetaConfigForm.isNeedReLoad = false;
                App.Manager.ClearExpand();
            }

            if (m_dlgMainForm != null && m_dlgMainForm.Visible) {
                return true;
            }

            Document curdoc = commandData.Application.ActiveUIDocument.Document;
            // Both hooks are attached only while the shared Module1 flag is set, and the flag is
            // cleared right away so later calls do not add them again. The closing hook goes on
            // the document active at that moment, the Idling hook on the application.
            if (Module1.eventsNotHooked) {
                curdoc.DocumentClosing+=doc_Closing;
                Module1.eventsNotHooked = false;
               commandData.Application.Idling+=IdlingHandler;
            }
            FileLog.Instance.WriteLine(string.Format("StartLOG - {0}", curdoc.PathName));
            Begin(commandData);

            // A given path gets .E5D appended unless it already ends in that exact, case-sensitive
            // suffix. For example, "model" becomes "model.E5D", while "model.e5d" becomes
            // "model.e5d.E5D".
            if (calmelioFilePath!=null) {
                string value = calmelioFilePath;
                if (!calmelioFilePath.EndsWith(".E5D")) {
                    value=calmelioFilePath+".E5D";
                }
                m_strFilePath=value;
            }

            // The floor page is disposed on each invocation, so initDlg creates it again and reads
            // the levels of the current document.
            CALMELIOExporterUtil.SelectFloorForm selectFloorForm = m_dlgFloor;
            if (selectFloorForm != null) {
                selectFloorForm.Dispose();
                m_dlgFloor = null;
            }
            initDlg();
            m_dlgEleTypeSet.SetUiDoc(commandData.Application.ActiveUIDocument);
            m_dlgConfigMep.SetUiDoc(commandData.Application.ActiveUIDocument);
            // Resets the wizard's step so that execCurStep starts at the floor page.
            m_dlgMainForm.ClearStep();
            execCurStep();
            return true;
        }

        public override ulong HandlePerRule(Element e, CALMELIOElementTypeMatchingRule rule, ref ElementGeometryCache bodies)
        {
            return 0uL;
        }

        protected ElementHandler GetCALMELIOHandler(ElementTypeEnum calmelioElementType)
        {
            return HandlerRegistry.Instance.GetCALMELIOHandler(calmelioElementType);
        }

        /// <summary>
        /// Writes, in vector order, each exported element that is a grid, is known or has a
        /// resolved rule. It counts them first, so the progress bar gets its total and the static
        /// known count is set even when the count is zero.
        /// </summary>
        protected void HandlKnownElements()
        {
            int count = 0;
            for (int i = 0; i < (int)m_vecElementData._Mysize; i++) {
                ElementData elementData = m_vecElementData[i];
                if (elementData.IsExport) {
                    if (elementData.IsGrid()) {
                        count++;
                    } else if (elementData.IsKnow() || elementData.ResRule != null) {
                        count++;
                    }
                }
            }
            ElementData.s_nKnowElementCount=count;
            // With nothing to write, the progress bar keeps its previous state.
            if (count == 0) {
                return;
            }
            m_progress.SetCount(count, Resources.export_processknowelement);
            for (int j = 0; j < m_vecElementData._Mysize; j++) {
                ElementData elementData = m_vecElementData[j];
                if (elementData.IsExport) {
                    if (elementData.IsGrid()) {
                        m_progress.UpdateProgressBar();
                        // Grids and known elements are handled the same way; they sit in separate
                        // branches only because they are tested separately.
                        elementData.Handle(m_isSite, m_isMep);
                    } else if (elementData.IsKnow() || elementData.ResRule != null) {
                        m_progress.UpdateProgressBar();
                        elementData.Handle(m_isSite, m_isMep);
                    }
                }
            }
        }

        /// <summary>
        /// Complement of HandlKnownElements: exported elements that are not grids, not known and
        /// have no resolved rule. Together the two passes handle each exported element exactly
        /// once.
        /// </summary>
        protected void HandleUnknownElements()
        {
            int count = 0;
            for (int i = 0; i < m_vecElementData._Mysize; i++) {
                ElementData elementData = m_vecElementData[i];
                if (elementData.IsExport && !elementData.IsGrid() && !elementData.IsKnow() && elementData.ResRule == null) {
                    count++;
                }
            }
            ElementData.s_nUnknowElementCount = count;
            if (count == 0) {
                return;
            }
            m_progress.SetCount(count, Resources.export_processunknowelement);
            for (int j = 0; j < m_vecElementData._Mysize; j++) {
                ElementData elementData = m_vecElementData[j];
                if (elementData.IsExport && !elementData.IsGrid() && !elementData.IsKnow() && elementData.ResRule == null) {
                    m_progress.UpdateProgressBar();
                    elementData.Handle(m_isSite, m_isMep);
                }
            }
        }

        /// <summary>
        /// Returns the system type the user set for e on the element-type page. It returns an empty
        /// string when the element is no longer valid or that page has not been created yet.
        /// </summary>
        public string GetElementExpandData(Element e)
        {
            if (!e.IsValidObject) {
                return "";
            }
            CALMELIOExporterUtil.ElementTypeSet dlgEleTypeSet = m_dlgEleTypeSet;
            if (dlgEleTypeSet == null) {
                return "";
            }
            return dlgEleTypeSet.GetEleType(e);
        }

        /// <summary>
        /// Drops the expansion data of the polysemy, system-spec and element-type pages. Any page
        /// not yet created is skipped.
        /// </summary>
        public void ClearExpand()
        {
            CALMELIOExporterUtil.PolysemyConfigure dlgConfig = m_dlgConfig;
            if (dlgConfig != null) {
                dlgConfig.ClearExpand();
            }
            CALMELIOExporterUtil.ElementSystemType_Spec dlgEleType_Spe = m_dlgEleType_Spe;
            if (dlgEleType_Spe != null) {
                dlgEleType_Spe.ClearExpand();
            }
            CALMELIOExporterUtil.ElementTypeSet dlgEleTypeSet = m_dlgEleTypeSet;
            if (dlgEleTypeSet != null) {
                dlgEleTypeSet.ClearExpand();
            }
        }

        /// <summary>
        /// Shows the page for the main form's current step and first does the work that step needs.
        /// Step 0 is the floor page. Step 1 collects and matches elements, then shows the type page
        /// (MEP) or the polysemy page. Step 2 shows the system-spec page (MEP only), and step 3 the
        /// MEP configuration page. Any other step value does nothing.
        /// </summary>
        protected void execCurStep()
        {
            Document document = m_commandData.Application.ActiveUIDocument.Document;
            int m_currStep=m_dlgMainForm.CurStep();
            switch (m_currStep) {
            case 0:
                {
                    // Each page is embedded the same way: no longer a top-level window,
                    // borderless, and filling the main form's child area.
                    m_dlgFloor.TopLevel = false;
                    m_dlgFloor.FormBorderStyle = FormBorderStyle.None;
                    m_dlgFloor.Dock = DockStyle.Fill;
                    m_dlgMainForm.AddChildForm(m_dlgFloor);
                    m_dlgFloor.Show();
                    m_dlgFloor.BringToFront();
                    // The main form is shown only once, owned by the Revit main window, so later
                    // steps reuse the same window. A host process without a main window (no
                    // handle, which Mono cannot take as owner) shows it unowned.
                    if (!m_dlgMainForm.Visible) {
                        CALMELIOExporterUtil.WindowWrapper owner = new CALMELIOExporterUtil.WindowWrapper(Process.GetCurrentProcess().MainWindowHandle);
                        m_dlgMainForm.Show(owner.Handle != IntPtr.Zero ? owner : null);
                    }
                    return;
                }
            case 1:
                {
                    // Commits the floor page, then copies its selected levels into m_levels, the
                    // set that every later step exports.
                    m_dlgFloor.OkSet();
                    m_levels.clear();
                    IEnumerator<Level> enumerator=m_dlgFloor.GetSelectedLevels().GetEnumerator();
                    try {
                        while (enumerator.MoveNext()) {
                            Level item = enumerator.Current;
                            m_levels.push_back(item);
                        }
                    } finally {
                        if (enumerator != null) {
                            enumerator.Dispose();
                        }
                    }
                    // With no level selected, the wizard goes back to step 0 before any state is
                    // cleared or any file is opened.
                    if (m_levels.empty()) {
                        Module1.PrintDebug(Resources.export_selectfloor);
                        m_dlgMainForm.ClearStep();
                        break;
                    }
                    // A new export starts here. The per-element maps and the previous run's
                    // matching state are cleared before the file is opened.
                    m_mapMeta.clear();
                    m_mapElementRes.clear();
                    m_mapElement_SystemType.clear();
                    m_mapElement_Mep.clear();
                    m_mapElement_Simlar.clear();
                    Stopwatch stopwatch = new Stopwatch();
                    // The MEP and site choices read here decide which pages follow, both in this
                    // step and in steps 2 and 3.
                    IsMep=m_dlgFloor.IsMEP();
                    IsSite=m_dlgFloor.IsSite();
                    m_dlgMainForm.SetMep(IsMep);
                    App.Rules.ElementsMatching.Clear();
                    SaveFileDialog saveFileDialog = Module1.NewSaveFileDialog(document);
                    if (saveFileDialog.ShowDialog() == DialogResult.OK) {
                        m_strFilePath=saveFileDialog.FileName;
                    }
                    // If the user cancels the save dialog, the path given to Handle is reused; the
                    // extension is forced to .E5D either way. Without any path the wizard goes back
                    // to the first step.
                    if (m_strFilePath == null) {
                        m_dlgMainForm.ClearStep();
                        break;
                    }
                    if (!m_strFilePath.EndsWith(".E5D")) {
                        m_strFilePath=m_strFilePath+".E5D";
                    }
                    // The file is opened before the building and floors are written.
                    // MakeCALMELIOMetaData must run before the loop below, which looks up each
                    // level's floor id in LevelToFloorMap.
                    CALMELIOWriter.Instance.OpenCALMELIOFile(m_strFilePath);
                    MakeCALMELIOMetaData(null);
                    stopwatch.Start();
                    stopwatch.Stop();
                    long elapsedMilliseconds = stopwatch.ElapsedMilliseconds;
                    stopwatch.Reset();
                    Document document2 = m_commandData.Application.ActiveUIDocument.Document;
                    m_progress = new ProgressWorker(m_dlgMainForm);
                    m_progress.SetCount(1, Resources.export_collecting);
                    m_progress.UpdateProgressBar();
                    // Collects candidate elements over all levels of the document, passed highest
                    // elevation first, and pairs each element with its level. The user option
                    // decides whether axis grids are included.
                    List<CALMELIOExporterUtil.ElementCollectorUtil.CollectedItem> list = CALMELIOExporterUtil.ElementCollectorUtil.Collect(document2, new FilteredElementCollector(document2).OfClass(typeof(Level)).ToElements().OfType<Level>().OrderByDescending(l => l.ProjectElevation).ToArray(), UserOptions.ExportAxisGrid);
                    int count = list.Count;
                    m_progress.SetCount(count, Resources.export_matching);
                    cliext.ScopeGuard scopeGuard = new cliext.ScopeGuard();
                    try {
                        Clear();
                        double matchingStart = Module1.clock();
                        foreach (CALMELIOExporterUtil.ElementCollectorUtil.CollectedItem item2 in list) {
                            m_progress.UpdateProgressBar();
                            Element element = item2.Element;
                            Level level = item2.Level;
                            if (element!=null && element.IsValidObject) {
                                // Every valid collected element is given its level's floor id.
                                // Only elements whose id is non-zero go through rule matching, and
                                // only a non-null match is kept, tagged with its floor.
                                ulong floorId=App.Rules.ElementsMatching.LevelToFloorMap[level];
                                App.Rules.ElementsMatching.ElementToFloorMap[element]=floorId;
                                if (floorId!=0uL) {
                                    ElementData elementData = App.Rules.HandleRule(element);
                                    if (elementData!=null) {
                                        elementData.OwnerFloor = floorId;
                                        m_vecElementData.push_back(elementData);
                                    }
                                }
                            }
                        }
                        // ElementCalculator's shared level list is refilled with the selected
                        // levels, in m_levels order.
                        CALMELIOExporterUtil.ElementCalculator.s_levels.Clear();
                        cliext.LevelListIterator iterEnd = m_levels.end();
                        cliext.LevelListIterator iter = m_levels.begin();
                        while (!iter.equal_to(ref iterEnd)) {
                            Level item3 = cliext.LevelListIterator.op_PointerDereference(ref iter);
                            CALMELIOExporterUtil.ElementCalculator.s_levels.Add(item3);
                            iter = cliext.LevelListIterator.op_Increment(ref iter);
                        }
                        // The logged matching time is in whatever unit Module1.clock returns.
                        double matchingTime = Module1.clock() - matchingStart;
                        string text = string.Format(Resources.export_matchingusetime, matchingTime);
                        FileLog.Instance.WriteLine(text);
                        // For MEP exports, each element's MEP system is initialised and the
                        // element is routed by its kind. Kind 1 goes to the type-set page, keyed
                        // by family name and element id, but only when its system type lists
                        // several values split by comma or semicolon. Other kinds go straight to
                        // the system-spec page. Empty system types and kind -1 are skipped.
                        if (m_isMep) {
                            m_dlgEleTypeSet.Clear();
                            int i2=(int)m_vecElementData._Mysize;
                            m_progress.SetCount(i2, Resources.export_generating);
                            for (int j = 0; j < (int)m_vecElementData._Mysize; j++) {
                                m_progress.UpdateProgressBar();
                                ElementData elementData = m_vecElementData[j];
                                elementData.InitMepSystem();
                                Element element_D=elementData.Element_D;
                                if (!(elementData.SystemType=="") && elementData.GetType()!=-1) {
                                    if (elementData.GetType()==1) {
                                        int elementId=element_D.Id.IntegerValue;
                                        // For example, family "Pipe" with element id 1234 gives
                                        // the key "Pipe_1234". A system type of "A,B" splits into
                                        // two values and is added, while "A" alone is not.
                                        string key=elementData.FamilyName+"_"+$"{elementId}";
                                        var splited=elementData.SystemType.Split(',');
                                        if (splited.Length > 1) {
                                            m_dlgEleTypeSet.AddFamilyType(element_D, key, elementData.SystemType);
                                        } else if (elementData.SystemType.Split(';').Length > 1) {
                                            m_dlgEleTypeSet.AddFamilyType(element_D, key, elementData.SystemType);
                                        }
                                    } else {
                                        m_dlgEleType_Spe.AddFamilyType(elementData.SystemType);
                                    }
                                }
                            }
                            if (m_progress != null) {
                                m_progress.Dispose();
                            }
                            m_dlgEleTypeSet.TopLevel = false;
                            m_dlgEleTypeSet.FormBorderStyle = FormBorderStyle.None;
                            m_dlgEleTypeSet.Dock = DockStyle.Fill;
                            m_dlgMainForm.AddChildForm(m_dlgEleTypeSet);
                            m_dlgEleTypeSet.Show();
                            m_dlgEleTypeSet.BringToFront();
                        } else {
                            // Every non-grid element goes to the polysemy page. Known elements are
                            // added only when their rule flag is 2. Unknown ones get fixed site
                            // labels for site exports, or the unknown resource text otherwise.
                            m_dlgConfig.Clear();
                            bool isSite=m_isSite;
                            m_dlgConfig.SetIsSite(isSite);
                            int i = (int)m_vecElementData._Mysize;
                            m_progress.SetCount(i, Resources.export_generating);
                            for (int k = 0; k < (int)m_vecElementData._Mysize; k++) {
                                m_progress.UpdateProgressBar();
                                ElementData elementData = m_vecElementData[k];
                                if (!(elementData.Element_D.GetType()==typeof(Grid)) && !(elementData.Element_D.GetType()==typeof(GridType)) && !(elementData.Element_D.GetType()==typeof(MultiSegmentGrid))) {
                                    if (elementData.IsKnow()) {
                                        if (elementData.GetFlagRule()==2) {
                                            cliext.RuleVector vecRule=elementData.VecRule;
                                            if (vecRule.size()!=0) {
                                                CALMELIOElementTypeMatchingRule calmeLioElementTypeMatchingRule=vecRule[0];
                                                // Picks the candidate with the longest spec name,
                                                // and the first one wins a tie. For example, specs
                                                // "Wall" and "Wall-Ext" choose "Wall-Ext".
                                                for (int l = 1; l < (int)vecRule.size(); l++) {
                                                    if (vecRule[l].m_specName.Length > calmeLioElementTypeMatchingRule.m_specName.Length) {
                                                        calmeLioElementTypeMatchingRule = vecRule[l];
                                                    }
                                                }
                                                m_dlgConfig.AddFamilyTypeAndSpecAndElement(elementData.FamilyName, elementData.TypeName, calmeLioElementTypeMatchingRule.m_specName, calmeLioElementTypeMatchingRule.m_ElementName);
                                            }
                                        }
                                    } else if (IsSite) {
                                        m_dlgConfig.AddUnKnowElementFamily(elementData.FamilyName, elementData.TypeName, "场地", "场地构件");
                                    } else {
                                        m_dlgConfig.AddUnKnowElementFamily(elementData.FamilyName, elementData.TypeName, Resources.mainForm_unknow, Resources.mainForm_unknow);
                                    }
                                }
                            }
                            if (m_progress!=null) {
                                m_progress.Dispose();
                            }
                            m_progress = null;
                            // The page is initialised only after all entries have been added, then
                            // embedded like the other pages.
                            m_dlgConfig.InitUi();
                            m_dlgConfig.TopLevel = false;
                            m_dlgConfig.FormBorderStyle = FormBorderStyle.None;
                            m_dlgConfig.Dock = DockStyle.Fill;
                            m_dlgMainForm.AddChildForm(m_dlgConfig);
                            m_dlgConfig.Show();
                            m_dlgConfig.BringToFront();
                        }
                    } finally {
                        ((IDisposable)scopeGuard).Dispose();
                    }
                    break;
                }
            // MEP only; non-MEP exports do nothing at step 2. It commits the type-set page, then
            // rebuilds the system-spec page from each element's system type. That type is first
            // replaced by the one chosen for the element on the type-set page.
            case 2:
                if (!IsMep) {
                    break;
                }
                m_dlgEleTypeSet.OkSet();
                m_dlgEleType_Spe.Clear();
                int count2=(int)m_vecElementData.size();
                m_progress=new ProgressWorker(m_dlgMainForm);
                m_progress.SetCount(count2, Resources.export_generating);
                for (int m = 0; m < (int)m_vecElementData._Mysize; m++) {
                    m_progress.UpdateProgressBar();
                    ElementData elementData = m_vecElementData[m];
                    Element element_D=elementData.Element_D;
                    if (elementData.GetType()!=-1) {
                        string elementExpandData=GetElementExpandData(element_D);
                        // GetElementExpandData returns an empty string, not null, for an invalid
                        // element or a missing page. Such elements end up with an empty system
                        // type and are left off the spec page.
                        if (elementExpandData!=null) {
                            elementData.SystemType=elementExpandData;
                        }
                        if (!(elementData.SystemType=="")) {
                            m_dlgEleType_Spe.AddFamilyType(elementData.SystemType);
                        }
                    }
                }
                if (m_progress!=null) {
                    m_progress.Dispose();
                }
                m_dlgEleType_Spe.TopLevel = false;
                m_dlgEleType_Spe.FormBorderStyle = FormBorderStyle.None;
                m_dlgEleType_Spe.Dock = DockStyle.Fill;
                m_dlgMainForm.AddChildForm(m_dlgEleType_Spe);
                m_dlgEleType_Spe.Show();
                m_dlgEleType_Spe.BringToFront();
                break;
            // Commits the system-spec page and fills the MEP configuration page. Unknown elements
            // are listed with the spec chosen for their system type. Known elements are either
            // resolved here to a single rule or listed with their candidates for the user to
            // choose.
            case 3:
                m_dlgEleType_Spe.OkSet();
                m_dlgConfigMep.Clear();
                int count3=(int)m_vecElementData.size();
                m_progress=new ProgressWorker(m_dlgMainForm);
                m_progress.SetCount(count3, Resources.export_generating);
                for (int n = 0; n < (int)m_vecElementData._Mysize; n++) {
                    ElementData elementData = m_vecElementData[n];
                    m_progress.UpdateProgressBar();
                    Element element_D=elementData.Element_D;
                    cliext.RuleVector vecRule2=elementData.VecRule;
                    if (!(element_D.GetType()==typeof(Grid)) && !(elementData.Element_D.GetType()==typeof(GridType)) && !(elementData.Element_D.GetType()==typeof(MultiSegmentGrid))) {
                        int elementId;
                        // When the system-spec page gives no choice, the unknown resource text is
                        // used instead. Entries are keyed by family name and element id, as on the
                        // type-set page.
                        if (!elementData.IsKnow()) {
                            string unknow=Resources.mainForm_unknow;
                            CALMELIOExporterUtil.ElementSystemType_Spec dlgEleType_Spe = m_dlgEleType_Spe;
                            if (dlgEleType_Spe!=null) {
                                unknow=dlgEleType_Spe.GetEleType(elementData.SystemType);
                            }
                            if (unknow=="") {
                                unknow=Resources.mainForm_unknow;
                            }
                            elementId=element_D.Id.IntegerValue;
                            string familyName=elementData.FamilyName+"_"+$"{elementId}";
                            m_dlgConfigMep.AddUnKnowElementFamily(element_D, familyName, elementData.SystemType, unknow, Resources.mainForm_unknow);
                            continue;
                        }
                        // ResRule is reset, so a choice from an earlier pass through this step is
                        // not kept unless this pass resolves the element again.
                        elementData.ResRule=null;
                        string text2="";
                        CALMELIOExporterUtil.ElementSystemType_Spec dlgEleType_Spe2 = m_dlgEleType_Spe;
                        if (dlgEleType_Spe2!=null) {
                            text2=dlgEleType_Spe2.GetEleType(elementData.SystemType);
                        }
                        // With one candidate rule, the user's system-type choice stands for its
                        // spec name (the rule itself, shared by all elements, keeps its own); an
                        // empty choice leaves the element out of the dialog.
                        if (vecRule2.size()==1) {
                            if (text2==null || text2=="") {
                                continue;
                            }
                            elementId=element_D.Id.IntegerValue;
                            string text3=elementData.FamilyName+"_"+$"{elementId}";
                            m_dlgConfigMep.AddFamilyTypeAndSpec(element_D, text3, elementData.FamilyName, elementData.SystemType, text2);
                            m_dlgConfigMep.AddFamilyTypeAndSpec(element_D, text3, elementData.FamilyName, elementData.SystemType, text2, vecRule2[0].m_ElementName);
                        }
                        // A rule matches when a spec was chosen and either the rule is the only
                        // candidate or its spec name equals the choice. text4 holds the element
                        // name of the first match. elementNameCount stays 1 while every match has
                        // that same name. It rises above 1 at the first match with another name,
                        // and later matches are skipped.
                        string text4=null;
                        string text5=null;
                        string text6=text5;
                        bool flag=false;
                        if (m_dlgEleType_Spe!=null) {
                            int elementNameCount=0;
                            int matchedIndex = -1;
                            for (int ruleIndex = 0; ruleIndex < (int)vecRule2.size(); ruleIndex++) {
                                if (text2 != null && text2 != "" && (vecRule2.size()==1 || vecRule2[ruleIndex].m_specName==text2)) {
                                    flag=true;
                                    if (elementNameCount>=1 && vecRule2[ruleIndex].m_ElementName!=text4) {
                                        elementNameCount++;
                                    }
                                    if (elementNameCount==0) {
                                        elementNameCount=1;
                                    } else if (elementNameCount!=1) {
                                        continue;
                                    }
                                    text4=vecRule2[ruleIndex].m_ElementName;
                                    matchedIndex=ruleIndex;
                                    text6=text2;
                                    text5=vecRule2[ruleIndex].m_ElementName;
                                }
                            }
                            // A single element name resolves the element to the last matching rule
                            // with that name and keeps it off the page. For example, candidates
                            // (S, E1), (S, E1) with choice S resolve to the second one, while
                            // adding (S, E2) makes the count 2 and leaves the choice to the user.
                            if (elementNameCount==1) {
                                elementData.ResRule=vecRule2[matchedIndex];
                                continue;
                            }
                        }
                        // Unresolved elements are recorded with their candidate rules and system
                        // type, and text4 is reused as their entry key. The page then lists the
                        // chosen spec alone if no candidate matched it, the matched spec and
                        // element name if one did, and then every candidate's spec and element
                        // name.
                        elementId=element_D.Id.IntegerValue;
                        text4=elementData.FamilyName+"_"+$"{elementId}";
                        m_mapElementRes[element_D]=vecRule2;
                        m_mapElement_SystemType[element_D]=elementData.SystemType;
                        if (text2!="" && !flag) {
                            m_dlgConfigMep.AddFamilyTypeAndSpec(element_D, text4, elementData.FamilyName, elementData.SystemType, text2);
                        }
                        if (text6!=null && text5!=null && vecRule2.size() > 0) {
                            m_dlgConfigMep.AddFamilyTypeAndSpec(element_D, text4, elementData.FamilyName, elementData.SystemType, text6, text5);
                        }
                        for (int ruleIndex = 0; ruleIndex < (int)vecRule2.size(); ruleIndex++) {
                            m_dlgConfigMep.AddFamilyTypeAndSpec(element_D, text4, elementData.FamilyName, elementData.SystemType, vecRule2[ruleIndex].m_specName, vecRule2[ruleIndex].m_ElementName);
                        }
                    }
                }
                if (m_progress!=null) {
                    m_progress.Dispose();
                }
                m_dlgConfigMep.TopLevel = false;
                m_dlgConfigMep.FormBorderStyle = FormBorderStyle.None;
                m_dlgConfigMep.Dock = DockStyle.Fill;
                m_dlgMainForm.AddChildForm(m_dlgConfigMep);
                m_dlgConfigMep.Show();
                m_dlgConfigMep.BringToFront();
                break;
            }
        }

        /// <summary>
        /// On each Idling event while a document is active, the expansion data of the type-set,
        /// system-spec and polysemy pages that exist is saved into that document. With no active
        /// document, nothing is saved.
        /// </summary>
        protected void IdlingHandler(object sender, Autodesk.Revit.UI.Events.IdlingEventArgs e)
        {
            UIDocument activeUiDoc = m_commandData.Application.ActiveUIDocument;
            if (activeUiDoc == null) {
                return;
            }
            Document document = activeUiDoc.Document;
            m_dlgEleTypeSet?.SaveExpandData(document);
            m_dlgEleType_Spe?.SaveExpandData(document);
            m_dlgConfig?.SaveExpandData(document);
        }

        /// <summary>
        /// When the hooked document closes, every page is disposed and nulled, so the next Handle
        /// recreates them through initDlg against the new document.
        /// </summary>
        protected void doc_Closing(object sender, Autodesk.Revit.DB.Events.DocumentClosingEventArgs e)
        {
            m_dlgMainForm?.Dispose();
            m_dlgMainForm = null;
            m_dlgFloor?.Dispose();
            m_dlgFloor = null;
            m_dlgConfig?.Dispose();
            m_dlgConfig = null;
            m_dlgConfigMep?.Dispose();
            m_dlgConfigMep = null;
            m_dlgEleType_Spe?.Dispose();
            m_dlgEleType_Spe = null;
            m_dlgEleTypeSet?.Dispose();
            m_dlgEleTypeSet = null;
        }

        /// <summary>
        /// Steps back and reruns execCurStep, which redoes the work of the step reached. For
        /// example, going back to step 1 asks for the file again and collects and matches all
        /// elements anew.
        /// </summary>
        protected void button_preStep_Click(object sender, EventArgs e)
        {
            m_dlgMainForm.PreStep();
            execCurStep();
        }

        protected void button_NextStep_Click(object sender, EventArgs e)
        {
            // The floor page's type choice is checked at every step. While it is -1, the wizard
            // stays on the current step and shows a prompt instead.
            if (m_dlgFloor.TempType()==-1) {
                MessageBox.Show(Resources.export_seltype, Resources.mepForm_prompt, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            m_dlgMainForm.NextStep();
            execCurStep();
        }

        /// <summary>
        /// Hides the wizard instead of disposing it, so Handle can show it again. It then stops the
        /// floor page's timer, ends the export session and forces a full garbage collection.
        /// </summary>
        protected void button_Close_Click(object sender, EventArgs e)
        {
            m_dlgMainForm.Hide();
            CALMELIOExporterUtil.SelectFloorForm selectFloorForm = m_dlgFloor;
            if (selectFloorForm != null) {
                selectFloorForm.StopTimer();
            }
            End();
            GC.Collect(2);
        }

        /// <summary>
        /// Writes the building (named after the document unless a name is given) and one floor per
        /// selected level: elevation in m, height up to the next level of the document (0 for the
        /// top one); the first floor is the level nearest to ±0. Fills LevelToFloorMap.
        /// </summary>
        protected void MakeCALMELIOMetaData(string buildingName)
        {
            Document document = m_commandData.Application.ActiveUIDocument.Document;
            ulong building = CALMELIOWriter.Instance.AddBuilding(buildingName ?? document.Title);
            // Heights use the document's next level, not the next selected one. For example,
            // levels at 0, 3 and 6.5 m give heights 3, 3.5 and 0. With selected levels at -4 m and
            // 3 m, the 3 m level is marked first, and ties go to the earlier entry of m_levels.
            List<Level> levels = new FilteredElementCollector(document).OfClass(typeof(Level)).ToElements().OfType<Level>().OrderBy(Module1.GetElevationMeter).ToList();
            Level[] selected = m_levels.to_array();
            Level first = selected.OrderBy(l => Math.Abs(Module1.GetElevationMeter(l))).FirstOrDefault();
            foreach (Level level in selected) {
                double elevation = Module1.GetElevationMeter(level);
                int next = levels.FindIndex(l => l.Id == level.Id) + 1;
                double height = next > 0 && next < levels.Count ? Module1.GetElevationMeter(levels[next]) - elevation : 0.0;
                App.Rules.ElementsMatching.LevelToFloorMap[level] = CALMELIOWriter.Instance.AddFloor(level.Name, elevation, elevation, height, level == first, building);
            }
        }

        /// <summary>
        /// The export step: each element takes the rule chosen for it in the dialog (unchecked ones
        /// are not exported, those left unknown stay unknown), then the known and the unknown
        /// elements are written, the file is saved, the counts are reported, and the wizard starts
        /// over.
        /// </summary>
        protected void button_Exprot_Click(object sender, EventArgs e)
        {
            if (m_isMep) {
                m_dlgConfigMep.OkSet();
                // A paused MEP page cancels the export before any element is written.
                if (m_dlgConfigMep.IsPause()) {
                    return;
                }
            } else {
                m_dlgConfig.OkSet();
            }
            for (int i = 0; i < m_vecElementData._Mysize; i++) {
                ElementData elementData = m_vecElementData[i];
                if (elementData.IsGrid()) {
                    continue;
                }
                // MEP entries are looked up by the per-element key, others by family and type
                // name. An id of -1 drops the element from the export. A positive id sets its
                // rule, and any other id exports it with its current rule.
                int id = m_isMep ? m_dlgConfigMep.GetElementIDFromFamily(elementData.FamilyName + "_" + $"{elementData.Element_D.Id.IntegerValue}", elementData.SystemType)
                                 : m_dlgConfig.GetElementIDFromFamily(elementData.FamilyName, elementData.TypeName);
                elementData.IsExport = id != -1;
                if (id > 0) {
                    // A rule of the family for the chosen type, else the type's first rule.
                    CALMELIOElementTypeMatchingRule rule = null;
                    for (int j = 0; j < elementData.VecRule.size() && rule == null; j++) {
                        if ((int)elementData.VecRule[j].ElementType == id) {
                            rule = elementData.VecRule[j];
                        }
                    }
                    // Falls back to the rule registered for the id, and keeps the old ResRule when
                    // neither exists. For example, id 7 with candidates of types 3 and 7 takes the
                    // type-7 candidate.
                    elementData.ResRule = rule ?? App.Rules.GetElementRule((ElementTypeEnum)id) ?? elementData.ResRule;
                }
            }

            m_progress = new ProgressWorker(m_dlgMainForm);
            // Known elements are written before unknown ones. Both durations come from
            // Module1.clock and are divided by 1000 in the report.
            double start = Module1.clock();
            HandlKnownElements();
            double known = Module1.clock() - start;
            HandleUnknownElements();
            // This is the duration of the unknown-element pass alone.
            double unknown = Module1.clock() - start - known;
            m_progress.Dispose();
            m_progress = null;
            bool saved = CALMELIOWriter.Instance.SaveCALMELIOFile();

            string report = (saved ? Resources.export_save : Resources.export_savefailed) + ": " + m_strFilePath + "\n"
                + string.Format(Resources.export_elementcount, m_vecElementData._Mysize) + "\n"
                + string.Format(Resources.export_knowelement, ElementData.s_nKnowElementCount) + "\n"
                + string.Format(Resources.export_unknowelement, ElementData.s_nUnknowElementCount) + "\n"
                + string.Format(Resources.export_knowelementmill, known / 1000.0) + "\n"
                + string.Format(Resources.export_unknowelementmill, unknown / 1000.0);
            FileLog.Instance.WriteLine(report);
            TaskDialog taskDialog = new TaskDialog(Resources.export_export5d);
            taskDialog.MainContent = report;
            taskDialog.Show();

            // After the report, the session ends and the wizard returns to step 0. The floor page
            // is shown again for a new export in the still-visible main form.
            End();
            m_dlgMainForm.ClearStep();
            execCurStep();
        }

        /// <summary>
        /// Creates each missing page once, and hooks the main form's buttons only when that form is
        /// created, so repeated calls do not attach handlers twice. The current document is passed
        /// to the pages on every call, and the type-set page is always emptied.
        /// </summary>
        protected void initDlg()
        {
            if (m_dlgMainForm == null) {
                m_dlgMainForm = new CALMELIOExporterUtil.MainForm();
                m_dlgMainForm.button_preStep.Click+=button_preStep_Click;
                m_dlgMainForm.button_NextStep.Click+=button_NextStep_Click;
                m_dlgMainForm.button_Export.Click+=button_Exprot_Click;
                m_dlgMainForm.button_Close.Click+=button_Close_Click;
            }
            if (m_dlgFloor == null) {
                m_dlgFloor = new CALMELIOExporterUtil.SelectFloorForm();
                m_dlgFloor.Init(m_commandData.Application.ActiveUIDocument.Document);
            }
            if (m_dlgConfig == null) {
                m_dlgConfig=new CALMELIOExporterUtil.PolysemyConfigure(App.Rules.GetSpecName_ElementName(), App.Rules.GetElementName_ID());
            }
            m_dlgConfig.SetCommandData(m_commandData.Application.ActiveUIDocument.Document);
            if (m_dlgConfigMep == null) {
                m_dlgConfigMep=new CALMELIOExporterUtil.MepConfigure(App.Rules.GetSpecName_ElementNameMep(), App.Rules.GetElementName_ID());
            }
            m_dlgConfigMep.SetCommandData(m_commandData.Application.ActiveUIDocument.Document);
            if (m_dlgEleType_Spe == null) {
                m_dlgEleType_Spe = new CALMELIOExporterUtil.ElementSystemType_Spec();
                m_dlgEleType_Spe.SetSpecToSystem(App.Rules.GetSpecToSystem());
            }
            m_dlgEleType_Spe.SetCommandData(m_commandData.Application.ActiveUIDocument.Document);
            if (m_dlgEleTypeSet == null) {
                m_dlgEleTypeSet = new CALMELIOExporterUtil.ElementTypeSet();
            }
            m_dlgEleTypeSet.Clear();
        }

        /// <summary>
        /// Disposes the vector entries that are disposable, then erases all of them. Step 1 calls
        /// it before matching, so data from an earlier run does not mix into the new one.
        /// </summary>
        protected void Clear()
        {
            for (int i = 0; i < (int)m_vecElementData._Mysize; i++) {
                if (m_vecElementData[i] is IDisposable disposable) {
                    disposable.Dispose();
                }
            }
            m_vecElementData.erase_n(0, m_vecElementData._Mysize);
        }

        public void EmptyHook()
        {
        }

        /// <summary>
        /// The base class is disposed first. The finally block still disposes the vector and the
        /// five maps if that throws. When called with disposing false, only the base is reached.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing) {
                try {
                    base.Dispose(true);
                } finally {
                    IDisposable disposable = m_vecElementData;
                    disposable.Dispose();
                    disposable = m_mapElement_Simlar;
                    disposable.Dispose();
                    disposable = m_mapElement_Mep;
                    disposable.Dispose();
                    disposable = m_mapElement_SystemType;
                    disposable.Dispose();
                    disposable = m_mapElementRes;
                    disposable.Dispose();
                    disposable = m_mapMeta;
                    disposable.Dispose();
                }
                return;
            }
            base.Dispose(false);
        }
    }
}
