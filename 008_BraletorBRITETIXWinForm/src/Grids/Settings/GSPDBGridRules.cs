/*
 * Keeps an ordered list of grid rules and, beside it, a per-type cache of the enabled rules, so
 * lookups by type skip every other rule. Insert is the factory that creates a rule from its type,
 * subscribes to its EnableChanged event and rebuilds that type's cache. Delete, Move, the event
 * handler and Clear keep the cache in step with the list. Match walks one type's cache in list
 * order and returns the first rule that passes the optional filter and its own Match. The list is
 * stored as a count followed by a type byte and the rule's own data per rule; LoadFromStream
 * rebuilds it through Insert, and Assign copies a list that way. The remaining classes are the
 * individual rule kinds, each writing its fields after the base rule's data.
 */
using Braletor.Common.IO;
using Braletor.BRITETIX.Core;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
	/// <summary>
	/// Because this derives from List, base members such as Add or RemoveAt do not touch the cache
	/// by themselves; only the members declared here rebuild it.
	/// </summary>
	public abstract class GSPDBCustomGridRules : List<GSPDBGridRule>
	{
		/// <summary>
		/// Indexed by the integer value of a rule type. A slot is null when no enabled rule of that
		/// type exists; otherwise it holds that type's enabled rules in list order.
		/// </summary>
		private GSPDBGridRule[][] _ruleArray = new GSPDBGridRule[20][];

		protected GSPDBCustomGridRules()
		{
		}

		/// <summary>
		/// Searches only the cached enabled rules of the given type and compares names ignoring
		/// case. A disabled rule, or one of another type, is therefore never found. The first match
		/// wins; otherwise null is returned.
		/// </summary>
		public GSPDBGridRule FindRule(BRITETIXGridRuleType ruleType, string ruleName)
		{
			GSPDBGridRule result = null;
			GSPDBGridRule[] rules = this._ruleArray[(int)ruleType];
			if (rules != null)
			{
				for (int i = 0; i < rules.Length; i++)
				{
					GSPDBGridRule rule = rules[i];
					if (string.Compare(rule.RuleName, ruleName, true) == 0)
					{
						result = rule;
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Copies by serialising the source into a memory stream, rewinding it and loading it here.
		/// This list therefore receives new rule objects created through Insert, not references to
		/// the source's rules.
		/// </summary>
		public void Assign(GSPDBCustomGridRules source)
		{
			using (MemoryStreamEx memoryStream = new MemoryStreamEx())
			{
				source.SaveToStream(memoryStream);
				memoryStream.Position = 0L;
				this.LoadFromStream(memoryStream);
			}
		}

		/// <summary>
		/// Rebuilds one type's slot from scratch, growing the array by one for each enabled rule of
		/// that type. For example, the list [Font enabled, BackColor, Font disabled, Font enabled]
		/// gives the Font slot the rules at indexes 0 and 3. With no enabled rules the slot stays
		/// null, so HasRule reports false.
		/// </summary>
		public void BuildRuleArray(BRITETIXGridRuleType ruleType)
		{
			int count = 0;
			// Resetting to null first lets Array.Resize start a fresh array and leaves a type
			// without enabled rules as null.
			this._ruleArray[(int)ruleType] = null;
			for (int i = 0; i < base.Count; i++)
			{
				if (base[i].Enable && base[i].RuleType == ruleType)
				{
					count++;
					Array.Resize<GSPDBGridRule>(ref this._ruleArray[(int)ruleType], count);
					this._ruleArray[(int)ruleType][count - 1] = base[i];
				}
			}
		}

		private void ClearRuleArray()
		{
			for (int i = 0; i < Enum.GetNames(typeof(BRITETIXGridRuleType)).Length; i++)
			{
				this._ruleArray[i] = null;
			}
		}

		/// <summary>
		/// Hides List.Clear so the caches are emptied along with the rules. A call made through a
		/// List&lt;GSPDBGridRule&gt; reference runs the base Clear instead.
		/// </summary>
		public new void Clear()
		{
			this.ClearRuleArray();
			base.Clear();
		}

		/// <summary>
		/// Reads the type before removal, since the rule is gone afterwards, then rebuilds only
		/// that type's cache.
		/// </summary>
		public void Delete(int index)
		{
			BRITETIXGridRuleType rt = base[index].RuleType;
			this.RemoveAt(index);
			this.BuildRuleArray(rt);
		}

		/// <summary>
		/// True only when at least one enabled rule of the type is cached.
		/// </summary>
		public bool HasRule(BRITETIXGridRuleType ruleType)
		{
			return this._ruleArray[(int)ruleType] != null;
		}

		/// <summary>
		/// Creates the rule class for the given type; a type not listed returns null and leaves the
		/// list unchanged. An index of -1 appends; any other index inserts at that position through
		/// the List overload. Subscribing to the new rule's EnableChanged keeps the cache following
		/// later toggles.
		/// </summary>
		public GSPDBGridRule Insert(int index, BRITETIXGridRuleType ruleType)
		{
			GSPDBGridRule rule;
			switch (ruleType)
			{
			case BRITETIXGridRuleType.grtFont:
				rule = new GSPDBFontRule();
				break;
			case BRITETIXGridRuleType.grtBackColor:
				rule = new GSPDBBackColorRule();
				break;
			case BRITETIXGridRuleType.grtEditStyle:
				rule = new GSPDBEditStyleRule();
				break;
			case BRITETIXGridRuleType.grtBoundLine:
				rule = new GSPDBBoundLineRule();
				break;
			case BRITETIXGridRuleType.grtAlignment:
				rule = new GSPDBAlignRule();
				break;
			case BRITETIXGridRuleType.grtMargin:
				rule = new GSPDBMarginRule();
				break;
			case BRITETIXGridRuleType.grtReadonly:
				rule = new GSPDBReadonlyRule();
				break;
			case BRITETIXGridRuleType.grtCanFocus:
				rule = new GSPDBCanFocusRule();
				break;
			case BRITETIXGridRuleType.grtHandleSymbol:
				rule = new GSPDBHandleSymbolRule();
				break;
			case BRITETIXGridRuleType.grtImage:
				rule = new GSPDBImageRule();
				break;
			case BRITETIXGridRuleType.grtComment:
				rule = new GSPDBCommentRule();
				break;
			case BRITETIXGridRuleType.grtVisible:
				rule = new GSPDBVisibleRule();
				break;
			case BRITETIXGridRuleType.grtMerge:
				rule = new GSPDBMergeRule();
				break;
			case BRITETIXGridRuleType.grtRejectDelete:
				rule = new GSPDBRejectDeleteRule();
				break;
			case BRITETIXGridRuleType.grtRejectInsert:
				rule = new GSPDBRejectInsertRule();
				break;
			case BRITETIXGridRuleType.grtRejectInsertChild:
				rule = new GSPDBRejectInsertChildRule();
				break;
			case BRITETIXGridRuleType.grtRejectMove:
				rule = new GSPDBRejectMoveRule();
				break;
			case BRITETIXGridRuleType.grtRejectLevel:
				rule = new GSPDBRejectLevelRule();
				break;
			case BRITETIXGridRuleType.grtEditForm:
				rule = new GSPDBEditFormRule();
				break;
			case BRITETIXGridRuleType.grtClearCell:
				rule = new GSPDBClearCellRule();
				break;
			default:
				return null;
			}
			rule.EnableChanged += new EventHandler(this.rule_EnableChanged);
			if (index == -1)
			{
				base.Add(rule);
			}
			else
			{
				base.Insert(index, rule);
			}
			// Rebuilt after adding so the new rule appears in the cache whenever it is enabled.
			this.BuildRuleArray(ruleType);
			return rule;
		}

		/// <summary>
		/// The cache holds enabled rules only, so any toggle of a rule's Enable rebuilds that
		/// rule's type.
		/// </summary>
		private void rule_EnableChanged(object sender, EventArgs e)
		{
			this.BuildRuleArray(((GSPDBGridRule)sender).RuleType);
		}

		/// <summary>
		/// Tries one type's cached rules in list order, so earlier rules take priority. A rule is
		/// skipped when it is disabled at call time, or when matchEvent is given and returns false.
		/// Otherwise the rule's own Match decides, and the first true result is returned. Null
		/// means no rule applied or the type has no enabled rules.
		/// </summary>
		public GSPDBGridRule Match(BRITETIXGridRuleType ruleType, BRITETIXGetGridRecordVarValueEventHandler onGetVarValue, GSPDBCustomFieldSetting fieldSetting, IGSPField field, int row, int col, BRITETIXMatchRuleEventHandler matchEvent)
		{
			if (this._ruleArray[(int)ruleType] != null)
			{
				for (int i = 0; i < this._ruleArray[(int)ruleType].Length; i++)
				{
					if (this._ruleArray[(int)ruleType][i].Enable)
					{
						if (matchEvent == null || matchEvent(this, new BRITETIXMatchRuleEventArgs(this._ruleArray[(int)ruleType][i])))
						{
							if (this._ruleArray[(int)ruleType][i].Match(onGetVarValue, fieldSetting, field, row, col))
							{
								GSPDBGridRule result = this._ruleArray[(int)ruleType][i];
								return result;
							}
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Same lookup with no filter event, so every enabled rule of the type is tried.
		/// </summary>
		public GSPDBGridRule Match(BRITETIXGridRuleType ruleType, BRITETIXGetGridRecordVarValueEventHandler onGetVarValue, GSPDBCustomFieldSetting fieldSetting, IGSPField field, int row, int col)
		{
			return this.Match(ruleType, onGetVarValue, fieldSetting, field, row, col, null);
		}

		/// <summary>
		/// Moves a rule by inserting a second reference at the target and then removing the old
		/// entry. Moving down, the reference goes in at toIndex + 1 so it sits at toIndex after
		/// removal: from 1 to 3 inserts at 4, removes index 1, and ends at 3. Moving up, the old
		/// entry shifts one place: from 3 to 1 inserts at 1 and removes index 4.
		/// </summary>
		public void Move(int fromIndex, int toIndex)
		{
			if (fromIndex == toIndex)
			{
				return;
			}
			BRITETIXGridRuleType rt = base[fromIndex].RuleType;
			// base.Insert is the List overload taking a rule, not the factory Insert above, so no
			// new rule is created and no second handler is attached.
			base.Insert(toIndex > fromIndex ? toIndex + 1 : toIndex, base[fromIndex]);
			this.RemoveAt(toIndex < fromIndex ? fromIndex + 1 : fromIndex);
			this.BuildRuleArray(rt);
		}

		/// <summary>
		/// Writes an Int32 count, then for each rule a byte of its type followed by whatever that
		/// rule's SaveToStream writes. LoadFromStream uses that type byte to pick the class, so
		/// rule type values must fit in a byte.
		/// </summary>
		public void SaveToStream(Stream stream)
		{
			using (StreamReaderWriter writer = new StreamReaderWriter(stream, false))
			{
				writer.WriteInt32(base.Count);
				for (int i = 0; i < base.Count; i++)
				{
					writer.WriteByte((byte)base[i].RuleType);
					base[i].SaveToStream(stream);
				}
			}
		}

		/// <summary>
		/// Clears the list and caches first, so loading replaces the contents rather than appending
		/// to them. Each type byte goes through the factory Insert with -1, which appends a new
		/// rule and subscribes to its event. That rule then reads its own fields from the current
		/// stream position.
		/// </summary>
		public void LoadFromStream(Stream stream)
		{
			this.Clear();
			using (StreamReaderWriter reader = new StreamReaderWriter(stream, false))
			{
				int count = reader.ReadInt32();
				for (int i = 0; i < count; i++)
				{
					this.Insert(-1, (BRITETIXGridRuleType)reader.ReadByte()).LoadFromStream(stream);
				}
			}
		}

		/// <summary>
		/// Calls ClearCompileInfo on every rule and discards any exception, so one failing rule
		/// does not stop the rest.
		/// </summary>
		public void ClearCompileInfo()
		{
			foreach (GSPDBGridRule rule in this)
			{
				try
				{
					rule.ClearCompileInfo();
				}
				catch
				{
				}
			}
		}
	}
	/// <summary>
	/// Carries its own Enable flag, written and read after the base rule data. Code holding the
	/// rule as GSPDBGridRule, such as BuildRuleArray and Match, reads the base Enable member, not
	/// this property.
	/// </summary>
	public class GSPDBEditFormRule : GSPDBGridRule
	{
		private bool _enable = true;

		public bool Enable
		{
			get
			{
				return this._enable;
			}
			set
			{
				this._enable = value;
			}
		}

		public override BRITETIXGridRuleType RuleType
		{
			get
			{
				return BRITETIXGridRuleType.grtEditForm;
			}
		}

		public override void LoadFromStream(Stream stream)
		{
			base.LoadFromStream(stream);
			this._enable = StreamHelper.ReadBoolFromStream(stream);
		}

		public override void SaveToStream(Stream stream)
		{
			base.SaveToStream(stream);
			StreamHelper.WriteBoolToStream(stream, this._enable);
		}
	}
	public class GSPDBEditStyleRule : GSPDBGridRule
	{
		private BRITETIXEditStyle _editStyle;

		public BRITETIXEditStyle EditStyle
		{
			get
			{
				return this._editStyle;
			}
			set
			{
				this._editStyle = value;
			}
		}

		public override BRITETIXGridRuleType RuleType
		{
			get
			{
				return BRITETIXGridRuleType.grtEditStyle;
			}
		}

		/// <summary>
		/// The edit style travels as a single byte, so its values must lie in 0 to 255. Load and
		/// save each open a reader or writer on the stream just for that byte.
		/// </summary>
		public override void LoadFromStream(Stream stream)
		{
			base.LoadFromStream(stream);
			using (StreamReaderWriter reader = new StreamReaderWriter(stream, false))
			{
				this._editStyle = (BRITETIXEditStyle)reader.ReadByte();
			}
		}

		public override void SaveToStream(Stream stream)
		{
			base.SaveToStream(stream);
			using (StreamReaderWriter writer = new StreamReaderWriter(stream, false))
			{
				writer.WriteByte((byte)this._editStyle);
			}
		}
	}
	public class GSPDBFontRule : GSPDBGridRule
	{
		private Color _fontColor;

		private string _fontName;

		private int _fontSize;

		private FontStyle _fontStyles;

		public Color FontColor
		{
			get
			{
				return this._fontColor;
			}
			set
			{
				this._fontColor = value;
			}
		}

		public string FontName
		{
			get
			{
				return this._fontName;
			}
			set
			{
				this._fontName = value;
			}
		}

		public int FontSize
		{
			get
			{
				return this._fontSize;
			}
			set
			{
				this._fontSize = value;
			}
		}

		public FontStyle FontStyles
		{
			get
			{
				return this._fontStyles;
			}
			set
			{
				this._fontStyles = value;
			}
		}

		public override bool AutoRefresh
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Defaults are the literal font name, size 9, regular style and the shared default font
		/// color.
		/// </summary>
		public GSPDBFontRule()
		{
			this._fontName = "宋体";
			this._fontSize = 9;
			this._fontStyles = FontStyle.Regular;
			this._fontColor = GSPDBGridSettingConsts.CDefFontColor;
		}

		/// <summary>
		/// The style is stored as one byte, which holds the FontStyle flags Bold, Italic, Underline
		/// and Strikeout (1, 2, 4 and 8, so Bold with Italic is 3). The color is converted to and
		/// from an OLE color value.
		/// </summary>
		public override void LoadFromStream(Stream stream)
		{
			base.LoadFromStream(stream);
			this._fontName = StreamHelper.ReadStrFromStream(stream);
			this._fontSize = StreamHelper.ReadIntFromStream(stream);
			this._fontStyles = (FontStyle)StreamHelper.ReadByteFromStream(stream);
			this._fontColor = StreamHelper.ReadOleColorFromStream(stream);
		}

		public override BRITETIXGridRuleType RuleType
		{
			get
			{
				return BRITETIXGridRuleType.grtFont;
			}
		}

		public override void SaveToStream(Stream stream)
		{
			base.SaveToStream(stream);
			StreamHelper.WriteStrToStream(stream, this._fontName);
			StreamHelper.WriteIntToStream(stream, this._fontSize);
			StreamHelper.WriteByteToStream(stream, (byte)this._fontStyles);
			StreamHelper.WriteOleColorToStream(stream, this._fontColor);
		}
	}
	public class GSPDBGridRules : GSPDBCustomGridRules
	{
		/// <summary>
		/// Compiles every rule against the setting's grid setting. The first failure stops the loop
		/// and is rethrown, wrapped with the setting's name and index and the rule's position in
		/// this list, with the original kept as the inner exception.
		/// </summary>
		public void Compile(GSPDBTableSetting setting, IGSPTableSchema schema, IGSPTable table)
		{
			foreach (GSPDBGridRule rule in this)
			{
				try
				{
					rule.Compile(setting.GridSetting, schema, table);
				}
				catch (Exception innerException)
				{
					throw new GSPDBGridRuleException(string.Format(Strings.SInvalidRule, setting.RefFullName, rule.RuleName), setting.Index, this.IndexOf(rule), innerException);
				}
			}
		}
	}
	public class GSPDBHandleSymbolRule : GSPDBGridRule
	{
		private bool _handleSymbol;

		public bool HandleSymbol
		{
			get
			{
				return this._handleSymbol;
			}
			set
			{
				this._handleSymbol = value;
			}
		}

		public GSPDBHandleSymbolRule()
		{
			this._handleSymbol = false;
		}

		public override void LoadFromStream(Stream stream)
		{
			base.LoadFromStream(stream);
			this._handleSymbol = StreamHelper.ReadBoolFromStream(stream);
		}

		public override BRITETIXGridRuleType RuleType
		{
			get
			{
				return BRITETIXGridRuleType.grtHandleSymbol;
			}
		}

		public override void SaveToStream(Stream stream)
		{
			base.SaveToStream(stream);
			StreamHelper.WriteBoolToStream(stream, this._handleSymbol);
		}
	}
	public class GSPDBImageRule : GSPDBGridRule
	{
		/// <summary>
		/// Starts at -1. The stream holds the index as an int followed by the layout as one byte.
		/// </summary>
		private int _imageIndex = -1;

		private TCellImageLayout _imageLayout;

		public int ImageIndex
		{
			get
			{
				return this._imageIndex;
			}
			set
			{
				this._imageIndex = value;
			}
		}

		public TCellImageLayout ImageLayout
		{
			get
			{
				return this._imageLayout;
			}
			set
			{
				this._imageLayout = value;
			}
		}

		public override BRITETIXGridRuleType RuleType
		{
			get
			{
				return BRITETIXGridRuleType.grtImage;
			}
		}

		public override bool AutoRefresh
		{
			get
			{
				return true;
			}
		}

		public override void LoadFromStream(Stream stream)
		{
			base.LoadFromStream(stream);
			this._imageIndex = StreamHelper.ReadIntFromStream(stream);
			this._imageLayout = (TCellImageLayout)StreamHelper.ReadByteFromStream(stream);
		}

		public override void SaveToStream(Stream stream)
		{
			base.SaveToStream(stream);
			StreamHelper.WriteIntToStream(stream, this._imageIndex);
			StreamHelper.WriteByteToStream(stream, (byte)this._imageLayout);
		}
	}
	public class GSPDBMarginRule : GSPDBGridRule
	{
		private int _leftMargin;

		private int _rightMargin;

		private int _topMargin;

		private int _bottomMargin;

		public int LeftMargin
		{
			get
			{
				return this._leftMargin;
			}
			set
			{
				this._leftMargin = value;
			}
		}

		public int RightMargin
		{
			get
			{
				return this._rightMargin;
			}
			set
			{
				this._rightMargin = value;
			}
		}

		public int TopMargin
		{
			get
			{
				return this._topMargin;
			}
			set
			{
				this._topMargin = value;
			}
		}

		public int BottomMargin
		{
			get
			{
				return this._bottomMargin;
			}
			set
			{
				this._bottomMargin = value;
			}
		}

		public override bool AutoRefresh
		{
			get
			{
				return true;
			}
		}

		public override BRITETIXGridRuleType RuleType
		{
			get
			{
				return BRITETIXGridRuleType.grtMargin;
			}
		}

		/// <summary>
		/// Each of the four sides starts at 2.
		/// </summary>
		public GSPDBMarginRule()
		{
			this._leftMargin = 2;
			this._rightMargin = 2;
			this._topMargin = 2;
			this._bottomMargin = 2;
		}

		public override void LoadFromStream(Stream stream)
		{
			base.LoadFromStream(stream);
			this._leftMargin = StreamHelper.ReadIntFromStream(stream);
			this._rightMargin = StreamHelper.ReadIntFromStream(stream);
			this._topMargin = StreamHelper.ReadIntFromStream(stream);
			this._bottomMargin = StreamHelper.ReadIntFromStream(stream);
		}

		public override void SaveToStream(Stream stream)
		{
			base.SaveToStream(stream);
			StreamHelper.WriteIntToStream(stream, this._leftMargin);
			StreamHelper.WriteIntToStream(stream, this._rightMargin);
			StreamHelper.WriteIntToStream(stream, this._topMargin);
			StreamHelper.WriteIntToStream(stream, this._bottomMargin);
		}
	}
	public class GSPDBMergeRule : GSPDBGridRule
	{
		private string _mergeExpr;

		public string MergeExpr
		{
			get
			{
				return this._mergeExpr;
			}
			// Trims the value and throws when nothing remains, so "  a+b " is stored as "a+b"
			// while "   " throws. A null value fails in Trim. LoadFromStream assigns the field
			// directly, so loaded text is neither trimmed nor checked.
			set
			{
				this._mergeExpr = value.Trim();
				if (string.IsNullOrEmpty(this._mergeExpr))
				{
					throw new GSPDBGridRuleInternalException("合并表达式不能为空");
				}
			}
		}

		public override bool AutoRefresh
		{
			get
			{
				return true;
			}
		}

		public override void LoadFromStream(Stream stream)
		{
			base.LoadFromStream(stream);
			this._mergeExpr = StreamHelper.ReadStrFromStream(stream);
		}

		public override BRITETIXGridRuleType RuleType
		{
			get
			{
				return BRITETIXGridRuleType.grtMerge;
			}
		}

		public override void SaveToStream(Stream stream)
		{
			base.SaveToStream(stream);
			StreamHelper.WriteStrToStream(stream, this._mergeExpr);
		}
	}
	public class GSPDBReadonlyRule : GSPDBGridRule
	{
		private bool _readonly;

		public bool Readonly
		{
			get
			{
				return this._readonly;
			}
			set
			{
				this._readonly = value;
			}
		}

		public GSPDBReadonlyRule()
		{
			this._readonly = true;
		}

		public override void LoadFromStream(Stream stream)
		{
			base.LoadFromStream(stream);
			this._readonly = StreamHelper.ReadBoolFromStream(stream);
		}

		public override BRITETIXGridRuleType RuleType
		{
			get
			{
				return BRITETIXGridRuleType.grtReadonly;
			}
		}

		public override void SaveToStream(Stream stream)
		{
			base.SaveToStream(stream);
			StreamHelper.WriteBoolToStream(stream, this._readonly);
		}
	}
	public class GSPDBRecordGridRules : GSPDBCustomGridRules
	{
		/// <summary>
		/// Works like the table version, except that it compiles against the owner's grid setting
		/// and reports 0 as the setting index.
		/// </summary>
		public void Compile(GSPDBRecordSetting setting, IGSPTableSchema schema, IGSPTable table)
		{
			foreach (GSPDBGridRule rule in this)
			{
				try
				{
					rule.Compile(setting.Owner.GridSetting, schema, table);
				}
				catch (Exception innerException)
				{
					throw new GSPDBGridRuleException(string.Format(Strings.SInvalidRule, setting.RefFullName, rule.RuleName), 0, this.IndexOf(rule), innerException);
				}
			}
		}
	}
	/// <summary>
	/// Common base for the reject rules. It adds an integer tree value written straight after the
	/// base rule data, so each subclass's own fields follow it in the stream.
	/// </summary>
	public abstract class GSPDBRejectRule : GSPDBGridRule
	{
		private int _isTree;

		public int IsTree
		{
			get
			{
				return this._isTree;
			}
			set
			{
				this._isTree = value;
			}
		}

		public override void LoadFromStream(Stream stream)
		{
			base.LoadFromStream(stream);
			this._isTree = StreamHelper.ReadIntFromStream(stream);
		}

		public override void SaveToStream(Stream stream)
		{
			base.SaveToStream(stream);
			StreamHelper.WriteIntToStream(stream, this._isTree);
		}
	}
	public class GSPDBRejectDeleteRule : GSPDBRejectRule
	{
		public override BRITETIXGridRuleType RuleType
		{
			get
			{
				return BRITETIXGridRuleType.grtRejectDelete;
			}
		}
	}
	/// <summary>
	/// Adds table names and a before value, read and written after the tree value in that order.
	/// </summary>
	public class GSPDBRejectInsertChildRule : GSPDBRejectRule
	{
		private string _tableNames;

		private int _before;

		public int IsBefore
		{
			get
			{
				return this._before;
			}
			set
			{
				this._before = value;
			}
		}

		public string TableNames
		{
			get
			{
				return this._tableNames;
			}
			set
			{
				this._tableNames = value;
			}
		}

		public override BRITETIXGridRuleType RuleType
		{
			get
			{
				return BRITETIXGridRuleType.grtRejectInsertChild;
			}
		}

		public override void LoadFromStream(Stream stream)
		{
			base.LoadFromStream(stream);
			this._tableNames = StreamHelper.ReadStrFromStream(stream);
			this._before = StreamHelper.ReadIntFromStream(stream);
		}

		public override void SaveToStream(Stream stream)
		{
			base.SaveToStream(stream);
			StreamHelper.WriteStrToStream(stream, this._tableNames);
			StreamHelper.WriteIntToStream(stream, this._before);
		}
	}
	/// <summary>
	/// Extends the insert-child rule, so its stream layout is base rule data, tree value, table
	/// names, before value, then level. Level starts at -1.
	/// </summary>
	public class GSPDBRejectInsertRule : GSPDBRejectInsertChildRule
	{
		private int _level = -1;

		public int Level
		{
			get
			{
				return this._level;
			}
			set
			{
				this._level = value;
			}
		}

		public override BRITETIXGridRuleType RuleType
		{
			get
			{
				return BRITETIXGridRuleType.grtRejectInsert;
			}
		}

		public override void LoadFromStream(Stream stream)
		{
			base.LoadFromStream(stream);
			this._level = StreamHelper.ReadIntFromStream(stream);
		}

		public override void SaveToStream(Stream stream)
		{
			base.SaveToStream(stream);
			StreamHelper.WriteIntToStream(stream, this._level);
		}
	}
	public class GSPDBRejectLevelRule : GSPDBRejectRule
	{
		private int _isLevelUp;

		private int _fixPos;

		public int IsLevelUp
		{
			get
			{
				return this._isLevelUp;
			}
			set
			{
				this._isLevelUp = value;
			}
		}

		public int IsFixPos
		{
			get
			{
				return this._fixPos;
			}
			set
			{
				this._fixPos = value;
			}
		}

		public override BRITETIXGridRuleType RuleType
		{
			get
			{
				return BRITETIXGridRuleType.grtRejectLevel;
			}
		}

		/// <summary>
		/// Reads the level-up value before the fixed-position value, the same order SaveToStream
		/// writes them.
		/// </summary>
		public override void LoadFromStream(Stream stream)
		{
			base.LoadFromStream(stream);
			this._isLevelUp = StreamHelper.ReadIntFromStream(stream);
			this._fixPos = StreamHelper.ReadIntFromStream(stream);
		}

		public override void SaveToStream(Stream stream)
		{
			base.SaveToStream(stream);
			StreamHelper.WriteIntToStream(stream, this._isLevelUp);
			StreamHelper.WriteIntToStream(stream, this._fixPos);
		}
	}
	public class GSPDBRejectMoveRule : GSPDBRejectRule
	{
		private int _isMoveUp;

		private int _includeChild;

		public int IsMoveUp
		{
			get
			{
				return this._isMoveUp;
			}
			set
			{
				this._isMoveUp = value;
			}
		}

		public int IncludeChild
		{
			get
			{
				return this._includeChild;
			}
			set
			{
				this._includeChild = value;
			}
		}

		public override BRITETIXGridRuleType RuleType
		{
			get
			{
				return BRITETIXGridRuleType.grtRejectMove;
			}
		}

		/// <summary>
		/// Reads the move-up value before the include-child value, the same order SaveToStream
		/// writes them.
		/// </summary>
		public override void LoadFromStream(Stream stream)
		{
			base.LoadFromStream(stream);
			this._isMoveUp = StreamHelper.ReadIntFromStream(stream);
			this._includeChild = StreamHelper.ReadIntFromStream(stream);
		}

		public override void SaveToStream(Stream stream)
		{
			base.SaveToStream(stream);
			StreamHelper.WriteIntToStream(stream, this._isMoveUp);
			StreamHelper.WriteIntToStream(stream, this._includeChild);
		}
	}
	public class GSPDBVisibleRule : GSPDBGridRule
	{
		private string _inVisibleText;

		public string InVisibleText
		{
			get
			{
				return this._inVisibleText;
			}
			set
			{
				this._inVisibleText = value;
			}
		}

		public override bool AutoRefresh
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Uses the memo read and write pair rather than the string pair used by the comment, font
		/// and merge rules, so load and save must keep using the same pair.
		/// </summary>
		public override void LoadFromStream(Stream stream)
		{
			base.LoadFromStream(stream);
			this._inVisibleText = StreamHelper.ReadMemoFromStream(stream);
		}

		public override BRITETIXGridRuleType RuleType
		{
			get
			{
				return BRITETIXGridRuleType.grtVisible;
			}
		}

		public override void SaveToStream(Stream stream)
		{
			base.SaveToStream(stream);
			StreamHelper.WriteMemoToStream(stream, this._inVisibleText);
		}
	}
}
