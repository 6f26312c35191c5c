/*
 * Holds a USES statement that lists script files to reference, kept in a TGQLUsesFiles list that
 * Initialize creates. ParseText checks the USES keyword and hands the remaining text to that list
 * together with its segment offset. DoBuildRefFiles resolves each entry to a full path against the
 * base directory and the combined search paths. It registers each resolved file, plus a link from
 * the current file, in the shared reference-file collection. CheckSyntax resolves the entries the
 * same way from currentDir and reports files that do not exist.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Braletor.BRITETIX.GQL.GQLException;
using Braletor.BRITETIX.GQL.GQLType;
using Braletor.BRITETIX.GQL.GQLObject.Collections.Strings;
using Braletor.BRITETIX.GQL.GQLObject.Statements;
using Braletor.BRITETIX.GQL.Utils;

using Braletor.GEP.Core;

using Braletor.Common;
using Braletor.Common.Text;

namespace Braletor.BRITETIX.GQL.GQLObject.Statements{
    /** GQL语言 Uses语句对象<br/>
        <p class="detail">
            功能：<br/>
            &nbsp;&nbsp;i)以对象的形式存储GQL语言的Uses语句<br/>
            &nbsp;&nbsp;ii)提供从GQL文本获取Uses语句对象的方法<br/>
            &nbsp;&nbsp;iii)提供获取该Uses语句的GQL文本的方法<br/>
        </p>
    */
    [Serializable()]
    public class TGQLUsesStatement : TGQLStatement {

        private TGQLUsesFiles _files; //存储引用文件的集合对象

        /// <summary>属性
        /// <SAMP>
        ///    读取该引用语句引用的文件
        /// </SAMP>
        /// </summary>
        public TGQLUsesFiles Files {
            get { return _files; }
        }

        /// <summary>属性
        /// <SAMP>
        ///    读取该对象所属的语句类型
        /// </SAMP>
        /// </summary>
        public override TGQLType GQLType {
            get { return TGQLType.gtUses; }
        }

        /// <summary>
        /// <para>构造函数，对TGQLUsesStatement进行实例化对象</para>
        /// </summary>
        ///<param name="owner">该实例的所有者</param>
        ///<param name="mapInfos"></param>
        ///<param name="offset">该实例数据在整个数据段的起始位置</param>
        ///<param name="gqlText">GQL原始文本</param>
        public TGQLUsesStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset, string gqlText) : base(owner, mapInfos, offset, gqlText) {
        }

        /// <summary>
        /// <para>复制指定的源对象的数据变量到自身，实现源对象的赋值</para>
        /// </summary>
        ///<param name="source">源对象</param>
        public override void Assign(TGQLObject source) {
            base.Assign(source);
            // source must be a TGQLUsesStatement; its file list is assigned into this statement's
            // own list.
            this._files.Assign((source as TGQLUsesStatement)._files);
        }

        /// <summary>
        /// <para>GQL语法检查</para>
        /// </summary>
        public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos) {
            // An empty list is an error. Unlike the other statements, this check does not run the
            // base check.
            if (_files.Count == 0) {
                GQLParserUtils.GQLError("缺Uses文件", this.GetOffset(mapInfos));
            }
            string fullFileName;
            for (int i = 0; i < _files.Count; ++i) {
                // Resolves each entry against currentDir and the list's search paths, and raises
                // an error for any path that does not exist on disk.
                fullFileName = GQLParserUtils.GetFullPathFile(currentDir, this.Files[i], _files.SearchPaths);
                if (!File.Exists(fullFileName)) {
                    // The error position adds the entry's own offset to the statement's offset, so
                    // it points at that file name within the segment.
                    GQLParserUtils.GQLErrorFmt("文件[{0}]不存在", new object[]{this.Files[i]}, 
                    this.GetOffset(mapInfos) + this.Files.Items[i].GetOffset(mapInfos));
                }
            }
        }

        /// <summary>
        /// <para>清空本对象</para>
        /// </summary>
        public override void Clear() {
            base.Clear();
            // The null check lets Clear run before Initialize has created the list.
            if (_files != null) {
                _files.Clear();
            }
        }

        internal override void DoBuildRefFiles(TGQLRefFiles refFiles, string baseDir, string fileName) {
            // Adds the collection's search paths to the list's own, so later resolution, both here
            // and in CheckSyntax, searches both sets of paths.
            _files.SearchPaths.AddRange(refFiles.SearchPaths);
            string refFile;
            for (int i = 0; i < _files.Count; ++i) {
                // Every resolved entry is added as a file. A reference from fileName to it is
                // recorded only when both names are non-empty.
                refFile = GQLParserUtils.GetFullPathFile(baseDir, Files[i], _files.SearchPaths);
                refFiles.AddFile(refFile);
                if (fileName != string.Empty && refFile != string.Empty) {
                    refFiles.AddRef(fileName, refFile);
                }
            }
        }

        /// <summary>
        /// <para>读取GQL文本，初始化本对象和下级对象</para>
        /// </summary>
        ///<param name="gqlText">GQL原始文本</param>
        ///<param name="mapInfos"></param>
        ///<param name="offset">源文本相对整个数据段的偏移位置，即 gqlText在整个数据段的起始位置</param>
        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset){
            base.ParseText(gqlText, mapInfos, offset);
            IGrandTextParser textParser = TGrandTextParser.CreateTextParser(gqlText, TGTPOption.tpoSkipComment);
            // The text must start with USES, in any case.
            if (!string.Equals(textParser.ReadNext(), "USES", StringComparison.OrdinalIgnoreCase)) {
                GQLParserUtils.GQLErrorFmt("非法GQL语句[{0}]", new string[] { gqlText }, offset - 1 + textParser.TokenStartPos);
            }
            // Everything after the keyword, comments included, goes to the file list. Its offset
            // is the end of the keyword mapped into the segment.
            _files.ParseText(gqlText.Substring(textParser.Position), mapInfos, offset - 1 + textParser.Position);
        }

        /// <summary>
        /// <para>得到对象的GQL文本, indentSpace为该语句文本左边要缩进的空格空间，即每行语句左边有n个空格<br>
        /// 如果要左缩进4格，那么indentSpace就应该等于4</para> 
        /// </summary>
        ///<param name="indentSpace">和包含此语句的语句集结构有关，即包围该语句的BEGIN END结构缩进空格的层次</param>
        ///<returns>返回对象的GQL文本</returns>
        public override string GetGQLText(int indentSpace) {
            // Child lines are indented by indentSpace + 5, which is the length of "USES ". Trim
            // drops the leading and trailing whitespace of the list text so that the first name
            // follows the keyword directly.
            return GEPUtils.Indent(indentSpace) + "USES " + _files.GetGQLText(indentSpace + 5).Trim();
        }

        protected override void Initialize(TGQLMapInfos mapInfos) {
            base.Initialize(mapInfos);
            // The list is owned by this statement. Apart from Clear, the other members use _files
            // without null checks.
            _files = new TGQLUsesFiles(this, mapInfos, 0, "");
        }
    }
}
