/*
 * Keeps a contiguous block of row numbers for a row-reference parameter and shifts, shrinks,
 * splits or collapses that block as records are deleted, inserted or moved, so it keeps pointing
 * at the same rows. The constructor stores the bounds so that FFromRowNo <= FToRowNo, and
 * FIsReverse records only whether they arrived the other way round, which changes nothing but the
 * text output. A FFromRowNo of 0 marks a block whose rows are all gone, and every row-change
 * handler then returns false without doing anything. A move can split pieces off into new
 * single-row or range params placed in the owner's FList beside this one, and a range shrunk to
 * one row is swapped for a single-row param.
 */
using System;
using System.Collections.Generic;

namespace Braletor.BRITETIX.Core
{
	public class TGSPRangeRowRefParam : TGSPRowRefParam
	{
		private int FFromRowNo;
		private int FToRowNo;
		private bool FIsReverse;

		public override int FromRowNo
		{
			get
			{
				int result = FFromRowNo;
				return result;
			}
		}

		public override int ToRowNo
		{
			get
			{
				int result = FToRowNo;
				return result;
			}
		}

		public override int RefRowCount
		{
			get
			{
				int result;
				// A range of 3..7 counts 5 rows, while a dead range (FFromRowNo 0) counts none.
				if (FFromRowNo == 0)
					result = 0;
				else
					result = FToRowNo - FFromRowNo + 1;
				return result;
			}
		}

		public override string Caption
		{
			get
			{
				string result;
				if (!IsValid())
					result = GetFieldName() + "?";
				else if (!FIsReverse)
					result = string.Format("{0}{1}:{2}{3}", new object[]
					{
						GetFieldName(),
						FFromRowNo,
						GetFieldName(),
						FToRowNo
					});
				else
					result = string.Format("{0}{1}:{2}{3}", new object[]
					{
						GetFieldName(),
						FToRowNo,
						GetFieldName(),
						FFromRowNo
					});
				return result;
			}
		}

		public TGSPRangeRowRefParam(TGSPRowRefParams AOwner, int AFromRowNo, int AToRowNo) : base(AOwner)
		{
			// Normalizes the bounds: arguments (9, 4) store From 4, To 9 and set FIsReverse.
			if (AFromRowNo <= AToRowNo)
			{
				FFromRowNo = AFromRowNo;
				FToRowNo = AToRowNo;
			}
			else
			{
				FIsReverse = true;
				FFromRowNo = AToRowNo;
				FToRowNo = AFromRowNo;
			}
		}

		public override string GetAsString()
		{
			string result;
			if (!IsValid())
				result = "?";
			else if (!FIsReverse)
				result = string.Format("{0}:{1}", FFromRowNo, FToRowNo);
			else
				result = string.Format("{0}:{1}", FToRowNo, FFromRowNo);
			return result;
		}

		public override bool OnDeleteRecord(List<int> ARowNos)
		{
			BRITETIXDebug.Assert(ARowNos != null, "");
			bool result = false;
			if (FFromRowNo == 0)
				return result;
			// Subtracting i assumes ARowNos is ascending and holds pre-deletion numbers, since
			// each earlier deletion has already moved later rows down by one. Example: range 3..7
			// with rows 2 and 5 deleted gives 2..6 after row 2 and then 2..5 after the adjusted
			// row 4.
			for (int i = 0; i < ARowNos.Count; i++)
			{
				int num = ARowNos[i] - i;
				// With ascending input, once a deleted row lies past the range, every later one
				// does too.
				if (FFromRowNo == 0 || num > FToRowNo)
					return result;
				// A multi-row range can shrink to one row here, and later deletions then take the
				// single-row branches below.
				if (FFromRowNo != FToRowNo)
				{
					if (num <= FToRowNo)
					{
						FToRowNo--;
						if (num < FFromRowNo)
						{
							FFromRowNo--;
						}
						result = true;
					}
				}
				else if (num < FFromRowNo)
				{
					FFromRowNo--;
					FToRowNo--;
					result = true;
				}
				else if (num == FFromRowNo)
				{
					// Its only row was deleted, so the range becomes dead (0).
					FFromRowNo = 0;
					FToRowNo = 0;
					result = true;
				}
			}
			return result;
		}

