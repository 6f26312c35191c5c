  /*
   * Copies field values between records, locates records by key values or a condition, resolves
   * parser references into expression nodes, and checks key values, sort field lists and integer
   * ranges against table schemas. The locate helpers use a table's index file when asked and one
   * exists, and otherwise fall back to a linear scan of the given record list.
   * ParserSortFieldNames fills a SortDic whose values CheckKeyValues later reads, so the markers 1
   * and 2 stored for @Tag and @Level must stay in step between the two. The remaining helpers
   * compile custom macros until no more succeed, build cascade-delete lists, and hand out proxy
   * fields guarded by a per-table lock array.
   */
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using Braletor.Common;
  using Braletor.GEP.Core;
  using Braletor.BRITETIX.Graph;

namespace Braletor.BRITETIX.Core
{
  /// <summary>
  /// 定义一组Model基本数据层的工具函数
  /// </summary>
  public class BRITETIXModelUtils
  {
      public const string CDefModelName = "BRITETIXModel";

      /// <summary>
      /// Resolves both field indexes against each record's own table schema, so the two indexes may
      /// differ, then delegates to the schema overload below.
      /// </summary>
      public static void InnerAssignFieldValue(TGSPRecord AFromRecord, TGSPRecord AToRecord, byte AFromFieldIndex, byte AToFieldIndex)
      {
          TGSPFieldSchema aFromSchema = AFromRecord.Table.TableSchema.FieldSchemas[AFromFieldIndex];
          TGSPFieldSchema aToSchema = AToRecord.Table.TableSchema.FieldSchemas[AToFieldIndex];
          InnerAssignFieldValue(AFromRecord, AToRecord, aFromSchema, aToSchema);
      }

      /// <summary>
      /// The data status is always copied first, so even when no value can be moved, for example
      /// from a boolean into an integer field, the target still takes the source's invalid or null
      /// flags.
      /// </summary>
      public static void InnerAssignFieldValue(TGSPRecord AFromRecord, TGSPRecord AToRecord,
          TGSPFieldSchema AFromFieldSchema, TGSPFieldSchema AToFieldSchema)
      {
          TGSPField lToField;
          TGSPFieldDataStatus lFieldStatus;

          lFieldStatus = AFromRecord.GetFieldStatusVal(AFromFieldSchema);
          AToRecord.SetFieldStatusVal(AToFieldSchema, lFieldStatus);
          // Expression targets keep the source as text: an expression source passes its expression
          // through, and a valid plain source passes its string form plus, when the data types
          // allow it, its typed value.
          if (AToFieldSchema.FieldKind == TGSPFieldKind.fkExpr)
          {
              // Taken through ProxyField without locking, so a record lacking a real field at this
              // index writes into the table's proxy field instead.
              lToField = ProxyField(AToRecord, AToFieldSchema.Index, false);
              if (AFromFieldSchema.FieldKind == TGSPFieldKind.fkExpr)
              {
                  lToField.Expression = AFromRecord.GetExpressionVal(AFromFieldSchema);
              }
              else if ((lFieldStatus & TGSPFieldDataStatus.fdsInvalid) != TGSPFieldDataStatus.fdsInvalid)
              {
                  // An invalid plain source skips this branch, so the target keeps its previous
                  // expression and only the copied status marks it invalid.
                  lToField.Expression = AFromRecord.GetStringVal(AFromFieldSchema);
                  if (BRITETIXHelper.CanAssignTo(AFromFieldSchema.DataType, lToField.DataType))
                  {
                      lToField.Value = AFromRecord.GetVariantVal(AFromFieldSchema);
                  }
              }
          }
          else
          {
              // Any of the three flags counts as no data; only when both sides are of the
              // fkNullExprData kind does the copy end here, leaving just the status written above.
              if (((lFieldStatus & TGSPFieldDataStatus.fdsInvalid) == TGSPFieldDataStatus.fdsInvalid) ||
                          ((lFieldStatus & TGSPFieldDataStatus.fdsNull) == TGSPFieldDataStatus.fdsNull) ||
                          ((lFieldStatus & TGSPFieldDataStatus.fdsDataIsNull) == TGSPFieldDataStatus.fdsDataIsNull))
              {
                  if (AFromFieldSchema.FieldKind == TGSPFieldKind.fkNullExprData &&
                      AToFieldSchema.FieldKind == TGSPFieldKind.fkNullExprData)
                      return;
              }
              lToField = ProxyField(AToRecord, AToFieldSchema.Index, false);
              // The switch is keyed on the target's base type and only accepts listed source
              // types; any other pairing, and any target base type not listed, writes no value.
              switch (AToFieldSchema.BaseDataType)
              {
                  // Table fields copy their whole nested data through AssignData rather than a
                  // reference to the source table.
                  case TGSPBaseDataType.bdtTable:
                      if (AFromFieldSchema.BaseDataType == TGSPBaseDataType.bdtTable)
                      {
                          lToField.AsTable.AssignData(AFromRecord.FieldObjs(AFromFieldSchema.Index).AsTable);
                      }
                      break;
                  case TGSPBaseDataType.bdtBoolean:
                      if (AFromFieldSchema.BaseDataType == TGSPBaseDataType.bdtBoolean)
                      {
                          lToField.AsBoolean = AFromRecord.GetBooleanVal(AFromFieldSchema);
                      }
                      break;
                  case TGSPBaseDataType.bdtInteger:
                      // A float source is written through the field's conversion, which takes a
                      // whole value (3.0 gives 3) and rejects a fraction with an engine error.
                      if (AFromFieldSchema.BaseDataType == TGSPBaseDataType.bdtInteger ||
                          AFromFieldSchema.BaseDataType == TGSPBaseDataType.bdtFloat)
                      {
                          lToField.Value = AFromRecord[AFromFieldSchema.Index].Value;
                      }
                      break;
                  // Widening only: an Int64 target accepts Integer or Int64 sources, while an
                  // Int64 source into an Integer target falls through with no value written.
                  case TGSPBaseDataType.bdtInt64:
                      if (AFromFieldSchema.BaseDataType == TGSPBaseDataType.bdtInt64 ||
                          AFromFieldSchema.BaseDataType == TGSPBaseDataType.bdtInteger)
                      {
                          lToField.AsInt64 = AFromRecord.GetInt64Val(AFromFieldSchema);
                      }
                      break;
                  // Float and datetime targets share one path through the float getter, so a
                  // datetime source moves into a float field as its numeric value and an integer
                  // source such as 5 arrives as 5.0.
                  case TGSPBaseDataType.bdtFloat:
                  case TGSPBaseDataType.bdtDatetime:
                      if (AFromFieldSchema.BaseDataType == TGSPBaseDataType.bdtInteger ||
                          AFromFieldSchema.BaseDataType == TGSPBaseDataType.bdtFloat ||
                          AFromFieldSchema.BaseDataType == TGSPBaseDataType.bdtDatetime)
                      {
                          lToField.AsFloat = AFromRecord.GetFloatVal(AFromFieldSchema);
                      }
                      break;
                  // Every source base type is accepted here because each is read back as its
                  // string form.
                  case TGSPBaseDataType.bdtString:
                      lToField.AsString = AFromRecord.GetStringVal(AFromFieldSchema);
                      break;
              }
          }
      }

