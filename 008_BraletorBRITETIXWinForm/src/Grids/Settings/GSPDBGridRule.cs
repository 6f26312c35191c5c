/*
 * Defines conditional grid rules, each with a name, an enable flag, an optional record condition
 * and an optional field condition. Subclasses add what the rule applies, here an alignment or a
 * back colour. Compile turns the condition strings into parsers and rejects any that fail to parse
 * or return the wrong result type. Match then evaluates both per cell, and ClearCompileInfo
 * disposes the parsers. SaveToStream and LoadFromStream persist the base fields first, and each
 * subclass appends its own values after them.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections;
using Braletor.Common.IO;
using System.Windows.Forms;
using Braletor.Common;
using Braletor.GEP.Core;
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
	#region GSPDBGridRule

	/// <summary>
	/// 字典表绘图规则抽象类
	/// </summary>
	public abstract class GSPDBGridRule
	{
		private string _ruleName;
		private string _fieldCondition;
		private string _recordCondition;
		private GSPDBGridSettingFieldParser _fieldConditionParser;
		private GSPDBGridSettingParser _recordConditionParser;
		private GSPDBCustomGridSetting _setting;
		public abstract BRITETIXGridRuleType RuleType { get; }

		private bool _enable = true;

		/// <summary>
		/// Raised by the Enable setter only when the value actually changes; LoadFromStream writes
		/// the field directly and does not raise it.
		/// </summary>
		internal event EventHandler EnableChanged;

		public bool Enable
		{
			get { return _enable; }
			set
			{
				if (_enable != value)
				{
					_enable = value;
					if (EnableChanged != null)
						EnableChanged(this, EventArgs.Empty);
				}
			}
		}

		public string FieldCondition
		{
			get { return _fieldCondition; }
			set
			{
				_fieldCondition = value;
			}
		}

		public GSPDBGridSettingFieldParser FieldConditionParser
		{
			get { return _fieldConditionParser; }
		}

		/// <summary>
		/// Unlike FieldCondition, this setter trims the text, so a condition of only spaces becomes
		/// empty and Compile skips it.
		/// </summary>
		public string RecordCondition
		{
			get { return _recordCondition; }
			set
			{
				_recordCondition = value;
				if (_recordCondition != null)
				{
					_recordCondition = _recordCondition.Trim();
				}
			}
		}

		public GSPDBGridSettingParser RecordConditionParser
		{
			get { return _recordConditionParser; }
		}

		public string RuleName
		{
			get { return _ruleName; }
			set { _ruleName = value; }
		}

		/// <summary>
		/// Reads from the record-condition parser, so it works only after Compile has built one.
		/// VarCount returns 0 when there is none and bounds the index.
		/// </summary>
		public IGSPVarInfo VarInfos(int index)
		{
			return _recordConditionParser.VarInfos[index];
		}

		public int VarCount
		{
			get
			{
				if (_recordConditionParser == null)
					return 0;
				return _recordConditionParser.VarCount;
			}
		}

		public virtual bool AutoRefresh
		{
			get { return false; }
		}

		/// <summary>
		/// Afterwards both parsers are null, so MatchRecord and MatchField each return true and
		/// Match accepts every cell until Compile runs again.
		/// </summary>
		public void ClearCompileInfo()
		{
			if (_fieldConditionParser != null)
			{
				_fieldConditionParser.Dispose();
			}
			if (_recordConditionParser != null)
			{
				_recordConditionParser.Dispose();
			}
			_recordConditionParser = null;
			_fieldConditionParser = null;
		}

		/// <summary>
		/// Uses _setting, which Compile assigns only when AutoRefresh is true. Compile sets it in
		/// the same step that subscribes the handler calling this method.
		/// </summary>
		private void DoRefreshValue(GSPDBGridSettingParser parser)
		{
			_setting.RefreshRule(this);
		}

		/// <summary>
		/// A null schema returns at once and leaves any parsers from an earlier compile in place. A
		/// null table is allowed: error messages then use an empty table name, and the field parser
		/// takes its engine from the schema's table model.
		/// </summary>
		public virtual void Compile(GSPDBCustomGridSetting setting, IGSPTableSchema schema, IGSPTable table)
		{
			if (schema == null)
			{
				return;
			}
			if (!string.IsNullOrEmpty(_recordCondition))
			{
				try
				{
					_recordConditionParser = new GSPDBGridSettingParser(setting, _recordCondition, table);
					if (AutoRefresh)
					{
						_setting = setting;
						_recordConditionParser.RefreshValue += _recordConditionParser_RefreshValue;
					}
				}
				catch
				{
					_recordConditionParser = null;
					// Parser errors are replaced with a message naming the table, rule and
					// condition; a null table gives an empty table name.
					throw new GSPDBGridRuleInternalException(
						 string.Format(Strings.SInvalidRuleRecordCondition, (table != null) ? table.FullName : string.Empty, this.RuleName, _recordCondition));
				}

				// The record condition must produce one of three result type codes. 13 and 33 are
				// the codes ConfigurationHelper.TransDataType and TransFieldDataType give for a
				// boolean base type.
				ArrayList inDataTypes = new ArrayList();
				inDataTypes.Add(1);
				inDataTypes.Add(13);
				inDataTypes.Add(33);
				int resultDataType = _recordConditionParser.Parser.ResultDataType;
				bool isTypeMatch = inDataTypes.Contains(resultDataType);
				if (!isTypeMatch)
				{
					// The parser is dropped before each throw, so a rejected condition leaves the
					// rule with no record parser rather than an unusable one.
					_recordConditionParser = null;
					throw new GSPDBGridRuleInternalException(
						string.Format(Strings.SInvalidRuleRecordConditionDataType, (table != null) ? table.FullName : string.Empty, this.RuleName, _recordCondition));
				}
			}
			if (!string.IsNullOrEmpty(_fieldCondition))
			{
				try
				{
					_fieldConditionParser = new GSPDBGridSettingFieldParser((table != null)
						? table.Model.GEPEngine
						: ((schema != null) ? schema.Table.Model.GEPEngine : null), _fieldCondition);
				}
				catch
				{
					_fieldConditionParser = null;
					throw new GSPDBGridRuleInternalException(
						 string.Format(Strings.SInvalidRuleFieldCondition, (table != null) ? table.FullName : string.Empty, this.RuleName, _fieldCondition));
				}
				// The field condition accepts only code 13, the boolean code from TransDataType.
				if (_fieldConditionParser.Parser.ResultDataType != 13)
				{
					_fieldConditionParser = null;
					throw new GSPDBGridRuleInternalException(
						 string.Format(Strings.SInvalidRuleFieldConditionDataType, (table != null) ? table.FullName : string.Empty, this.RuleName, _fieldCondition));
				}
			}
		}

		private void _recordConditionParser_RefreshValue(object sender, RefreshValueEventArgs e)
		{
			DoRefreshValue(e.Parser);
		}

		/// <summary>
		/// The record test runs first, and the field test runs only if it passes. Any exception
		/// from either counts as no match rather than propagating.
		/// </summary>
		public virtual bool Match(BRITETIXGetGridRecordVarValueEventHandler onGetVarValue, GSPDBCustomFieldSetting fieldSetting, IGSPField field, int row, int col)
		{
			try
			{
				return MatchRecord(onGetVarValue, row, col) && MatchField(onGetVarValue, fieldSetting, field, row, col);
			}
			catch
			{
				return false;
			}
		}

		private bool MatchField(BRITETIXGetGridRecordVarValueEventHandler onGetVarValue, GSPDBCustomFieldSetting fieldSetting, IGSPField field, int row, int col)
		{
			if (_fieldConditionParser == null)
			{
				return true;
			}
			try
			{
				_fieldConditionParser.Evaluate(onGetVarValue, fieldSetting, field, row, col);
				IGEPData res = _fieldConditionParser.Parser.Result;
				// An invalid or null result counts as no match and is never read as a boolean.
				if (res.IsInvalid || res.IsNull)
				{
					return false;
				}
				return res.AsBoolean;
			}
			catch
			{
				return false;
			}
		}

		private bool MatchRecord(BRITETIXGetGridRecordVarValueEventHandler onGetVarValue, int row, int col)
		{
			if (_recordConditionParser == null)
			{
				return true;
			}
			try
			{
				// The callback is reassigned on every call because one parser instance is kept per
				// rule and reused for each row and column evaluated.
				_recordConditionParser.GetVarValue = onGetVarValue;
				_recordConditionParser.Evaluate(row, col, null);
				IGEPData res = _recordConditionParser.Parser.Result;
				if (res.IsInvalid || res.IsNull)
				{
					return false;
				}
				return res.AsBoolean;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Writes the name, enable flag, record condition and field condition in that order.
		/// Overrides append their own values after calling this.
		/// </summary>
		public virtual void SaveToStream(Stream stream)
		{
			using (StreamReaderWriter stremRW = new StreamReaderWriter(stream, false))
			{
				stremRW.WriteShortString(_ruleName);
				stremRW.WriteBoolean(_enable);
				stremRW.WriteString(_recordCondition);
				stremRW.WriteString(_fieldCondition);
			}
		}

		public virtual void LoadFromStream(Stream stream)
		{
			using (StreamReaderWriter stremRW = new StreamReaderWriter(stream, false))
			{
				// Assigns the fields directly, so the record condition is not trimmed,
				// EnableChanged is not raised and existing parsers stay as they were. Compile must
				// run again for the loaded conditions to take effect.
				_ruleName = stremRW.ReadShortString();
				_enable = stremRW.ReadBoolean();
				_recordCondition = stremRW.ReadString();
				_fieldCondition = stremRW.ReadString();
			}
		}
	}
	#endregion GSPDBGridRule

	#region GSPDBAlignRule
	/// <summary>
	/// 单元格对齐规则（追加）
	/// </summary>
	public class GSPDBAlignRule : GSPDBGridRule
	{
		private BRITETIXHorzAlignment _horzAlignment;
		private BRITETIXVertAlignment _vertAlignment;

		/// <summary>
		/// 水平对齐
		/// </summary>
		public BRITETIXHorzAlignment HorzAlignment
		{
			get { return _horzAlignment; }
			set { _horzAlignment = value; }
		}

		/// <summary>
		/// 垂直对齐
		/// </summary>
		public BRITETIXVertAlignment VertAlignment
		{
			get { return _vertAlignment; }
			set { _vertAlignment = value; }
		}

		public override bool AutoRefresh
		{
			get { return false; }
		}

		/// <summary>
		/// GSPDBAlignRule的构造函数
		/// </summary>
		public GSPDBAlignRule()
			: base()
		{
			_horzAlignment = BRITETIXHorzAlignment.haAuto;
			_vertAlignment = BRITETIXVertAlignment.vaCenter;
		}

		public override BRITETIXGridRuleType RuleType
		{
			get { return BRITETIXGridRuleType.grtAlignment; }
		}

		public override void SaveToStream(Stream stream)
		{
			base.SaveToStream(stream);
			// Alignments are stored as one byte each here, whereas GSPDBCellFormat stores them as
			// ints, so the two layouts are not interchangeable.
			StreamHelper.WriteByteToStream(stream, (byte)_horzAlignment);
			StreamHelper.WriteByteToStream(stream, (byte)_vertAlignment);
		}

		public override void LoadFromStream(Stream stream)
		{
			base.LoadFromStream(stream);
			_horzAlignment = (BRITETIXHorzAlignment)StreamHelper.ReadByteFromStream(stream);
			_vertAlignment = (BRITETIXVertAlignment)StreamHelper.ReadByteFromStream(stream);
		}

	}
	#endregion GSPDBAlignRule

	#region GSPDBBackColorRule
	public class GSPDBBackColorRule : GSPDBGridRule
	{
		/// <summary>
		/// Starts from GSPDBGridSettingConsts.CDefBackColor, a different constant from the
		/// DefBackColor used by GSPDBCellFormat.
		/// </summary>
		private Color _backColor = GSPDBGridSettingConsts.CDefBackColor;
		/// <summary>
		/// 背景颜色
		/// </summary>
		public Color BackColor
		{
			get { return _backColor; }
			set { _backColor = value; }
		}

		public override bool AutoRefresh
		{
			get { return false; }
		}

		public override void LoadFromStream(Stream stream)
		{
			base.LoadFromStream(stream);
			_backColor= StreamHelper.ReadOleColorFromStream(stream);
		}

		public override BRITETIXGridRuleType RuleType
		{
			get { return BRITETIXGridRuleType.grtBackColor; }
		}

		/// <summary>
		/// 写流
		/// </summary>
		public override void SaveToStream(Stream stream)
		{
			base.SaveToStream(stream);
			StreamHelper.WriteOleColorToStream(stream, _backColor);
		}

	}
	#endregion GSPDBBackColorRule
}
