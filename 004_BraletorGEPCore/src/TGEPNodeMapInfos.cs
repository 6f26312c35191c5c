/*
 * Maps nodes to integer offsets: Add stores or overwrites a node's offset, and Offset returns 0
 * for unmapped nodes, so an unmapped node and a stored 0 look alike.
 */
using System.Collections.Generic;

namespace Braletor.GEP.Core
{
	public class TGEPNodeMapInfos: IGEPNodeMapInfos
	{
		private Dictionary<IGEPNode, int> FHash;
		
		public void Clear(){
			FHash.Clear();
		}
		
		public TGEPNodeMapInfos()
		{
			this.FHash = new Dictionary<IGEPNode, int>();
		}
		
		public int Offset(IGEPNode ANode){
			if (FHash.ContainsKey(ANode)){
				return FHash[ANode];
			}
			else{
				return 0;
			}
		}
		
		public void Add(IGEPNode ANode, int AOffset){
			if (FHash.ContainsKey(ANode)){
				FHash[ANode] = AOffset;
			}
			else{
				FHash.Add(ANode, AOffset);
			}
		}
	}
}
