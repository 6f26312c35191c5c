// TGSPTableMacros
namespace Braletor.BRITETIX.Core
{
	public class TGSPTableMacros : TGSPMacros
	{
		private TGSPTable FTable;

		public override TGSPTable Table
		{
			get
			{
				TGSPTable result = FTable;
				return result;
			}
		}

		/// <summary>
		/// Case sensitivity of keys is forwarded to the base and defaults to false.
		/// </summary>
		public TGSPTableMacros(TGSPTable ATable, bool AKeyCaseSensitive = false) : base(AKeyCaseSensitive)
		{
			BRITETIXDebug.Assert(ATable != null, "");
			FTable = ATable;
		}

		/// <summary>
		/// Chains to the first constructor, so the table is asserted and stored before the macro is
		/// added.
		/// </summary>
		public TGSPTableMacros(TGSPTable ATable, TGSPTableMacro macro, bool AKeyCaseSensitive = false) : this(ATable, AKeyCaseSensitive)
		{
            Add(macro);
		}
	}
}
