namespace Braletor.BRITETIX.Core
{
	/// <summary>
	/// Catch this type to separate model-rule failures from other BRITETIXException errors.
	/// </summary>
	public class BRITETIXModelConstraintException : BRITETIXException
	{
		public BRITETIXModelConstraintException(string msg, int errorCode) : base(msg, errorCode)
		{
		}
	}
}
