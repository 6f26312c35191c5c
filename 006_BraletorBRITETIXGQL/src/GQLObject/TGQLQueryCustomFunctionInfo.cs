/*
 * Holds two settable values with no logic of their own: the directory of the current script and
 * the model script-set information. Both start unset, null, until a caller assigns them.
 */
using Braletor.GEP.Core;
using Braletor.Common.Text;
using Braletor.BRITETIX.GQL.GQLObject;
using Braletor.BRITETIX.GQL.GQLType;

namespace Braletor.BRITETIX.GQL.GQLObject
{
	/// <summary>
	/// GQL自定义函数查询类
	/// </summary>
    public class TGQLQueryCustomFunctionInfo
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public TGQLQueryCustomFunctionInfo()
        {
        }

        private string _currentDir; //当前脚本对应的目录
        private TGQLModelScriptsInfo _modelScriptsInfo = null; //模型脚本集信息
        /// <summary>
        /// 当前脚本所在的目录
        /// </summary>
        public string CurrentDir
        {
            get { return _currentDir; }
            set { _currentDir = value; }
        }
		///<summary>
		///模型脚本集信息
		///</summary>
        public TGQLModelScriptsInfo ModelScriptsInfo
        {
            get { return _modelScriptsInfo; }
            set { _modelScriptsInfo = value; }
        }

    }
}