      /// <summary>
      /// Looks the index file up by field index; a field without an index yields null, which
      /// callers treat as no index.
      /// </summary>
      public static TGSPIndexFile FindIndexFile(TGSPTable ATable, int AFieldIndex)
      {
          return (TGSPIndexFile)ATable.IndexFiles.Find(AFieldIndex);
      }

      /// <summary>
      /// Returns null both when the table has no primary key schema and when the key field has no
      /// index file.
      /// </summary>
      public static TGSPIndexFile FindPrimaryIndexFile(TGSPTable ATable)
      {
          TGSPIndexFile result;
          if (ATable.TableSchema.PKSchema == null)
          {
              result = null;
          }
          else
          {
              result = ATable.IndexFiles.Find(ATable.TableSchema.PKSchema.Index);
          }
          return result;
      }

      /// <summary>
      /// Returns the first record whose named field equals AFieldValue, or null when none does; an
      /// unknown field name is reported with error code 22.
      /// </summary>
      public static TGSPRecord DoLocate_DoSingleLocate(string AFieldName, object AFieldValue, TGSPTable ATable, bool AIndexOptimal, TGSPRecordList ARecords)
      {
          TGSPRecord Result;
          TGSPFieldSchema lFieldSchema = ATable.TableSchema.FieldSchemas.Find(AFieldName) as TGSPFieldSchema;
          if (lFieldSchema == null)
          {
              BRITETIXException.BRITETIXErrorFmt(string.Format("表[{0}]字段名[{1}]对应字段不存在", ATable.FullName, AFieldName), 22);
          }

          TGSPIndexFile lIndexFile;
          // The index is only consulted when the caller asks for it; otherwise, or when the field
          // has no index file, the records are scanned in list order.
          if (AIndexOptimal)
          {
              lIndexFile = BRITETIXModelUtils.FindIndexFile(ATable, lFieldSchema.Index);
          }
          else
          {
              lIndexFile = null;
          }

          // The index path answers from the table's index file and does not consult ARecords; of
          // the records sharing the value it returns the one at position 0 of the node.
          if (lIndexFile != null)
          {
              TGSPIndexRecordNode lNode = lIndexFile.VarFind(AFieldValue);
              if (lNode != null)
              {
                  Result = lNode.GetRecords(0);
              }
              else
              {
                  Result = null;
              }
          }
          else
          {
              for (int I = 0; I < ARecords.Count; I++)
              {
                  // CompareFieldVal returning 0 is the equality test, so the first match in list
                  // order wins.
                  if (ARecords[I].CompareFieldVal(lFieldSchema, AFieldValue) == 0)
                  {
                      Result = ARecords[I];
                      return Result;
                  }
              }
              Result = null;
          }
          return Result;
      }


