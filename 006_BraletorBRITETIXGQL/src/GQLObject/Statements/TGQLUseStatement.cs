/*
 * Holds a USE statement that names one database. ParseText reads the Use keyword and a single name
 * token, validates the name and records its position under the key DatabaseName in the map
 * information. CheckSyntax later reuses that recorded position when it validates the name again.
 * GetGQLText writes USE followed by the name.
 */
using System;

using Braletor.BRITETIX.GQL.GQLException;
using Braletor.BRITETIX.GQL.GQLType;
using Braletor.BRITETIX.GQL.GQLObject.Statements;
using Braletor.GEP.Core;

using Braletor.Common;
using Braletor.Common.Text;
using Braletor.BRITETIX.GQL.Utils;

namespace Braletor.BRITETIX.GQL.GQLObject.Statements{
    /** GQL use语句对象<br/>
        <p class="detail">
            功能：<br/>
            &nbsp;&nbsp;i)以对象的形式存储GQL语言的use语句<br/>
            &nbsp;&nbsp;ii)提供从GQL文本获取use语句对象的方法<br/>
            &nbsp;&nbsp;iii)提供获取该use语句的GQL文本的方法<br/>
        </p>
    */
    [Serializable()]
    public class TGQLUseStatement : TGQLStatement {

        /// <summary>属性
        /// <SAMP>
        ///    读取该对象的数据库名称
        /// </SAMP>
        /// </summary>
        private string _databaseName;
        /// <summary>
        /// Null or empty values are stored as given; any other value is trimmed, so " db1 " becomes
        /// "db1".
        /// </summary>
        public string DatabaseName {
            get { return _databaseName; }
            set {
                if (string.IsNullOrEmpty(value)) {
                    _databaseName = value;
                } else {
                    _databaseName = value.Trim();
                }
            }
        }

        /// <summary>
        /// <para>构造函数，对TGQLUseStatement进行实例化对象</para>
        /// </summary>
        ///<param name="owner">该实例的所有者</param>
        ///<param name="mapInfos"></param>
        ///<param name="offset">该实例数据在整个数据段的起始位置</param>
        ///<param name="gqlText">GQL原始文本</param>
        public TGQLUseStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset = 0, string gqlText = "") : base(owner, mapInfos, offset, gqlText) {
        }

        /// <summary>属性
        /// <SAMP>
        ///    读取该对象所属的语句类型
        /// </SAMP>
        /// </summary>
        public override TGQLType GQLType { get { return TGQLType.gtUse; } }

        /// <summary>
        /// <para>读取GQL文本，初始化本对象和下级对象</para>
        /// </summary>
        ///<param name="gqlText">GQL原始文本</param>
        ///<param name="mapInfos"></param>
        ///<param name="offset">源文本相对整个数据段的偏移位置，即 gqlText在整个数据段的起始位置</param>
        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset) {
            base.ParseText(gqlText, mapInfos, offset);
            IGrandTextParser textParser = TGrandTextParser.CreateTextParser(gqlText, TGTPOption.tpoSkipComment);
            // A text that does not start with Use is rejected with position 1 rather than a
            // computed offset.
            if (!string.Equals(textParser.ReadNext(), "Use", StringComparison.OrdinalIgnoreCase)) {
                throw new EGQLException(String.Format("非法GQL语句[{0}]", gqlText), 1);
            }
            // The second token is taken as the database name. tempOffset places the start of that
            // token in the whole data segment.
            this.DatabaseName = textParser.ReadNext();
            int tempOffset = offset - 1 + textParser.TokenStartPos;
            GQLParserUtils.CheckDatabaseName(this.DatabaseName, tempOffset);
            // Stores the position so that CheckSyntax can report errors at the name without
            // parsing the text again.
            SetOffset(mapInfos, "DatabaseName", tempOffset);
            // Only one name is allowed; any further token is an error.
            if(!String.IsNullOrEmpty(textParser.ReadNext())) {
                throw new EGQLException(string.Format("非法语句{0}, 数据库名后不能再有内容", gqlText), 1);
            }
        }

        /// <summary>
        /// <para>得到对象的GQL文本, 当indentSpace>0，则每行左边留indentSpace个空格</para>
        /// </summary>
        ///<returns>返回对象的GQL文本</returns>
        public override string GetGQLText(int indentSpace = 0) {
            // Produces USE and the name on a single line with no trailing semicolon.
            return GEPUtils.Indent(indentSpace) + "USE " + this.DatabaseName;
        }

        /// <summary>
        /// <para>GQL语法检查</para>
        /// </summary>
        public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos) {
            base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
            // Looks up the position that ParseText saved under DatabaseName.
            GQLParserUtils.CheckDatabaseName(this.DatabaseName, GetOffset(mapInfos, "DatabaseName"));
        }

        /// <summary>
        /// <para>复制指定的源对象的数据变量到自身，实现源对象的赋值</para>
        /// </summary>
        ///<param name="source">源对象</param>
        public override void Assign(TGQLObject source) {
            base.Assign(source);
            // Goes through the setter, so the copied name is trimmed again. source must be a
            // TGQLUseStatement.
            this.DatabaseName = (source as TGQLUseStatement).DatabaseName;
        }

        /// <summary>
        /// <para>清空本对象</para>
        /// </summary>
        public override void Clear() {
            // Resets the name to empty before the base clear runs.
            this.DatabaseName = string.Empty;
            base.Clear();
        }
    }
}
