/*
 * Exception for expression errors, with a settable integer ErrPos beside the message.
 */
using System;

namespace Braletor.GEP.Core
{
	public class EGEPError: Exception
	{
		private int FErrPos;
		
		public int ErrPos{
			get{
				return FErrPos;
			}
			set{
				FErrPos = value;
			}
		}
		
		public EGEPError():base(){
			
		}
		
		public EGEPError(string msg):base(msg){
			
		}
		
		/// <summary>
		/// Formats AErrMsg with AArgs via string.Format; ErrPos stays 0 on the new exception.
		/// </summary>
		public static EGEPError CreateFmt(string AErrMsg, params object[] AArgs){
            return new EGEPError(string.Format(AErrMsg, AArgs));
		}
	}
}
