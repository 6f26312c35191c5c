// TGSPRecordCustomMacros
namespace Braletor.BRITETIX.Core
{
	public class TGSPRecordCustomMacros : TGSPMacros
	{
		private TGSPRecord FRecord;

		public TGSPRecord RecordObj
		{
			get
			{
				return FRecord;
			}
		}

		public override TGSPTable Table
		{
			get
			{
				TGSPTable result = FRecord.Table;
				return result;
			}
		}

		/// <summary>
		/// Passes false to the base constructor. Table is resolved through the record on each read,
		/// hence the non-null assertion.
		/// </summary>
		public TGSPRecordCustomMacros(TGSPRecord ARecord) : base(false)
		{
			BRITETIXDebug.Assert(ARecord != null, "");
			FRecord = ARecord;
		}
	}
}
