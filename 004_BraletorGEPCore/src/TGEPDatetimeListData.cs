/*
 * Date-time list built on the float list: each item is kept as an OLE Automation date double.
 * Items are turned to and from text with GrandStrUtils.DateTimeToChsStr and ChsStrToDateTime and
 * are written in double quotes. AsFloat is switched off.
 */
using Braletor.Common;
using System;
using System.Text;

namespace Braletor.GEP.Core
{
	public class TGEPDatetimeListData : TGEPFloatListData
	{
		public override string GetStringValues(int AIndex)
		{
			string result;
			if (base.GetNullValues(AIndex))
			{
				// Here a null item renders as an empty pair of quotes, while AsString writes
				// NullDatetime for it.
				result = new string('"', 2);
			}
			else
			{
				result = '"' + GrandStrUtils.DateTimeToChsStr(DateTime.FromOADate(this.GetFloatValues(AIndex))) + '"';
			}
			return result;
		}

		public override string AsString
		{
			get
			{
				StringBuilder stringBuilder = new StringBuilder();
				if (this.Count > 0)
				{
					if (GetNullValues(0))
					{
						stringBuilder.Append("NullDatetime");
					}
					else
					{
						stringBuilder.Append('"');
						stringBuilder.Append(GrandStrUtils.DateTimeToChsStr(DateTime.FromOADate(base.GetFloatValues(0))));
						stringBuilder.Append('"');
					}
					for (int i = 1; i < this.Count; i++)
					{
						if (this.GetNullValues(i))
						{
							stringBuilder.Append(", NullDatetime");
						}
						else
						{
							stringBuilder.Append(", ");
							stringBuilder.Append('"');
							stringBuilder.Append(GrandStrUtils.DateTimeToChsStr(DateTime.FromOADate(base.GetFloatValues(i))));
							stringBuilder.Append('"');
						}
					}
				}
				return stringBuilder.ToString();
			}
			set
			{
				base.Clear();
				string text = value.Trim();
				int num = 0;
				while (num < text.Length)
				{
					int num2;
					string constItem = GEPUtils.ReadListConstItem(text, num, out num2, 1);
					num = num2 + 1;
					if (GEPListData.IsNullConstListItem(constItem))
					{
						this.Add(null);
					}
					else
					{
						int length = constItem.Length;
						// Each non-null item must be wrapped in double quotes, or the whole input
						// is reported. A pair of quotes with nothing between them becomes a null
						// item; otherwise the trimmed text between the quotes is parsed as a date.
						if (length < 2 || constItem[0] != '"' || constItem[length - 1] != '"')
						{
							GEPUtils.GEPErrorFmt("非法日期型列表[%s]", new string[]
							{
								value
							});
						}
						if (length == 2)
						{
							this.Add(null);
						}
						else
						{
							this.Add(GrandStrUtils.ChsStrToDateTime(constItem.Substring(1, constItem.Length - 2).Trim()).ToOADate());
						}
					}
				}
			}
		}

		public override double AsFloat
		{
			get
			{
                double result = 0.0;
				// This replaces the float list's sum with a not-implemented report, and the getter
				// returns 0.0.
				GEPUtils.GEPErrorFmt(SMethodNotImpl, new string[]
				{
					"GetAsFloat"
				});
				return result;
			}
		}

		public override byte DataType
		{
			get
			{
				byte result = 24;
				return result;
			}
		}
	}
}