      /// <summary>
      /// A scalar AKeyValues means one field name; an IList means AKeyFields holds names separated
      /// by ';' with one value per name in the same order.
      /// </summary>
      public static TGSPRecord DoLocate(TGSPTable ATable, TGSPRecordList ARecords, bool AIndexOptimal, string AKeyFields, object AKeyValues)
      {
          TGSPRecord Result = null;
          if (!(AKeyValues is IList))
          {
              Result = DoLocate_DoSingleLocate(AKeyFields, AKeyValues, ATable, AIndexOptimal, ARecords);
          }
          else
          {
              TStringDynArray lDelimitedStrings = new TStringDynArray();
              lDelimitedStrings.AddRange(BRITETIXHelper.ExtractDelimitedStrings(AKeyFields, ';'));

              int I, J, lPrimaryIndex;
              TGSPIndexFile lIndexFile;

              List<TGSPFieldSchema> lFieldSchemas = new List<TGSPFieldSchema>();
              // For example "Code;Year" needs exactly two values such as ["A1", 2020]; any other
              // count is reported with error code 23.
              if (lDelimitedStrings.Count != BRITETIXCommon.VarArrayLength(AKeyValues))
              {
                  BRITETIXException.BRITETIXError("字段名和字段值个数不匹配", 23);
              }

              for (I = 0; I < lDelimitedStrings.Count; I++)
              {
                  TGSPFieldSchema lCurFieldSchema = ATable.TableSchema.FieldSchemas.Find(lDelimitedStrings[I]) as TGSPFieldSchema;
                  if (lCurFieldSchema == null)
                  {
                      BRITETIXException.BRITETIXErrorFmt(string.Format("表[{0}]字段名[{1}]对应字段不存在", ATable.FullName, lDelimitedStrings[I]), 22);
                  }
                  lFieldSchemas.Add(lCurFieldSchema);
              }

              lIndexFile = null;
              lPrimaryIndex = -1;
              if (AIndexOptimal)
              {
                  // Only the first field flagged as an index field is used to narrow the search,
                  // even when later fields are also indexed.
                  for (I = 0; I < lFieldSchemas.Count; I++)
                  {
                      if (lFieldSchemas[I].IsIndexField)
                      {
                          lPrimaryIndex = I;
                          break;
                      }
                  }
                  if (lPrimaryIndex != -1)
                  {
                      lIndexFile = BRITETIXModelUtils.FindIndexFile(ATable, lFieldSchemas[lPrimaryIndex].Index);
                  }
              }

              // With "Code;Year" and only Year indexed, lPrimaryIndex is 1, the index is probed
              // with 2020, and each record under that node is then checked for Code = "A1".
              bool lMatched;
              if (lIndexFile != null)
              {
                  TGSPIndexRecordNode lIndexNode;
                  object lFieldValue;

                  lFieldValue = BRITETIXHelper.GetValueFromObjectArray(AKeyValues, lPrimaryIndex);
                  // Values that VarIsNullEx treats as null are passed on as a plain null so index
                  // lookup and comparison see one null form.
                  if (BRITETIXHelper.VarIsNullEx(lFieldValue))
                  {
                      lFieldValue = null;
                  }

                  lIndexNode = lIndexFile.VarFind(lFieldValue);
                  if (lIndexNode != null)
                  {
                      for (I = 0; I < lIndexNode.RecordCount; I++)
                      {
                          lMatched = true;
                          for (J = 0; J < lFieldSchemas.Count; J++)
                          {
                              lFieldValue = BRITETIXHelper.GetValueFromObjectArray(AKeyValues, J);
                              if (BRITETIXHelper.VarIsNullEx(lFieldValue))
                              {
                                  lFieldValue = null;
                              }
                              // The index field itself is skipped here because every record under
                              // the node already matched it through the index.
                              if (J != lPrimaryIndex)
                              {
                                  if (lIndexNode.GetRecords(I).CompareFieldVal(lFieldSchemas[J], lFieldValue) != 0)
                                  {
                                      lMatched = false;
                                      break;
                                  }
                              }
                          }
                          if (lMatched)
                          {
                              Result = lIndexNode.GetRecords(I);
                              break;
                          }
                      }
                  }
              }
              else
              {
                  // Without a usable index each record is checked against all fields, stopping at
                  // the first mismatch, and the first fully matching record is returned.
                  for (I = 0; I < ARecords.Count; I++)
                  {
                      lMatched = true;
                      for (J = 0; J < lFieldSchemas.Count; J++)
                      {
                          object lFieldValue = BRITETIXHelper.GetValueFromObjectArray(AKeyValues, J);
                          if (BRITETIXHelper.VarIsNullEx(lFieldValue))
                          {
                              lFieldValue = null;
                          }
                          if (ARecords[I].CompareFieldVal(lFieldSchemas[J], lFieldValue) != 0)
                          {
                              lMatched = false;
                              break;
                          }
                      }
                      if (lMatched)
                      {
                          Result = ARecords[I];
                          break;
                      }
                  }
              }
          }
          return Result;
      }



      /// <summary>
      /// Searches from AFromIndex to the end of the list and returns the first record that
      /// satisfies ACondition, or null when none does.
      /// </summary>
      public static TGSPRecord DoLocateEx(TGSPTable ATable, TGSPRecordList ARecords, string ACondition, int AFromIndex)
      {
          TGSPRecord Result = null;

          // An empty list returns null before the index check, so AFromIndex is not validated in
          // that case.
          if (ARecords.Count == 0)
          {
              return Result;
          }

          if (AFromIndex < 0 || AFromIndex >= ARecords.Count)
          {
              BRITETIXException.BRITETIXError("下标访问越界", 50);
          }

          // A blank or whitespace-only condition matches at once, returning the record at
          // AFromIndex itself.
          if (string.IsNullOrEmpty(ACondition.Trim()))
          {
              Result = ARecords[AFromIndex];
          }
          else
          {
              int I;
              bool lMatch;
              // The parser is built once for the table and reused for every record in the scan,
              // sharing one provider set.
              TGSPConditionParser lParser = CreateFilterParser(ATable, ACondition, true, true);
              using (TGSPRefProviders lProviders = new TGSPRefProviders())
              {
                  for (I = AFromIndex; I < ARecords.Count; I++)
                  {
                      lMatch = false;
                      try
                      {
                          // Any exception thrown while matching a record is treated as no match,
                          // so a failing record is skipped rather than ending the search.
                          lMatch = ARecords[I].Match(lParser, lProviders);
                      }
                      catch
                      {
                          lMatch = false;
                      }
                      if (lMatch)
                      {
                          Result = ARecords[I];
                          return Result;
                      }
                  }
              }
          }

          return Result;
      }

