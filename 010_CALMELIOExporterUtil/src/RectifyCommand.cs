/*
 * Fills two BRITETIX dictionary tables, one of family rows and one of parameter rows, from Revit
 * content. Exec empties both tables and gathers the files ending in .rfa under a root folder. It
 * then loads each file in its own transaction, hands the loaded family to HandleFamily and rolls
 * the transaction back, so the model keeps nothing while the table rows remain. The Exec_Add*
 * methods read system elements already in the model and file each kind under a fixed caption.
 * Family rows are written through WriteFamily or WriteFamily_1 and parameter rows through
 * WriteParameter or WriteParameter_1, all of which need the table fields the constructor sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

//RVT SDK
using Autodesk.Revit.DB;
using Autodesk.Revit;
using Autodesk.Revit.UI;

namespace CALMELIOExporterUtil
{
    /// <summary>
    /// Holds the database handle and two table handles that are opened once in the constructor.
    /// Every write method and Exec work only through those handles, so an instance is usable only
    /// when the constructor's lookups succeeded.
    /// </summary>
    class RectifyCommand
    {
        Braletor.BRITETIX.Core.IGSPDatabase m_db;
        #region 字典表
        /// <summary>
        /// Family rows, found and created by caption. WriteFamily returns their row IDs, and
        /// WriteParameter stores those IDs in the family ID field of each parameter row.
        /// HandleFamily links the other way, listing parameter row IDs in the family row's PropList
        /// text.
        /// </summary>
        Braletor.BRITETIX.Core.IGSPTable m_tabFamily;
        /// <summary>
        /// Parameter rows. WriteParameter always appends a new row, while WriteParameter_1 reuses a
        /// row whose caption, PropType and ValueType all match before it appends one.
        /// </summary>
        Braletor.BRITETIX.Core.IGSPTable m_tabProperty;

        /* 分类数据表（构件类型） */
        string ptnCategory = "Tool_ModelElementTypeCatalog";
        /* 族信息数据表 */
        string ptnFamily = "Tool_RevitFamily";
        /* 族属性信息数据表 */
        string ptnProperty = "Tool_RevitFamilyProp";

        /* 族ID字段在族属性表中的名称 */
        string pfnFamilyID = "Tool_ModelElementTypeID";

        /* 族注册ID字段名称 */
        string pfnModelSoftwareID = "ModelSoftwareID";

        /* 族名字 */
        string pfnKey = "Key";
        /* 族标题 */
        string pfnCaption = "Caption";
        /* 族备注 */
        string pfnRemark = "Remark";
        /* 族是否有效 */
        string pfnIsValid = "IsValid";

        /* 族属性类型名称 */
        string pfnPropertyID = "ModelPropSetID";
        /* 族属性类型枚举 */
        string pfnPropType = "PropType";
        /* 族属性类型代码 */
        string pfnTypeCode = "ValueType";

        /// <summary>
        /// Stored in the PropType column as its integer value through an (int) cast, so the numeric
        /// values below are what the table holds and what WriteParameter_1 compares against.
        /// </summary>
        enum PropertyType
        {
            /// <summary>
            /// Value 1, written with parameters read from a placed element or family instance
            /// itself.
            /// </summary>
            Revit图元属性 = 1,
            /// <summary>
            /// Value 2, written with parameters read from an element's type object or a family's
            /// symbol.
            /// </summary>
            Revit类型属性 = 2,
        }
        #endregion

        /// <summary>
        /// Resolves both tables by name from db. Any exception is shown in a message box and
        /// swallowed, so the object is still created, but with one or both table fields left unset,
        /// and the write methods then have no table to work on.
        /// </summary>
        public RectifyCommand(Braletor.BRITETIX.Core.IGSPDatabase db)
        {
            try
            {
                // Assigned before the lookups, so the database handle is kept even when a lookup
                // throws.
                m_db = db;
                // The family table is resolved first; if that call throws, the property table
                // lookup never runs either.
                m_tabFamily = db.TableByName(ptnFamily);
                m_tabProperty = db.TableByName(ptnProperty);
            }
            catch (System.Exception ex)
            {
                string errMsg = ex.Message;
                // Only the message text is shown here, whereas the Exec methods show the whole
                // exception including its stack trace.
                MessageBox.Show(errMsg);
            }
        }
        
        /// <summary>
        /// Paths collected by GetAllDirectories and handed to LoadFamilyForm and the load loop in
        /// Exec. Entries build up for the lifetime of the instance and nothing in this class
        /// removes them, so a second Exec on the same object adds the same paths again.
        /// </summary>
        List<string> m_revitFamilyFiles = new List<string>();
        /// <summary>
        /// Walks rootPath depth first and appends each file path ending in .rfa to
        /// m_revitFamilyFiles. Subfolders are visited before the folder's own files, so for a root
        /// R that holds sub\a.rfa and b.rfa the list gets R\sub\a.rfa first and then R\b.rfa. The
        /// suffix test is case sensitive, so a file ending in .RFA is not picked up.
        /// </summary>
        void GetAllDirectories(string rootPath)
        {
            // A root that is itself an existing .rfa file is added alone and the walk stops. Any
            // other path is treated as a directory, and Directory.GetDirectories throws when it is
            // not an existing directory.
            if(System.IO.File.Exists(rootPath) && rootPath.EndsWith(".rfa"))
            {
                m_revitFamilyFiles.Add(rootPath);
                return;
            }
            string[] dirInfos = System.IO.Directory.GetDirectories(rootPath);
            foreach (string dir in dirInfos)
            {
                // Each subfolder goes through the same test first, so a folder whose name ends in
                // .rfa fails File.Exists and is walked like any other directory.
                GetAllDirectories(dir);
            }

            {
                // Only files directly inside rootPath are listed here. Deeper files were added by
                // the recursive calls above, so each file is added once per walk.
                string[] files = System.IO.Directory.GetFiles(rootPath);
                foreach (string file in files)
                {
                    // Folders are never returned by GetFiles, so only files can match this suffix
                    // check.
                    if (file.EndsWith(".rfa"))
                        m_revitFamilyFiles.Add(file);
                }
            }



        }
        /// <summary>
        /// Adds a family row keyed by caption only when none exists yet, and stores propList as its
        /// PropList text. It returns the ID of the new or existing row. The remark argument is not written.
        /// </summary>
        int WriteFamily(string caption, string propList, string remark)
        {
            // Single quotes are doubled so the caption can sit inside the quoted filter literal.
            // For example, a caption O'Neil becomes Caption = 'O''Neil'. A null caption filters on
            // the empty string, while SetAsString below still receives the null itself.
            string filter = string.Format("{0} = '{1}'", pfnCaption, (caption ?? string.Empty).Replace("'", "''"));
            // All rows with that caption are returned. The second argument is null, so the match
            // depends on the filter text alone.
            Braletor.BRITETIX.Core.IGSPRecordList recs = m_tabFamily.CreateRecordList(filter, null);
            // Zero matches is the only case that writes anything. A later call for the same
            // caption with a different propList leaves the first PropList text in place and only
            // returns the existing ID.
            if(recs.Count() == 0)
            {
                Braletor.BRITETIX.Core.IGSPRecord rec = m_tabFamily.NewRecord();
                rec.SetAsString(pfnCaption, caption);
                rec.SetAsString("PropList", propList);
                // rec.ID is read after the Append call, and the caller uses it as the family key
                // for its parameter rows.
                m_tabFamily.Append(rec);
                return rec.ID;
            }
            // When several rows share the caption, the first one the record list yields is the one
            // whose ID is returned.
            return recs[0].ID;
        }

        /// <summary>
        /// Creates a family row for caption and returns the record, or returns null when a row with
        /// that caption already exists. HandleFamily treats null as a reason to skip the whole
        /// family, so when two .rfa files define families with the same name, only the first one
        /// met in the file list is recorded.
        /// </summary>
        Braletor.BRITETIX.Core.IGSPRecord WriteFamily_1(string caption, string folder)
        {
            // The quotes are doubled the same way as in WriteFamily, so this method and
            // WriteFamily find the same row for a given caption.
            string filter = string.Format("{0} = '{1}'", pfnCaption, (caption ?? string.Empty).Replace("'", "''"));
            Braletor.BRITETIX.Core.IGSPRecordList recs = m_tabFamily.CreateRecordList(filter, null);
            if (recs.Count() == 0)
            {
                Braletor.BRITETIX.Core.IGSPRecord rec = m_tabFamily.NewRecord();
                rec.SetAsString(pfnCaption, caption);
                
                m_tabFamily.Append(rec);
                // The record itself is returned rather than its ID, so that HandleFamily can set
                // PropList on it after the parameter IDs are known.
                return rec;
            }
            // Here null means the caption is already present, not that writing failed.
            return null;
        }

        /// <summary>
        /// Appends one parameter row linked to the family row ID in family and returns Append's
        /// result. It never searches for an existing row, so the same arguments given twice produce
        /// two rows. Every Exec_Add* caller passes a WriteFamily result. The duct methods test
        /// their -1 marker before they get here, and the category-filtered methods call this only
        /// inside their matching branch.
        /// </summary>
        int WriteParameter(string key, string caption, string remark, int family, PropertyType type, string typeCode)
        {
            // Kept when typeCode matches none of the names below. Callers pass
            // StorageType.ToString(), so for example "Double" maps to 2 and "ElementId" shares 1
            // with "Integer".
            int t = 6;
            // This check runs before any mapping or writing, so a family ID of zero leaves the
            // table untouched and returns 0.
            if (family == 0)
                return 0;

            // The comparisons are exact and case sensitive; "double", for example, falls through
            // to the default 6.
            if (typeCode == "String")
                t = 0;
            else if (typeCode == "Integer" || typeCode == "ElementId")
                t = 1;
            else if (typeCode == "Double")
                t = 2;
            else if (typeCode == "Enum")
                t = 4;
            else if (typeCode == "Bool")
                t = 3;
            else if (typeCode == "None")
                t = 5;
            // A fresh record on every call, with none of the caption lookup that WriteParameter_1
            // does.
            Braletor.BRITETIX.Core.IGSPRecord p = m_tabProperty.NewRecord();
            p.SetAsString(pfnKey, key);
            p.SetAsString(pfnCaption, caption);
            p.SetAsString(pfnRemark, remark);
            // Links the row to the family row whose ID the caller got from WriteFamily.
            p.SetAsInteger(pfnFamilyID, family);
            // Stored as 1 or 2, depending on whether the caller read the parameter from the
            // element or from its type.
            p.SetAsInteger(pfnPropType, (int)type);
            p.SetAsInteger(pfnTypeCode, t);

            // Returns whatever Append gives back. The callers in this class discard the value, so
            // a parameter row's identity is never passed on from here.
            return m_tabProperty.Append(p);
        }

        /// <summary>
        /// Finds or creates the parameter row identified by caption, PropType and mapped ValueType,
        /// and returns that row's ID. Example: caption Width, type value 2 and typeCode Double give
        /// t = 2. The first row with Caption 'Width', PropType 2 and ValueType 2 is reused; if
        /// there is none, a new row is appended. No family ID is written, so the link to a family
        /// lives only in HandleFamily's PropList text.
        /// </summary>
        int WriteParameter_1(string key, string caption, PropertyType type, string typeCode)
        {
            // The default here is 5, the same code that "None" maps to, whereas WriteParameter
            // defaults to 6. An unrecognised typeCode therefore shares a row with None-typed
            // parameters that have the same caption and PropType.
            int t = 5;
            if (typeCode == "String")
                t = 0;
            else if (typeCode == "Integer" || typeCode == "ElementId")
                t = 1;
            else if (typeCode == "Double")
                t = 2;
            else if (typeCode == "Enum")
                t = 4;
            else if (typeCode == "Bool")
                t = 3;
            else if (typeCode == "None")
                t = 5;
            // The :d format specifier has no effect on a string argument, so the filter comes out
            // as Caption = 'text', with quotes doubled as in WriteFamily.
            string filter = string.Format("Caption = '{0:d}'", (caption ?? string.Empty).Replace("'", "''"));
            Braletor.BRITETIX.Core.IGSPRecordList recs = m_tabProperty.CreateRecordList(filter, null);
            Braletor.BRITETIX.Core.IGSPRecord p = null;
            // The caption alone narrows the candidates. PropType and ValueType are compared in
            // this loop, and the first matching row in list order wins.
            for(int i = 0; i < recs.Count; i ++)
            {
                // "ValueType" here is the same column that pfnTypeCode names and that the new-row
                // branch below fills.
                if(recs[i].GetAsInteger(pfnPropType) == (int)(type) && recs[i].GetAsInteger("ValueType") == t)
                {
                    p = recs[i];
                    break;
                }
            }
            // No row has all three values, so one is created. The next caller with the same
            // caption, PropType and code then finds this row instead of adding another.
            if (p == null)
            {
                p = m_tabProperty.NewRecord();
                p.SetAsString(pfnCaption, caption);
                p.SetAsInteger(pfnPropType, (int)(type));
                p.SetAsInteger("ValueType", t);
                m_tabProperty.Append(p);
            }

            // Both branches end here, so HandleFamily receives the ID of either the reused row or
            // the newly appended one.
            return p.ID;
        }

        /// <summary>
        /// Records one loaded family. It creates the family row, builds a semicolon-separated list
        /// of parameter row IDs from the first symbol's type parameters and then from an instance
        /// placed at the origin, and stores that list in the row's PropList. Placing the instance
        /// changes the document, so the method must be called while a transaction is open, as Exec
        /// does.
        /// </summary>
        void HandleFamily(Document doc, Family family,string folder)
        {
            // The family's name is used as the caption. A name already in the table returns null
            // here, and the family is skipped together with all its parameters.
            Braletor.BRITETIX.Core.IGSPRecord tableRec = WriteFamily_1(family.Name, folder);
            if (tableRec == null)
                return;

            // Only the first symbol is read, so the other types of the same family add no
            // parameters.
            System.Collections.IEnumerator enumer = family.Symbols.GetEnumerator();
            enumer.MoveNext();
            // The same symbol fs is used later to place the instance, so the type and instance
            // parameters both come from this one type.
            FamilySymbol fs = enumer.Current as FamilySymbol;
            ParameterSet pset = fs.Parameters;
            int nsize = pset.Size;
            // IDs are joined with ';'. For example, rows with IDs 12, 15 and 31 give "12;15;31".
            string sPropList = "";
            foreach (Parameter p in pset)
            {
                Autodesk.Revit.DB.InternalDefinition intDef = p.Definition as Autodesk.Revit.DB.InternalDefinition;
                Autodesk.Revit.DB.BuiltInParameter param = intDef.BuiltInParameter;
                string s1 = param.ToString();
                string s2 = p.Definition.Name;
                string s3 = p.Definition.Name;
                // Parameters of the symbol are tagged as type parameters, value 2.
                PropertyType _type = PropertyType.Revit类型属性;
                string s4 = p.StorageType.ToString();
                // Parameters with the same name and storage type share one row, even across
                // different families, because WriteParameter_1 matches on caption, PropType and
                // mapped storage type.
                int id = WriteParameter_1(s1, s2, _type, s4);
                // The empty check keeps a separator from appearing before the first ID.
                if (sPropList == "")
                    sPropList = id.ToString();
                else
                    sPropList += ";" + id.ToString();
            }

            // create an instance of the family on the xy-plane
            Autodesk.Revit.DB.XYZ xyzOrigin = new Autodesk.Revit.DB.XYZ(0, 0, 0);
            // Stays null unless placement succeeds; the catch returns before fi is ever used.
            Autodesk.Revit.DB.FamilyInstance fi = null;
            try
            {
                // Places the symbol by point at the origin as non-structural. Any exception from
                // this call is caught below, so the family still gets a PropList of its type
                // parameters.
                fi = doc.Create.NewFamilyInstance(xyzOrigin, fs,
                    Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
            }
            catch (System.Exception)
            {
                // Families that cannot be placed by point keep their type parameters only.
                tableRec.SetAsString("PropList", sPropList);
                return;
            }


            // The instance's parameters are added to the same list after the type parameter IDs.
            ParameterSet pset1 = fi.Parameters;
             nsize = pset1.Size;

            foreach (Parameter p in pset1)
            {
                Autodesk.Revit.DB.InternalDefinition intDef = p.Definition as Autodesk.Revit.DB.InternalDefinition;
                Autodesk.Revit.DB.BuiltInParameter param = intDef.BuiltInParameter;
                string s1 = param.ToString();
                string s2 = p.Definition.Name;
                // Instance parameters are tagged with value 1, so a name that appears on both the
                // symbol and the instance gets two separate rows and two IDs.
                PropertyType _type = PropertyType.Revit图元属性;
                string s4 = p.StorageType.ToString();
                int id = WriteParameter_1(s1, s2, _type, s4);
                if (sPropList == "")
                    sPropList = id.ToString();
                else
                    sPropList += ";" + id.ToString();
            }
            // PropList is written to the record after it has been appended. Whether the value
            // persists depends on BRITETIX record behaviour after Append.
            tableRec.SetAsString("PropList", sPropList);
        }
        /// <summary>
        /// Records the parameters of every flexible pipe in the model under one family caption. For
        /// each element it starts the transaction, gets the family row ID, appends a row for each
        /// type parameter and then each instance parameter, and rolls back in finally, so the Revit
        /// model is left unchanged. Rows are never merged here, so 3 pipes that each have 20 type
        /// and 30 instance parameters add 150 rows. Returns false in every case.
        /// </summary>
        public bool Exec_AddFlexPipe(Document doc)
        {
            // The element list is collected once, before any transaction is started.
            FilteredElementCollector ff = new FilteredElementCollector((doc));
            ff.OfClass(typeof(Autodesk.Revit.DB.Plumbing.FlexPipe));
            ICollection<Element> families = ff.ToElements();

            // One transaction object serves every element: each pass starts it, and the finally
            // block rolls it back.
            Transaction trans = new Transaction(doc, "loadfamily");

            foreach(Autodesk.Revit.DB.Plumbing.FlexPipe f in families)
            {
                try
                {
                    // Started at the top of each pass so that the rollback in finally always
                    // closes it before the next Start.
                    trans.Start();
                    // WriteFamily returns the ID of the family row, which the calls below use as
                    // the type id.
                    int pipeType = WriteFamily("系统族:圆形软管", "FlexPipeType", "");
                    // The type parameters come first and are tagged with value 2.
                    ParameterSet pset = f.FlexPipeType.Parameters;
                    int nsize = pset.Size;

                    foreach (Parameter p in pset)
                    {
                        Autodesk.Revit.DB.InternalDefinition intDef = p.Definition as Autodesk.Revit.DB.InternalDefinition;
                        Autodesk.Revit.DB.BuiltInParameter param = intDef.BuiltInParameter;
                        string s1 = param.ToString();
                        string s2 = p.Definition.Name;
                        string s3 = p.Definition.Name;
                        PropertyType _type = PropertyType.Revit类型属性;
                        string s4 = p.StorageType.ToString();

                        // Each row gets the literal key "key" and the remark "remark"; only the
                        // caption, family ID, PropType and code vary between rows.
                        WriteParameter("key", s2, "remark", pipeType, _type, s4);

                    }

                    // Next come the element's own parameters, tagged with value 1, under the same
                    // family ID.
                    foreach (Parameter p in f.Parameters)
                    {
                        Autodesk.Revit.DB.InternalDefinition intDef = p.Definition as Autodesk.Revit.DB.InternalDefinition;
                        Autodesk.Revit.DB.BuiltInParameter param = intDef.BuiltInParameter;
                        string s1 = param.ToString();
                        string s2 = p.Definition.Name;
                        string s3 = p.Definition.Name;
                        PropertyType _type = PropertyType.Revit图元属性;
                        string s4 = p.StorageType.ToString();

                        WriteParameter("key", p.Definition.Name, "remark", pipeType, _type, s4);
                    }
                }
                catch (System.Exception e)
                {
                    // The full exception text is shown, and the loop goes on to the next element
                    // after the rollback.
                    MessageBox.Show(e.ToString());
                }
                finally
                {
                    // Runs on success and on failure alike, so no pass leaves the transaction open
                    // and no change to the model is kept.
                    trans.RollBack();
                }
            }

            return false;
        }
        /// <summary>
        /// Pipes, handled with the same per-element pattern as Exec_AddFlexPipe. All pipes share
        /// one family row whose caption is given below.
        /// </summary>
        public bool Exec_AddPipe(Document doc)
        {
            FilteredElementCollector ff = new FilteredElementCollector((doc));
            ff.OfClass(typeof(Autodesk.Revit.DB.Plumbing.Pipe));
            ICollection<Element> families = ff.ToElements();

            Transaction trans = new Transaction(doc, "loadfamily");

            foreach (Autodesk.Revit.DB.Plumbing.Pipe f in families)
            {
                try
                {
                    trans.Start();
                    // The second argument ends up in PropList only when the row is new; later
                    // pipes just get the existing row's ID back.
                    int pipeType =WriteFamily("管道类型", "PipeType","");
                    // The type parameters are read from the pipe's PipeType.
                    ParameterSet pset = f.PipeType.Parameters;
                    int nsize = pset.Size;

                    foreach (Parameter p in pset)
                    {
                        Autodesk.Revit.DB.InternalDefinition intDef = p.Definition as Autodesk.Revit.DB.InternalDefinition;
                        Autodesk.Revit.DB.BuiltInParameter param = intDef.BuiltInParameter;
                        string s1 = param.ToString();
                        string s2 = p.Definition.Name;
                        string s3 = p.Definition.Name;
                        PropertyType _type = PropertyType.Revit类型属性;
                        string s4 = p.StorageType.ToString();

                        WriteParameter("key", s2, "remark", pipeType, _type, s4);


                    }

                    foreach (Parameter p in f.Parameters)
                    {
                        Autodesk.Revit.DB.InternalDefinition intDef = p.Definition as Autodesk.Revit.DB.InternalDefinition;
                        Autodesk.Revit.DB.BuiltInParameter param = intDef.BuiltInParameter;
                        string s1 = param.ToString();
                        string s2 = p.Definition.Name;
                        string s3 = p.Definition.Name;
                        PropertyType _type = PropertyType.Revit图元属性;
                        string s4 = p.StorageType.ToString();

                        WriteParameter("key", p.Definition.Name, "remark", pipeType, _type, s4);
                    }
                }
                catch (System.Exception e)
                {
                    MessageBox.Show(e.ToString());
                }
                finally
                {
                    trans.RollBack();
                }
            }

            return false;
        }
        /// <summary>
        /// Floors, with parameters taken from FloorType and from the floor itself. All floors share
        /// one family row, so floors of different floor types write their type parameters under the
        /// same family ID.
        /// </summary>
        public bool Exec_AddSlab(Document doc)
        {
            FilteredElementCollector ff = new FilteredElementCollector((doc));
            ff.OfClass(typeof(Autodesk.Revit.DB.Floor));
            ICollection<Element> floors = ff.ToElements();
            Transaction trans = new Transaction(doc, "loadfamily");

            foreach (Autodesk.Revit.DB.Floor floor in floors)
            {
                try
                {
                    trans.Start();
                    // Despite its name, this variable holds the floor family row ID.
                    int pipeType = WriteFamily("系统族:基础底板", "FloorType", "");
                    ParameterSet pset = floor.FloorType.Parameters;
                    int nsize = pset.Size;

                    foreach (Parameter p in pset)
                    {
                        Autodesk.Revit.DB.InternalDefinition intDef = p.Definition as Autodesk.Revit.DB.InternalDefinition;
                        Autodesk.Revit.DB.BuiltInParameter param = intDef.BuiltInParameter;
                        string s1 = param.ToString();
                        string s2 = p.Definition.Name;
                        string s3 = p.Definition.Name;
                        PropertyType _type = PropertyType.Revit类型属性;
                        string s4 = p.StorageType.ToString();

                        WriteParameter("key", s2, "remark", pipeType, _type, s4);


                    }

                    foreach (Parameter p in floor.Parameters)
                    {
                        Autodesk.Revit.DB.InternalDefinition intDef = p.Definition as Autodesk.Revit.DB.InternalDefinition;
                        Autodesk.Revit.DB.BuiltInParameter param = intDef.BuiltInParameter;
                        string s1 = param.ToString();
                        string s2 = p.Definition.Name;
                        string s3 = p.Definition.Name;
                        PropertyType _type = PropertyType.Revit图元属性;
                        string s4 = p.StorageType.ToString();

                        WriteParameter("key", p.Definition.Name, "remark", pipeType, _type, s4);
                    }
                }
                catch (System.Exception e)
                {
                    MessageBox.Show(e.ToString());
                }
                finally
                {
                    trans.RollBack();
                }
            }

            return false;
        }

        /// <summary>
        /// Footprint roofs, with parameters taken from RoofType and from the roof itself, all under
        /// one caption.
        /// </summary>
        public bool Exec_AddFootPrintRoof(Document doc)
        {
            FilteredElementCollector ff = new FilteredElementCollector((doc));
            // Only roofs of the FootPrintRoof class are collected; roofs of other classes are not
            // gathered by this method.
            ff.OfClass(typeof(Autodesk.Revit.DB.FootPrintRoof));
            ICollection<Element> families = ff.ToElements();
            Transaction trans = new Transaction(doc, "loadfamily");

            foreach (Autodesk.Revit.DB.FootPrintRoof f in families)
            {
                try
                {
                    trans.Start();
                    int pipeType = WriteFamily("系统族:基本屋顶", "RoofType", "");
                    ParameterSet pset = f.RoofType.Parameters;
                    int nsize = pset.Size;

                    foreach (Parameter p in pset)
                    {
                        Autodesk.Revit.DB.InternalDefinition intDef = p.Definition as Autodesk.Revit.DB.InternalDefinition;
                        Autodesk.Revit.DB.BuiltInParameter param = intDef.BuiltInParameter;
                        string s1 = param.ToString();
                        string s2 = p.Definition.Name;
                        string s3 = p.Definition.Name;
                        PropertyType _type = PropertyType.Revit类型属性;
                        string s4 = p.StorageType.ToString();

                        WriteParameter("key", s2, "remark", pipeType, _type, s4);


                    }

                    foreach (Parameter p in f.Parameters)
                    {
                        Autodesk.Revit.DB.InternalDefinition intDef = p.Definition as Autodesk.Revit.DB.InternalDefinition;
                        Autodesk.Revit.DB.BuiltInParameter param = intDef.BuiltInParameter;
                        string s1 = param.ToString();
                        string s2 = p.Definition.Name;
                        string s3 = p.Definition.Name;
                        PropertyType _type = PropertyType.Revit图元属性;
                        string s4 = p.StorageType.ToString();

                        WriteParameter("key", p.Definition.Name, "remark", pipeType, _type, s4);
                    }
                }
                catch (System.Exception e)
                {
                    MessageBox.Show(e.ToString());
                }
                finally
                {
                    trans.RollBack();
                }
            }

            return false;
        }

        /// <summary>
        /// Processes the same elements in the same way as Exec_AddFootPrintRoof. Running both
        /// appends each footprint roof's parameters twice, once under each family row.
        /// </summary>
        public bool Exec_AddFootPrintRoof2(Document doc)
        {
            FilteredElementCollector ff = new FilteredElementCollector((doc));
            ff.OfClass(typeof(Autodesk.Revit.DB.FootPrintRoof));
            ICollection<Element> families = ff.ToElements();
            Transaction trans = new Transaction(doc, "loadfamily");

            foreach (Autodesk.Revit.DB.FootPrintRoof f in families)
            {
                try
                {
                    trans.Start();
                    // Reads the same FootPrintRoof elements as Exec_AddFootPrintRoof but files
                    // them under a different caption.
                    int pipeType = WriteFamily("系统族:玻璃斜窗", "RoofType", "");
                    ParameterSet pset = f.RoofType.Parameters;
                    int nsize = pset.Size;

                    foreach (Parameter p in pset)
                    {
                        Autodesk.Revit.DB.InternalDefinition intDef = p.Definition as Autodesk.Revit.DB.InternalDefinition;
                        Autodesk.Revit.DB.BuiltInParameter param = intDef.BuiltInParameter;
                        string s1 = param.ToString();
                        string s2 = p.Definition.Name;
                        string s3 = p.Definition.Name;
                        PropertyType _type = PropertyType.Revit类型属性;
                        string s4 = p.StorageType.ToString();

                        WriteParameter("key", s2, "remark", pipeType, _type, s4);


                    }

                    foreach (Parameter p in f.Parameters)
                    {
                        Autodesk.Revit.DB.InternalDefinition intDef = p.Definition as Autodesk.Revit.DB.InternalDefinition;
                        Autodesk.Revit.DB.BuiltInParameter param = intDef.BuiltInParameter;
                        string s1 = param.ToString();
                        string s2 = p.Definition.Name;
                        string s3 = p.Definition.Name;
                        PropertyType _type = PropertyType.Revit图元属性;
                        string s4 = p.StorageType.ToString();

                        WriteParameter("key", p.Definition.Name, "remark", pipeType, _type, s4);
                    }
                }
                catch (System.Exception e)
                {
                    MessageBox.Show(e.ToString());
                }
                finally
                {
                    trans.RollBack();
                }
            }

            return false;
        }

        /// <summary>
        /// Collects HostedSweep elements and casts each one to SlabEdge to reach its type. A hosted
        /// sweep of another kind makes the cast throw; the catch shows the exception and the loop
        /// moves on to the next element.
        /// </summary>
        public bool Exec_AddSlabEdge(Document doc)
        {
            FilteredElementCollector ff = new FilteredElementCollector((doc));
            ff.OfClass(typeof(Autodesk.Revit.DB.HostedSweep));
            ICollection<Element> families = ff.ToElements();
            Transaction trans = new Transaction(doc, "loadfamily");

            foreach (Autodesk.Revit.DB.HostedSweep sweep in families)
            {
                try
                {
                    trans.Start();
                    int pipeType = WriteFamily("系统族:楼板边缘", "SlabEdgeType", "");
                    // The cast comes after WriteFamily, so the family row is created even when the
                    // first element fails the cast.
                    ParameterSet pset = ((Autodesk.Revit.DB.SlabEdge)sweep).SlabEdgeType.Parameters;
                    int nsize = pset.Size;

                    foreach (Parameter p in pset)
                    {
                        Autodesk.Revit.DB.InternalDefinition intDef = p.Definition as Autodesk.Revit.DB.InternalDefinition;
                        Autodesk.Revit.DB.BuiltInParameter param = intDef.BuiltInParameter;
                        string s1 = param.ToString();
                        string s2 = p.Definition.Name;
                        string s3 = p.Definition.Name;
                        PropertyType _type = PropertyType.Revit类型属性;
                        string s4 = p.StorageType.ToString();

                        WriteParameter("key", s2, "remark", pipeType, _type, s4);

                    }

                    foreach (Parameter p in sweep.Parameters)
                    {
                        Autodesk.Revit.DB.InternalDefinition intDef = p.Definition as Autodesk.Revit.DB.InternalDefinition;
                        Autodesk.Revit.DB.BuiltInParameter param = intDef.BuiltInParameter;
                        string s1 = param.ToString();
                        string s2 = p.Definition.Name;
                        string s3 = p.Definition.Name;
                        PropertyType _type = PropertyType.Revit图元属性;
                        string s4 = p.StorageType.ToString();

                        WriteParameter("key", p.Definition.Name, "remark", pipeType, _type, s4);
                    }
                }
                catch (System.Exception e)
                {
                    MessageBox.Show(e.ToString());
                }
                finally
                {
                    trans.RollBack();
                }
            }

            return false;

        }

        /// <summary>
        /// Walls of every kind are filed under the one caption below, with the type parameters
        /// taken from WallType.
        /// </summary>
        public bool Exec_AddWall(Document doc)
        {
            FilteredElementCollector ff = new FilteredElementCollector((doc));
            ff.OfClass(typeof(Autodesk.Revit.DB.Wall));
            ICollection<Element> families = ff.ToElements();
            Transaction trans = new Transaction(doc, "loadfamily");

            foreach (Autodesk.Revit.DB.Wall wall in families)
            {
                try
                {
                    trans.Start();
                    int pipeType = WriteFamily("系统族:层叠墙", "WallType", "");
                    // WallType is read through the Element base class to get at its Parameters.
                    ParameterSet pset = ((Autodesk.Revit.DB.Element)(wall.WallType)).Parameters;
                    int nsize = pset.Size;

                    foreach (Parameter p in pset)
                    {
                        Autodesk.Revit.DB.InternalDefinition intDef = p.Definition as Autodesk.Revit.DB.InternalDefinition;
                        Autodesk.Revit.DB.BuiltInParameter param = intDef.BuiltInParameter;
                        string s1 = param.ToString();
                        string s2 = p.Definition.Name;
                        string s3 = p.Definition.Name;
                        PropertyType _type = PropertyType.Revit类型属性;
                        string s4 = p.StorageType.ToString();

                        WriteParameter("key", s2, "remark", pipeType, _type, s4);

                    }

                    foreach (Parameter p in wall.Parameters)
                    {
                        Autodesk.Revit.DB.InternalDefinition intDef = p.Definition as Autodesk.Revit.DB.InternalDefinition;
                        Autodesk.Revit.DB.BuiltInParameter param = intDef.BuiltInParameter;
                        string s1 = param.ToString();
                        string s2 = p.Definition.Name;
                        string s3 = p.Definition.Name;
                        PropertyType _type = PropertyType.Revit图元属性;
                        string s4 = p.StorageType.ToString();

                        WriteParameter("key", p.Definition.Name, "remark", pipeType, _type, s4);
                    }
                }
                catch (System.Exception e)
                {
                    MessageBox.Show(e.ToString());
                }
                finally
                {
                    trans.RollBack();
                }
            }

            return false;

        }

        /// <summary>
        /// Ducts, with a family row chosen by connector shape: rectangular, round and oval ducts
        /// each have their own caption.
        /// </summary>
        public bool Exec_AddDuct(Document doc)
        {
            FilteredElementCollector ff = new FilteredElementCollector((doc));
            ff.OfClass(typeof(Autodesk.Revit.DB.Mechanical.Duct));
            ICollection<Element> families = ff.ToElements();
            Transaction trans = new Transaction(doc, "loadfamily");

            foreach (Autodesk.Revit.DB.Mechanical.Duct f in families)
            {
                try
                {
                    trans.Start();
                    // -1 means no shape was recognised. It is kept apart from WriteFamily's row IDs so
                    // ducts whose first connector is of another shape skip the parameter loops.
                    int ductType = -1;
                    // Every branch breaks, so the loop body runs at most once and only the first
                    // connector the manager yields decides the shape. A duct whose first connector
                    // is round is filed as round even if a later connector is rectangular.
                    foreach (Connector conn in f.ConnectorManager.Connectors)
                    {
                        if (conn.Shape == ConnectorProfileType.Rectangular)
                        {
                            ductType = WriteFamily("系统族:矩形风管", "DuctType", "");
                            break;
                        }
                        else if (conn.Shape == ConnectorProfileType.Round)
                        {
                            ductType = WriteFamily("系统族:圆形风管", "DuctType", "");
                            break;
                        }
                        else if (conn.Shape == ConnectorProfileType.Oval)
                        {
                            ductType = WriteFamily("系统族:椭圆形风管", "DuctType", "");
                            break;
                        }
                        else
                            break;
                    }

                    // A duct with no connectors never enters the loop and also stays at -1, so it
                    // is skipped as well.
                    if (ductType != -1)
                    {
                        // The type parameters come from DuctType, whichever shape branch was
                        // taken.
                        ParameterSet pset = f.DuctType.Parameters;
                        int nsize = pset.Size;

                        foreach (Parameter p in pset)
                        {
                            Autodesk.Revit.DB.InternalDefinition intDef = p.Definition as Autodesk.Revit.DB.InternalDefinition;
                            Autodesk.Revit.DB.BuiltInParameter param = intDef.BuiltInParameter;
                            string s1 = param.ToString();
                            string s2 = p.Definition.Name;
                            string s3 = p.Definition.Name;
                            PropertyType _type = PropertyType.Revit类型属性;
                            string s4 = p.StorageType.ToString();

                            WriteParameter("key", s2, "remark", ductType, _type, s4);


                        }

                        foreach (Parameter p in f.Parameters)
                        {
                            Autodesk.Revit.DB.InternalDefinition intDef = p.Definition as Autodesk.Revit.DB.InternalDefinition;
                            Autodesk.Revit.DB.BuiltInParameter param = intDef.BuiltInParameter;
                            string s1 = param.ToString();
                            string s2 = p.Definition.Name;
                            string s3 = p.Definition.Name;
                            PropertyType _type = PropertyType.Revit图元属性;
                            string s4 = p.StorageType.ToString();

                            WriteParameter("key", p.Definition.Name, "remark", ductType, _type, s4);
                        }
                    }
                }
                catch (System.Exception e)
                {
                    MessageBox.Show(e.ToString());
                }
                finally
                {
                    trans.RollBack();
                }
            }

            return false;
        }

        /// <summary>
        /// Flexible ducts, following the same first-connector shape rule and -1 marker as
        /// Exec_AddDuct.
        /// </summary>
        public bool Exec_AddFlexDuct(Document doc)
        {
                    FilteredElementCollector ff = new FilteredElementCollector((doc));
            ff.OfClass(typeof(Autodesk.Revit.DB.Mechanical.FlexDuct));
            ICollection<Element> families = ff.ToElements();
            Transaction trans = new Transaction(doc, "loadfamily");

            foreach (Autodesk.Revit.DB.Mechanical.FlexDuct f in families)
            {
                try
                {
                    trans.Start();
                    int ductType = -1;
                    foreach (Connector conn in f.ConnectorManager.Connectors)
                    {
                        if (conn.Shape == ConnectorProfileType.Rectangular)
                        {
                            ductType = WriteFamily("系统族:矩形软风管", "DuctType", "");
                            break;
                        }
                        else if (conn.Shape == ConnectorProfileType.Round)
                        {
                            ductType = WriteFamily("系统族:圆形软风管", "DuctType", "");
                            break;
                        }
                        else if (conn.Shape == ConnectorProfileType.Oval)
                        {
                            // This caption is the same text as the oval caption in Exec_AddDuct,
                            // so oval flexible ducts and oval ducts add their rows under one
                            // family row.
                            ductType = WriteFamily("系统族:椭圆形风管", "DuctType", "");
                            break;
                        }
                        else
                            break;
                    }

                    if (ductType != -1)
                    {
                        // The type parameters come from FlexDuctType.
                        ParameterSet pset = f.FlexDuctType.Parameters;
                        int nsize = pset.Size;

                        foreach (Parameter p in pset)
                        {
                            Autodesk.Revit.DB.InternalDefinition intDef = p.Definition as Autodesk.Revit.DB.InternalDefinition;
                            Autodesk.Revit.DB.BuiltInParameter param = intDef.BuiltInParameter;
                            string s1 = param.ToString();
                            string s2 = p.Definition.Name;
                            string s3 = p.Definition.Name;
                            PropertyType _type = PropertyType.Revit类型属性;
                            string s4 = p.StorageType.ToString();

                            WriteParameter("key", s2, "remark", ductType, _type, s4);


                        }

                        foreach (Parameter p in f.Parameters)
                        {
                            Autodesk.Revit.DB.InternalDefinition intDef = p.Definition as Autodesk.Revit.DB.InternalDefinition;
                            Autodesk.Revit.DB.BuiltInParameter param = intDef.BuiltInParameter;
                            string s1 = param.ToString();
                            string s2 = p.Definition.Name;
                            string s3 = p.Definition.Name;
                            PropertyType _type = PropertyType.Revit图元属性;
                            string s4 = p.StorageType.ToString();

                            WriteParameter("key", p.Definition.Name, "remark", ductType, _type, s4);
                        }
                    }
                }
                catch (System.Exception e)
                {
                    MessageBox.Show(e.ToString());
                }
                finally
                {
                    trans.RollBack();
                }
            }

            return false;
        }
        /// <summary>
        /// Cable trays. The type is fetched through GetTypeId, and its parameters are written only
        /// when it is exactly a CableTrayType. The tray's own parameters are written in every case.
        /// </summary>
        public bool Exec_AddCableTray(Document doc)
        {
            FilteredElementCollector ff = new FilteredElementCollector((doc));
            ff.OfClass(typeof(Autodesk.Revit.DB.Electrical.CableTray));
            ICollection<Element> families = ff.ToElements();
            Transaction trans = new Transaction(doc, "loadfamily");

            foreach (Autodesk.Revit.DB.Electrical.CableTray f in families)
            {
                try
                {
                    trans.Start();
                    int type = WriteFamily("系统族:无配件的电缆桥架", "CableTray", "");
                    ElementId typeId = f.GetTypeId();
                    Autodesk.Revit.DB.Element elem = doc.GetElement(typeId);
                    // GetType() equality is an exact class match, so an object of a class derived
                    // from CableTrayType would not pass and its type parameters would be skipped.
                    if (elem.GetType() == typeof(Autodesk.Revit.DB.Electrical.CableTrayType))
                    {
                        Autodesk.Revit.DB.Electrical.CableTrayType cableTray = (Autodesk.Revit.DB.Electrical.CableTrayType)elem;
                        ParameterSet pset = cableTray.Parameters;
                        int nsize = pset.Size;

                        foreach (Parameter p in pset)
                        {
                            Autodesk.Revit.DB.InternalDefinition intDef = p.Definition as Autodesk.Revit.DB.InternalDefinition;
                            Autodesk.Revit.DB.BuiltInParameter param = intDef.BuiltInParameter;
                            string s1 = param.ToString();
                            string s2 = p.Definition.Name;
                            string s3 = p.Definition.Name;
                            PropertyType _type = PropertyType.Revit类型属性;
                            string s4 = p.StorageType.ToString();

                            WriteParameter("key", s2, "remark", type, _type, s4);


                        }
                    }
                    // This loop sits outside the type check, so the instance parameters are
                    // written even when the type's parameters were skipped.
                    foreach (Parameter p in f.Parameters)
                    {
                        Autodesk.Revit.DB.InternalDefinition intDef = p.Definition as Autodesk.Revit.DB.InternalDefinition;
                        Autodesk.Revit.DB.BuiltInParameter param = intDef.BuiltInParameter;
                        string s1 = param.ToString();
                        string s2 = p.Definition.Name;
                        string s3 = p.Definition.Name;
                        PropertyType _type = PropertyType.Revit图元属性;
                        string s4 = p.StorageType.ToString();

                        WriteParameter("key", p.Definition.Name, "remark", type, _type, s4);
                    }

                }
                catch (System.Exception e)
                {
                    MessageBox.Show(e.ToString());
                }
                finally
                {
                    trans.RollBack();
                }
            }

            return false;
        }
        /// <summary>
        /// Conduits, using the same type lookup and exact-class check as Exec_AddCableTray, here
        /// against ConduitType.
        /// </summary>
        public bool Exec_AddConduit(Document doc)
        {
            FilteredElementCollector ff = new FilteredElementCollector((doc));
            ff.OfClass(typeof(Autodesk.Revit.DB.Electrical.Conduit));
            ICollection<Element> families = ff.ToElements();
            Transaction trans = new Transaction(doc, "loadfamily");

            foreach (Autodesk.Revit.DB.Electrical.Conduit f in families)
            {
                try
                {
                    trans.Start();
                    // Every conduit returns the same family row ID once the first pass has created
                    // the row.
                    int type = WriteFamily("系统族:无配件的线管", "Conduit", "");
                    ElementId typeId = f.GetTypeId();
                    Autodesk.Revit.DB.Element elem = doc.GetElement(typeId);
                    if (elem.GetType() == typeof(Autodesk.Revit.DB.Electrical.ConduitType))
                    {
                        Autodesk.Revit.DB.Electrical.ConduitType conduitType = (Autodesk.Revit.DB.Electrical.ConduitType)elem;
                        ParameterSet pset = conduitType.Parameters;
                        int nsize = pset.Size;

                        foreach (Parameter p in pset)
                        {
                            Autodesk.Revit.DB.InternalDefinition intDef = p.Definition as Autodesk.Revit.DB.InternalDefinition;
                            Autodesk.Revit.DB.BuiltInParameter param = intDef.BuiltInParameter;
                            string s1 = param.ToString();
                            string s2 = p.Definition.Name;
                            string s3 = p.Definition.Name;
                            PropertyType _type = PropertyType.Revit类型属性;
                            string s4 = p.StorageType.ToString();

                            WriteParameter("key", s2, "remark", type, _type, s4);


                        }
                    }
                    foreach (Parameter p in f.Parameters)
                    {
                        Autodesk.Revit.DB.InternalDefinition intDef = p.Definition as Autodesk.Revit.DB.InternalDefinition;
                        Autodesk.Revit.DB.BuiltInParameter param = intDef.BuiltInParameter;
                        string s1 = param.ToString();
                        string s2 = p.Definition.Name;
                        string s3 = p.Definition.Name;
                        PropertyType _type = PropertyType.Revit图元属性;
                        string s4 = p.StorageType.ToString();

                        WriteParameter("key", p.Definition.Name, "remark", type, _type, s4);
                    }

                }
                catch (System.Exception e)
                {
                    MessageBox.Show(e.ToString());
                }
                finally
                {
                    trans.RollBack();
                }
            }

            return false;

        }
        /// <summary>
        /// Wires, using the same type lookup as Exec_AddCableTray, here checked against WireType.
        /// </summary>
        public bool Exec_AddWire(Document doc)
        {
            FilteredElementCollector ff = new FilteredElementCollector((doc));
            ff.OfClass(typeof(Autodesk.Revit.DB.Electrical.Wire));
            ICollection<Element> families = ff.ToElements();
            Transaction trans = new Transaction(doc, "loadfamily");

            foreach (Autodesk.Revit.DB.Electrical.Wire f in families)
            {
                try
                {
                    trans.Start();
                    int type = WriteFamily("系统族:导线类型", "Wire", "");
                    ElementId typeId = f.GetTypeId();
                    Autodesk.Revit.DB.Element elem = doc.GetElement(typeId);
                    if (elem.GetType() == typeof(Autodesk.Revit.DB.Electrical.WireType))
                    {
                        Autodesk.Revit.DB.Electrical.WireType wireType = (Autodesk.Revit.DB.Electrical.WireType)elem;
                        ParameterSet pset = wireType.Parameters;
                        int nsize = pset.Size;

                        foreach (Parameter p in pset)
                        {
                            Autodesk.Revit.DB.InternalDefinition intDef = p.Definition as Autodesk.Revit.DB.InternalDefinition;
                            Autodesk.Revit.DB.BuiltInParameter param = intDef.BuiltInParameter;
                            string s1 = param.ToString();
                            string s2 = p.Definition.Name;
                            string s3 = p.Definition.Name;
                            PropertyType _type = PropertyType.Revit类型属性;
                            string s4 = p.StorageType.ToString();

                            WriteParameter("key", s2, "remark", type, _type, s4);


                        }
                    }
                    foreach (Parameter p in f.Parameters)
                    {
                        Autodesk.Revit.DB.InternalDefinition intDef = p.Definition as Autodesk.Revit.DB.InternalDefinition;
                        Autodesk.Revit.DB.BuiltInParameter param = intDef.BuiltInParameter;
                        string s1 = param.ToString();
                        string s2 = p.Definition.Name;
                        string s3 = p.Definition.Name;
                        PropertyType _type = PropertyType.Revit图元属性;
                        string s4 = p.StorageType.ToString();

                        WriteParameter("key", p.Definition.Name, "remark", type, _type, s4);
                    }

                }
                catch (System.Exception e)
                {
                    MessageBox.Show(e.ToString());
                }
                finally
                {
                    trans.RollBack();
                }
            }

            return false;

        }
        /// <summary>
        /// Stairs, all under one caption, with their type parameters written only when the type is
        /// exactly a StairsType.
        /// </summary>
        public bool Exec_AddStairs(Document doc)
        {
            FilteredElementCollector ff = new FilteredElementCollector((doc));
            ff.OfClass(typeof(Autodesk.Revit.DB.Architecture.Stairs));
            ICollection<Element> families = ff.ToElements();
            Transaction trans = new Transaction(doc, "loadfamily");

            foreach (Autodesk.Revit.DB.Architecture.Stairs f in families)
            {
                try
                {
                    trans.Start();
                    int type = WriteFamily("系统族:预浇注楼梯", "Stairs", "");
                    ElementId typeId = f.GetTypeId();
                    Autodesk.Revit.DB.Element elem = doc.GetElement(typeId);
                    if (elem.GetType() == typeof(Autodesk.Revit.DB.Architecture.StairsType))
                    {
                        Autodesk.Revit.DB.Architecture.StairsType stairsType = (Autodesk.Revit.DB.Architecture.StairsType)elem;
                        ParameterSet pset = stairsType.Parameters;
                        int nsize = pset.Size;

                        foreach (Parameter p in pset)
                        {
                            Autodesk.Revit.DB.InternalDefinition intDef = p.Definition as Autodesk.Revit.DB.InternalDefinition;
                            Autodesk.Revit.DB.BuiltInParameter param = intDef.BuiltInParameter;
                            string s1 = param.ToString();
                            string s2 = p.Definition.Name;
                            string s3 = p.Definition.Name;
                            PropertyType _type = PropertyType.Revit类型属性;
                            string s4 = p.StorageType.ToString();

                            WriteParameter("key", s2, "remark", type, _type, s4);


                        }
                    }
                    foreach (Parameter p in f.Parameters)
                    {
                        Autodesk.Revit.DB.InternalDefinition intDef = p.Definition as Autodesk.Revit.DB.InternalDefinition;
                        Autodesk.Revit.DB.BuiltInParameter param = intDef.BuiltInParameter;
                        string s1 = param.ToString();
                        string s2 = p.Definition.Name;
                        string s3 = p.Definition.Name;
                        PropertyType _type = PropertyType.Revit图元属性;
                        string s4 = p.StorageType.ToString();

                        WriteParameter("key", p.Definition.Name, "remark", type, _type, s4);
                    }

                }
                catch (System.Exception e)
                {
                    MessageBox.Show(e.ToString());
                }
                finally
                {
                    trans.RollBack();
                }
            }

            return false;

        }
        /// <summary>
        /// Wall sweeps, but only those whose category name equals the text tested below. Every
        /// other sweep goes through a transaction that is started and rolled back without anything
        /// being written.
        /// </summary>
        public bool Exec_AddWallSweep(Document doc)
        {
            FilteredElementCollector ff = new FilteredElementCollector((doc));
            ff.OfClass(typeof(Autodesk.Revit.DB.WallSweep));
            ICollection<Element> families = ff.ToElements();
            Transaction trans = new Transaction(doc, "loadfamily");

            foreach (Autodesk.Revit.DB.WallSweep f in families)
            {
                try
                {
                    trans.Start();
                    // All writing happens inside the category branch, so when the name test fails
                    // these initial values are never used.
                    int type = -1;
                    string folderName = "系统族:墙饰条";
                    if (f.Category.Name == "分隔缝")
                    {
                        folderName = "系统族:分隔缝";
                        type = WriteFamily(folderName, "WallSweep", "");
                        ElementId typeId = f.GetTypeId();
                        Autodesk.Revit.DB.Element elem = doc.GetElement(typeId);
                        // This is an exact match against the base ElementType class, so a type
                        // object of any derived class has its type parameters skipped, while the
                        // sweep's own parameters below are still written.
                        if (elem.GetType() == typeof(Autodesk.Revit.DB.ElementType))
                        {
                            Autodesk.Revit.DB.ElementType pipeType = (Autodesk.Revit.DB.ElementType)elem;
                            ParameterSet pset = pipeType.Parameters;
                            int nsize = pset.Size;

                            foreach (Parameter p in pset)
                            {
                                Autodesk.Revit.DB.InternalDefinition intDef = p.Definition as Autodesk.Revit.DB.InternalDefinition;
                                Autodesk.Revit.DB.BuiltInParameter param = intDef.BuiltInParameter;
                                string s1 = param.ToString();
                                string s2 = p.Definition.Name;
                                string s3 = p.Definition.Name;
                                PropertyType _type = PropertyType.Revit类型属性;
                                string s4 = p.StorageType.ToString();

                                WriteParameter("key", s2, "remark", type, _type, s4);


                            }
                        }
                        foreach (Parameter p in f.Parameters)
                        {
                            Autodesk.Revit.DB.InternalDefinition intDef = p.Definition as Autodesk.Revit.DB.InternalDefinition;
                            Autodesk.Revit.DB.BuiltInParameter param = intDef.BuiltInParameter;
                            string s1 = param.ToString();
                            string s2 = p.Definition.Name;
                            string s3 = p.Definition.Name;
                            PropertyType _type = PropertyType.Revit图元属性;
                            string s4 = p.StorageType.ToString();

                            WriteParameter("key", p.Definition.Name, "remark", type, _type, s4);
                        }
                    }
                }
                catch (System.Exception e)
                {
                    MessageBox.Show(e.ToString());
                }
                finally
                {
                    trans.RollBack();
                }
            }

            return false;

        }

        /// <summary>
        /// Continuous footings, all under one caption, with their type parameters taken from
        /// FootingType.
        /// </summary>
        public bool Exec_AddContFooting(Document doc)
        {
            FilteredElementCollector ff = new FilteredElementCollector((doc));
            ff.OfClass(typeof(Autodesk.Revit.DB.ContFooting));
            ICollection<Element> families = ff.ToElements();
            Transaction trans = new Transaction(doc, "loadfamily");

            foreach (Autodesk.Revit.DB.ContFooting f in families)
            {
                try
                {
                    trans.Start();
                    int type = WriteFamily("系统族:条形基础", "ContFooting", "");

                    ParameterSet pset = f.FootingType.Parameters;
                    int nsize = pset.Size;

                    foreach (Parameter p in pset)
                    {
                        Autodesk.Revit.DB.InternalDefinition intDef = p.Definition as Autodesk.Revit.DB.InternalDefinition;
                        Autodesk.Revit.DB.BuiltInParameter param = intDef.BuiltInParameter;
                        string s1 = param.ToString();
                        string s2 = p.Definition.Name;
                        string s3 = p.Definition.Name;
                        PropertyType _type = PropertyType.Revit类型属性;
                        string s4 = p.StorageType.ToString();

                        WriteParameter("key", s2, "remark", type, _type, s4);


                    }

                    foreach (Parameter p in f.Parameters)
                    {
                        Autodesk.Revit.DB.InternalDefinition intDef = p.Definition as Autodesk.Revit.DB.InternalDefinition;
                        Autodesk.Revit.DB.BuiltInParameter param = intDef.BuiltInParameter;
                        string s1 = param.ToString();
                        string s2 = p.Definition.Name;
                        string s3 = p.Definition.Name;
                        PropertyType _type = PropertyType.Revit图元属性;
                        string s4 = p.StorageType.ToString();

                        WriteParameter("key", p.Definition.Name, "remark", type, _type, s4);
                    }

                }
                catch (System.Exception e)
                {
                    MessageBox.Show(e.ToString());
                }
                finally
                {
                    trans.RollBack();
                }
            }

            return false;

        }
        /// <summary>
        /// Walks every family instance in the model but writes only for those whose category name
        /// equals the text tested below. All of them are filed under one fixed caption whatever
        /// their family, with the type parameters taken from the instance's Symbol.
        /// </summary>
        public bool Exec_AddFamilyInstance(Document doc)
        {
            FilteredElementCollector ff = new FilteredElementCollector((doc));
            ff.OfClass(typeof(Autodesk.Revit.DB.FamilyInstance));
            ICollection<Element> families = ff.ToElements();
            Transaction trans = new Transaction(doc, "loadfamily");

            foreach (Autodesk.Revit.DB.FamilyInstance f in families)
            {
                try
                {
                    // The transaction is started and rolled back for every instance, including the
                    // ones the category test skips.
                    trans.Start();
                    if (f.Category.Name == "结构基础")
                    {
                        int type = WriteFamily("M_桩-钢管", "FamilyInstance", "");

                        ParameterSet pset = f.Symbol.Parameters;
                        int nsize = pset.Size;

                        foreach (Parameter p in pset)
                        {
                            Autodesk.Revit.DB.InternalDefinition intDef = p.Definition as Autodesk.Revit.DB.InternalDefinition;
                            Autodesk.Revit.DB.BuiltInParameter param = intDef.BuiltInParameter;
                            string s1 = param.ToString();
                            string s2 = p.Definition.Name;
                            string s3 = p.Definition.Name;
                            PropertyType _type = PropertyType.Revit类型属性;
                            string s4 = p.StorageType.ToString();

                            WriteParameter("key", s2, "remark", type, _type, s4);


                        }

                        foreach (Parameter p in f.Parameters)
                        {
                            Autodesk.Revit.DB.InternalDefinition intDef = p.Definition as Autodesk.Revit.DB.InternalDefinition;
                            Autodesk.Revit.DB.BuiltInParameter param = intDef.BuiltInParameter;
                            string s1 = param.ToString();
                            string s2 = p.Definition.Name;
                            string s3 = p.Definition.Name;
                            PropertyType _type = PropertyType.Revit图元属性;
                            string s4 = p.StorageType.ToString();

                            WriteParameter("key", p.Definition.Name, "remark", type, _type, s4);
                        }
                    }
                }
                catch (System.Exception e)
                {
                    MessageBox.Show(e.ToString());
                }
                finally
                {
                    trans.RollBack();
                }
            }

            return false;

        }
        /// <summary>
        /// Ramps. It collects the non-type elements of the ramps category and checks the category
        /// name again. It then writes the type parameters when the type is exactly ElementType, and
        /// writes the ramp's own parameters in either case.
        /// </summary>
        public bool Exec_AddElement(Document doc)
        {
            FilteredElementCollector ff = new FilteredElementCollector((doc));
            // WhereElementIsNotElementType keeps ramp types out, so GetTypeId below is only called
            // on placed ramps.
            ff.OfCategory(BuiltInCategory.OST_Ramps).WhereElementIsNotElementType();
            ICollection<Element> families = ff.ToElements();
            Transaction trans = new Transaction(doc, "loadfamily");

            foreach (Autodesk.Revit.DB.Element f in families)
            {
                try
                {
                    trans.Start();
                    // The element is looked up by the id of the current element f.
                    ElementId familyID = f.Id;
                    Element lightFamily = doc.GetElement(familyID);

                    // A name test on top of the category filter; an element whose category name
                    // differs writes nothing.
                    if (lightFamily.Category.Name == "坡道")
                    {
                        int type = WriteFamily("系统族:坡道", "Element", "");
                        ElementId typeId = lightFamily.GetTypeId();
                        Autodesk.Revit.DB.Element elem = doc.GetElement(typeId);
                        if (elem.GetType() == typeof(Autodesk.Revit.DB.ElementType))
                        {
                            Autodesk.Revit.DB.ElementType elemType = (Autodesk.Revit.DB.ElementType)elem;
                            ParameterSet pset = elemType.Parameters;
                            int nsize = pset.Size;

                            foreach (Parameter p in pset)
                            {
                                Autodesk.Revit.DB.InternalDefinition intDef = p.Definition as Autodesk.Revit.DB.InternalDefinition;
                                Autodesk.Revit.DB.BuiltInParameter param = intDef.BuiltInParameter;
                                string s1 = param.ToString();
                                string s2 = p.Definition.Name;
                                string s3 = p.Definition.Name;
                                PropertyType _type = PropertyType.Revit类型属性;
                                string s4 = p.StorageType.ToString();

                                WriteParameter("key", s2, "remark", type, _type, s4);


                            }
                        }
                        foreach (Parameter p in lightFamily.Parameters)
                        {
                            Autodesk.Revit.DB.InternalDefinition intDef = p.Definition as Autodesk.Revit.DB.InternalDefinition;
                            Autodesk.Revit.DB.BuiltInParameter param = intDef.BuiltInParameter;
                            string s1 = param.ToString();
                            string s2 = p.Definition.Name;
                            string s3 = p.Definition.Name;
                            PropertyType _type = PropertyType.Revit图元属性;
                            string s4 = p.StorageType.ToString();

                            WriteParameter("key", p.Definition.Name, "remark",type , _type, s4);
                        }
                    }
                }
                catch (System.Exception e)
                {
                    MessageBox.Show(e.ToString());
                }
                finally
                {
                    trans.RollBack();
                }
            }

            return false;
        }

        public bool Exec_AddRailing(Document doc)
        {
            FilteredElementCollector ff = new FilteredElementCollector((doc));
            ff.OfClass(typeof(Autodesk.Revit.DB.Architecture.Railing));
            ICollection<Element> families = ff.ToElements();
            Transaction trans = new Transaction(doc, "loadfamily");

            foreach (Autodesk.Revit.DB.Architecture.Railing f in families)
            {
                try
                {
                    trans.Start();
                    int type = WriteFamily("系统族:栏杆扶手", "Railing", "");
                    ElementId typeId = f.GetTypeId();
                    Autodesk.Revit.DB.Element elem = doc.GetElement(typeId);
                    if (elem.GetType() == typeof(Autodesk.Revit.DB.Architecture.RailingType))
                    {
                        Autodesk.Revit.DB.Architecture.RailingType railing = (Autodesk.Revit.DB.Architecture.RailingType)elem;
                        ParameterSet pset = railing.Parameters;
                        int nsize = pset.Size;

                        foreach (Parameter p in pset)
                        {
                            Autodesk.Revit.DB.InternalDefinition intDef = p.Definition as Autodesk.Revit.DB.InternalDefinition;
                            Autodesk.Revit.DB.BuiltInParameter param = intDef.BuiltInParameter;
                            string s1 = param.ToString();
                            string s2 = p.Definition.Name;
                            string s3 = p.Definition.Name;
                            PropertyType _type = PropertyType.Revit类型属性;
                            string s4 = p.StorageType.ToString();

                            WriteParameter("key", s2, "remark", type, _type, s4);


                        }
                    }
                    foreach (Parameter p in f.Parameters)
                    {
                        Autodesk.Revit.DB.InternalDefinition intDef = p.Definition as Autodesk.Revit.DB.InternalDefinition;
                        Autodesk.Revit.DB.BuiltInParameter param = intDef.BuiltInParameter;
                        string s1 = param.ToString();
                        string s2 = p.Definition.Name;
                        string s3 = p.Definition.Name;
                        PropertyType _type = PropertyType.Revit图元属性;
                        string s4 = p.StorageType.ToString();

                        WriteParameter("key", p.Definition.Name, "remark", type, _type, s4);
                    }

                }
                catch (System.Exception e)
                {
                    MessageBox.Show(e.ToString());
                }
                finally
                {
                    trans.RollBack();
                }
            }

            return false;

        }

        /// <summary>
        /// Rebuilds both tables from the family files under a fixed library folder. It empties the
        /// tables, gathers the .rfa paths and opens a progress form over them. It then loads each
        /// file in its own transaction, marks the file Succeed or Fail in the form and passes
        /// loaded families to HandleFamily. It returns true once every path has been tried; a
        /// failure on one file does not stop the loop.
        /// </summary>
        public bool Exec(Document doc)
        {
            int x = m_tabFamily.RecordCount;
            int y = m_tabProperty.RecordCount;
            // Both tables are cleared before any file is read, so a run that stops part way leaves
            // only the rows written so far.
            m_tabProperty.Clear();
            m_tabFamily.Clear();
             x = m_tabFamily.RecordCount;
             y = m_tabProperty.RecordCount;

             // Each root in this list is walked into the shared m_revitFamilyFiles before any
             // loading starts.
             List<string> regions = new List<string>();

             string sDir = @"C:\ProgramData\Autodesk\RVT 2014\Libraries\Singapore";
            
             // The root's length plus one for the separator after it; it is used below to cut the
             // root off each file path.
             int nLength = sDir.Length+1;

             regions.Add(sDir);

             foreach (string s in regions)
             {
                 GetAllDirectories(s);
             }

             Transaction trans = new Transaction(doc, "loadfamily");

             {
                 // The form gets the shared path list and is opened with Show, which does not
                 // block, so this loop keeps running while the form is open and updates each entry
                 // through SetItemState.
                 LoadFamilyForm dlg = new LoadFamilyForm(m_revitFamilyFiles);
                 dlg.Show();

                 int nIndex = 0;
                 foreach (string s in m_revitFamilyFiles)
                 {
                     Family family = null;

                     // Started before LoadFamily, because loading changes the document and the
                     // Revit API allows that only inside an open transaction.
                     trans.Start();

                     try
                     {
                         // LoadFamily returns false without throwing when the file cannot be
                         // loaded. That case gets a dialog and a Fail state, while exceptions are
                         // shown in a message box and also set a Fail state.
                         if (doc.LoadFamily(s, out family))
                         {
                             dlg.SetItemState(s, LoadState.Succeed);

                             // handle file name into string
                             int index = s.LastIndexOf('\\');
                             // A path with no backslash only produces a message box, and the code
                             // carries on with index -1. nLen then equals the whole length, and
                             // the folder text below comes out empty.
                             if (index < 0)
                                 MessageBox.Show(s);
                             // Length of the file name after the last backslash; for R\A\x.rfa
                             // that is 5, for x.rfa.
                             int nLen = s.Length - index - 1;
                             // Gives the file's folder relative to the root, with no separator at
                             // either end. With root R (nLength 2) and s = R\A\x.rfa (length 9),
                             // index is 3 and nLen is 5, so the length is 9 - 2 - 1 - 5 = 1,
                             // giving A. For R\x.rfa the length is -1, which Math.Max raises to 0,
                             // giving an empty string.
                             String str = s.Substring(nLength, Math.Max(0, s.Length - nLength - 1 - nLen));

                             // Runs before the rollback in finally, while the loaded family still
                             // exists in the document and a new instance of it can be placed.
                             HandleFamily(doc, family, str);

                         }
                         else
                         {
                             Autodesk.Revit.UI.TaskDialog td = new Autodesk.Revit.UI.TaskDialog("导入族");
                             td.MainContent = "Unable to load " + s;
                             td.Show();
                             dlg.SetItemState(s, LoadState.Fail);
                         }
                     }
                     catch (System.Exception e)
                     {
                         MessageBox.Show(e.ToString());
                         // Thrown errors and failed loads both end with a Fail state in the form,
                         // so each path is marked once.
                         dlg.SetItemState(s, LoadState.Fail);
                     }
                     finally
                     {
                         // Rolling back discards the loaded family and the instance HandleFamily
                         // places in the model. Records already appended to the BRITETIX tables are not
                         // part of the Revit transaction and are not undone by this.
                         trans.RollBack();
                     }
                     ++nIndex;

                 }

                 // Reached after the last path even when every load failed; per-file outcomes are
                 // only visible in the form and the dialogs.
                 return true;
             }
        }
    }
}
