/*
 * Defines four grid rule kinds, each holding one or a few cell settings and writing them to a
 * stream after the base rule's data. Each rule reports a fixed rule type. Its LoadFromStream reads
 * back exactly the fields its SaveToStream writes, in the same order, so a stream written by one
 * instance restores an equal copy in another.
 */
using Braletor.Common.IO;
using Braletor.BRITETIX.Core;
using System.IO;

namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
	/// <summary>
	/// Holds four integer line settings, all zero when constructed. AutoRefresh returns true for
	/// this rule kind.
	/// </summary>
	public class GSPDBBoundLineRule : GSPDBGridRule
	{
		private int _antiDiagonal;

		private int _bottomLine;

		private int _diagonal;

		private int _rightLine;

		public int AntiDiagonal
		{
			get
			{
				return this._antiDiagonal;
			}
			set
			{
				this._antiDiagonal = value;
			}
		}

		public int BottomLine
		{
			get
			{
				return this._bottomLine;
			}
			set
			{
				this._bottomLine = value;
			}
		}

		public int Diagonal
		{
			get
			{
				return this._diagonal;
			}
			set
			{
				this._diagonal = value;
			}
		}

		public int RightLine
		{
			get
			{
				return this._rightLine;
			}
			set
			{
				this._rightLine = value;
			}
		}

		public override BRITETIXGridRuleType RuleType
		{
			get
			{
				return BRITETIXGridRuleType.grtBoundLine;
			}
		}

		public override bool AutoRefresh
		{
			get
			{
				return true;
			}
		}

		public GSPDBBoundLineRule()
		{
			this._rightLine = 0;
			this._bottomLine = 0;
			this._diagonal = 0;
			this._antiDiagonal = 0;
		}

		/// <summary>
		/// Reads the base rule data first, then the right, bottom, diagonal and anti-diagonal
		/// values. This order must match SaveToStream exactly, or each value would land in a
		/// neighbouring property and later rules in the stream would be misread.
		/// </summary>
		public override void LoadFromStream(Stream stream)
		{
			base.LoadFromStream(stream);
			this._rightLine = StreamHelper.ReadIntFromStream(stream);
			this._bottomLine = StreamHelper.ReadIntFromStream(stream);
			this._diagonal = StreamHelper.ReadIntFromStream(stream);
			this._antiDiagonal = StreamHelper.ReadIntFromStream(stream);
		}

		public override void SaveToStream(Stream stream)
		{
			base.SaveToStream(stream);
			StreamHelper.WriteIntToStream(stream, this._rightLine);
			StreamHelper.WriteIntToStream(stream, this._bottomLine);
			StreamHelper.WriteIntToStream(stream, this._diagonal);
			StreamHelper.WriteIntToStream(stream, this._antiDiagonal);
		}
	}
	public class GSPDBCanFocusRule : GSPDBGridRule
	{
		private bool _canFocus;

		public bool CanFocus
		{
			get
			{
				return this._canFocus;
			}
			set
			{
				this._canFocus = value;
			}
		}

		public override BRITETIXGridRuleType RuleType
		{
			get
			{
				return BRITETIXGridRuleType.grtCanFocus;
			}
		}

		/// <summary>
		/// A new rule allows focus until a caller or a loaded stream changes it.
		/// </summary>
		public GSPDBCanFocusRule()
		{
			this._canFocus = true;
		}

		public override void LoadFromStream(Stream stream)
		{
			base.LoadFromStream(stream);
			this._canFocus = StreamHelper.ReadBoolFromStream(stream);
		}

		public override void SaveToStream(Stream stream)
		{
			base.SaveToStream(stream);
			StreamHelper.WriteBoolToStream(stream, this._canFocus);
		}
	}
	public class GSPDBClearCellRule : GSPDBGridRule
	{
		/// <summary>
		/// Set to true both here and in the constructor, so a freshly created rule permits clearing
		/// the cell.
		/// </summary>
		private bool _allowClear = true;

		public bool AllowClear
		{
			get
			{
				return this._allowClear;
			}
			set
			{
				this._allowClear = value;
			}
		}

		public GSPDBClearCellRule()
		{
			this._allowClear = true;
		}

		public override void LoadFromStream(Stream stream)
		{
			base.LoadFromStream(stream);
			this._allowClear = StreamHelper.ReadBoolFromStream(stream);
		}

		public override BRITETIXGridRuleType RuleType
		{
			get
			{
				return BRITETIXGridRuleType.grtClearCell;
			}
		}

		public override void SaveToStream(Stream stream)
		{
			base.SaveToStream(stream);
			StreamHelper.WriteBoolToStream(stream, this._allowClear);
		}
	}
	public class GSPDBCommentRule : GSPDBGridRule
	{
		private string _comment;

		private bool _showComment;

		public string Comment
		{
			get
			{
				return this._comment;
			}
			set
			{
				this._comment = value;
			}
		}

		public bool ShowComment
		{
			get
			{
				return this._showComment;
			}
			set
			{
				this._showComment = value;
			}
		}

		/// <summary>
		/// Starts hidden with an empty string rather than null, so an unedited rule still has a
		/// string to write.
		/// </summary>
		public GSPDBCommentRule()
		{
			this._showComment = false;
			this._comment = "";
		}

		/// <summary>
		/// Reads the flag before the text, which is the order SaveToStream writes them. Swapping
		/// these two reads would take string data as the flag.
		/// </summary>
		public override void LoadFromStream(Stream stream)
		{
			base.LoadFromStream(stream);
			this._showComment = StreamHelper.ReadBoolFromStream(stream);
			this._comment = StreamHelper.ReadStrFromStream(stream);
		}

		public override BRITETIXGridRuleType RuleType
		{
			get
			{
				return BRITETIXGridRuleType.grtComment;
			}
		}

		public override void SaveToStream(Stream stream)
		{
			base.SaveToStream(stream);
			StreamHelper.WriteBoolToStream(stream, this._showComment);
			StreamHelper.WriteStrToStream(stream, this._comment);
		}
	}
}