      /// <summary>
      /// Loads the value of a referenced variable into an expression node; an unregistered variable
      /// code leaves the node null.
      /// </summary>
      public static void DoRefVariable(IGEPNode ANode, TGSPRefVariableInfo ARefInfo, TGSPVariableRegister AVariableRegister)
      {
          IGSPVariable lVariable = AVariableRegister.Find(ARefInfo.VarCode);
          if (lVariable == null)
          {
              ANode.IsNull = true;
              return;
          }
          // A non-empty ExtCode treats the variable's value as a record and hands the node that
          // record's field of that code.
          if (!string.IsNullOrEmpty(ARefInfo.ExtCode))
          {
              ANode.AsInterface = ((TGSPRecord)lVariable.Value.AsInterface).FindField(ARefInfo.ExtCode);
              return;
          }
          // Data type codes 50 through 56 pass the value on as an interface and codes 60 through
          // 62 as a pointer; every other code is handed over as a string.
          if (lVariable.DataType == 50 || lVariable.DataType == 51 || lVariable.DataType == 52 || lVariable.DataType == 53 ||
              lVariable.DataType == 54 || lVariable.DataType == 55 || lVariable.DataType == 56)
          {
              ANode.AsInterface = lVariable.Value.AsInterface;
              return;
          }
          if (lVariable.DataType == 60 || lVariable.DataType == 61 || lVariable.DataType == 62)
          {
              ANode.AsPointer = lVariable.Value.AsPointer;
              return;
          }
          ANode.AsString = lVariable.Value.AsString;
      }

      /// <summary>
      /// Loads a referenced record field into an expression node, choosing how to read it from the
      /// node's data type.
      /// </summary>
      public static void DoRefField(IGEPNode ANode, TGSPRefFieldInfo ARefFieldInfo, TGSPRecord ARefRecord)
      {
          // Provider-typed nodes receive the field object itself as a pointer, or a null pointer
          // when there is no record, and no null or invalid flags are set.
          if (BRITETIXHelper.IsProviderDataType(ANode.DataType))
          {
              if (ARefRecord == null)
              {
                  ANode.AsPointer = null;
                  return;
              }
              ANode.AsPointer = ARefRecord.FieldObjs(ARefFieldInfo.FieldSchema.Index);
              return;
          }

          // A missing record marks the node null without touching its invalid flag.
          if (ARefRecord == null)
          {
              ANode.IsNull = true;
              return;
          }
          ANode.IsInvalid = ARefRecord.GetInvalidVal(ARefFieldInfo.FieldSchema);

          // An invalid field leaves the node's value and null flag as they were; only the invalid
          // flag is set.
          if (!ANode.IsInvalid)
          {
              bool lIsNull = ARefRecord.GetNullVal(ARefFieldInfo.FieldSchema);
              if (!lIsNull)
              {
                  // The node's data type picks the getter: 10 reads an integer, 11 and 14 a float,
                  // 12 a string and 13 a boolean; any other code loads no value but still sets the
                  // null flag below.
                  switch (ANode.DataType)
                  {
                      case 10:
                          ANode.AsInteger = ARefRecord.GetIntegerVal(ARefFieldInfo.FieldSchema);
                          break;
                      case 11:
                      case 14:
                          ANode.AsFloat = ARefRecord.GetFloatVal(ARefFieldInfo.FieldSchema);
                          break;
                      case 12:
                          ANode.AsString = ARefRecord.GetStringVal(ARefFieldInfo.FieldSchema);
                          break;
                      case 13:
                          ANode.AsBoolean = ARefRecord.GetBooleanVal(ARefFieldInfo.FieldSchema);
                          break;
                  }
              }
              ANode.IsNull = lIsNull;
          }
      }

      /// <summary>
      /// A char counts as a string here, so a single-character key passes the string type check in
      /// CheckKeyValues.
      /// </summary>
      public static bool VarTypeIsString(object AValue)
      {
          bool result = AValue is string || AValue is char;
          return result;
      }

      /// <summary>
      /// True only when every variable of the parser refers to a field of a primary key, foreign key,
      /// normal data or enum kind, the same kinds IsSimpleField accepts.
      /// </summary>
      public static bool IsSimpleParser(TGSPParser AParser)
      {
          for (int i = 0; i < AParser.VarCount; i++)
          {
              // Any variable that is not a field reference rejects the parser; a parser with no
              // variables passes.
              if (AParser.VarInfos[i].RefVarType() != TGSPRefVarType.rvtField)
              {
                  return false;
              }
              TGSPFieldKind lFieldKind = ((TGSPRefFieldInfo)AParser.VarInfos[i]).FieldSchema.FieldKind;
              if (lFieldKind != TGSPFieldKind.fkPrimaryKey &&
                  lFieldKind != TGSPFieldKind.fkForeignKey &&
                  lFieldKind != TGSPFieldKind.fkNormalData &&
                  lFieldKind != TGSPFieldKind.fkEnum)
              {
                  return false;
              }
          }
          return true;
      }

      /// <summary>
      /// Accepts the same four field kinds that IsSimpleParser checks on each parser variable.
      /// </summary>
      public static bool IsSimpleField(IGSPField AField)
      {
          bool Result = AField.FieldKind == TGSPFieldKind.fkPrimaryKey
              || AField.FieldKind == TGSPFieldKind.fkForeignKey
              || AField.FieldKind == TGSPFieldKind.fkNormalData
              || AField.FieldKind == TGSPFieldKind.fkEnum;
          return Result;
      }

      /// <summary>
      /// Compares each listed field with the same schema on both records and stops at the first
      /// difference; an empty list counts as the same.
      /// </summary>
      public static bool IsSameRecordValue(TGSPRecord ARecord1, TGSPRecord ARecord2, List<TGSPFieldSchema> ACheckFieldSchemas)
      {
          bool lIsSame = true;

          for (int i = 0; i < ACheckFieldSchemas.Count; i++)
          {
              TGSPFieldSchema lCurSchema = ACheckFieldSchemas[i];
              if (ARecord1.CompareFieldVal(ARecord2, lCurSchema, lCurSchema) != 0)
              {
                  lIsSame = false;
                  break;
              }
          }
          return lIsSame;
      }

