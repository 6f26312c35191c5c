using System;
using System.IO;
using System.Collections.Generic;

using Braletor.Common.Xml;
using Braletor.GEP.Core;
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// BRITETIXModel XML 读取器，用于实现从XML文件读取GSPModel对象
    /// </summary>
    public class BRITETIXModelXMLReader : IGSPModelXMLReader
    {
        /// <summary>
        /// Numeric form of FDataVersion from BRITETIXHelper.EvaluateVersion, compared against
        /// thresholds such as "1.3.8"; set by DoReadSchema and the single-database Read,
        /// temporarily overridden inside ReadDatabaseSchema, and reused unchanged by
        /// ReadData(node), which never reads a version itself.
        /// </summary>
        private int FDataVerValue;
        /// <summary>
        /// Set by the file-based Read overloads from File.Exists(AFileName + ".log") and reset to
        /// false by the stream Read overloads; only DoRead reads it, and reading a node directly
        /// keeps whatever value an earlier call left.
        /// </summary>
        private bool FCommandLogFileExists;
        /// <summary>
        /// Passed to every BRITETIXTableXMLReader this class creates, for both schema and data
        /// reading.
        /// </summary>
        private bool FSimpleDataIntf;
        /// <summary>
        /// Version string handed to each table reader; empty until a schema read or single-database
        /// Read sets it.
        /// </summary>
        private string FDataVersion;

        //传人FTF/PT，是否只读取简化的xml结构
        public BRITETIXModelXMLReader(bool ASimpleDataIntf)
        {
            FSimpleDataIntf = ASimpleDataIntf;
            FDataVersion = string.Empty;
        }

        /// <summary>
        /// 读XML
        /// AForceMode中，-1：表示使用XML中的模式；0-4：表示强制使用该模式，
        /// AReadonly表示内容是否只读，如果AForceMode不是-1且XML中的模式已读取完毕，那么将调用Readonly切换到正确模式
        /// </summary>
        private void DoRead(IXMLNode AXMLNode, IGSPModel AModel, int AForceMode, bool AReadonly)
        {
            if (AXMLNode == null)
            {
                BRITETIXException.BRITETIXError("XML节点不能为空");
            }
            //读schema
            TGSPMode ATempMode = AModel.Mode;
            // AFmDesignMode only records whether an a:Mode element exists, because AOldMode falls
            // back to gmLoad when it is absent and the two cases must be told apart later.
            bool AFmDesignMode = (AXMLNode.Childs["a:Mode"] != null);
            TGSPMode AOldMode = (TGSPMode)BRITETIXHelper.ReadIntFromXML(AXMLNode, "a:Mode", (int)TGSPMode.gmLoad);
            // Leaves the model in design mode, not read-only, with every table's Tag pointing at
            // its XML node for the data pass below.
            DoReadSchema(AXMLNode, AModel);
            // A file saved in design mode carries schema only: the model stays in design mode
            // unless a mode is forced, AReadonly is not applied, and the table Tags stay set.
            if (AOldMode == TGSPMode.gmDesign)
            {
                if (AForceMode != -1)
                {
                    AModel.Mode = (TGSPMode)AForceMode;
                }
                return;
            }
            // Rows are loaded in gmLoad mode; the final mode is chosen after all databases are
            // read.
            AModel.Mode = TGSPMode.gmLoad;
            //读data
            IGSPModelModeSwitchOptimize AModelOptimize = AModel as IGSPModelModeSwitchOptimize;
            // Checks are skipped only for a file saved in runtime mode with no command log; e.g.
            // runtime with "x.gsp.log" present gives false for both flags, runtime without it
            // gives true.
            AModelOptimize.IgnoreRefreshCalcField = (AOldMode == TGSPMode.gmRuntime) && !FCommandLogFileExists;
            AModelOptimize.IgnoreCheckConstraint = (AOldMode == TGSPMode.gmRuntime) && !FCommandLogFileExists;
            try
            {
                int i;
                for (i = 0; i < AModel.DatabaseCount; i++)
                {
                    // ReadDatabaseData consumes and clears the Tag of every table in this
                    // database.
                    ReadDatabaseData(AModel[i]);
                }
                // Older formats (below 1.3.8) switch mode before read-only, newer ones set
                // read-only first; with no forced mode, the older branch always returns to the
                // pre-call mode ATempMode.
                if (FDataVerValue < BRITETIXHelper.EvaluateVersion("1.3.8"))
                {
                    if (AForceMode != -1)
                    {
                        AModel.Mode = (TGSPMode)AForceMode;
                    }
                    else
                    {
                        AModel.Mode = ATempMode;
                    }
                    AModel.Readonly = AReadonly;
                }
                else
                {
                    AModel.Readonly = AReadonly;
                    // Newer format: a forced mode wins; otherwise the saved a:Mode is used only if
                    // the element existed. E.g. a 1.4.0 file with Mode = runtime ends in runtime;
                    // a file without Mode ends in ATempMode, not the gmLoad default.
                    if (AForceMode != -1)
                    {
                        AModel.Mode = (TGSPMode)AForceMode;
                    }
                    else if (AFmDesignMode)
                    {
                        AModel.Mode = AOldMode;
                    }
                    else
                    {
                        AModel.Mode = ATempMode;
                    }
                }
            }
            finally
            {
                // Both optimization flags are reset even when a table read throws, so later edits
                // on the model are refreshed and checked normally.
                AModelOptimize.IgnoreRefreshCalcField = false;
                AModelOptimize.IgnoreCheckConstraint = false;
            }
        }

        /// <summary>
        /// 从指定的XMLDoc中读取数据到AModel中，
        /// AReadonly表示读取完毕后AModel是否设置为只读
        /// </summary>
        public void Read(IXMLDocument AXMLDoc, IGSPModel AModel, bool AReadonly)
        {
            // Validates the document and its root, then goes through Read(node) to DoRead with no
            // forced mode (-1).
            if (AXMLDoc == null)
            {
                BRITETIXException.BRITETIXError("XML节点不能为空");
            }
            if (AXMLDoc.DocumentElement == null)
            {
                BRITETIXException.BRITETIXError("XML文档没有找到根节点");
                return;
            }
            this.Read(AXMLDoc.DocumentElement, AModel, AReadonly);
        }

        /// <summary>
        /// Same as the overload above, but the mode after loading is forced to AForceMode.
        /// </summary>
        public void Read(IXMLDocument AXMLDoc, IGSPModel AModel, TGSPMode AForceMode, bool AReadonly)
        {
            if (AXMLDoc == null)
            {
                BRITETIXException.BRITETIXError("XML节点不能为空");
            }
            if (AXMLDoc.DocumentElement == null)
            {
                BRITETIXException.BRITETIXError("XML文档没有找到根节点");
                return;
            }
            this.Read(AXMLDoc.DocumentElement, AModel, AForceMode, AReadonly);
        }

        /// <summary>
        /// 真正实现从XMLNode中读取AModel的schema
        /// </summary>
        private void DoReadSchema(IXMLNode AXMLNode, IGSPModel AModel)
        {
            if (AXMLNode == null)
            {
                BRITETIXException.BRITETIXError("XML节点不能为空");
            }
            //进入Design状态
            AModel.Mode = TGSPMode.gmDesign;
            // Design mode and a writable model are set before Clear, and the model stays in design
            // mode for the whole schema pass.
            AModel.Readonly = false;
            //清除模型内容
            AModel.Clear();
            //获取版本号，优先从属性上读取
            if (AXMLNode.HasAttribute("DataFormatVersion"))
            {
                // The DataFormatVersion attribute takes precedence over the a:Version child
                // element.
                FDataVersion = AXMLNode.Attributes["DataFormatVersion"].AsString;
            }
            else
            {
                FDataVersion = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:Version");
            }
            // Kept in fields so that the data pass and the table readers use the version of this
            // document.
            FDataVerValue = BRITETIXHelper.EvaluateVersion(FDataVersion);
            // Formats below 1.0.2 are rejected before anything else is read.
            if (FDataVerValue < BRITETIXHelper.EvaluateVersion("1.0.2"))
            {
                BRITETIXException.BRITETIXErrorFmt(string.Format("当前数据版本为[{0}]，读取类不支持", FDataVersion));
            }
            if (AXMLNode.HasAttribute("BizVersion"))
            {
                AModel.BizVersion = AXMLNode.Attributes["BizVersion"].AsString;
            }
            else
            {
                // BizVersion is reset to empty when the attribute is absent, so a value from an
                // earlier load does not remain after Clear.
                AModel.BizVersion = "";
            }

            // Files below 1.1.7 carry no model name, so the fixed name "Model" is used.
            if (FDataVerValue < BRITETIXHelper.EvaluateVersion("1.1.7"))
            {
                AModel.Name = "Model";
            }
            else
            {
                AModel.Name = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:Name");
            }
            AModel.AliasName = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:AliasName");
            // DisplayName, ExtData, Remark and RequiredTriggerDLLFiles default to empty strings
            // when their elements are missing.
            AModel.DisplayName = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:DisplayName", "");
            AModel.ExtData = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:ExtData", "");
            BRITETIXExtPropDefsXMLReader.Read(AXMLNode.Childs["c:ExtPropDefs"], AModel.ExtPropDefs);
            AModel.Remark = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:Remark", "");
            AModel.RequiredTriggerDLLFiles = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:RequiredTriggerDLLFiles", "");

            BRITETIXConstDefsXMLReader.Read(AXMLNode.Childs["c:ConstDefs"], AModel.ConstDefs);

            //读数据库
            IXMLNode AXMLDBS = AXMLNode.Childs["c:Databases"];
            // A missing c:Databases node yields a model with no databases; only children named
            // o:Database (case-insensitive) are read and all other children are skipped.
            if (AXMLDBS != null)
            {
                IGSPDatabase ADatabase;
                foreach (IXMLNode AXMLDB in AXMLDBS.Childs)
                {
                    if (String.Compare(AXMLDB.Name, "o:Database", true) == 0)
                    {
                        // The database is filled before it is added; passing "" keeps the version
                        // fields this method has just read.
                        ADatabase = AModel.New("", "");
                        ReadDatabaseSchema(AXMLDB, ADatabase, "");
                        AModel.Add(ADatabase);
                    }
                }
            }
        }
        /// <summary>
        /// 从指定的XMLDoc中读取数据到AModel中，
        /// AReadonly表示读取完毕后AModel是否设置为只读
        /// </summary>
        public void ReadData(IXMLDocument AXMLDoc, IGSPModel AModel, bool AReadonly)
        {
            // Validates the document and its root, then reads data only into a model whose schema
            // is already loaded.
            if (AXMLDoc == null)
            {
                BRITETIXException.BRITETIXError("XML节点不能为空");
            }
            if (AXMLDoc.DocumentElement == null)
            {
                BRITETIXException.BRITETIXError("XML文档没有找到根节点");
                return;
            }
            this.ReadData(AXMLDoc.DocumentElement, AModel, AReadonly);
        }

        /// <summary>
        /// Points each table's Tag at its o:Table node so ReadDatabaseData can read rows into an
        /// existing schema. Databases are matched by a:Name and tables by TableSchema NameSpace and
        /// Name, all case-insensitive; if anything fails, every Tag is cleared and the exception is
        /// rethrown, so no table keeps a partial match.
        /// </summary>
        public void ReadData_DoSetTag(IXMLNode AXMLNode, IGSPModel AModel, bool AReadonly)
        {
            #region
            // 设置节点

            IXMLNode AXMLDBS = AXMLNode.Childs["c:Databases"];
            if (AXMLDBS == null)
            {
                BRITETIXException.BRITETIXError("XML节点不能为空");
            }
            try
            {
                for (int i = 0; i < AModel.DatabaseCount; i++)
                {
                    IXMLNode AXMLDB = null;
                    // The fast path tries the child at the same index first. E.g. model [A, B]
                    // against XML [A, B] matches by position; against XML [B, A], database A fails
                    // at index 0 and the scan below finds it at index 1.
                    if (i < AXMLDBS.Childs.Count && AXMLDBS.Childs[i].Name.ToLower().Equals("o:Database".ToLower()) && BRITETIXHelper.ReadStrFromXML(AXMLDBS.Childs[i], "a:Name").ToLower().Equals(AModel[i].Name.ToLower()))
                    {
                        AXMLDB = AXMLDBS.Childs[i];
                    }
                    else
                    {
                        for (int j = 0; j < AXMLDBS.Childs.Count; j++)
                        {
                            if (AXMLDBS.Childs[j].Name.ToLower().Equals("o:Database".ToLower()) && BRITETIXHelper.ReadStrFromXML(AXMLDBS.Childs[j], "a:Name").ToLower().Equals(AModel[i].Name.ToLower()))
                            {
                                AXMLDB = AXMLDBS.Childs[j];
                                break;
                            }
                        }
                    }
                    if (AXMLDB == null)
                    {
                        BRITETIXException.BRITETIXError(string.Format("数据库{0}不存在", AModel[i].Name));
                    }
                    // Each matched database node must have a c:Tables child.
                    IXMLNode AXMLTabs = AXMLDB.Childs["c:Tables"];
                    if (AXMLTabs == null)
                    {
                        BRITETIXException.BRITETIXError("XML节点不能为空");
                    }
                    for (int j = 0; j < AModel[i].Tables.Count; j++)
                    {
                        IXMLNode AXMLTab = null;
                        // The positional check first makes sure o:TableSchema exists before
                        // reading its NameSpace and Name.
                        if (j < AXMLTabs.Childs.Count && AXMLTabs.Childs[j].Name.ToLower().Equals("o:Table".ToLower()) && AXMLTabs.Childs[j].Childs["o:TableSchema"] != null && BRITETIXHelper.ReadStrFromXML(AXMLTabs.Childs[j].Childs["o:TableSchema"], "a:NameSpace").ToLower().Equals(AModel[i].Tables[j].NameSpace.ToLower()) && BRITETIXHelper.ReadStrFromXML(AXMLTabs.Childs[j].Childs["o:TableSchema"], "a:Name").ToLower().Equals(AModel[i].Tables[j].Name.ToLower()))
                        {
                            AXMLTab = AXMLTabs.Childs[j];
                        }
                        else
                        {
                            // During the scan, an o:Table without o:TableSchema raises an error
                            // instead of being skipped.
                            for (int k = 0; k < AXMLTabs.Childs.Count; k++)
                            {
                                if (AXMLTabs.Childs[k].Name.ToLower().Equals("o:Table".ToLower()))
                                {
                                    IXMLNode tempNode = AXMLTabs.Childs[k].Childs["o:TableSchema"];
                                    if (tempNode == null)
                                    {
                                        BRITETIXException.BRITETIXError("XML节点不能为空");
                                    }
                                    if (BRITETIXHelper.ReadStrFromXML(tempNode, "a:NameSpace").ToLower().Equals(AModel[i].Tables[j].NameSpace.ToLower()) && BRITETIXHelper.ReadStrFromXML(tempNode, "a:Name").ToLower().Equals(AModel[i].Tables[j].Name.ToLower()))
                                    {
                                        AXMLTab = AXMLTabs.Childs[k];
                                        break;
                                    }
                                }
                            }
                        }
                        if (AXMLTab == null)
                        {
                            BRITETIXException.BRITETIXError(string.Format("表{0}不存在", AModel[i].Tables[j].Name));
                        }
                        // The Tag remains set until ReadDatabaseData reads the rows and clears it.
                        AModel[i].Tables[j].Tag = AXMLTab;
                    }
                }
            }
            catch
            {
                // Clears the Tags on all tables, including ones matched before the failure.
                for (int i = 0; i < AModel.DatabaseCount; i++)
                {
                    for (int j = 0; j < AModel[i].Tables.Count; j++)
                    {
                        AModel[i].Tables[j].Tag = null;
                    }
                }
                throw;
            }
            #endregion
        }
        /// <summary>
        /// 真正实现从XMLNode中读取AModel的data
        /// </summary>
        public void ReadData(IXMLNode AXMLNode, IGSPModel AModel, bool AReadonly)
        {
            // Reads data only; the version thresholds use whatever FDataVerValue an earlier schema
            // read on this reader left, and the model's mode before the call is restored at the
            // end.
            if (AXMLNode == null)
            {
                BRITETIXException.BRITETIXError("XML节点不能为空");
            }
            TGSPMode AOldMode = AModel.Mode;
            try
            {
                // The saved mode only decides whether calc-field refresh and constraint checks are
                // skipped; unlike DoRead, a command log file is not considered here.
                TGSPMode ANewMode = (TGSPMode)BRITETIXHelper.ReadIntFromXML(AXMLNode, "a:Mode", (int)TGSPMode.gmLoad);

                // Must run before switching to load mode, because ReadDatabaseData reads the Tags
                // this call sets.
                this.ReadData_DoSetTag(AXMLNode, AModel, AReadonly);
                AModel.Mode = TGSPMode.gmLoad;
                IGSPModelModeSwitchOptimize AModelOptimize = AModel as IGSPModelModeSwitchOptimize;
                AModelOptimize.IgnoreRefreshCalcField = ANewMode == TGSPMode.gmRuntime;
                AModelOptimize.IgnoreCheckConstraint = ANewMode == TGSPMode.gmRuntime;
                try
                {
                    int i;
                    for (i = 0; i < AModel.DatabaseCount; i++)
                    {
                        ReadDatabaseData(AModel[i]);
                    }
                    // Both branches end in the pre-call mode and differ only in whether Readonly
                    // is applied before or after the mode switch.
                    if (FDataVerValue < BRITETIXHelper.EvaluateVersion("1.3.8"))
                    {
                        AModel.Mode = AOldMode;
                        AModel.Readonly = AReadonly;
                    }
                    else
                    {
                        AModel.Readonly = AReadonly;
                        AModel.Mode = AOldMode;
                    }
                }
                finally
                {
                    // Flags are cleared even if a table read fails; the outer finally then
                    // restores the pre-call mode.
                    AModelOptimize.IgnoreRefreshCalcField = false;
                    AModelOptimize.IgnoreCheckConstraint = false;
                }
            }
            finally
            {
                AModel.Mode = AOldMode;
            }
        }

        //从流中获取
        public void ReadData(Stream AStream, IGSPModel AModel, bool AReadonly)
        {
            if (AStream == null)
            {
                BRITETIXException.BRITETIXError("流非法");
            }
            // The stream is parsed with XMLUtils.LoadFromStream, unlike the Read(Stream)
            // overloads, which use BRITETIXEncrypt.DecryptStreamToDoc.
            IXMLDocument XMLDoc = XMLUtils.LoadFromStream(AStream, false, false, false);
            try
            {
                if (XMLDoc.DocumentElement != null)
                {
                    ReadData(XMLDoc, AModel, AReadonly);
                }
                else
                {
                    BRITETIXException.BRITETIXError("流非法");
                }
            }
            finally
            {
                // Only the local reference is cleared; nothing is closed or disposed here.
                XMLDoc = null;
            }
        }

        /// <summary>
        /// 从指定文件中读取数据到AModel中
        /// </summary>
        public void ReadData(string AFileName, IGSPModel AModel, bool AReadonly)
        {
            if (!File.Exists(AFileName))
            {
                BRITETIXException.BRITETIXErrorFmt(string.Format("文件{0}不存在", AFileName));
            }
            // Files are parsed through BRITETIXEncrypt.DecryptFileToDoc; the root element is
            // passed straight to the node overload.
            IXMLDocument XMLDoc = BRITETIXEncrypt.DecryptFileToDoc(AFileName);
            try
            {
                if (XMLDoc.DocumentElement != null)
                {
                    ReadData(XMLDoc.DocumentElement, AModel, AReadonly);
                }
                else
                {
                    BRITETIXException.BRITETIXError("配置文件非法");
                }
            }
            finally
            {
                XMLDoc = null;
            }
        }

        /// <summary>
        /// A new table reader per table gets the current version and simple-structure flag, reads
        /// the rows from the node in the table's Tag, and then the Tag is cleared, so another data
        /// pass needs the Tags set again (by a schema read or ReadData_DoSetTag).
        /// </summary>
        private void ReadDatabaseData(IGSPDatabase ADatabase)
        {
            for (int i = 0; i < ADatabase.Tables.Count; i++)
            {
                BRITETIXTableXMLReader tableXMLReader = new BRITETIXTableXMLReader(FDataVersion, FSimpleDataIntf);
                tableXMLReader.ReadData((IXMLNode)ADatabase.Tables[i].Tag, ADatabase.Tables[i]);
                ADatabase.Tables[i].Tag = null;
            }
        }

        /// <summary>
        /// AFieldSchema对应的AMasterDefs，在ADatabase中设置关连
        /// </summary>
        public void ReadDatabaseSchema_SetMasterInfo(IGSPForeignKeyFieldSchema AFieldSchema, IList<TGSPMasterDef> AMasterDefs, IGSPDatabase ADatabase)
        {
            // Without master definitions there is nothing to resolve.
            if (AMasterDefs == null)
            {
                return;
            }
            // A field whose master table is already set is left unchanged.
            if (!String.IsNullOrEmpty(AFieldSchema.MasterTableName))
            {
                return;
            }
            // Every definition is checked and later matches overwrite earlier ones. E.g. field
            // "DeptID" with definitions [Dept (key DeptID), Emp (key EmpID)] gets Dept's full name
            // and Dept's Aggregate value.
            for (int i = 0; i < AMasterDefs.Count; i++)
            {
                IGSPTable AM = ADatabase.Tables.Find(AMasterDefs[i].MasterName);
                if (String.Compare(AM.TableSchema.PrimaryKey, AFieldSchema.FieldName, true) == 0)
                {
                    AFieldSchema.MasterTableName = AM.FullName;
                    AFieldSchema.Aggregate = AMasterDefs[i].Aggregate;
                }
            }
        }

        /// <summary>
        /// 读取ADatabase的Schema，如果AXMLNode为空，那么认为ADatabase为新构建的空数据库，
        /// ADataVersion不为空时，读取期间使用该数据版本
        /// </summary>
        public void ReadDatabaseSchema(IXMLNode AXMLNode, IGSPDatabase ADatabase, string ADataVersion = "")
        {
            int i;
            int j;
            IXMLNode AXMLTables;
            TGSPTableKind ATabKind;
            IGSPTable ATable;
            BRITETIXTableXMLReader ATableReader;
            IGSPFieldSchema AFS;
            bool AIsTablesLoad;
            string ATmp;
            int ATmp2;
            // The shared version fields are saved here and restored in the finally block, so an
            // ADataVersion override only lasts for this call.
            ATmp = FDataVersion;
            ATmp2 = FDataVerValue;
            if (!string.IsNullOrEmpty(ADataVersion))
            {
                FDataVersion = ADataVersion;
                FDataVerValue = BRITETIXHelper.EvaluateVersion(FDataVersion);
            }
            try
            {
                // Tables are cleared before the null check, so a null node leaves an empty
                // database.
                ADatabase.Tables.Clear();
                if (AXMLNode == null)
                {
                    return;
                }
                // Name and AliasName are filled only when empty, so names already set by the
                // caller are kept.
                if (string.IsNullOrEmpty(ADatabase.Name))
                {
                    ADatabase.Name = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:Name");
                }
                if (string.IsNullOrEmpty(ADatabase.AliasName))
                {
                    ADatabase.AliasName = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:AliasName");
                }
                ADatabase.DisplayName = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:DisplayName", "");
                ADatabase.ExtData = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:ExtData", "");
                BRITETIXExtPropDefsXMLReader.Read(AXMLNode.Childs["c:ExtPropDefs"], ADatabase.ExtPropDefs);

                BRITETIXScriptsXMLReader.Read(AXMLNode.Childs["c:Scripts"], ADatabase.Scripts);

                ADatabase.Remark = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:Remark", "");
                // LogCommand defaults to true when the element is missing.
                ADatabase.LogCommand = BRITETIXHelper.ReadBoolFromXML(AXMLNode, "a:LogCommand", true);

                BRITETIXConstDefsXMLReader.Read(AXMLNode.Childs["c:ConstDefs"], ADatabase.ConstDefs);

                // Before 1.9.17 tables sit under c:DataSets; the FDataVerValue > 0 guard sends a
                // value of zero to c:Tables.
                if (FDataVerValue > 0 && FDataVerValue < BRITETIXHelper.EvaluateVersion("1.9.17"))
                {
                    AXMLTables = AXMLNode.Childs["c:DataSets"];
                }
                else
                {
                    AXMLTables = AXMLNode.Childs["c:Tables"];
                }
                if (AXMLTables != null)
                {
                    foreach (IXMLNode AXMLTable in AXMLTables.Childs)
                    {
                        AIsTablesLoad = String.Compare(AXMLTable.Name, @"o:Table", true) == 0;
                        if (AIsTablesLoad)
                        {
                            // The TableKind attribute selects the kind of table the collection
                            // creates.
                            ATabKind = (TGSPTableKind)AXMLTable.Attributes["TableKind"].AsInteger;
                            ATable = ADatabase.Tables.New(ATabKind);
                            // The Tag is set before ReadSchema and holds the node for a later data
                            // pass.
                            ATable.Tag = AXMLTable;
                            ATableReader = new BRITETIXTableXMLReader(FDataVersion, FSimpleDataIntf);
                            ATableReader.ReadSchema(AXMLTable, ATable);
                            ADatabase.Tables.Add(ATable);
                        }
                    }
                }
                // For formats before 1.8.16, the table readers leave master definitions in
                // TableSchema.Tag; they are resolved only after all tables exist, because the
                // master lookup searches the whole database.
                if (FDataVerValue < BRITETIXHelper.EvaluateVersion("1.8.16"))
                {
                    for (i = 0; i < ADatabase.Tables.Count; i++)
                    {
                        ATable = ADatabase.Tables[i];
                        IList<TGSPMasterDef> AMasterDefs = ATable.TableSchema.Tag as IList<TGSPMasterDef>;
                        if (AMasterDefs != null && AMasterDefs.Count > 0)
                        {
                            for (j = 0; j < ATable.TableSchema.FieldSchemas.Count; j++)
                            {
                                AFS = ATable.TableSchema.FieldSchemas[j];
                                if (AFS.FieldKind == TGSPFieldKind.fkForeignKey)
                                {
                                    ReadDatabaseSchema_SetMasterInfo(AFS as IGSPForeignKeyFieldSchema, AMasterDefs, ADatabase);
                                }
                            }
                            // The schema Tag is cleared only for tables that had master
                            // definitions.
                            ATable.TableSchema.Tag = null;
                        }
                    }
                }
            }
            finally
            {
                // Restored even if reading throws, so a failed override does not change later
                // reads on this instance.
                FDataVersion = ATmp;
                FDataVerValue = ATmp2;
            }
        }

        /// <summary>
        /// 读取ADatabase的Schema和Data
        /// </summary>
        public void Read(IXMLNode AXMLNode, IGSPDatabase ADatabase, string ADatabaseName)
        {
            // Loads one named database from a model document into a standalone database, schema
            // first and then data.
            if (AXMLNode == null)
            {
                BRITETIXException.BRITETIXError("XML节点不能为空");
            }
            if (ADatabase == null)
            {
                BRITETIXException.BRITETIXError("数据库对象指针为空");
            }
            // A database that already belongs to a model cannot be loaded on its own.
            if (!ADatabase.IsAlone())
            {
                BRITETIXException.BRITETIXError("数据库已在模型中，不允许单独装载");
            }
            //获取版本号，版本号是GSPModel标识，但只要DatabaseSchema未发生变化，版本号不用改变
            //为了GSPModel在不同GAP/SCP下的多态，这里需要优先从属性里读取
            if (AXMLNode.HasAttribute("DataFormatVersion"))
            {
                // The version is read the same way as in DoReadSchema and stays in the fields
                // after this call.
                FDataVersion = AXMLNode.Attributes["DataFormatVersion"].AsString;
            }
            else
            {
                FDataVersion = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:Version");
            }
            FDataVerValue = BRITETIXHelper.EvaluateVersion(FDataVersion);
            if (FDataVerValue < BRITETIXHelper.EvaluateVersion("1.0.2"))
            {
                BRITETIXException.BRITETIXErrorFmt(string.Format("当前数据版本为[{0}]，读取类不支持", FDataVersion));
            }
            IXMLNode AXMLDBS = AXMLNode.Childs["c:Databases"];
            if (AXMLDBS != null)
            {
                string ATemp;
                // The first o:Database whose a:Name matches ADatabaseName case-insensitively is
                // used; any later ones are ignored.
                foreach (IXMLNode AXMLDB in AXMLDBS.Childs)
                {
                    if (AXMLDB.Name.ToLower().Equals("o:Database".ToLower()))
                    {
                        ATemp = BRITETIXHelper.ReadStrFromXML(AXMLDB, "a:Name");
                        if (ATemp.ToLower().Equals(ADatabaseName.ToLower()))
                        {
                            // Schema is read in design mode, which also sets each table's Tag; the
                            // database is then in load mode for ReadDatabaseData and stays in
                            // gmLoad afterward.
                            ADatabase.Mode = TGSPMode.gmDesign;
                            ReadDatabaseSchema(AXMLDB, ADatabase);
                            ADatabase.Mode = TGSPMode.gmLoad;
                            ReadDatabaseData(ADatabase);
                            return;
                        }
                    }
                }
            }
            // Reached when c:Databases is missing or no database has the requested name.
            BRITETIXException.BRITETIXErrorFmt(string.Format("数据库[{0}]没找到", ADatabaseName));
        }

        /// <summary>
        /// 读取ADatabase的Schema和Data
        /// </summary>
        public void Read(IXMLDocument AXMLDoc, IGSPDatabase ADatabase, string ADatabaseName)
        {
            // Validates the document and its root, then loads the named database from the root
            // element.
            if (AXMLDoc == null)
            {
                BRITETIXException.BRITETIXError("XML节点不能为空");
            }
            if (AXMLDoc.DocumentElement == null)
            {
                BRITETIXException.BRITETIXError("XML文档没有找到根节点");
                return;
            }
            this.Read(AXMLDoc.DocumentElement, ADatabase, ADatabaseName);
        }

        /// <summary>
        /// 装载配置信息
        /// </summary>
        public void Read(string AFileName, IGSPDatabase ADatabase, string ADatabaseName)
        {
            if (!File.Exists(AFileName))
            {
                BRITETIXException.BRITETIXErrorFmt(string.Format("文件{0}不存在", AFileName));
            }
            // Records whether a command log sits next to the file; only DoRead uses this flag.
            FCommandLogFileExists = File.Exists(AFileName + ".log");
            IXMLDocument XMLDoc = BRITETIXEncrypt.DecryptFileToDoc(AFileName);
            try
            {
                if (XMLDoc.DocumentElement != null)
                {
                    Read(XMLDoc.DocumentElement, ADatabase, ADatabaseName);
                }
                else
                {
                    BRITETIXException.BRITETIXError("配置文件非法");
                }
            }
            finally
            {
                XMLDoc = null;
            }
        }

        /// <summary>
        /// Streams have no companion log file, so the flag is reset before decrypting.
        /// </summary>
        public void Read(Stream AStream, IGSPDatabase ADatabase, string ADatabaseName)
        {
            FCommandLogFileExists = false;
            IXMLDocument XMLDoc = BRITETIXEncrypt.DecryptStreamToDoc(AStream);
            try
            {
                if (XMLDoc.DocumentElement != null)
                {
                    Read(XMLDoc.DocumentElement, ADatabase, ADatabaseName);
                }
                else
                {
                    BRITETIXException.BRITETIXError("配置文件非法");
                }
            }
            finally
            {
                XMLDoc = null;
            }
        }

        /// <summary>
        /// 装载配置信息
        /// ForceMode表示装载完毕后模式，如果为gmDesign，那么表示即进入设计模式；
        /// 当为gmRuntime表示进入设计模式后，然后迅速再切换为运行态
        /// </summary>
        public void Read(Stream AStream, IGSPModel AModel, TGSPMode AForceMode, bool AReadonly)
        {
            // The stream is decrypted, then the root is read with the forced mode applied after
            // loading.
            FCommandLogFileExists = false;
            IXMLDocument XMLDoc = BRITETIXEncrypt.DecryptStreamToDoc(AStream);
            try
            {
                if (XMLDoc.DocumentElement != null)
                {
                    Read(XMLDoc.DocumentElement, AModel, AForceMode, AReadonly);
                }
                else
                {
                    BRITETIXException.BRITETIXError("配置文件非法");
                }
            }
            finally
            {
                XMLDoc = null;
            }
        }

        /// <summary>
        /// Same as above, but the mode comes from the XML or the model's mode before the call.
        /// </summary>
        public void Read(Stream AStream, IGSPModel AModel, bool AReadonly)
        {
            FCommandLogFileExists = false;
            IXMLDocument XMLDoc = BRITETIXEncrypt.DecryptStreamToDoc(AStream);
            try
            {
                if (XMLDoc.DocumentElement != null)
                {
                    Read(XMLDoc.DocumentElement, AModel, AReadonly);
                }
                else
                {
                    BRITETIXException.BRITETIXError("配置文件非法");
                }
            }
            finally
            {
                XMLDoc = null;
            }
        }

        /// <summary>
        /// 装载配置信息
        /// </summary>
        public void Read(string AFileName, IGSPModel AModel, bool AReadonly)
        {
            // Missing files are reported before the log check and decryption.
            if (!File.Exists(AFileName))
            {
                BRITETIXException.BRITETIXErrorFmt(string.Format("文件{0}不存在", AFileName));
            }
            // The command log flag must be set before DoRead runs, since it decides whether calc
            // fields are refreshed and constraints checked while loading.
            FCommandLogFileExists = File.Exists(AFileName + ".log");
            IXMLDocument XMLDoc = BRITETIXEncrypt.DecryptFileToDoc(AFileName);
            if (XMLDoc.DocumentElement != null)
            {
                this.Read(XMLDoc.DocumentElement, AModel, AReadonly);
                return;
            }
            BRITETIXException.BRITETIXError("配置文件非法");
        }

        /// <summary>
        /// 装载配置信息
        /// ForceMode表示装载完毕后模式，如果为gmDesign，那么表示即进入设计模式；
        /// 当为gmRuntime表示进入设计模式后，然后迅速再切换为运行态
        /// </summary>
        public void Read(string AFileName, IGSPModel AModel, TGSPMode AForceMode, bool AReadonly)
        {
            if (!File.Exists(AFileName))
            {
                BRITETIXException.BRITETIXErrorFmt(string.Format("文件{0}不存在", AFileName));
            }
            // Set before Read so DoRead sees the log state of this file.
            FCommandLogFileExists = File.Exists(AFileName + ".log");
            IXMLDocument XMLDoc = BRITETIXEncrypt.DecryptFileToDoc(AFileName);
            try
            {
                if (XMLDoc.DocumentElement != null)
                {
                    this.Read(XMLDoc.DocumentElement, AModel, AForceMode, AReadonly);
                }
                else
                {
                    BRITETIXException.BRITETIXError("配置文件非法");
                }
            }
            finally
            {
                XMLDoc = null;
            }
        }

        /// <summary>
        /// 装载GSPModel数据库结构信息
        /// </summary>
        public void ReadSchema(IXMLDocument AXMLDoc, IGSPModel AModel)
        {
            // Validates the document and its root, then reads schema only.
            if (AXMLDoc == null)
            {
                BRITETIXException.BRITETIXError("XML节点不能为空");
            }
            if (AXMLDoc.DocumentElement == null)
            {
                BRITETIXException.BRITETIXError("XML文档没有找到根节点");
                return;
            }
            this.ReadSchema(AXMLDoc.DocumentElement, AModel);
        }

        /// <summary>
        /// 装载GSPModel数据库结构信息
        /// </summary>
        public void ReadSchema(IXMLNode AXMLNode, IGSPModel AModel)
        {
            // After the schema pass, Tags are cleared because no data pass follows; a later
            // ReadData reattaches them through ReadData_DoSetTag.
            this.DoReadSchema(AXMLNode, AModel);
            for (int i = 0; i < AModel.DatabaseCount; i++)
            {
                for (int j = 0; j < AModel[i].Tables.Count; j++)
                {
                    AModel[i].Tables[j].Tag = null;
                }
            }
        }

        /// <summary>
        /// 装载GSPModel数据库结构信息
        /// </summary>
        public void ReadSchema(Stream AStream, IGSPModel AModel)
        {
            if (AStream == null)
            {
                BRITETIXException.BRITETIXError("流非法");
            }
            // Parsed with XMLUtils.LoadFromStream, like the stream overload of ReadData.
            IXMLDocument XMLDoc = XMLUtils.LoadFromStream(AStream, false, false, false);
            try
            {
                if (XMLDoc.DocumentElement != null)
                {
                    ReadSchema(XMLDoc, AModel);
                }
                else
                {
                    BRITETIXException.BRITETIXError("流非法");
                }
            }
            finally
            {
                XMLDoc = null;
            }
        }

        /// <summary>
        /// 装载GSPModel数据库结构信息
        /// </summary>
        public void ReadSchema(string AFileName, IGSPModel AModel)
        {
            if (!File.Exists(AFileName))
            {
                BRITETIXException.BRITETIXErrorFmt(string.Format("文件{0}不存在", AFileName));
            }
            // Parsed with DecryptFileToDoc, then the document overload of ReadSchema does the
            // work.
            IXMLDocument XMLDoc = BRITETIXEncrypt.DecryptFileToDoc(AFileName);
            try
            {
                if (XMLDoc.DocumentElement != null)
                {
                    ReadSchema(XMLDoc, AModel);
                }
                else
                {
                    BRITETIXException.BRITETIXError("配置文件非法");
                }
            }
            finally
            {
                XMLDoc = null;
            }
        }

        /// <summary>
        /// -1 tells DoRead not to force a mode, so the final mode comes from the saved a:Mode or
        /// the model's mode before the call.
        /// </summary>
        public void Read(IXMLNode AXMLNode, IGSPModel AModel, bool AReadonly)
        {
            this.DoRead(AXMLNode, AModel, -1, AReadonly);
        }

        public void Read(IXMLNode AXMLNode, IGSPModel AModel, TGSPMode AForceMode, bool AReadonly)
        {
            // The forced mode is cast to int, because DoRead uses -1 to mean that no mode is
            // forced.
            this.DoRead(AXMLNode, AModel, (int)AForceMode, AReadonly);
        }	
    
    }
}
