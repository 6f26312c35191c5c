using System;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using Braletor.Common;
using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.WinForm.Grids.Settings;

namespace Braletor.BRITETIX.WinForm.Grids
{
	/// <summary>
	/// Excel导入相关工具类
	/// </summary>
	public class BRITETIXExcelHelper
	{
		/// <summary>
		/// 导Excel时设置日期时间格式字段值
		/// </summary>
		/// <param name="AField"></param>
		/// <param name="ACellValue"></param>
		public static void SetDatetimeValue(IGSPField AField, string ACellValue)
		{
            // Parsing happens before any write, so a cell that cannot be read leaves the field
            // unchanged.
            DateTime value;
			try
			{
                // A purely numeric cell does not reach the string parser; it is read as an Excel
                // serial date number.
                if (GrandStrUtils.IsNumeric(ACellValue))
                {
                    value = DateTime.FromOADate(Convert.ToDouble(ACellValue));
                }
                else
                    value = GrandStrUtils.ChsStrToDateTime(ACellValue);
			}
			catch(Exception e)
			{
                // The user is shown the bad cell text first, then the original exception is
                // rethrown for the caller to stop the import.
                MsgBox.PromptDlg(string.Format("{0}不是合法的时间日期", ACellValue));
				throw e;
			}

			// A calculated field takes an expression string instead of a value, so the parsed date
			// is formatted back to text.
			if(AField.FieldKind == TGSPFieldKind.fkCalc)
				AField.Expression = GrandStrUtils.DateTimeToChsStr(value);
			else 
            {
                object varValue = value;
                AField.SetAsVariant(varValue);
            }
		}

		/// <summary>
		/// 导Excel时设置整数格式字段值
		/// </summary>
		/// <param name="AField"></param>
		/// <param name="ACellValue"></param>
		public static void SetIntValue(IGSPField AField, string ACellValue)
		{
		    string fieldValue;
            int iValue = 0;
			try
			{
                // Both ASCII and full-width commas are stripped so grouped numbers parse, e.g.
                // "1,234" or "1，234" become 1234.
                fieldValue = ACellValue.Replace(",", "");
                fieldValue = fieldValue.Replace("，", "");
                // Values outside the Int32 range throw OverflowException here, which is not a
                // FormatException, so it goes to the general catch instead.
                iValue = Convert.ToInt32(fieldValue);
			}
            catch (FormatException)
            {
                // Only the original cell text is carried as the message, and no prompt is shown,
                // unlike the float and date paths.
                throw new FormatException(ACellValue);
            }
			catch(Exception e)
			{
				throw e;
			}

			// The calculated expression uses the comma-free text, not iValue, so "1,234" becomes
			// the expression "1234".
			if(AField.FieldKind == TGSPFieldKind.fkCalc)
				AField.Expression = fieldValue;
			else 
            {
                object varValue = iValue;
                AField.SetAsVariant(varValue);
            }
		}

		/// <summary>
		/// 导Excel时设置浮点格式字段值
		/// </summary>
		/// <param name="AField"></param>
		/// <param name="ACellValue"></param>
		public static void SetFloatValue(IGSPField AField, string ACellValue)
		{
            string fieldValue;
		    double fValue;
			try
			{
				fieldValue = ACellValue.Replace(",", "");
                fieldValue = fieldValue.Replace("，", "");
                fValue = Convert.ToDouble(fieldValue);
			}
			catch(Exception e)
			{
				MsgBox.PromptDlg(string.Format("{0}不是合法的数字", ACellValue));
				throw e;
			}

			if(AField.FieldKind == TGSPFieldKind.fkCalc)
				AField.Expression = fieldValue;
			else 
            {
                object varValue = fValue;
                AField.SetAsVariant(varValue);
            }
		}