      /// <summary>
      /// Pairs the dictionary's entries, in enumeration order, with the elements of an IList
      /// AKeyValues by position; a scalar AKeyValues is checked against every entry.
      /// </summary>
      public static void CheckKeyValues(TGSPTable ATable, Dictionary<string, object> AFieldSchemas, object AKeyValues)
      {
          object lFieldValue;
          int I = 0;

          foreach (KeyValuePair<string, object> lPair in AFieldSchemas)
          {
              if (AKeyValues is IList)
              {
                  lFieldValue = BRITETIXHelper.GetValueFromObjectArray(AKeyValues, I);
              }
              else
              {
                  lFieldValue = AKeyValues;
              }
              I++;

              // Null values are skipped, so a null key passes for any field type.
              if (!BRITETIXHelper.VarIsNullEx(lFieldValue))
              {
                  // Entries holding the int markers 1 or 2, which ParserSortFieldNames stores for
                  // @Tag and @Level, require an integer value rather than a schema type.
                  if (lPair.Value is int)
                  {
                      if ((int)lPair.Value == 1)
                      {
                          if (!BRITETIXHelper.IsInteger(lFieldValue))
                          {
                              BRITETIXException.BRITETIXError("数据类型不匹配", 17);
                          }
                          continue;
                      }
                      if ((int)lPair.Value == 2)
                      {
                          if (!BRITETIXHelper.IsInteger(lFieldValue))
                          {
                              BRITETIXException.BRITETIXError("数据类型不匹配", 17);
                          }
                          continue;
                      }
                  }
                  // Each base type accepts only matching values; for example a string "12" against
                  // an Integer field is reported with error code 17, and any base type not listed
                  // here is rejected.
                  switch (((TGSPFieldSchema)lPair.Value).BaseDataType)
                  {
                      case TGSPBaseDataType.bdtString:
                          if (!VarTypeIsString(lFieldValue))
                          {
                              BRITETIXException.BRITETIXError("数据类型不匹配", 17);
                          }
                          break;
                      case TGSPBaseDataType.bdtInteger:
                          if (!BRITETIXHelper.IsInteger(lFieldValue))
                          {
                              BRITETIXException.BRITETIXError("数据类型不匹配", 17);
                          }
                          break;
                      case TGSPBaseDataType.bdtInt64:
                          if (!BRITETIXHelper.IsInt64(lFieldValue))
                          {
                              BRITETIXException.BRITETIXError("数据类型不匹配", 17);
                          }
                          break;
                      case TGSPBaseDataType.bdtFloat:
                          if (!BRITETIXHelper.IsFloat(lFieldValue))
                          {
                              BRITETIXException.BRITETIXError("数据类型不匹配", 17);
                          }
                          break;
                      case TGSPBaseDataType.bdtDatetime:
                          if (!BRITETIXHelper.IsDatetime(lFieldValue))
                          {
                              BRITETIXException.BRITETIXError("数据类型不匹配", 17);
                          }
                          break;
                      case TGSPBaseDataType.bdtBoolean:
                          if (!(lFieldValue is bool))
                          {
                              BRITETIXException.BRITETIXError("数据类型不匹配", 17);
                          }
                          break;
                      default:
                          BRITETIXException.BRITETIXError("数据类型不匹配", 17);
                          break;
                  }
              }
          }
      }

      /// <summary>
      /// Splits on ADelimiter, trims each part, drops empty parts and drops repeats compared
      /// ignoring case under the current culture.
      /// </summary>
      private static ICollection<string> ParserSortFieldNames_CreateDelimitedList(string ADelimitedText, char ADelimiter)
      {
          Dictionary<string, object> lSortDic = new Dictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
          TStringDynArray lStrings = BRITETIXHelper.ExtractDelimitedStrings(ADelimitedText, ADelimiter);
          foreach (string str in lStrings)
          {
              string lCurValue = str.Trim();
              // Repeats are found on the trimmed raw text, before the name passes through
              // ExtractSortFieldName.
              if (!string.IsNullOrEmpty(lCurValue) && !lSortDic.ContainsKey(lCurValue))
              {
                  lSortDic.Add(lCurValue, null);
              }
          }
          return lSortDic.Keys;
      }

      public static void ParserSortFieldNames(string AFieldNames, TGSPTable ATable, ref SortDic AFieldSchemas)
      {
          if (string.IsNullOrEmpty(AFieldNames.Trim()))
          {
              // A blank list is reported with error code 10003; an unknown name gives 10001 and a
              // Blob or Table field gives 58.
              BRITETIXException.BRITETIXError("排序字段名不能为空", 10003);
          }
          string lCurFieldName;
          TGSPFieldSchema lCurFieldSchema;
          bool lCurIsAscend;
          ICollection<string> fieldStrs = ParserSortFieldNames_CreateDelimitedList(AFieldNames, ';');
          string[] lStrings = new string[fieldStrs.Count];
          fieldStrs.CopyTo(lStrings, 0);
          // The dictionary is created when null and otherwise cleared, so each call replaces the
          // previous field set.
          if (AFieldSchemas == null)
          {
              AFieldSchemas = new SortDic(StringComparer.CurrentCultureIgnoreCase);
          }
          AFieldSchemas.Clear();
          for (int I = 0; I < lStrings.Length; I++)
          {
              lCurFieldName = lStrings[I];
              // ExtractSortFieldName returns the direction and rewrites lCurFieldName through ref,
              // so the name stored below is the one it hands back.
              lCurIsAscend = BRITETIXHelper.ExtractSortFieldName(ref lCurFieldName);
              // The markers are matched ignoring case and stored under the name as written, which
              // the case-insensitive dictionary resolves either way.
              if (lCurFieldName.ToLower().Equals("@Tag".ToLower()))
              {
                  AFieldSchemas[lCurFieldName] = 1;
              }
              else if (lCurFieldName.ToLower().Equals("@Level".ToLower()))
              {
                  AFieldSchemas[lCurFieldName] = 2;
              }
              else
              {
                  lCurFieldSchema = ATable.TableSchema.FieldSchemas.Find(lCurFieldName) as TGSPFieldSchema;
                  if (lCurFieldSchema == null)
                  {
                      BRITETIXException.BRITETIXErrorFmt(string.Format("排序字段名[{0}]非法", lCurFieldName), 10001);
                  }
                  if (lCurFieldSchema.DataType == TGSPDataType.dtBlob || lCurFieldSchema.DataType == TGSPDataType.dtTable)
                  {
                      BRITETIXException.BRITETIXErrorFmt(string.Format("排序字段名[{0}]非法，Blob和Table类型的字段不允许排序", lCurFieldName), 58);
                  }
                  AFieldSchemas[lCurFieldName] = lCurFieldSchema;
              }
              if (lCurIsAscend)
              {
                  AFieldSchemas.SetSortAscend(lCurFieldName, "T");
              }
              else
              {
                  AFieldSchemas.SetSortAscend(lCurFieldName, "F");
              }
          }

      }

