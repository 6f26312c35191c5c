/*
 * Adapters that wrap a delegate in an object implementing the matching callback interface, so code
 * holding the interface can invoke a plain delegate. Each call forwards its arguments unchanged,
 * including ref and out parameters, so values the delegate sets reach the caller. Four adapters
 * skip the call when the delegate is null; the two with out parameters invoke it directly.
 */
namespace Braletor.GEP.Core
{
	public class TGEPVisitNodeHandler: IGEPVisitNodeEvent
	{
		private GEPVisitNodeEvent Event;
		
		public TGEPVisitNodeHandler(GEPVisitNodeEvent AEvent){
			this.Event = AEvent;
		}
		
		public void OnVisitNode(IGEPNode ANode,	object AInfo){
			if (this.Event != null){
				this.Event(ANode, AInfo);
			}
		}
	}

	public class TGEPTransTokenHandler: IGEPTransTokenEvent
	{
		private GEPTransTokenEvent Event;
	
		public TGEPTransTokenHandler(GEPTransTokenEvent AEvent){
			this.Event = AEvent;
		}
		
		/// <summary>
		/// AToken is passed by ref, so the delegate may rewrite it; with no delegate the caller's
		/// token is left as it was.
		/// </summary>
		public void OnTransToken(IGEPNode ANode, ref string AToken, object AInfo){
			if (this.Event != null){
				this.Event(ANode, ref AToken, AInfo);
			}
		}
	}
	
	public class TGEPQueryConstValueHandler: IGEPQueryConstValueEvent
	{
		private GEPQueryConstValueEvent Event;
		
		public TGEPQueryConstValueHandler(GEPQueryConstValueEvent AEvent){
            this.Event = AEvent;
		}
		
		public void OnQueryConstValue(string AConstCode, ref string AValue, object AInfo){
			if (this.Event != null){
				this.Event(AConstCode, ref AValue, AInfo);
			}
		}
	}
	
	public class TGEPQueryVarDataTypeHandler: IGEPQueryVarDataTypeEvent
	{
		private GEPQueryVarDataTypeEvent Event;
		
		public TGEPQueryVarDataTypeHandler(GEPQueryVarDataTypeEvent AEvent){
			this.Event = AEvent;
		}
		
		/// <summary>
		/// The delegate call is what assigns ADataType, which C# requires of every out parameter
		/// before the method returns.
		/// </summary>
		public void OnQueryVarDataType(IGEPVarNode ANode, out byte ADataType, object AInfo){
			this.Event(ANode, out ADataType, AInfo);
		}
	}
	
	public class TGEPQueryVarValueHandler: IGEPQueryVarValueEvent
	{
		private GEPQueryVarValueEvent Event;
		
		public TGEPQueryVarValueHandler(GEPQueryVarValueEvent AEvent){
			this.Event = AEvent;
		}
		
		public void OnQueryVarValue(IGEPVarNode ANode, object AInfo){
			if (this.Event != null){
				this.Event(ANode, AInfo);
			}
		}
	}
	
	public class TGEPQueryFunctionHandler: IGEPQueryFunctionEvent
	{
		private GEPQueryFunctionEvent Event;
		
		public TGEPQueryFunctionHandler(GEPQueryFunctionEvent AEvent){
			this.Event = AEvent ;
		}
		
		public void OnQueryFunction(string AFuncName, object AInfo, out IGEPCustomFunction AFunc){
			this.Event(AFuncName, AInfo, out AFunc);
		}
	}
}