		/// <summary>
		/// 导Excel时设置布尔格式字段值
		/// 说明：布尔类型只接受“是”或者“”否“两个值
		/// </summary>
		/// <param name="AField"></param>
		/// <param name="ACellValue"></param>
		public static void SetBooleanValue(IGSPField AField, string ACellValue)
		{
			bool value = false;
            // The Chinese words for yes and no are checked first; anything else falls through to
            // the shared string-to-bool helper.
            if (ACellValue == "是")
            {
                value = true;
            }
            else if (ACellValue == "否")
            {
                value = false;
            }
            else
            {
                try
                {
                    // The current value (false) is passed as the default for text the helper
                    // cannot read.
                    value = GrandStrUtils.StrToBoolDef(ACellValue, value);
                }
                catch (Exception e)
                {
                    MsgBox.PromptDlg(string.Format("{0}不是合法的值，只能为\"是\"或者\"否\"", ACellValue));
                    throw e;
                }
            }

			// For calculated fields the bool is turned back into text through BoolToStr.
			if(AField.FieldKind == TGSPFieldKind.fkCalc)
                AField.Expression = GrandStrUtils.BoolToStr(value, true);
			else 
            {
                object varValue = value;
                AField.SetAsVariant(varValue);
            }
		}

        /// <summary>
        /// 导Excel时设置字符字段值
        /// 说明：主要用作计算字段赋值
        /// </summary>
        /// <param name="AField"></param>
        /// <param name="ACellValue"></param>
        public static void SetStrValue(IGSPField AField, string ACellValue)
        {
            if (AField.FieldKind == TGSPFieldKind.fkCalc)
                AField.Expression = GrandStrUtils.QuotedStr(ACellValue, '\'');
            else
            {
                object varValue = ACellValue;
                AField.SetAsVariant(varValue);
            }
        }

