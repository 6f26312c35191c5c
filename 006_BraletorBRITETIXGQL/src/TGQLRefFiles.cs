/*
 * Keeps every loaded GQL script file, keyed by file name, together with a graph of references
 * between files, and then expands the scripts in place. AddFile parses a file once, registers it
 * as a graph vertex, and passes this collection to the parsed statements' DoBuildRefFiles.
 * DoExpand runs fixed phases in order: include expansion, macro substitution, constant
 * substitution, sub-model inheritance, then DoOverrideGetTables. Each phase visits every loaded
 * file in the order GetTopoSortFileNames returns, and only then the optional root statements.
 * Macros, constants and sub-models from the model scripts info are global and shared by all files,
 * while those a file declares or imports through uses statements are local to that file's pass.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Braletor.Common;
using Braletor.Common.Text;
using Braletor.BRITETIX.GQL;
using Braletor.BRITETIX.GQL.Utils;
using Braletor.BRITETIX.GQL.GQLObject;
using Braletor.BRITETIX.GQL.GQLObject.Collections;
using Braletor.BRITETIX.GQL.GQLObject.Statements;
using Braletor.BRITETIX.GQL.GQLObject.Statements.Var;
using Braletor.GEP.Core;
using Braletor.BRITETIX.Graph;
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.GQL
{
	public class TGQLRefFiles
	{
		#region "fileName TGQLStatements"
			//key是 文件名   value是 TGQLStatements
		private BraletorHashtable _fileNames = new BraletorHashtable();
		public BraletorHashtable FileNames
		{
			get
			{
				return _fileNames;
			}
		}
		#endregion

		#region "Ref Graph"
		/// <summary>
		/// Vertices are the integer ids handed out by GetDict. _dictVertice turns an id back into a
		/// file name and its statements, and _dictEdge turns a lower-cased file name into its id,
		/// so AddRef matches names case-insensitively.
		/// </summary>
		private TGSPGraph _refGraph = new TGSPGraph();
		private List<string> _searchPaths = new List<string>();
		
		class HashNode
		{
			public string Key;
			public TGQLStatements Value;
			public HashNode(string key, TGQLStatements value)
			{
				this.Key = key;
				this.Value = value;
			}
		}

		private Dictionary<int, HashNode> _dictVertice = new Dictionary<int, HashNode>();
		private Dictionary<string, int> _dictEdge = new Dictionary<string, int>();

		public List<string> SearchPaths
		{
			get
			{
				return this._searchPaths;
			}
		}

		/// <summary>
		/// Picks a free vertex id by starting at the current count and stepping past taken ids.
		/// With 0, 1 and 2 present it returns 3; with only 0 and 2 present it starts at 2, finds it
		/// taken and returns 3.
		/// </summary>
		private int GetDict(Dictionary<int, HashNode> dict)
		{
			int result = 0;
			lock (dict)
			{
				result = dict.Count;
				while (dict.ContainsKey(result))
				{
					result++;
				}
			}
			return result;
		}

		/// <summary>
		/// Registers a parsed file in both lookups and in the graph. _dictEdge is written through
		/// the indexer, so a second name differing only in case points the lower-cased key at the
		/// newer id.
		/// </summary>
		private void DoAddFile(string fileName, TGQLStatements statements)
		{
			this._fileNames.Add(fileName, statements);

			HashNode node = new HashNode(fileName, statements);
			int dictId = GetDict(this._dictVertice);
			this._dictVertice.Add(dictId, node);
			this._dictEdge[fileName.ToLower()] = dictId;
			this._refGraph.AddVertice(dictId);
		}

		/// <summary>
		/// Both names must already be registered through DoAddFile, or the Dictionary indexer
		/// throws KeyNotFoundException. The referenced file's id is passed first and the referring
		/// file's id second.
		/// </summary>
		public void AddRef(string fileName, string refFileName)
		{
			int refToId = this._dictEdge[refFileName.ToLower()];
			int fileId = this._dictEdge[fileName.ToLower()];
			this._refGraph.AddEdge(refToId, fileId);
		}

		/// <summary>
		/// An empty name is rejected silently; a name that is not an existing file is reported
		/// through GQLErrorFmt and rejected.
		/// </summary>
		private bool AddFile_DoCheckFileName(string fileName)
		{
			bool result;
			if (fileName == "")
			{
				result = false;
			}
			else
			{
				result = true;
				if (!File.Exists(fileName))
				{
					result = false;
					GQLParserUtils.GQLErrorFmt("文件[{0}]不存在", new object[] { fileName });
				}
			}
			return result;
		}

		public void AddFile(string fileName)
		{
			//检查文件是否存在
			if (!this.AddFile_DoCheckFileName(fileName))
			{
				return;
			}

			// A file already in the map is skipped, so a file reached from several places is
			// parsed only once.
			if (this._fileNames[fileName] == null)
			{
				TGQLStatements statements;
				TGQLMapInfos mapInfos = new TGQLMapInfos();
				statements = TGQLParser.LoadFromFile(fileName,mapInfos,0);
				this.DoAddFile(fileName, statements);
				// The file is registered before DoBuildRefFiles runs, so it already has a vertex
				// id; its own directory is the base for relative names.
				statements.DoBuildRefFiles(this, Path.GetDirectoryName(fileName), fileName);
			}

		}

		/// <summary>
		/// Empties the file map and the graph; the two id dictionaries are left as they are.
		/// </summary>
		private void Clear()
		{
			if (this._fileNames != null)
			{
				this._fileNames.Clear();
			}
			if (this._refGraph != null)
			{
				this._refGraph.Clear();
			}
		}

		~TGQLRefFiles()
		{
			this.Clear();
		}

		#endregion

		#region "Expand"

		#region "Macro"

		/// <summary>
		/// Hashtable.Add throws ArgumentException on a repeated key, so a table can hold each macro
		/// code only once.
		/// </summary>
		private void DoExpand_DoAddDeclareMacro(TGQLDeclareMacroStatement declareMacro, System.Collections.Hashtable macroHash)
		{
			macroHash.Add(declareMacro.MacroCode, declareMacro);
		}

		private void DoExpand_DoAddDeclareMacro(TGQLStatements statements, System.Collections.Hashtable macroHash)
		{
			for (int k = 0; k < statements.Count; k++)
			{
				if (statements[k].GQLType == GQLType.TGQLType.gtDeclareMacro)
				{
					this.DoExpand_DoAddDeclareMacro(statements[k] as TGQLDeclareMacroStatement, macroHash);
				}
			}
		}

		/// <summary>
		/// Each file named by the uses statement is resolved against baseDir and SearchPaths and
		/// must already be loaded, since StatementsOf throws otherwise.
		/// </summary>
		private void DoExpand_DoAddDeclareMacro(TGQLUsesStatement uses, System.Collections.Hashtable macroHash, string baseDir)
		{
			for (int k = 0; k < uses.Files.Count; k++)
			{
				string fileName = uses.Files[k];
				string fullFileName = GQLParserUtils.GetFullPathFile(baseDir, fileName, this.SearchPaths);
				TGQLStatements statements = this.StatementsOf(fullFileName);
				for (int j = 0; j < statements.Count; j++)
				{
					if (statements[j].GQLType == GQLType.TGQLType.gtDeclareMacro)
					{
						this.DoExpand_DoAddDeclareMacro(statements[j] as TGQLDeclareMacroStatement, macroHash);
					}
				}
			}
		}

		/// <summary>
		/// A null info or a null macro set leaves the global table empty.
		/// </summary>
		private void DoExpand_DoAddModelScriptsMacros(System.Collections.Hashtable macroHash, TGQLModelScriptsInfo modelScriptsInfo)
		{
			if (modelScriptsInfo == null || modelScriptsInfo.Macros == null)
			{
				return;
			}
			foreach (System.Collections.DictionaryEntry entry in modelScriptsInfo.Macros.Hash)
			{
				this.DoExpand_DoAddDeclareMacro(entry.Value as TGQLDeclareMacroStatement, macroHash);
			}
		}

		/// <summary>
		/// Expands every macro reference in the statement at index by rewriting its text and
		/// re-parsing it. The parser is passed by ref, so the first call creates it and later calls
		/// in the same pass reuse it with new text.
		/// </summary>
		private void DoExpand_DoTransMacroValue(TGQLStatements statements, int index, ref IGrandTextParser iTextParser, System.Collections.Hashtable globalMacroHash, System.Collections.Hashtable localMacroHash)
		{
			if (iTextParser != null)
			{
				iTextParser.Text = statements[index].AsString;
			}
			else
			{
				iTextParser = TGrandTextParser.CreateTextParser(statements[index].AsString, TGTPOption.tpoSkipComment);
					//问题的原因：如果sql中存在数组定义的话，会把？当成宏变量占位符过滤掉。
				iTextParser.SymbolPrefix = '$';
			}
			int num;
			int startPos;
			string s = iTextParser.ReadNext();
			string str3;
			string str4;
			string str5;
			string str6;
			TGQLStatements otherStatements;
			while (iTextParser.TokenKind != TGTPTokenKind.tkEof)
			{
                // Integer tokens are never looked up as macros.
                if (!GrandStrUtils.IsInteger(s))
        	    {
					startPos = iTextParser.TokenStartPos;
					// The lookup key is the token without its first character, trimmed. The local
					// table is searched first, so a file's own or imported macros shadow global
					// ones with the same code.
					str4 = s.Substring(1).Trim();
                    
					TDelimiterStrings items;
					TGQLDeclareMacroStatement ds;
					object item = localMacroHash[str4];
					if (item == null)
					{
						item = globalMacroHash[str4];
					}
					if (item != null)
					{
						ds = item as TGQLDeclareMacroStatement;
						// A '[' right after the reference starts an argument list. Bracket-block
						// mode with no symbol prefix reads the whole bracketed text as one token,
						// and its outer brackets are then stripped.
						if (iTextParser.PeekChar() != '[')
						{
							str5 = "";
						}
						else
						{
							iTextParser.Options |= TGTPOption.tpoBracketBlock;
							iTextParser.SymbolPrefix = '\0';
							str5 = GEPUtils.ExcludeSquareBracketPair(iTextParser.ReadNext());
							// OR followed by XOR always clears tpoBracketBlock and leaves the
							// other option bits unchanged.
							iTextParser.Options = (iTextParser.Options | TGTPOption.tpoBracketBlock) ^ TGTPOption.tpoBracketBlock;
							iTextParser.SymbolPrefix = '$';
						}
						// The position is now just past the reference and any argument list, which
						// marks the end of the span to replace.
						num = iTextParser.Position;
						if (str5 == "")
						{
							str6 = ds.TransMacroValue(new System.Collections.ArrayList());
						}
						else
						{
							// Arguments are split on commas, so a reference with [a, b] passes a
							// two-item list; a reference with no brackets passes an empty list.
							items = new TDelimiterStrings(',', true, true);
							BRITETIXHelper.ExtractCommaItems(str5, items);
							str6 = ds.TransMacroValue(new System.Collections.ArrayList(items.List));
						}
						str3 = iTextParser.Text;
						// Replaces the span from the reference to its end with the macro's value
						// and rewinds to startPos, so the inserted text is scanned again and
						// macros used inside a value are expanded too.
						str3 = str3.Remove(startPos, num - startPos);
						str3 = str3.Insert(startPos, str6);
						iTextParser.Text = str3;
						iTextParser.Position = startPos;
					}
				}
				s = iTextParser.ReadNext();
			}
			// The expanded text may parse into several statements, and they replace the original.
			// Inserting back to front at the same index keeps their parsed order: inserting C,
			// then B, then A gives A, B, C.
			otherStatements = TGQLParser.ParseGQL(iTextParser.Text, null, 1);
			statements.Delete(index);
			for (int k = otherStatements.Count - 1; k >= 0; k--)
			{
				statements.Insert(index, otherStatements[k]);
			}
			// Empties the temporary list after its items have been moved into statements.
			otherStatements.Clear();
		}


		/// <summary>
		/// Walks one file's statements with a fresh local table. A statement with macro references
		/// is replaced first, and the statement now at i is then checked for declarations. A macro
		/// therefore serves only statements after its declaration or after the uses statement that
		/// imports it. Statements inserted by an expansion are reached on later iterations.
		/// </summary>
		private void DoExpand_DoExpandMacro(TGQLStatements statements, System.Collections.Hashtable globalMacroHash, string baseDir)
		{
			int i = 0;
			IGrandTextParser iTextParser = null;
			BraletorHashtable localMacroHash = new BraletorHashtable();
			for (; i < statements.Count; i++)
			{
				if (statements[i] != null && statements[i].HasRefMacro())
				{
					this.DoExpand_DoTransMacroValue(statements, i, ref iTextParser, globalMacroHash, localMacroHash);
				}
				if (statements[i] != null)
				{
					if (statements[i].GQLType == GQLType.TGQLType.gtDeclareMacro)
					{
						this.DoExpand_DoAddDeclareMacro(statements[i] as TGQLDeclareMacroStatement, localMacroHash);
					}
					else if (statements[i].GQLType == GQLType.TGQLType.gtUses)
					{
						this.DoExpand_DoAddDeclareMacro(statements[i] as TGQLUsesStatement, localMacroHash, baseDir);
					}
				}
			}
		}
		#endregion

		#region "DefineConst"
		/// <summary>
		/// As with macros, Hashtable.Add rejects a second constant with the same code.
		/// </summary>
		private void DoExpand_DoAddDefineConst(TGQLDefineConstStatement defineConst, System.Collections.Hashtable constHash)
		{
			constHash.Add(defineConst.ConstCode, defineConst);
		}
		private void DoExpand_DoAddDefineConst(TGQLStatements statements, System.Collections.Hashtable constHash)
		{
			for (int i = 0; i < statements.Count; i++)
			{
				if (statements[i].GQLType == GQLType.TGQLType.gtDefineConst)
				{
					this.DoExpand_DoAddDefineConst(statements[i] as TGQLDefineConstStatement, constHash);
				}
			}
		}
		private void DoExpand_DoAddDefineConst(TGQLUsesStatement uses, System.Collections.Hashtable constHash, string baseDir)
		{
			string fileName;
			TGQLStatements statements;
			for (int i = 0; i < uses.Files.Count; i++)
			{
				fileName = GQLParserUtils.GetFullPathFile(baseDir, uses.Files[i], SearchPaths);
				statements = this.StatementsOf(fileName);
				for (int j = 0; j < statements.Count; j++)
				{
					if (statements[j].GQLType == GQLType.TGQLType.gtDefineConst)
					{
						this.DoExpand_DoAddDefineConst(statements[j] as TGQLDefineConstStatement, constHash);
					}
				}
			}
		}

		/// <summary>
		/// A null info leaves the global constant table empty.
		/// </summary>
		private void DoExpand_DoAddModelScriptsConsts(TGQLModelScriptsInfo modelScriptsInfo, System.Collections.Hashtable constHash)
		{
			if (modelScriptsInfo == null)
			{
				return;
			}
			foreach (System.Collections.DictionaryEntry entry in modelScriptsInfo.Consts.Hash)
			{
				this.DoExpand_DoAddDefineConst(entry.Value as TGQLDefineConstStatement, constHash);
			}
		}

		/// <summary>
		/// Uses statements add their files' constants to the local table, and every other statement
		/// substitutes through DoTransConsts with both tables. Constants imported by a uses
		/// statement therefore reach only the statements after it.
		/// </summary>
		private void DoExpand_DoExpandConst(TGQLStatements statements, System.Collections.Hashtable globalConstHash, string baseDir)
		{
			BraletorHashtable localHash = new BraletorHashtable();
			for (int i = 0; i < statements.Count; i++)
			{
				if (statements[i].GQLType == GQLType.TGQLType.gtUses)
				{
					this.DoExpand_DoAddDefineConst(statements[i] as TGQLUsesStatement, localHash, baseDir);
				}
				else
				{
					statements[i].DoTransConsts(globalConstHash,localHash);
				}
			}
		}
		#endregion

		#region "DeleteDup"
		/// <summary>
		/// Keeps the first declaration of each ParamCode. A later declaration that IsEqual to it is
		/// deleted without advancing i, because the next statement shifts into that slot; a later
		/// one that differs is reported. For example, P, Q, P (same) leaves P, Q.
		/// </summary>
		private void DoExpand_DoDeleteDupParams(TGQLStatements AStatements)
		{
			int i = 0;
			BraletorHashtable dupHash = new BraletorHashtable();
			while (i < AStatements.Count)
			{
				if (AStatements[i].GQLType != GQLType.TGQLType.gtDeclareParameter)
				{
					i++;
				}
				else
				{
					TGQLDeclareParameterStatement declareParameter = AStatements[i] as TGQLDeclareParameterStatement;
					object obj = dupHash[declareParameter.ParamCode];
					if (obj == null)
					{
						dupHash.Add(declareParameter.ParamCode, declareParameter);
						i++;
					}
					else if (declareParameter.IsEqual(obj as TGQLDeclareParameterStatement))
					{
						AStatements.Delete(i);
					}
					else
					{
						GQLParserUtils.GQLErrorFmt("参数[{0}]重复声明，且信息不一样", new object[]{declareParameter.ParamCode});
					}
				}
			}
		}
		#endregion

		#region 'DoExpand_DoExpandSubModel'

		/// <summary>
		/// Keys are lower-cased and written through the indexer, so names match case-insensitively
		/// and a later declaration replaces an earlier one.
		/// </summary>
		private void DoExpand_DoAddDeclareSubModel(TGQLDeclareSubModelStatement declareSubModel, Dictionary<string, TGQLDeclareSubModelStatement> subModelHash)
		{
			string key = declareSubModel.SubModelName.ToLower();
			subModelHash[key] = declareSubModel;
		}

		private void DoExpand_DoAddDeclareSubModel(TGQLStatements statements, Dictionary<string, TGQLDeclareSubModelStatement> subModelHash)
		{
			for (int i = 0; i < statements.Count; i++)
			{
				if (statements[i].GQLType == GQLType.TGQLType.gtDeclareSubModel)
				{
					DoExpand_DoAddDeclareSubModel(statements[i] as TGQLDeclareSubModelStatement, subModelHash);
				}
			}
		}

		private void DoExpand_DoAddDeclareSubModel(TGQLUsesStatement uses, Dictionary<string, TGQLDeclareSubModelStatement> subModelHash, string baseDir)
		{
			for (int i = 0; i < uses.Files.Count; i++)
			{
				string fileName = GQLParserUtils.GetFullPathFile(baseDir, uses.Files[i], SearchPaths);
				TGQLStatements statements = this.StatementsOf(fileName);
				for (int j = 0; j < statements.Count; j++)
				{
					if (statements[j].GQLType == GQLType.TGQLType.gtDeclareSubModel)
					{
						DoExpand_DoAddDeclareSubModel(statements[j] as TGQLDeclareSubModelStatement, subModelHash);
					}
				}
			}
		}

		/// <summary>
		/// A null info leaves the global sub-model table empty.
		/// </summary>
		private void DoExpand_DoAddModelScriptsSubModels(TGQLModelScriptsInfo modelScriptsInfo, Dictionary<string, TGQLDeclareSubModelStatement> subModelHash)
		{
			if (modelScriptsInfo == null)
			{
				return;
			}
			foreach (System.Collections.DictionaryEntry entry in modelScriptsInfo.SubModels.Hash)
			{
				this.DoExpand_DoAddDeclareSubModel(entry.Value as TGQLDeclareSubModelStatement, subModelHash);
			}
		}

		/// <summary>
		/// Flattens inheritance: each declared sub-model receives clones of its parents' execute
		/// statements ahead of its own.
		/// </summary>
		private void DoExpand_DoExpandSubModel(TGQLStatements statements, Dictionary<string, TGQLDeclareSubModelStatement> globalSubModelHash, string baseDir)
		{
			int i;
			TGQLDeclareSubModelStatement smds = null;//相同submodel内的定义
			TGQLDeclareSubModelStatement referSmds = null;
			TGQLDeclareSubModelStatement declareSmds = null;

			Dictionary<string, TGQLDeclareSubModelStatement> localSubModelHash = new Dictionary<string, TGQLDeclareSubModelStatement>();
			for (i = 0; i < statements.Count; i++)
			{
				if (statements[i].GQLType == GQLType.TGQLType.gtDeclareSubModel)
				{
					declareSmds = statements[i] as TGQLDeclareSubModelStatement;
					// Parents are walked last to first, and each one's statements are inserted at
					// the front in reverse, which leaves declaration order. With parents A (a1,
					// a2) and B (b1) and own statement s1, B gives b1, s1, then A gives a1, a2,
					// b1, s1.
					for (int j = declareSmds.ParentSubModelNames.Count - 1; j >= 0; j--)
					{
						string key = declareSmds.ParentSubModelNames[j].ToLower();
						// A miss in TryGetValue sets smds to null, so nothing carries over from
						// the previous parent. The current sub-model joins the local table only
						// after this loop, so a parent must be declared earlier, imported or
						// global.
						localSubModelHash.TryGetValue(key, out smds);
						if (smds == null)
						{
							globalSubModelHash.TryGetValue(key, out smds);
						}
						if (smds == null)
						{
							GQLParserUtils.GQLErrorFmt("SubModelName[{0}]没有定义", new object[] { declareSmds.ParentSubModelNames[j] });
						}
						//复制execute statements.
						referSmds = smds;
						for (int k = referSmds.ExecuteStatements.Count - 1; k >= 0; k--)
						{
							declareSmds.ExecuteStatements.Insert(0, referSmds.ExecuteStatements[k].Clone() as TGQLStatement);
						}
					}
					// With the parent names cleared, a later pass copies nothing again, and
					// sub-models inheriting from this one get the flattened list.
					declareSmds.ParentSubModelNames.Clear();
					this.DoExpand_DoAddDeclareSubModel(statements[i] as TGQLDeclareSubModelStatement, localSubModelHash);
					// Parameters declared identically by several parents collapse to one.
					this.DoExpand_DoDeleteDupParams((statements[i] as TGQLDeclareSubModelStatement).ExecuteStatements);
				}
				else if (statements[i].GQLType == GQLType.TGQLType.gtUses)
				{
					this.DoExpand_DoAddDeclareSubModel(statements[i] as TGQLUsesStatement, localSubModelHash, baseDir);
				}
			}
		}
		#endregion

		/// <summary>
		/// If root statements are given, they get DoBuildRefFiles with an empty file name before
		/// the file order is computed. Each phase finishes on every file before the next phase
		/// starts, so all includes are expanded before any macro is substituted.
		/// </summary>
		internal void DoExpand(TGQLStatements statements, string baseDir, TGQLModelScriptsInfo modelScriptsInfo)
		{
			int i;
			if (statements != null)
			{
				statements.DoBuildRefFiles(this, baseDir, "");
			}
			// Computed once and reused by every phase.
			List<string> topoNames = this.GetTopoSortFileNames();
			foreach (string fileName in topoNames)
			{
				this.StatementsOf(fileName).DoExpandInclude(this, Path.GetDirectoryName(fileName));
			}
			if (statements != null)
			{
				statements.DoExpandInclude(this, baseDir);
			}
			
			//DeclareMacro
			BraletorHashtable globalMacros = new BraletorHashtable();
            this.DoExpand_DoAddModelScriptsMacros(globalMacros, modelScriptsInfo);
			foreach (string fileName in topoNames)
			{
                this.DoExpand_DoExpandMacro(this.StatementsOf(fileName), globalMacros, Path.GetDirectoryName(fileName));
			}
			if (statements != null)
			{
				this.DoExpand_DoExpandMacro(statements, globalMacros, baseDir);
			}
			
			//DefineConst
            BraletorHashtable globalConst = new BraletorHashtable();
            this.DoExpand_DoAddModelScriptsConsts(modelScriptsInfo,  globalConst);
			foreach (string fileName in topoNames)
			{
				this.DoExpand_DoExpandConst(this.StatementsOf(fileName), globalConst, Path.GetDirectoryName(fileName));
			}
			if (statements != null)
			{
				DoExpand_DoExpandConst(statements, globalConst, baseDir);
			}
			
			//DeclareSubModel
			Dictionary<string, TGQLDeclareSubModelStatement> globalSubModel = new Dictionary<string, TGQLDeclareSubModelStatement>();
            this.DoExpand_DoAddModelScriptsSubModels(modelScriptsInfo, globalSubModel);
			foreach (string fileName in topoNames)
			{
				this.DoExpand_DoExpandSubModel(this.StatementsOf(fileName), globalSubModel, Path.GetDirectoryName(fileName));
			}
			if (statements != null)
			{
				this.DoExpand_DoExpandSubModel(statements, globalSubModel, baseDir);
			}

			for (i = 0; i < topoNames.Count; i++)
			{
				this.StatementsOf(topoNames[i]).DoOverrideGetTables();
			}
			if (statements != null)
			{
				statements.DoOverrideGetTables();
			}
		}

		/// <summary>
		/// Expands only the files already added, because no root statements are given.
		/// </summary>
		public void Expand(TGQLModelScriptsInfo modelScriptsInfo)
		{
			this.DoExpand(null, "", modelScriptsInfo);
		}

		/// <summary>
		/// Expands the statements in a new collection that holds only the given search paths; the
		/// files loaded along the way live only in that collection.
		/// </summary>
		public static void Expand(TGQLStatements statements, string baseDir, TGQLModelScriptsInfo modelScriptsInfo, List<string> searchPaths)
		{
			TGQLRefFiles refFiles = new TGQLRefFiles();
			if (searchPaths != null)
			{
				refFiles.SearchPaths.AddRange(searchPaths);
			}
			refFiles.DoExpand(statements, baseDir, modelScriptsInfo);
		}

		/// <summary>
		/// Maps the graph's sorted vertex ids to trimmed file names. A circular reference between
		/// files surfaces as EGSPGraphCircularRefError and is passed on to the caller.
		/// </summary>
		private List<string> GetTopoSortFileNames()
		{
			List<string>  result = new List<string>();
			List<int> sortIds = new List<int>();
			try
			{
				this._refGraph.TopoSort(sortIds, TGSPTopoSortDirection.tsdRef, false);
				for (int i = 0; i < sortIds.Count; i++)
				{
					result.Add(this._dictVertice[sortIds[i]].Key.Trim());
				}
			}
			catch (EGSPGraphCircularRefError E)
			{
				throw E;
			}
			return result;
		}

		/// <summary>
		/// Uses an exact-key lookup. A name that was never loaded throws EGQLException instead of
		/// returning null.
		/// </summary>
		public TGQLStatements StatementsOf(string fileName)
		{
			if (this._fileNames.ContainsKey(fileName))
			{
				return this._fileNames[fileName] as TGQLStatements;
			}
			else
			{
				throw new GQLException.EGQLException(string.Format("文件[{0}]不存在", fileName)); 
			}
		}

		#endregion
		
	}
}
