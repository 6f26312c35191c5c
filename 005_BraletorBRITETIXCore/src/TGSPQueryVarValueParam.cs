using System.Collections.Generic;
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core
{
	/// <summary>
	/// Holds what one pass of variable-value parsing needs: the parser, the variable nodes to
	/// resolve and the reference providers.
	/// </summary>
	public class TGSPQueryVarValueParam
	{
		private List<IGEPVarNode> FNodeArray = new List<IGEPVarNode>();

		/// <summary>
		/// 解析对象指针
		/// </summary>
		public TGSPParser Parser { get; set; }

		/// <summary>
		/// 待解析的公式节点集
		/// </summary>
		public List<IGEPVarNode> NodeArray 
		{
			get { return FNodeArray; }
			set { FNodeArray = value; }
		}

		/// <summary>
		/// 解析引用列表
		/// </summary>
		public TGSPRefProviders RefProviders { get; set; }

		/// <summary>
		/// Caches the resolved node at its variable index; variables may resolve in any order.
		/// </summary>
		public void SetNode(int AVarIndex, IGEPVarNode ANode)
		{
			while (FNodeArray.Count <= AVarIndex)
				FNodeArray.Add(null);
			FNodeArray[AVarIndex] = ANode;
		}
    }
}