        /// <summary>
        /// Excel的值转化为字段值
        /// </summary>
        /// <param name="AField"></param>
        /// <param name="ACellValue"></param>
        public static void ExcelValueToFieldValue(IGSPField AField, string ADisplayExpr, string ACellValue)
        {
            // Empty or null cells leave the field untouched, so blanks never overwrite existing
            // data.
            if (string.IsNullOrEmpty(ACellValue)) return;

            bool flag = false;
#if false // 005 has no row-number field kind and no dtChars type (dtString would read every text cell as a date)
            //行号
            if (AField.FieldKind == TGSPFieldKind.RowNo)
            {
                // Row-number fields take an integer when the text is one and otherwise keep the
                // raw text.
                if (GrandStrUtils.IsInteger(ACellValue))
                    AField.AsInteger = GrandStrUtils.StrToInt(ACellValue);
                else
                    AField.AsString = ACellValue;
                return;
            }
            //日期为字符串的场合
            if (AField.DataType == TGSPDataType.dtChars)
            {
                // Fields whose data type is dtChars are read as dates here, whatever their base
                // type.
                SetDatetimeValue(AField, ACellValue);
                return;
            }
#endif
            //如果FieldKind为Field，则是引用类型，需转成主键ID
            if (AField.FieldKind == TGSPFieldKind.fkForeignKey)
            {
                if (!string.IsNullOrEmpty(ADisplayExpr))
                {
                    // The display expression is resolved against the record to find which master
                    // table and column the cell text refers to.
                    var varInfo = AField.Record.AnalyzeVarCode(ADisplayExpr);
                    if (varInfo != null && varInfo.TableSchema != null && varInfo.FieldIndex != -1)
                    {
                        var mastertable = varInfo.TableSchema.Table;
                        var displayField = varInfo.TableSchema.FieldSchemas[varInfo.FieldIndex];
                        // The lookup is only done when the display expression points at the
                        // foreign key's own master table; otherwise the cell is treated as a raw
                        // ID.
                        if (varInfo.TableSchema == ((IGSPForeignKeyFieldSchema)AField.FieldSchema).MasterTableSchema)
                        {
                            object displayValue = ACellValue;
                            var masterRecord =mastertable.Locate(displayField.FieldName, displayValue);
                            // displayValue is the same object as the cell text, so this assignment
                            // leaves ACellValue unchanged.
                            ACellValue = displayValue.ToString();
                            if (masterRecord != null) 
                            {
                                // A foreign key stores the master record's ID, not the display
                                // text that was looked up.
                                AField.AsInteger = masterRecord.ID;
                                flag = true;
                            }
                        }
                    }
                }
                // If nothing matched, the cell text itself is parsed as the ID, so a text value
                // that finds no match throws a FormatException.
                if (!flag)
                    SetIntValue(AField, ACellValue);
            }
            else
            {
                /* 说明：不能用AField.AsXXX来进行赋值，ACellValue有的是字符串“否、是”需要有特殊处理，
                 * 所以直接调动类似SetStrValue的方法处理 */
                switch (BRITETIXHelper.BaseDataTypeOf(AField.DataType))
                {
                    case TGSPBaseDataType.bdtInteger://整数场合
                        SetIntValue(AField, ACellValue);
                        break;
                    case TGSPBaseDataType.bdtFloat://浮点数场合
                        SetFloatValue(AField, ACellValue);
                        break;
                    case TGSPBaseDataType.bdtDatetime://日期时间的场合
                        SetDatetimeValue(AField, ACellValue);
                        break;
                    case TGSPBaseDataType.bdtBoolean://布尔的场合
                        SetBooleanValue(AField, ACellValue);
                        break;
                    default://其他的场合按文本方式赋值
                        SetStrValue(AField, ACellValue);
                        break;
                }
            }
        }
        /// <summary>
        /// 导Excel时设置布尔格式字段值
        /// 说明：布尔类型只接受“是”或者“”否“两个值
        /// </summary>
        /// <param name="AField"></param>
        /// <param name="ACellValue"></param>
        public static void SetBooleanVal(IGSPField AField, string ACellValue)
        {
            bool value = false;
            // Unlike SetBooleanValue, an empty cell marks the field null; value stays false and is
            // still written below.
            if (string.IsNullOrEmpty(ACellValue))
            {
                AField.IsNull = true;
            }
            else if (ACellValue.Equals("是"))
            {
                value = true;
            }
            else if (ACellValue.Equals("否"))
            {
                value = false;
            }
            else
            {
                try
                {
                    // Convert.ToBoolean only accepts "True"/"False" in any letter case, with
                    // surrounding spaces allowed.
                    value = Convert.ToBoolean(ACellValue);
                }
                catch
                {
                    throw new Exception(string.Format("{0}不是合法的值，只能为\"是\"或者\"否\"", ACellValue));
                }
            }
            if (AField.FieldKind == TGSPFieldKind.fkCalc)
                AField.Expression = GrandStrUtils.BoolToStr(value, true);
            else
                AField.AsBoolean = value;
        }
        /// <summary>
        /// 导Excel时设置整数格式字段值
        /// </summary>
        /// <param name="AField"></param>
        /// <param name="ACellValue"></param>
        public static void SetIntVal(IGSPField AField, string ACellValue)
        {
            string fieldValue;
            int iValue = 0;
            try
            {
                fieldValue = ACellValue.Replace(",", "");
                fieldValue = fieldValue.Replace("，", "");
                iValue = Convert.ToInt32(fieldValue);
            }
            catch
            {
                // Parse and overflow failures are both reported as one Exception, with the cell
                // text in the message.
                throw new Exception(string.Format("{0}不是合法的整数", ACellValue));
            }
            if (AField.FieldKind == TGSPFieldKind.fkCalc)
                AField.Expression = fieldValue;
            else
                AField.AsInteger = iValue;
        }
        /// <summary>
        /// 导Excel时设置浮点格式字段值
        /// </summary>
        /// <param name="AField"></param>
        /// <param name="ACellValue"></param>
        public static void SetFloatVal(IGSPField AField, string ACellValue)
        {
            string fieldValue;
            double fValue = 0;
            try
            {
                fieldValue = ACellValue.Replace(",", "");
                fieldValue = fieldValue.Replace("，", "");
                fValue = Convert.ToDouble(fieldValue);
            }
            catch
            {
                throw new Exception(string.Format("{0}不是合法的数字", ACellValue));
            }
            if (AField.FieldKind == TGSPFieldKind.fkCalc)
                AField.Expression = fieldValue;
            else
                AField.AsFloat = fValue;
        }
        /// <summary>
        /// 导Excel时设置日期格式字段值
        /// </summary>
        /// <param name="AField"></param>
        /// <param name="ACellValue"></param>
        public static void SetDateTimeVal(IGSPField AField, string ACellValue)
        {
            DateTime value;
            try
            {
                value = GrandStrUtils.ChsStrToDateTime(ACellValue);
            }
            catch
            {
                throw new Exception(string.Format("{0}不是合法的时间日期", ACellValue));
            }
            if (AField.FieldKind == TGSPFieldKind.fkCalc)
                AField.Expression = Convert.ToString(value);
            else
                AField.AsFloat = value.ToOADate();
        }
        /// <summary>
        /// 导Excel时设置字符字段值
        /// 说明：主要用作计算字段赋值
        /// </summary>
        /// <param name="AField"></param>
        /// <param name="ACellValue"></param>
        public static void SetStrVal(IGSPField AField, string ACellValue)
        {
            if (AField.FieldKind == TGSPFieldKind.fkCalc)
                AField.Expression = GrandStrUtils.QuotedStr(ACellValue, '\'');
            else
                AField.AsString = ACellValue;
        }

