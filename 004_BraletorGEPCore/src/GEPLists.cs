/*
 * List types for nodes, functions and data-type codes. The node and function lists route each
 * interface's Delete, Exchange and Move to the shared base list, with GEPNodeList doing so for
 * both of its interfaces; the data-type list builds these operations on List<byte>.
 */
using System.Collections.Generic;

namespace Braletor.GEP.Core
{
	public class GEPNodeList : Braletor.Common.BraletorList<IGEPNode>, TGEPNodeList, IGEPNodeList 
	{
        public GEPNodeList()
			:base()
		{

		}

        void TGEPNodeList.Delete(int q)
        {
            base.Delete(q);
        }

        void TGEPNodeList.Exchange(int q, int r)
        {
            base.Exchange(q, r);
        }

        void TGEPNodeList.Move(int q, int r)
        {
            base.Move(q, r);
        }

        void IGEPNodeList.Delete(int q)
		{
			base.Delete(q);
		}
		
		void IGEPNodeList.Exchange(int q, int r)
		{
			base.Exchange(q, r);
		}
		
		void IGEPNodeList.Move(int q, int r)
		{
			base.Move(q, r);
		}
	}
	
	public class GEPFunctionList : Braletor.Common.BraletorList<IGEPFunction>, IGEPFunctionList 
	{
		public GEPFunctionList()
			:base()
		{

		}

		void IGEPFunctionList.Delete(int q){
			base.Delete(q);
		}
			
		void IGEPFunctionList.Exchange(int q, int r){
			base.Exchange(q, r);
		}
			
		void IGEPFunctionList.Move(int q, int r){
			base.Move(q, r);
		}
	}
	
	public class GEPDataTypeList: List<byte>, IGEPDataTypeList
	{
        public int Add(byte AItem)
        {
            base.Add(AItem);
            // Returns the new item's index, e.g. adding to a two-item list gives 2.
            return this.Count - 1;
        }

        public void Delete(int AIndex)
        {
            this.RemoveAt(AIndex);
        }

        public void Exchange(int AIndex1, int AIndex2)
        {
            byte tmp = this[AIndex1];
            this[AIndex1] = this[AIndex2];
            this[AIndex2] = tmp;
        }

        public void Move(int AFromIndex, int AToIndex)
        {
            byte item = this[AFromIndex];
            // AToIndex counts positions after removal: [a,b,c] with Move(0,2) gives [b,c] then
            // [b,c,a].
            this.RemoveAt(AFromIndex);
            this.Insert(AToIndex, item);
        }

        public void Remove(byte AItem)
        {
            // Removes only the first equal byte; the bool result of List.Remove is discarded.
            base.Remove(AItem);
        }
	}
	
}
