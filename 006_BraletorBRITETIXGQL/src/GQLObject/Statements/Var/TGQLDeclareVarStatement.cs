/*
 * Holds a DECLARE statement: one or more variable names, a data type with an optional integer
 * extension, field definitions for table-typed variables and default value expressions for other
 * types. ParseText reads the verb through the overridable DoHandleDeclareToken, then the names up
 * to a colon, the type, an optional bracket part and an optional = default list, each with its
 * offset in the whole data segment. Setting DataType to a different value resets the extension and
 * the defaults, and also the field definitions unless the new type is table, so ParseText sets the
 * type before filling those parts. CheckSyntax then enforces the rules for each type, and
 * GetGQLText writes the statement back using DeclareToken.
 */
using System;
using System.Collections;
using System.Text;

using Braletor.BRITETIX.GQL.Utils;
using Braletor.BRITETIX.GQL.GQLException;
using Braletor.BRITETIX.GQL.GQLType;
using Braletor.BRITETIX.GQL.GQLObject.Collections;
using Braletor.BRITETIX.GQL.GQLObject.Collections.Strings;
using Braletor.BRITETIX.GQL.GQLObject.Statements;
using Braletor.BRITETIX.GQL.GQLObject.Collections.FieldDefs;

using Braletor.GEP.Core;

using Braletor.Common;
using Braletor.Common.Text;

namespace Braletor.BRITETIX.GQL.GQLObject.Statements.Var{
    /** GQL语言 Declare语句对象<br/>
        <p class="detail">
            功能：<br/>
            &nbsp;&nbsp;i)以对象的形式存储GQL语言的Declare语句<br/>
            &nbsp;&nbsp;ii)提供从GQL文本获取Declare语句对象的方法<br/>
            &nbsp;&nbsp;iii)提供获取该Declare语句的GQL文本的方法<br/>
        </p>
    */
    [Serializable()]
    public class TGQLDeclareVarStatement : TGQLStatement {
        protected TGQLStrings FVarCodes; //存储变量名字符串的字符串集合对象
        protected TGQLDataType FDataType;  //该Declare语句所声明的变量的数据类型
        /// <summary>
        /// Reset to 0 whenever DataType changes to a different value.
        /// </summary>
        protected int FDataTypeExtInfo;  //对变量类型的扩展，表示数据类型的最大长度等
        protected TGQLFieldDefs FFieldDefs; //对表类型变量定义的字段信息的集合对象
        protected TGQLExprStatements FDefaultValues; //用于存储变量缺省值集合的对象

        /// <summary>属性
        /// <SAMP>
        ///    读取该对象变量名称集合
        /// </SAMP>
        /// </summary>
        public TGQLStrings VarCodes {
            get { return FVarCodes; }
        }

        /// <summary>属性
        /// <SAMP>
        ///    读取或设置该对象的变量的数据类型
        /// </SAMP>
        /// </summary>
        public TGQLDataType DataType {
            get { return FDataType; }
            // A change of type drops the old extension and defaults; field definitions survive
            // only when the new type is table. Assigning the same type leaves everything as it is.
            set {
                if (FDataType != value) {
                    FDataType = value;
                    FDataTypeExtInfo = 0;
                    // FFieldDefs below is used without a check, so a change of type requires
                    // Initialize to have created it.
                    if (FDefaultValues != null) {
                        FDefaultValues.Clear();
                    }
                    if (FDataType != TGQLDataType.gdtTable) {
                        FFieldDefs.Clear();
                    }
                }
            }
        }

        /// <summary>属性
        /// <SAMP>
        ///    读取或设置该对象的变量的数据类型的扩展信息
        /// </SAMP>
        /// </summary>
        public int DataTypeExtInfo {
            get { return FDataTypeExtInfo; }
            set { FDataTypeExtInfo = value; }
        }

        /// <summary>属性
        /// <SAMP>
        ///    读取该对象的变量缺省值数据
        /// </SAMP>
        /// </summary>
        public TGQLExprStatements DefaultValues {
            get { return FDefaultValues; }
        }

