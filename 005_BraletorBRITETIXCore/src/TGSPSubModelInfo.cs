/*
 * Forms the root of a sub-model configuration. It owns the parameters, the pre and post SQL info
 * lists, the table infos and the extended property definitions, and loads or saves them together
 * as XML or as a binary stream. XML saving writes a Version attribute and only the sections that
 * have items. XML loading chooses the pre-SQL element name by the stored version, then resets
 * Version to the current one. The stream form writes the ID and then each section in a fixed order
 * that LoadFromStream reads back, and AsString carries that stream as text.
 */
namespace Braletor.BRITETIX.Core
{
    using System;
    using System.IO;
    using System.Security.AccessControl;
    using System.Text;
    using Braletor.Common.IO;
    using Braletor.Common.Xml;
    using Braletor.GEP.Core;

    public class TGSPSubModelInfo : IGSPSubModelInfo
    {
        public const string CGSPSubModelCfgVersion = "2.0.9";
        public const string rsParameterNotExisted = "参数{0}不存在";
        private TGSPSubModelParameters _parameters;
        private TGSPSubModelSQLInfos _preSQLInfos;
        private TGSPSubModelTableInfos _tableInfos;
        private TGSPSubModelSQLInfos _postSQLInfos;
        private BRITETIXExtPropDefs _extPropDefs;
        /// <summary>
        /// The engine passed to the constructor; parameters that have an owner create their typed
        /// values through it.
        /// </summary>
        internal IGEPEngine FGEPEngine;
        private int _version;
        private string _iD = string.Empty;

        public TGSPSubModelInfo(IGEPEngine engine)
        {
            FGEPEngine = engine;
            // Parameters and table infos receive this object as owner; the parameters read Version
            // from it while loading XML, so Version must be set before they load.
            _parameters = new TGSPSubModelParameters(this);
            _preSQLInfos = new TGSPSubModelSQLInfos();
            _tableInfos = new TGSPSubModelTableInfos(this);
            _postSQLInfos = new TGSPSubModelSQLInfos();
            _extPropDefs = new BRITETIXExtPropDefs();
            // A new instance starts at the current configuration version.
            _version = BRITETIXHelper.EvaluateVersion(CGSPSubModelCfgVersion);
        }

        public string ID
        {
            get
            {
                return _iD;
            }
            set
            {
                // The comparison uses the raw value, so a value that differs only by surrounding
                // spaces is still stored trimmed; null or empty becomes the empty string.
                if (_iD != value)
                {
                    _iD = string.IsNullOrEmpty(value) ? "" : value.Trim();
                }
            }
        }

        public TGSPSubModelParameters Parameters
        {
            get
            {
                return _parameters;
            }
        }

        public TGSPSubModelSQLInfos PreSQLInfos
        {
            get
            {
                return _preSQLInfos;
            }
        }

        public TGSPSubModelTableInfos TableInfos
        {
            get
            {
                return _tableInfos;
            }
        }

        public TGSPSubModelSQLInfos PostSQLInfos
        {
            get
            {
                return _postSQLInfos;
            }
        }

        public IGSPExtPropDefs ExtPropDefs
        {
            get
            {
                return _extPropDefs;
            }
        }

        public int Version
        {
            get
            {
                return _version;
            }
            set
            {
                _version = value;
            }
        }