		public override bool OnInsertRecord(int ARowNo)
		{
			bool result = false;
			if (FFromRowNo == 0)
				return result;
			// Example with range 3..7: inserting at 5 gives 3..8, inserting at 3 or 2 gives 4..8,
			// and inserting at 8 leaves it unchanged.
			if (ARowNo <= FToRowNo)
			{
				FToRowNo++;
				if (ARowNo <= FFromRowNo)
				{
					FFromRowNo++;
				}
				result = true;
			}
			return result;
		}

		public override bool OnMoveRecord(int AFromRowNo, int AToRowNo)
		{
			bool result = false;
			if (FFromRowNo == 0 || AFromRowNo == AToRowNo)
				return result;
			TGSPRowRefParam tBRITETIXRowRefParam;
			if (AFromRowNo < FFromRowNo)
			{
				// Row moved from before the range into its middle. Example with 5..9, moving row 2
				// to 6: this param becomes 4..5 and a new 7..9 param is placed after it.
				if (AToRowNo >= FFromRowNo && AToRowNo < FToRowNo)
				{
					if (AToRowNo + 1 == FToRowNo)
						tBRITETIXRowRefParam = new TGSPSingleRowRefParam(FOwner, FToRowNo);
					else
						tBRITETIXRowRefParam = new TGSPRangeRowRefParam(FOwner, AToRowNo + 1, FToRowNo);
					FOwner.FList.Insert(Index + 1, tBRITETIXRowRefParam);
					FFromRowNo--;
					FToRowNo = AToRowNo - 1;
					result = true;
				}
				else if (AToRowNo >= FToRowNo)
				{
					FFromRowNo--;
					FToRowNo--;
					result = true;
				}
			}
			else if (AFromRowNo >= FFromRowNo && AFromRowNo <= FToRowNo)
			{
				if (FFromRowNo == FToRowNo)
				{
					FFromRowNo = AToRowNo;
					FToRowNo = AToRowNo;
					result = true;
				}
				else if (AToRowNo < FFromRowNo)
				{
					tBRITETIXRowRefParam = new TGSPSingleRowRefParam(FOwner, AToRowNo);
					FOwner.FList.Insert(Index, tBRITETIXRowRefParam);
					FFromRowNo++;
					result = true;
				}
				else if (AToRowNo > FToRowNo)
				{
					tBRITETIXRowRefParam = new TGSPSingleRowRefParam(FOwner, AToRowNo);
					FOwner.FList.Insert(Index + 1, tBRITETIXRowRefParam);
					FToRowNo--;
					result = true;
				}
			}
			else if (AToRowNo <= FFromRowNo)
			{
				FFromRowNo++;
				FToRowNo++;
				result = true;
			}
			else if (AToRowNo > FFromRowNo && AToRowNo <= FToRowNo)
			{
				// Example with 5..9, moving row 12 to 7: a new 5..6 param is placed before this
				// one, which becomes 8..10.
				if (FFromRowNo == AToRowNo - 1)
					tBRITETIXRowRefParam = new TGSPSingleRowRefParam(FOwner, FFromRowNo);
				else
					tBRITETIXRowRefParam = new TGSPRangeRowRefParam(FOwner, FFromRowNo, AToRowNo - 1);
				FOwner.FList.Insert(Index, tBRITETIXRowRefParam);
				FFromRowNo = AToRowNo + 1;
				FToRowNo++;
				result = true;
			}
			// A range left with one row is replaced in place: the single-row param goes in after
			// this param's slot, then this param is removed so the new one takes its position.
			if (result && FFromRowNo == FToRowNo)
			{
				tBRITETIXRowRefParam = new TGSPSingleRowRefParam(FOwner, FFromRowNo);
				int index = Index;
				FOwner.FList.Insert(index + 1, tBRITETIXRowRefParam);
				FOwner.FList.RemoveAt(index);
			}
			return result;
		}
	}
}
