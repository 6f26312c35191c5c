/*
 * List type that holds no items. Add reports an error through GEPError instead of storing, so
 * AsString is empty and ValueExisted is false.
 */
namespace Braletor.GEP.Core
{
	public class TGEPNullListData : TGEPCustomListData
	{
		public override string AsString
		{
			get
			{
                string result = "";
				return result;
			}
		}

		public override byte DataType
		{
			get
			{
				byte result = 2;
				return result;
			}
		}

		public TGEPNullListData()
		{
		}

		public override void Add(object AValue)
		{
			GEPUtils.GEPError("空类别不能添加值", 0);
		}

		public override bool ValueExisted(object AValue)
		{
            bool result = false;
			return result;
		}
	}
}