      /// <summary>
      /// Checks an inclusive range; on failure it sets a message naming both bounds and error code
      /// 8, otherwise the message stays empty and the code stays -1.
      /// </summary>
      public static bool DoCheckIntRange_DoCheckRange(int ALow, int AHigh, int AValue, out string AErrMsg, out int AErrCode)
      {
          bool Result = false;
          AErrMsg = string.Empty;
          AErrCode = -1;

          Result = (AValue >= ALow) && (AValue <= AHigh);

          if (!Result)
          {
              AErrMsg = string.Format("数值越界，范围必须在[{0}, {1}]之间", ALow, AHigh);
              AErrCode = 8;
          }

          return Result;
      }

      /// <summary>
      /// Only the four small integer types are range checked; every other data type passes with
      /// code -1. For example dtByte with 300 fails against [0, 255] with code 8, while dtByte with
      /// 255 passes.
      /// </summary>
      public static bool DoCheckIntRange(TGSPDataType ADataType, int AValue, out string AErrMsg, out int AErrCode)
      {
          AErrMsg = "";
          AErrCode = -1;

          bool Result;
          switch (ADataType)
          {
              case TGSPDataType.dtShortInt:
                  Result = DoCheckIntRange_DoCheckRange(-128, 127, AValue, out AErrMsg, out AErrCode);
                  break;
              case TGSPDataType.dtByte:
                  Result = DoCheckIntRange_DoCheckRange(0, 255, AValue, out AErrMsg, out AErrCode);
                  break;
              case TGSPDataType.dtSmallInt:
                  Result = DoCheckIntRange_DoCheckRange(-32768, 32767, AValue, out AErrMsg, out AErrCode);
                  break;
              case TGSPDataType.dtWord:
                  Result = DoCheckIntRange_DoCheckRange(0, 65535, AValue, out AErrMsg, out AErrCode);
                  break;
              default:
                  Result = true;
                  break;
          }
          return Result;
      }

      /// <summary>
      /// Cuts the string at its first NUL character, so "ab\0cd" becomes "ab", and then trims
      /// whitespace only when the field schema asks for it.
      /// </summary>
      public static string DoTrimString(TGSPFieldSchema AFieldSchema, string AValue)
      {
          string Result;
          int lPos = AValue.IndexOf('\0');
          // A NUL in the first position gives an empty string at once, before any trimming.
          if (lPos == 0)
          {
              return string.Empty;
          }
          if (lPos > 0)
          {
              Result = AValue.Substring(0, lPos);
          }
          else
          {
              Result = AValue;
          }

          if (AFieldSchema.TrimSpace)
          {
              Result = Result.Trim();
          }
          return Result;
      }

      /// <summary>
      /// Collects every uncompiled custom macro from the given tables and from the schemas of their
      /// nested table fields, then compiles them in repeated passes.
      /// </summary>
      public static void DoCompileCustomMacroDefs(ICollection<TGSPTable> ATables)
      {
          int I, J, lPrev;
          List<object> lCustomMacroDefs = new List<object>();

          TGSPTableSchema lTableSchema;
          TGSPCustomMacroDef lCustomMacroDef;

          foreach (TGSPTable lTable in ATables)
          {
              // The nested table schemas are scanned once per table, after its own macros.
              for (I = 0; I < lTable.TableSchema.CustomMacroDefs.Count; I++)
              {
                  if (!lTable.TableSchema.CustomMacroDefs[I].Compiled)
                  {
                      lCustomMacroDefs.Add(lTable.TableSchema.CustomMacroDefs[I]);
                  }
              }

              if (lTable.TableSchema.NestedTableFields != null)
              {
                  foreach (int II in lTable.TableSchema.NestedTableFields)
                  {
                      lTableSchema = lTable.TableSchema.FieldSchemas[II].NestedTableSchema;
                      for (J = 0; J < lTableSchema.CustomMacroDefs.Count; J++)
                      {
                          if (!lTableSchema.CustomMacroDefs[J].Compiled)
                          {
                              lCustomMacroDefs.Add(lTableSchema.CustomMacroDefs[J]);
                          }
                      }
                  }
              }
          }

          // A macro that uses another macro may not compile until that one has; each pass retries
          // the remaining macros in reverse order and removes the ones that compiled.
          lPrev = lCustomMacroDefs.Count;
          while (lPrev > 0)
          {
              for (I = lCustomMacroDefs.Count - 1; I >= 0; I--)
              {
                  lCustomMacroDef = (TGSPCustomMacroDef)lCustomMacroDefs[I];
                  lCustomMacroDef.Compile();
                  if (lCustomMacroDef.Compiled)
                  {
                      lCustomMacroDefs.RemoveAt(I);
                  }
              }
              // A pass that compiles nothing means the remainder depend on one another, so the
              // first remaining macro is reported with code 5025 as a cyclic reference. For
              // example three macros that compile two in the first pass and the last in the second
              // stop once the count reaches 0.
              if (lPrev == lCustomMacroDefs.Count)
              {
                  lCustomMacroDef = (TGSPCustomMacroDef)lCustomMacroDefs[0];
                  BRITETIXException.BRITETIXTableSchemaErrorFmt(string.Format("代码为[{0}]的自定义宏表达式出现循环引用自定义宏", lCustomMacroDef.Code), lCustomMacroDef.TableSchema, 5025);
              }
              lPrev = lCustomMacroDefs.Count;
          }
      }

