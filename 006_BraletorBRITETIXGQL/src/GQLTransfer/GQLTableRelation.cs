/*
 * Records which alias stands for which original table in a translated query and resolves names in
 * both directions. Each GQLTableRelation keeps its own copy of the reference paths it was created
 * with. GQLTableRelationMap keeps relations in the order added. FindAliasName scans from the
 * newest back and, when reference information is given, prefers a relation whose paths match.
 * FindOriginName, FindOriginTable and IndexOf scan from the oldest forward. Append copies another
 * map's relations onto the end.
 */
using Braletor.BRITETIX.Core;
using System;
using System.Collections.Generic;

namespace Braletor.BRITETIX.GQL.GQLTransfer
{
	public class GQLTableRelation
	{
		internal List<List<string>> RefPaths { get; set; }
		public IGSPTable OrgTable { get; internal set; }
		public string OrgTableName { get; private set; }
		public string AliasTableName { get; private set; }
		public GQLTableRelation(string orgTableName, string aliasTableName, IGSPTable orgTable, List<List<string>> refPaths)
		{
			OrgTableName = string.IsNullOrEmpty(orgTableName) ? orgTableName : orgTableName.Trim();
			AliasTableName = string.IsNullOrEmpty(aliasTableName) ? aliasTableName : aliasTableName.Trim();
			this.OrgTable = orgTable;
			// Each inner list is one path of field names. They are copied into new lists, so later
			// changes to the caller's lists do not reach this relation.
			RefPaths = new List<List<string>>();
			if (refPaths != null)
			{
				List<string> list;
				foreach (var path in refPaths)
				{
					list = new List<string>();
					foreach (var item in path)
					{
						list.Add(item);
					}
					RefPaths.Add(list);
				}
			}
		}
	}

	public class GQLTableRelationMap
	{
		private List<GQLTableRelation> _list;

		public int Count
		{
			get
			{
				if (_list == null)
					return 0;
				return _list.Count;
			}
		}

		public GQLTableRelation this[int index]
		{
			get
			{
				if (index < 0 || _list == null || index > _list.Count)
					throw new GQLException.GQLTransferException();
				return _list[index];
			}
		}

		public GQLTableRelationMap()
		{
			_list = new List<GQLTableRelation>();
		}

		public void Add(string orgTableName, string aliasTableName, IGSPTable orgTable = null, List<List<string>> refPaths = null)
		{
			this._list.Add(new GQLTableRelation(orgTableName, aliasTableName, orgTable, refPaths));
		}