        public string AsString
        {
            get
            {
                // SaveToStream fills a memory stream whose bytes are then read as UTF-8 text; the
                // setter encodes text as UTF-8 without a byte-order mark and loads it back with
                // LoadFromStream.
                using (MemoryStreamEx stream = new MemoryStreamEx())
                {
                    SaveToStream(stream);
                    stream.Flush();
                    stream.Position = 0L;
                    using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    // Null or empty input clears every section and sets the ID to null, bypassing
                    // the ID setter's null-to-empty rule.
                    _iD = null;
                    _parameters.Clear();
                    _preSQLInfos.Clear();
                    _tableInfos.Clear();
                    _postSQLInfos.Clear();
                    _extPropDefs.Clear();
                }
                else
                {
                    using (MemoryStreamEx stream = new MemoryStreamEx())
                    {
                        using (StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false)))
                        {
                            writer.Write(value);
                            writer.Flush();
                            stream.Position = 0L;
                            this.LoadFromStream(stream);
                        }
                    }
                }
            }
        }

        public void LoadFromXML(string fileName)
        {
            IXMLDocument doc;
            // A missing file is reported through BRITETIXErrorFmt with error code 1 before any
            // document is created.
            if (!File.Exists(fileName))
            {
                BRITETIXException.BRITETIXErrorFmt(string.Format("SubModelInfo配置文件{0}不存在", fileName), 1);
            }
            doc = XMLUtils.Create();
            doc.LoadFromFile(fileName);
            LoadFromXML(doc);
        }

        public void LoadFromXML(IXMLDocument doc)
        {
            LoadFromXML(doc.DocumentElement);
        }

        public void LoadFromXML(IXMLNode node)
        {
            IXMLNode node2;
            if (node == null)
            {
                return;
            }
            // The version is read before any section because parameters and pre-SQL choose their
            // format from it; a missing attribute means version 0.
            if (node.HasAttribute("Version"))
            {
                _version = BRITETIXHelper.EvaluateVersion(node.Attributes["Version"].AsString);
            }
            else
            {
                _version = 0;
            }
            if (node.HasAttribute("ID"))
            {
                _iD = node.Attributes["ID"].AsString;
            }
            node2 = node.Childs["c:Parameters"];
            if (node2 != null)
            {
                _parameters.LoadFromXML(node2);
            }
            // Version 0 configurations keep the pre-SQL list under the c:SQLInfos element name
            // instead of c:PreSQLInfos.
            if (_version == 0)
            {
                node2 = node.Childs["c:SQLInfos"];
            }
            else
            {
                node2 = node.Childs["c:PreSQLInfos"];
            }
            if (node2 != null)
            {
                _preSQLInfos.LoadFromXML(node2);
            }
            node2 = node.Childs["c:TableInfos"];
            if (node2 != null)
            {
                _tableInfos.LoadFromXML(node2);
            }
            node2 = node.Childs["c:PostSQLInfos"];
            if (node2 != null)
            {
                _postSQLInfos.LoadFromXML(node2);
            }
            node2 = node.Childs["c:ExtPropDefs"];
            if (node2 != null)
            {
                _extPropDefs.LoadFromXML(node2);
            }
            // Once loading is done Version holds the current version again, not the version read
            // from the file.
            _version = BRITETIXHelper.EvaluateVersion(CGSPSubModelCfgVersion);
        }

        public void SaveToXML(string fileName)
        {
            IXMLDocument doc = XMLUtils.Create(true, true);
            SaveToXML(doc);
            doc.SaveToFile(fileName);
        }

        public void SaveToXML(IXMLNode node)
        {
            // The current version constant is written whatever Version holds.
            node.AddAttribute("Version").AsString = CGSPSubModelCfgVersion;
            if (!string.IsNullOrEmpty(_iD))
            {
                node.Attributes["ID"].AsString = _iD;
            }
            if (_parameters.Count > 0)
            {
                _parameters.SaveToXML(node.AddChild("c:Parameters"));
            }
            if (_preSQLInfos.Count > 0)
            {
                _preSQLInfos.SaveToXML(node.AddChild("c:PreSQLInfos"));
            }
            if (_tableInfos.Count > 0)
            {
                _tableInfos.SaveToXML(node.AddChild("c:TableInfos"));
            }
            if (_postSQLInfos.Count > 0)
            {
                _postSQLInfos.SaveToXML(node.AddChild("c:PostSQLInfos"));
            }
            if (_extPropDefs.Count > 0)
            {
                _extPropDefs.SaveToXML(node.AddChild("c:ExtPropDefs"));
            }
        }

        public void SaveToXML(IXMLDocument doc)
        {
            // A document with no root element gets an o:SubModelInfo element first, so the save
            // has a node to write into.
            if (doc.DocumentElement == null)
            {
                doc.CreateElement("o:SubModelInfo");
            }
            SaveToXML(doc.DocumentElement);
        }

        private void SaveToStream(Stream stream)
        {
            // The order ID, parameters, pre-SQL, tables, post-SQL, extended properties must match
            // LoadFromStream exactly, because the stream holds no section markers.
            BRITETIXHelper.WriteShortStringToStream(stream, _iD);
            _parameters.SaveToStream(stream);
            _preSQLInfos.SaveToStream(stream);
            _tableInfos.SaveToStream(stream);
            _postSQLInfos.SaveToStream(stream);
            _extPropDefs.SaveToStream(stream);
        }
        
        private object StreamToVariant(Stream stream)
        {
            object obj2;
            if (stream.Length == 0L)
            {
                obj2 = null;
                return obj2;
            }
            byte[] buffer = new byte[stream.Length - 1L];
            try
            {
                stream.Position = 0L;
                stream.Read(buffer, 0, (int)stream.Length);
            }
            finally
            {
                stream.Flush();
            }
            obj2 = buffer;
            return obj2;
        }

        private void VariantToStream(object value, MemoryStream oStream)
        {
            if (value != null)
            {
                byte[] buffer = new byte[oStream.Length - 1L];
                try
                {
                    oStream.Write(buffer, 0, (int)oStream.Length);
                }
                finally
                {
                    oStream.Flush();
                }
                oStream.Position = 0L;
            }
        }
                
        private void LoadFromStream(Stream stream)
        {
            // Reads the sections in the same order SaveToStream wrote them, so the two methods
            // must change together.
            _iD = BRITETIXHelper.ReadStrFromStream(stream);
            _parameters.LoadFromStream(stream);
            _preSQLInfos.LoadFromStream(stream);
            _tableInfos.LoadFromStream(stream);
            _postSQLInfos.LoadFromStream(stream);
            _extPropDefs.LoadFromStream(stream);
        }
    }
}
