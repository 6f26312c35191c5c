/*
 * Reference data with type code 52 that holds a TGSPTable. Reading AsString writes the table as
 * XML and returns it as Base64 text. Setting AsString reverses that into a new temporary table
 * kept in FValue, so the two form a round trip. AsInterface admits only null or a TGSPTable.
 */
using System;
using Braletor.GEP.Core;
using Braletor.Common.IO;
using Braletor.Common.Xml;

namespace Braletor.BRITETIX.Core
{
	public class TGEPTableData : TGEPCustomIntfData
	{
		override public string AsString
		{
			get
			{
				if ( FValue == null )
				{
					return "";
				}
				else
				{
					IXMLDocument vXMLFile;
					vXMLFile = XMLUtils.Create();
					TGSPTable vTable;
					vTable = ( TGSPTable )FValue;
					// A table that is not a temporary table is first turned into one with a select
					// * query, and that result is what gets written.
					if ( vTable.TableKind != TGSPTableKind.tkTempTable )
					{
						vTable = vTable.ExecuteSQL( "select *", false );
					}
					BRITETIXTableXMLWriter vWriter = new BRITETIXTableXMLWriter();
					vWriter.Write( vXMLFile, vTable, true );
					using ( MemoryStreamEx vMemory = new MemoryStreamEx() )
					{
						vXMLFile.SaveToStream( vMemory );
						vMemory.Flush();
						// ToArray returns only the data written.
						return Convert.ToBase64String(vMemory.ToArray());
					}
				}
			}

			set
			{
				// Null or empty text marks the data null, and nothing is read.
				IsNull = string.IsNullOrEmpty(value);
				if (!IsNull)
					{
						IXMLDocument vDoc = XMLUtils.Create();
						byte[] FBlob = Convert.FromBase64String(value);
						// A fresh temporary table from the engine instance receives the rows read
						// from the XML.
						IGSPTable vTable = BRITETIXEngine.FInstance.CreateTempTable("", null, null); 
						using (MemoryStreamEx vMemory = new MemoryStreamEx(FBlob))
						{
							vDoc.LoadFromStream(vMemory);
							// The table is read from the loaded XML document, the form AsString
							// writes, and the loaded table is kept in FValue.
							new BRITETIXTableXMLReader().Read(vDoc, vTable);
							FValue = vTable;
                        }
					}
			}
		}

		override public byte DataType
		{
			get { return 52; }
		}

		override public object AsInterface
		{
			get
			{
				return base.AsInterface;
			}
			set
			{
				if ( value != null && ( value is TGSPTable ) == false )
				{
					BRITETIXException.BRITETIXError( "参数必须是TGSPTable类型", 88 );
				}
				base.AsInterface = value;
			}
		}
	}
}