		/// <summary>
		/// True when some stored path has exactly ForeignKeyCount items and each item equals,
		/// ignoring case, the FieldName or AliasName of the foreign key at the same position. An
		/// empty path list never matches.
		/// </summary>
		private bool MatchRefPath(List<List<string>> refPaths, IGSPVarInfo refInfo)
		{
			for (int i = 0; i < refPaths.Count; i++)
			{
				if (refPaths[i].Count == refInfo.ForeignKeyCount)
				{
					bool match = true;
					for (int j = 0; j < refInfo.ForeignKeyCount; j++)
					{
						if (!string.Equals(refInfo.GetForeignKeys(j).FieldName, refPaths[i][j], StringComparison.OrdinalIgnoreCase)
							&& !string.Equals(refInfo.GetForeignKeys(j).AliasName, refPaths[i][j], StringComparison.OrdinalIgnoreCase))
						{
							match = false;
							break;
						}
					}
					if (match)
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Same test as above, but each position is compared with the FieldSchema of the matching
		/// entry in the variable's RefPaths.
		/// </summary>
		private bool MatchRefPath(List<List<string>> refPaths, GQLVarInfo refInfo)
		{
			for (int i = 0; i < refPaths.Count; i++)
			{
				if (refPaths[i].Count == refInfo.RefPaths.Count)
				{
					bool match = true;
					for (int j = 0; j < refInfo.RefPaths.Count; j++)
					{
						if (!string.Equals(refInfo.RefPaths[j].FieldSchema.FieldName, refPaths[i][j], StringComparison.OrdinalIgnoreCase)
							&& !string.Equals(refInfo.RefPaths[j].FieldSchema.AliasName, refPaths[i][j], StringComparison.OrdinalIgnoreCase))
						{
							match = false;
							break;
						}
					}
					if (match)
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True when every requested path is a prefix of at least one stored path; for example,
		/// requested [Dept] matches stored [Dept, Org]. An empty request matches any relation.
		/// </summary>
		private bool MatchRefPath(List<List<string>> refPaths, List<List<string>> mapRefPaths)
		{
			for (int i = 0; i < refPaths.Count; i++)
			{
				if (!InRefPaths(refPaths[i], mapRefPaths))
				{
					return false;
				}
			}
			return true;
		}

		private bool InRefPaths(List<string> list, List<List<string>> mapRefPaths)
		{
			for (int i = 0; i < mapRefPaths.Count; i++)
			{
				if (InRefPaths(list, mapRefPaths[i]))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Prefix test ignoring case: refList must be at least as long as list and agree with it at
		/// every position of list.
		/// </summary>
		private bool InRefPaths(List<string> list, List<string> refList)
		{
			if (list.Count > refList.Count)
			{
				return false;
			}
			for (int i = 0; i < list.Count; i++)
			{
				if (!string.Equals(list[i], refList[i], StringComparison.OrdinalIgnoreCase))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// A null or empty name is returned as is, and an unknown name comes back unchanged.
		/// Without refInfo the newest relation for the name wins. With refInfo the newest relation
		/// whose paths match wins. If none match, result has been overwritten on the way down, so
		/// the alias of the oldest relation with that name is returned. For example, entries 0 (T,
		/// A1) and 1 (T, A2) with no matching paths give A1.
		/// </summary>
		public string FindAliasName(string orgTableName, IGSPVarInfo refInfo = null)
		{
			string result = orgTableName;
			if (string.IsNullOrEmpty(orgTableName))
			{
				return orgTableName;
			}
			bool match = false;
			for (int i = this.Count - 1; i >= 0; i--)//NOTE: must from bottom
			{
				if (string.Equals(this[i].OrgTableName, orgTableName, StringComparison.OrdinalIgnoreCase))
				{
					result = this[i].AliasTableName;
					match = true;
					if (refInfo == null)
						return result;
					if (MatchRefPath(this[i].RefPaths, refInfo))
						return result;
				}
			}
			if (!match)
				result = orgTableName;
			return result;
		}

		/// <summary>
		/// Same search as the overload above, matching against a GQLVarInfo's RefPaths.
		/// </summary>
		public string FindAliasName(string orgTableName, GQLVarInfo refInfo)
		{
			string result = orgTableName;
			if (string.IsNullOrEmpty(orgTableName))
			{
				return orgTableName;
			}
			bool match = false;
			for (int i = this.Count - 1; i >= 0; i--)//NOTE: must from bottom
			{
				if (string.Equals(this[i].OrgTableName, orgTableName, StringComparison.OrdinalIgnoreCase))
				{
					result = this[i].AliasTableName;
					match = true;
					if (refInfo == null)
					{
						return result;
					}
					if (MatchRefPath(this[i].RefPaths, refInfo))
					{
						return result;
					}
				}
			}
			if (!match)
			{
				result = orgTableName;
			}
			return result;
		}

		/// <summary>
		/// Same search, where a relation matches when each requested path is a prefix of one of its
		/// paths.
		/// </summary>
		public string FindAliasName(string orgTableName, List<List<string>> refPaths)
		{
			string result = orgTableName;
			if (string.IsNullOrEmpty(orgTableName))
			{
				return orgTableName;
			}
			bool match = false;
			for (int i = this.Count - 1; i >= 0; i--)//NOTE: must from bottom
			{
				if (string.Equals(this[i].OrgTableName, orgTableName, StringComparison.OrdinalIgnoreCase))
				{
					result = this[i].AliasTableName;
					match = true;
					if (refPaths == null)
						return result;
					if (MatchRefPath(this[i].RefPaths, refPaths))
						return result;
				}
			}
			if (!match)
				result = orgTableName;
			return result;
		}

		/// <summary>
		/// Searches oldest first and returns the alias itself when no relation uses it.
		/// </summary>
		public string FindOriginName(string aliasTableName)
		{
			for (int i = 0; i < this.Count; i++)
			{
				if (string.Equals(this[i].AliasTableName, aliasTableName, StringComparison.OrdinalIgnoreCase))
				{
					return this[i].OrgTableName;
				}
			}
			return aliasTableName;
		}

		/// <summary>
		/// Searches oldest first and returns null when no relation has that alias.
		/// </summary>
		public IGSPTable FindOriginTable(string aliasTableName)
		{
			for (int i = 0; i < this.Count; i++)
			{
				if (string.Equals(this[i].AliasTableName, aliasTableName, StringComparison.OrdinalIgnoreCase))
				{
					return this[i].OrgTable;
				}
			}
			return null;
		}

		public int IndexOf(string originName, string aliasName)
		{
			for (int i = 0; i < this.Count; i++)
			{
				if (string.Equals(this[i].AliasTableName, aliasName, StringComparison.OrdinalIgnoreCase)
					&& string.Equals(this[i].OrgTableName, originName, StringComparison.OrdinalIgnoreCase))
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Sets the table on every relation with that alias, not only the first.
		/// </summary>
		public void SetOriginTable(string aliasTableName, IGSPTable table)
		{
			for (int i = 0; i < this.Count; i++)
			{
				if (string.Equals(this[i].AliasTableName, aliasTableName, StringComparison.OrdinalIgnoreCase))
				{
					this[i].OrgTable = table;
				}
			}
		}

		/// <summary>
		/// Each relation is rebuilt, which copies its reference paths but shares its table object.
		/// The appended entries come last, so they win in FindAliasName's newest-first search.
		/// </summary>
		public void Append(GQLTableRelationMap ATableMap)
		{
			if (ATableMap == null)
			{
				return;
			}
			for (int i = 0; i <= ATableMap.Count - 1; i++)
			{
				this._list.Add(new GQLTableRelation(ATableMap[i].OrgTableName, ATableMap[i].AliasTableName, ATableMap[i].OrgTable, ATableMap[i].RefPaths));
			}
		}
	}
}
