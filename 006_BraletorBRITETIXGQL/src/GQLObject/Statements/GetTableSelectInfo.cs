using Braletor.BRITETIX.GQL.GQLTransfer;

namespace Braletor.BRITETIX.GQL.GQLObject.Statements
{
    /// <summary>
    /// 获取表的SelectStatement的描述信息
    /// </summary>
    public class GetTableSelectInfo
    {
        /// <summary>
        /// 要输出的字段定义，为空则表示全部字段
        /// </summary>
        public GQLSelectFieldInfos SelectFieldInfos { get; set; }
    }
}