        /// <summary>
        /// 获取主表记录在列表中的索引，未找到返回-1
        /// </summary>
        /// <param name="AMasterRecord">主表记录</param>
        public static int ExcelValueToFieldValue_IndexOfMasterRecord(IGSPRecord AMasterRecord, IList<IGSPRecord> AMasterRecords)
        {
            for (int i = 0; i < AMasterRecords.Count; i++)
            {
                // Matches by reference, not by ID, so two distinct objects for the same row count
                // as different records.
                if (AMasterRecords[i] == AMasterRecord)
                    return i;
            }
            return -1;
        }
        /// <summary>
        /// 按照表获取列表中的主表记录，未找到返回null
        /// </summary>
        public static IGSPRecord ExcelValueToFieldValue_FindMasterRecord(IGSPTable AMasterTable, IList<IGSPRecord> AMasterRecords)
        {
            for (int i = 0; i < AMasterRecords.Count; i++)
            {
                // Returns the first record that belongs to that table, so AMasterRecords holds at
                // most one useful entry per table for this lookup.
                if (AMasterRecords[i].Table == AMasterTable)
                    return AMasterRecords[i];
            }
            return null;
        }

        /// <summary>
        /// Excel的值转化为字段值
        /// </summary>
        /// <param name="AField"></param>
        /// <param name="ACellValue"></param>
        /// <param name="AMasterRecords"></param>
        public static void ExcelValueToFieldValue(IGSPField AField, TGSPFieldInfo AFieldInfo, string ACellValue, IList<IGSPRecord> AMasterRecords)
        {
            //只读字段先清空值
            if (ACellValue == "") return;
            // Read-only fields are cleared before the cell value is applied.
            if (AField.Readonly)
                AField.AsString = string.Empty;

#if false // 005 has no row-number field kind and no dtChars type (dtString would read every text cell as a date)
            if (AField.FieldKind == TGSPFieldKind.RowNo)
            {
                try
                {
                    // Failures while converting the row number are swallowed, so a bad row number
                    // never stops the import.
                    if (GrandStrUtils.IsInteger(ACellValue))
                        AField.AsInteger = Convert.ToInt32(ACellValue);
                    else
                        AField.AsString = ACellValue;
                }
                catch { }
                return;
            }
            //日期为字符串的场合
            if (AField.DataType == TGSPDataType.dtChars)
            {
                SetDateTimeVal(AField, ACellValue);
                return;
            }
#endif
            //如果FieldKind为Field，则是引用类型，需转成主键ID
            if (AField.FieldKind == TGSPFieldKind.fkForeignKey)
            {
                // Field-kind columns that are not foreign keys get no value at all in this
                // overload.
                if (AFieldInfo.IsForeignKey)
                {
                    int nodeID;
                    var masterTable = ((IGSPForeignKeyFieldSchema)AField.FieldSchema).MasterTableSchema.Table;
                    //根据界面上导入的列与行主记录的关系找到应该导入的模型行
                    IGSPRecord masterRecord = null;
#if false // 005 has no row-number field kind and no dtChars type
                    // When the master display column is a row number, the master record comes from
                    // the records already collected for this row rather than from a lookup.
                    if (masterTable.TableSchema.FieldSchemas[AFieldInfo.MasterFieldIndex].FieldKind == TGSPFieldKind.RowNo)
                    {
                        masterRecord = ExcelValueToFieldValue_FindMasterRecord(masterTable, AMasterRecords);
                    }
                    else if (masterTable.TableSchema.FieldSchemas[AFieldInfo.MasterFieldIndex].DataType == TGSPDataType.dtChars)
                    {
                        // A date that cannot be parsed throws here without the friendly message
                        // used by SetDateTimeVal.
                        object dateTimeValue = GrandStrUtils.ChsStrToDateTime(ACellValue);
                        masterRecord = masterTable.Locate(AFieldInfo.MasterFieldName, dateTimeValue);
                    }
                    else if (masterTable.TableSchema.FieldSchemas[AFieldInfo.MasterFieldIndex].FieldKind == TGSPFieldKind.Field)
#else
                    if (masterTable.TableSchema.FieldSchemas[AFieldInfo.MasterFieldIndex].FieldKind == TGSPFieldKind.fkForeignKey)
#endif
                    {
                        object stateValue = ACellValue;
                        string[] fieldNames = AFieldInfo.DisplayExpr.Split('.');
                        // Only the last segment of the dotted display expression is used as the
                        // column name in the second-level master table.
                        string  fieldName = fieldNames[fieldNames.Length - 1];    
                        var displayField = masterTable.TableSchema.FieldSchemas[AFieldInfo.MasterFieldIndex];
                        var displayMasterTable = ((IGSPForeignKeyFieldSchema)displayField).MasterTableSchema.Table;
                        var masterRecordOfdisplayField = displayMasterTable.Locate(fieldName, stateValue);
                        //根据外键列的主表列定位并赋值
                        if (masterRecordOfdisplayField != null)
                        {
                            // Two-level lookup: the cell text finds a record in the display
                            // field's own master table, then that record's key finds the direct
                            // master record.
                            object masterValue = masterRecordOfdisplayField.GetAsInteger(displayMasterTable.TableSchema.PrimaryKey);
                            masterRecord = masterTable.Locate(AFieldInfo.MasterFieldName, masterValue);
                        }
                    }
                    else
                    {
                        object stateValue = ACellValue;
                        masterRecord = masterTable.Locate(AFieldInfo.MasterFieldName, stateValue);
                    }
                    //如果没有找到主从记录关系，则认为不可导
                    if (masterRecord == null)
                        throw (new Exception(string.Format("字段值{0}无法导入", ACellValue)));

                    nodeID = ExcelValueToFieldValue_IndexOfMasterRecord(masterRecord, AMasterRecords);
                    if (nodeID != -1)
                        AField.AsInteger = AMasterRecords[nodeID].ID;
                    else
                    {
                        // New master records are added to the shared list so later cells in the
                        // same row can resolve against them through FindMasterRecord.
                        AMasterRecords.Add(masterRecord);
                        AField.AsInteger = masterRecord.ID;
                    }
                }
            }
            else
            {
                /* 说明：不能用AField.AsXXX来进行赋值，ACellValue有的是字符串“否、是”需要有特殊处理，
                 * 所以直接调动类似SetStrValue的方法处理 */
                switch (BRITETIXHelper.BaseDataTypeOf(AField.DataType))
                {
                    case TGSPBaseDataType.bdtInteger://整数场合
                        SetIntVal(AField, ACellValue);
                        break;
                    case TGSPBaseDataType.bdtFloat://浮点数场合
                        SetFloatVal(AField, ACellValue);
                        break;
                    case TGSPBaseDataType.bdtDatetime://日期时间的场合
                        SetDateTimeVal(AField, ACellValue);
                        break;
                    case TGSPBaseDataType.bdtBoolean://布尔的场合
                        SetBooleanVal(AField, ACellValue);
                        break;
                    default://其他的场合按文本方式赋值
                        SetStrVal(AField, ACellValue);
                        break;
                }
            }
        }
	}
}