      /// <summary>
      /// Returns null when the schema has no parent key fields, the first parent key field when no
      /// name is given, and otherwise the field whose name matches ignoring case.
      /// </summary>
      public static TGSPFieldSchema FindParentKeyFieldSchema(TGSPTableSchema ATableSchema, string AFieldName)
      {
          TGSPFieldSchema Result = null;
          if (ATableSchema.ParentKeyFields.Count == 0)
          {
              return Result;
          }
          if (string.IsNullOrEmpty(AFieldName))
          {
              Result = ATableSchema.ParentKeyFields[0];
          }
          else
          {
              for (int I = 0; I < ATableSchema.ParentKeyFields.Count; I++)
              {
                  if (ATableSchema.ParentKeyFields[I].FieldName.ToLower().Equals(AFieldName.ToLower()))
                  {
                      Result = ATableSchema.ParentKeyFields[I];
                      return Result;
                  }
              }
              // A name that matches no parent key field is reported with error code 5009.
              BRITETIXException.BRITETIXErrorFmt(string.Format("代码[{0}]不是外键字段", AFieldName), 5009);
          }
          return Result;
      }

      /// <summary>
      /// Checks that no vertex in the list is used by a vertex outside it by temporarily tagging
      /// every listed vertex with 1.
      /// </summary>
      public static void CheckRemoveVertices(TGSPProviderVerticeObjectList AVerticeList)
      {
          int I, J;
          TGSPProviderVertice lVertice;
          List<object> lTags = new List<object>();

          for (I = 0; I < AVerticeList.Count; I++)
          {
              // The original tags are saved by position so the finally block can put each one back
              // on the same vertex.
              lTags.Add(AVerticeList[I].Tag);
              AVerticeList[I].Tag = 1;
          }

          try
          {
              for (I = 0; I < AVerticeList.Count; I++)
              {
                  lVertice = AVerticeList[I];
                  for (J = 0; J < lVertice.EdgeCount; J++)
                  {
                      // An edge whose vertex still has a null tag lies outside the removal set, so
                      // the vertex being removed is still in use and error code 34 names both
                      // sides.
                      if (lVertice.Edges[J].Tag == null)
                      {
                          BRITETIXException.BRITETIXErrorFmt(string.Format("节点[{0}]正在被节点[{1}]使用，不能删除", lVertice.Provider.Identity, lVertice.Edges[J].Provider.Identity), 34);
                      }
                  }
              }
          }
          finally
          {
              for (I = 0; I < AVerticeList.Count; I++)
              {
                  AVerticeList[I].Tag = lTags[I];
              }
          }

      }

      /// <summary>
      /// Consumes ARecords, checking each record for deletion and gathering into one list the
      /// records each CheckCanDelete adds to lTempRecords.
      /// </summary>
      public static TGSPRecordList BuildCascadeDeleteRecordList(TGSPRecordList ARecords)
      {
          TGSPRecordList lResult = new TGSPRecordList();
          int I, lCurCount;
          TGSPRecord lCurRecord;
          TGSPRecord lOriginalRecord = null;
          TGSPRecordList lTempRecords = new TGSPRecordList();

          try
          {
              string lErrMsg = "";

              // Each pass walks the remaining records backward so RemoveAt does not shift the ones
              // still to visit; records already carrying rsDeleted are dropped without a check.
              while (ARecords.Count > 0)
              {
                  lCurCount = ARecords.Count;
                  for (I = lCurCount - 1; I >= 0; I--)
                  {
                      lCurRecord = ARecords[I];
                      if (lCurRecord.FRecordState.Contains(TGSPRecordState.rsDeleted))
                      {
                          ARecords.RemoveAt(I);
                          continue;
                      }
                      try
                      {
                          // A record is removed from ARecords only after its check succeeds; a
                          // failed check clears the partial list and leaves the record for the
                          // next pass.
                          lCurRecord.CheckCanDelete(lTempRecords);
                          lResult.AddRange(lTempRecords);
                          lTempRecords.Clear();
                          ARecords.RemoveAt(I);
                      }
                      catch (BRITETIXRuleException lRuleException)
                      {
                          lErrMsg = lRuleException.Message;
                          lOriginalRecord = lCurRecord;
                          lTempRecords.Clear();
                      }
                      catch
                      {
                          lTempRecords.Clear();
                      }
                  }
                  // A pass that removes nothing cannot make progress, so it reports the last rule
                  // message seen, or when there is none, the first remaining record, with code
                  // 6009.
                  if (ARecords.Count == lCurCount)
                  {
                      if (!string.IsNullOrEmpty(lErrMsg))
                      {
                          BRITETIXException.BRITETIXRuleError(lOriginalRecord, lErrMsg, 6009);
                      }
                      else
                      {
                          BRITETIXException.BRITETIXRecordErrorFmt(string.Format("表[{0}]ID={1}的记录无法删除", ARecords[0].Table.FullName, ARecords[0].ID), ARecords[0], 6009);
                      }
                  }
              }
          }
          finally
          {
              for (I = 0; I < lResult.Count; I++)
              {
                  lResult[I].FRecordState.Remove(TGSPRecordState.rsDeleted);
              }
              if (ARecords.Count > 0)
              {
                  lResult = null;
              }
          }
          return lResult;
      }