        /// <summary>属性
        /// <SAMP>
        ///    读取该对象的字段定义部分
        /// </SAMP>
        /// </summary>
        public TGQLFieldDefs FieldDefs {
            get { return FFieldDefs; }
        }
        
        /// <summary>属性
        /// <SAMP>
        ///    读取该对象所属的语句类型
        /// </SAMP>
        /// </summary>
        public override TGQLType GQLType {
            get { return TGQLType.gtDeclareVar; }
        }

        /// <summary>
        /// <para>构造函数，对TGQLDeclareVarStatement进行实例化对象</para>
        /// </summary>
        ///<param name="owner">该实例的所有者</param>
        ///<param name="mapInfos"></param>
        ///<param name="offset">该实例数据在整个数据段的起始位置</param>
        ///<param name="gqlText">GQL原始文本</param>
        public TGQLDeclareVarStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset = 0, string gqlText = "") : base(owner, mapInfos, offset, gqlText) {
        }

        /// <summary>
        /// <para>GQL语法检查</para>
        /// </summary>
        public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos) {
            base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);

            // At least one variable name is required, and each name is then checked at its own
            // recorded position.
            if (FVarCodes.Count == 0) {
                GQLParserUtils.GQLError("缺变量声明", this.GetOffset(mapInfos));
            }
            for (int i = 0; i < FVarCodes.Count; ++i) {
                GQLParserUtils.CheckVarCode(this.VarCodes[i], FVarCodes.GetItem(i).GetOffset(mapInfos));
            }
            // The extension must fit the type; CheckDataTypeExtInfo decides which values are
            // allowed.
            GQLParserUtils.CheckDataTypeExtInfo(FDataType, FDataTypeExtInfo);
            // A table variable needs at least one field definition. Its defaults are not checked
            // here, and GetGQLText never writes them for a table.
            if (FDataType == TGQLDataType.gdtTable) {
                if (FFieldDefs.Count == 0) {
                    GQLParserUtils.GQLError("表类型变量缺字段定义", this.GetOffset(mapInfos));
                }
                this.FieldDefs.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
            } else {
                // Text and Blob are rejected as declared variable types.
                if (FDataType == TGQLDataType.gdtText || FDataType == TGQLDataType.gdtBlob) {
                    GQLParserUtils.GQLError("Declare中不允许使用Text、Blob、TextList、BlobList数据类型", this.GetOffset(mapInfos));
                }
                // A non-list type accepts at most one default value, while a list type may carry
                // several, as in the form = (x, y) that GetGQLText writes.
                if (!GQLParserUtils.IsListDataType(FDataType)) {
                    if (FDefaultValues.Count > 1) {
                        GQLParserUtils.GQLErrorFmt("非法缺省值[{0}]", new string[]{FDefaultValues.AsString}, FDefaultValues.GetOffset(mapInfos));
                    }
                }
                FDefaultValues.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
            }
        }

        /// <summary>
        /// <para>清空本对象</para>
        /// </summary>
        public override void Clear() {
            base.Clear();
            if (this.FVarCodes != null) {
                this.FVarCodes.Clear();
            }
            // Going through the setter resets the extension when the type was not already integer.
            // The lines below clear the remaining parts whatever the old type was.
            this.DataType = TGQLDataType.gdtInteger;
            this.DataTypeExtInfo = 0;
            if (this.FFieldDefs != null) {
                this.FFieldDefs.Clear();
            }
            if (this.FDefaultValues != null) {
                this.FDefaultValues.Clear();
            }
        }

        /// <summary>
        /// <para>复制指定的源对象的数据变量到自身，实现源对象的赋值</para>
        /// </summary>
        public override void Assign(TGQLObject source) {
            base.Assign(source);
            // Fields are copied directly, bypassing the DataType setter so that its resets do not
            // run. source must be a TGQLDeclareVarStatement.
            TGQLDeclareVarStatement dcl = source as TGQLDeclareVarStatement;
            this.FVarCodes.Assign(dcl.FVarCodes);
            this.FDataType = dcl.FDataType;
            this.FDataTypeExtInfo = dcl.FDataTypeExtInfo;
            this.FFieldDefs.Assign(dcl.FFieldDefs);
            this.FDefaultValues.Assign(dcl.FDefaultValues);
        }

        /// <summary>
        /// Consumes the leading verb and checks it case-insensitively; a subclass may override this
        /// together with DeclareToken. This error carries no position.
        /// </summary>
        protected virtual void DoHandleDeclareToken(IGrandTextParser textParser) {
            if (!textParser.ReadNext().ToLower().Equals("DECLARE".ToLower())) {
                GQLParserUtils.GQLErrorFmt("非法GQL语句[{0}]", new string[] { textParser.Text });
            }
        }

        /// <summary>
        /// <para>声明Declare的语法动词</para>
        /// </summary>
        protected virtual string DeclareToken() {
            // The verb that GetGQLText writes; it matches the one that DoHandleDeclareToken
            // accepts.
            return "DECLARE";
        }

        internal override void DoQueryRefCustomFuncs(Hashtable funcNames) {
            base.DoQueryRefCustomFuncs(funcNames);
            // Only the default values are searched for custom functions.
            this.FDefaultValues.DoQueryRefCustomFuncs(funcNames);
        }

        /// <summary>
        /// <para>读取GQL文本，初始化本对象和下级对象</para>
        /// </summary>
        ///<param name="gqlText">GQL原始文本</param>
        ///<param name="mapInfos"></param>
        ///<param name="offset">源文本相对整个数据段的偏移位置，即 gqlText在整个数据段的起始位置</param>
        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset) {
            base.ParseText(gqlText, mapInfos, offset);
            int begin;
            string token, tempText;
            // tpoBracketBlock makes a parenthesised part come back as one token, which the
            // extension and field-definition step relies on.
            IGrandTextParser textParser = TGrandTextParser.CreateTextParser(gqlText, TGTPOption.tpoBracketBlock | TGTPOption.tpoSkipComment);
            
            DoHandleDeclareToken(textParser);
            // begin marks the end of the verb, where the variable-name list starts.
            begin = textParser.Position;
            token = textParser.ReadNext();
            // Skips the names until a ":" token or the end of the text, which is signalled by an
            // empty token.
            while (token != "" && token != ":") {
                token = textParser.ReadNext();
            }
            // Without a colon there is no type; the error is reported at the statement's start.
            if (token != ":") {
                GQLParserUtils.GQLErrorFmt("非法语句[{0}], 缺变量数据类型声明", new string[] { gqlText }, offset);
            }
            // Example: for DECLARE a, b: <type>(20) = 1, the text "a, b" up to the colon is parsed
            // into FVarCodes.
            tempText = gqlText.Substring(begin, textParser.TokenStartPos - begin);
            FVarCodes.ParseText(tempText, mapInfos, offset - 1 + begin);
            token = textParser.ReadNext();
            // Setting the type here, before the extension and the defaults, keeps the setter from
            // wiping them.
            this.DataType = GQLParserUtils.DoStrToGQLDataType(token, offset - 1 + textParser.TokenStartPos);
            token = textParser.ReadNext();
            // An empty token after the type ends the statement, with no extension and no defaults.
            if (token != "") {
                // A bracket token here is the bracketed part after the type, with its outer
                // characters removed: field definitions for a table, otherwise an integer such as
                // 20 in "(20)".
                if (textParser.TokenKind == TGTPTokenKind.tkBracketBlock) {
                    // begin moves past the opening bracket, so the offsets of the inner text point
                    // at its first character. The token's first and last characters are then
                    // dropped.
                    begin = textParser.TokenStartPos + 1;
                    token = token.Substring(1, token.Length - 2);
                    if (FDataType == TGQLDataType.gdtTable) {
                        FFieldDefs.ParseText(token, mapInfos, offset - 1 + begin);
                    } else {
                        // A bracket on a non-table type must hold an integer. The error shows the
                        // type name together with the bracket text.
                        if (!GrandStrUtils.IsInteger(token)) {
                            GQLParserUtils.GQLErrorFmt("数据类型[{0}]扩展信息非法", new string[] { 
                            GQLParserUtils.conDataTypes[(int)FDataType] + '(' + token + ')'}, offset - 1 + begin);
                        }
                        // The value is range-checked for the type before it is stored, so in the
                        // example 20 ends up in FDataTypeExtInfo.
                        GQLParserUtils.CheckDataTypeExtInfo(FDataType, Convert.ToInt32(token), offset - 1 + begin);
                        this.FDataTypeExtInfo = Convert.ToInt32(token);
                    }
                    token = textParser.ReadNext();
                }
                // = starts the default list, which takes all the remaining text; in the example
                // that is 1.
                if (token == "=") {
                    FDefaultValues.ParseText(gqlText.Substring(textParser.Position), mapInfos, offset - 1 + textParser.Position);
                } else if (token != "") {
                    GQLParserUtils.GQLError("变量声明语句后缺分号", offset - 1 + textParser.TokenStartPos);
                }
            }
        }

        internal override void DoQueryRefVars(ArrayList varCodes) {
            base.DoQueryRefVars(varCodes);
            // Variable references are looked for only in the default values.
            this.FDefaultValues.DoQueryRefVars(varCodes);
        }

        internal override void DoTransConsts(Hashtable globalConstHash, Hashtable localConstHash) {
            base.DoTransConsts(globalConstHash, localConstHash);
            // The field definitions and the defaults both receive the constant tables; the
            // variable names do not.
            this.FFieldDefs.DoTransConsts(globalConstHash, localConstHash);
            this.FDefaultValues.DoTransConsts(globalConstHash, localConstHash);
        }

        internal override void DoTransParams(Hashtable paramHash) {
            base.DoTransParams(paramHash);
            this.FFieldDefs.DoTransParams(paramHash);
            this.FDefaultValues.DoTransParams(paramHash);
        }

        /// <summary>
        /// <para>得到对象的GQL文本, indentSpace为该语句文本左边要缩进的空格空间，即每行语句左边有n个空格<br>
        /// 如果要左缩进4格，那么indentSpace就应该等于4</para>
        /// </summary>
        ///<param name="indentSpace">和包含此语句的语句集结构有关，即包围该语句的BEGIN END结构缩进空格的层次</param>
        ///<returns>返回对象的GQL文本</returns>
        public override string GetGQLText(int indentSpace) {
            StringBuilder sb = new StringBuilder();
            // Writes the verb, the names and the type text, for example DECLARE a, b: followed by
            // GQLDataTypeToStr of the type and extension.
            sb = sb.Append(GEPUtils.Indent(indentSpace) + string.Format("{0} {1}: {2}", new string[] { this.DeclareToken(), this.VarCodes.AsString, 
                GQLParserUtils.GQLDataTypeToStr(this.DataType, this.DataTypeExtInfo) }));
            // A table type adds its field definitions, indented two more spaces between bracket
            // lines, and writes no defaults.
            if (this.DataType == TGQLDataType.gdtTable) {
                sb = sb.Append(Environment.NewLine + GEPUtils.Indent(indentSpace) + "(\r\n" + 
                    this.FFieldDefs.GetGQLText(indentSpace + 2) + 
                    Environment.NewLine + GEPUtils.Indent(indentSpace) + ')');
            } else {
                if (FDefaultValues.Count > 0) {
                    // One default is written as = x, and several as = (x, y).
                    if (FDefaultValues.Count == 1) {
                        sb = sb.Append(" = " + FDefaultValues.AsString);
                    } else {
                        sb = sb.Append(" = (" + FDefaultValues.AsString + ')');
                    }
                }
            }
            return sb.ToString();
        }

        internal override bool HasRefMacro() {
            // Only the default values are checked for a macro reference.
            return FDefaultValues.HasRefMacro();
        }

        protected override void Initialize(TGQLMapInfos mapInfos) {
            base.Initialize(mapInfos);
            FVarCodes = new TGQLStrings(this, mapInfos, 0, "");
            // The field is set directly because the DataType setter could call FFieldDefs.Clear
            // before FFieldDefs is created on the next line.
            this.FDataType = TGQLDataType.gdtInteger;
            FFieldDefs = new TGQLFieldDefs(this, mapInfos, 0, "");
            FDefaultValues = new TGQLExprStatements(this, mapInfos, 0, "");
        }
    }
}