      /// <summary>
      /// Returns the record's own field at the index, or when the record has none there, the
      /// table's shared proxy field for that index.
      /// </summary>
      public static TGSPField ProxyField(TGSPRecord ARecord, int AFieldIndex, bool ALock = false)
      {
          TGSPField lField = ARecord.Fields(AFieldIndex) as TGSPField;
          if (lField == null)
          {
              // The lock array is shared by every record of the table, so a proxy field locked by
              // one caller cannot be handed out again until UnLockProxyField clears it.
              if (ARecord.Table.RecordProxy.FFieldsLocker[AFieldIndex])
              {
                  BRITETIXException.BRITETIXError("字段代码冲突", -1);
              }
              lField = ARecord.Table.RecordProxy.GetProxyFields(ARecord, AFieldIndex);
              // Locking applies only when a proxy is handed out; a record's own field is returned
              // without checking or setting the lock.
              if (ALock)
              {
                  ARecord.Table.RecordProxy.FFieldsLocker[AFieldIndex] = true;
              }
          }
          return lField;
      }

      /// <summary>
      /// Clears the proxy lock for one field index of the table, for use after a ProxyField call
      /// with ALock set to true.
      /// </summary>
      public static void UnLockProxyField(TGSPTable ATable, int AFieldIndex)
      {
          ATable.RecordProxy.FFieldsLocker[AFieldIndex] = false;
      }

      /// <summary>
      /// A null provider counts as not a macro; otherwise only the condition, custom and
      /// row-reference macro types count.
      /// </summary>
      public static bool IsMacroProvider(TGSPProvider AProvider)
      {
          bool Result = false;
          if (AProvider != null)
          {
              Result = AProvider.ProviderType == TGSPProviderType.ptConditionMacro ||
                       AProvider.ProviderType == TGSPProviderType.ptCustomMacro ||
                       AProvider.ProviderType == TGSPProviderType.ptRowRefMacro;
          }
          return Result;
      }


      /// <summary>
      /// Builds a filter parser for the table and then checks its variable kinds against the
      /// table's own schema, with both record-evaluation flags passed as true.
      /// </summary>
      public static TGSPConditionParser CreateFilterParser(TGSPTable ATable, string AExpr, bool AIsStaticExpr, bool ACanSimplify)
      {
          TGSPConditionParser Result = TGSPParserFactory.CreateFilterParser(AExpr, AIsStaticExpr, ACanSimplify, ATable);
          BRITETIXTableSchemaUtils.CheckAllowVarKinds(Result, ATable.TableSchema, ATable.TableSchema, true, true, AIsStaticExpr, false);
          return Result;
      }

      /// <summary>
      /// Same as the filter version, except that AEvalOnRecord decides both record-evaluation flags
      /// in the variable kind check.
      /// </summary>
      public static TGSPParser CreateParser(TGSPTable ATable, string AExpr, bool AIsStaticExpr, bool ACanSimplify, bool AEvalOnRecord)
      {
          TGSPParser Result = TGSPParserFactory.CreateParser(AExpr, AIsStaticExpr, ACanSimplify, ATable);
          BRITETIXTableSchemaUtils.CheckAllowVarKinds(Result, ATable.TableSchema, ATable.TableSchema, AEvalOnRecord, AEvalOnRecord, AIsStaticExpr, false);
          return Result;
      }

      /// <summary>
      /// Binds the parser to a specific record and checks variable kinds against that record's
      /// table schema with both record-evaluation flags set to true.
      /// </summary>
      public static TGSPParser CreateParser(TGSPRecord ARecord, string AExpr, bool AIsStaticExpr, bool ACanSimplify)
      {
          TGSPParser Result = TGSPParserFactory.CreateParser(AExpr, AIsStaticExpr, ACanSimplify, ARecord);
          BRITETIXTableSchemaUtils.CheckAllowVarKinds(Result, ARecord.Table.TableSchema, ARecord.Table.TableSchema, true, true, AIsStaticExpr, false);
          return Result;
      }

  }

  /// <summary>
  /// 支持快速排序的字典(存储排序字段)
  /// </summary>
  public class SortDic : Dictionary<string, object>
  {
      /// <summary>
      /// Holds the "T" or "F" direction per sort key, always compared ignoring case, alongside the
      /// base dictionary's key-to-schema or marker entries.
      /// </summary>
      Dictionary<string, string> _sortAscends = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);

      public SortDic(StringComparer stringComparer)
          : base(stringComparer)
      {
      }

      /// <summary>
      /// Returns null for a key that has no direction stored.
      /// </summary>
      public string GetSortAscend(string key)
      {
          if (_sortAscends.ContainsKey(key))
          {
              return _sortAscends[key];
          }
          return null;
      }
      /// <summary>
      /// Adds the direction for a new key or overwrites it for a known one, so a repeated key keeps
      /// its last direction.
      /// </summary>
      public void SetSortAscend(string key, string value)
      {
          if (!_sortAscends.ContainsKey(key))
          {
              _sortAscends.Add(key, value);
          }
          else
          {
              _sortAscends[key] = value;
          }
      }
  }

}
