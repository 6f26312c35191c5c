/*
 * Serializes an IGSPModel into an XML tree. Every public entry point ends in DoWrite with a choice
 * of schema and data flags. DoWrite sets the model attributes and then adds a c:Databases
 * collection whose o:Database children are filled by DoWriteDatabase, which hands each table to a
 * BRITETIXTableXMLWriter. The document, stream and file overloads create or complete an XML
 * document, write into its root element, then save it, optionally through BRITETIXEncrypt. Write
 * sets both flags, WriteData leaves out schema, and WriteSchema leaves out data.
 */
using System;
using System.IO;
using Braletor.Common.Xml;
using Braletor.Common.IO;

namespace Braletor.BRITETIX.Core
{
    public class BRITETIXModelXMLWriter : IGSPModelXMLWriter
    {
        /// <summary>
        /// AWriteSchema gates the descriptive fields and definition lists, and AWriteData gates
        /// Mode. Version, Name and the database collection are written in every case, and
        /// ACompressData is only passed down to the table writer.
        /// </summary>
        private void DoWrite(
            Braletor.Common.Xml.IXMLNode AXMLNode,
            IGSPModel AModel,
            bool ACompressData,
            bool AWriteSchema,
            bool AWriteData)
        {
            IXMLNode vDatabasesNode;
            int i;

            // The check relies on BRITETIXError throwing; if it returned, the next line would fail on
            // the null node.
            if (AXMLNode == null)
                BRITETIXException.BRITETIXError("XML节点不能为空", -1);

            // The version is written twice: here as the DataFormatVersion attribute and below as
            // the a:Version element.
            AXMLNode.Attributes["BRITETIXModelNode"].AsBoolean = true;
            AXMLNode.Attributes["DataFormatVersion"].AsString = AModel.Version;
            AXMLNode.Attributes["BizVersion"].AsString = AModel.BizVersion;

            // Declares the a, c and o prefixes used by every element name below, bound to the
            // literal strings attribute, collection and object.
            AXMLNode.Attributes["xmlns:a"].AsString = "attribute";
            AXMLNode.Attributes["xmlns:c"].AsString = "collection";
            AXMLNode.Attributes["xmlns:o"].AsString = "object";

            BRITETIXHelper.WriteStrToXML(AXMLNode, "a:Version", AModel.Version, "");
            BRITETIXHelper.WriteStrToXML(AXMLNode, "a:Name", AModel.Name, "");
            if (AWriteSchema)
            {
                BRITETIXHelper.WriteStrToXML(AXMLNode, "a:AliasName", AModel.AliasName, "");
                BRITETIXHelper.WriteStrToXML(AXMLNode, "a:DisplayName", AModel.DisplayName, "");
                BRITETIXHelper.WriteStrToXML(AXMLNode, "a:ExtData", AModel.ExtData, "");
                BRITETIXExtPropDefsXMLWriter.Write(AXMLNode, AModel.ExtPropDefs);
                BRITETIXHelper.WriteStrToXML(AXMLNode, "a:Remark", AModel.Remark, "");
                BRITETIXHelper.WriteStrToXML(AXMLNode, "a:RequiredTriggerDLLFiles", AModel.RequiredTriggerDLLFiles, "");
                BRITETIXConstDefsXMLWriter.Write(AXMLNode, AModel.ConstDefs);
            }

            // Mode is written only with AWriteData, so a schema-only write leaves it out; -1 is
            // the default argument passed to WriteIntToXML.
            if (AWriteData)
            {
                BRITETIXHelper.WriteIntToXML(AXMLNode, "a:Mode", (int)AModel.Mode, -1);
            }
            // The collection node is created even when the model has no databases; with
            // DatabaseCount 3 the loop writes indices 0, 1 and 2 in that order.
            vDatabasesNode = AXMLNode.AddChild("c:Databases");
            for (i = 0; i < AModel.DatabaseCount; i++)
            {
                DoWriteDatabase(vDatabasesNode, AModel[i], ACompressData, AWriteSchema, AWriteData);
            }
        }

        /// <summary>
        /// Writes schema and data to the document, making a BRITETIXModel root if it has none.
        /// </summary>
        public void Write(Braletor.Common.Xml.IXMLDocument AXMLDoc, IGSPModel AModel, bool ACompressData)
        {
            // The next line writes straight into DocumentElement, so the created element must
            // become the root; an existing root is written into as it stands.
            if (AXMLDoc.DocumentElement == null)
                AXMLDoc.CreateElement("BRITETIXModel");
            Write(AXMLDoc.DocumentElement, AModel, ACompressData);
        }

        public void Write(Braletor.Common.Xml.IXMLNode AXMLNode, IGSPModel AModel, bool ACompressData)
        {
            DoWrite(AXMLNode, AModel, ACompressData, true, true);
        }

        /// <summary>
        /// The whole document is built in memory before the file is touched, either by SaveToFile
        /// or, when encrypting, through a FileStream.
        /// </summary>
        public void Write(string AFileName, IGSPModel AModel, bool ACompressData, bool AEncryptData)
        {
            IXMLDocument vDoc;
            FileStream vFileStream;

            vDoc = XMLUtils.Create();
            Write(vDoc, AModel, ACompressData);
            if (!AEncryptData)
            {
                vDoc.SaveToFile(AFileName);
            }
            else
            {
                // FileMode.Create creates or truncates the target, and the finally block closes
                // the handle even when serialization or encryption throws.
                vFileStream = new FileStream(AFileName, FileMode.Create);
                try
                {
                    using (MemoryStreamEx vStream = new MemoryStreamEx())
                    {
                        // The XML is serialized into the memory buffer and flushed, so ToArray
                        // passes the complete bytes to EncryptBufferToStream together with the
                        // file stream.
                        vDoc.SaveToStream(vStream);
                        vStream.Flush();
                        BRITETIXEncrypt.EncryptBufferToStream(vStream.ToArray(), vFileStream);
                    }
                }
                finally
                {
                    vFileStream.Close();
                }
            }
        }

        public void WriteData(Braletor.Common.Xml.IXMLDocument AXMLDoc, IGSPModel AModel, bool ACompressData)
        {
            if (AXMLDoc == null)
                BRITETIXException.BRITETIXError("XML节点不能为空", -1);

            if (AXMLDoc.DocumentElement == null)
                AXMLDoc.CreateElement("BRITETIXModel");

            WriteData(AXMLDoc.DocumentElement, AModel, ACompressData);
        }

        public void WriteData(Braletor.Common.Xml.IXMLNode AXMLNode, IGSPModel AModel, bool ACompressData)
        {
            // With the schema flag false, only Version, Name, Mode and the database and table tree
            // are written, with the data flag passed to each table.
            DoWrite(AXMLNode, AModel, ACompressData, false, true);
        }

        /// <summary>
        /// The stream is checked before any work; it is written to here but not closed, so the
        /// caller keeps ownership.
        /// </summary>
        public void WriteData(Stream AStream, IGSPModel AModel, bool ACompressData)
        {
            IXMLDocument vXMLDoc;

            if (AStream == null)
                BRITETIXException.BRITETIXError("流非法", -1);

            vXMLDoc = XMLUtils.Create();
            WriteData(vXMLDoc, AModel, ACompressData);
            vXMLDoc.SaveToStream(AStream);
        }

        /// <summary>
        /// Lets a caller write a single database under any node with its own flags, without the
        /// model-level attributes.
        /// </summary>
        public void WriteDatabase(IXMLNode AXMLNode, IGSPDatabase ADatabase, bool ACompressData, bool AWriteSchema, bool AWriteData)
        {
            DoWriteDatabase(AXMLNode, ADatabase, ACompressData, AWriteSchema, AWriteData);
        }

        /// <summary>
        /// Encryption here goes through EncryptDocToFile, unlike Write(string...), which encrypts a
        /// memory buffer into its own FileStream.
        /// </summary>
        public void WriteData(string AFileName, IGSPModel AModel, bool ACompressData, bool AEncryptData)
        {
            IXMLDocument vXMLDoc;

            vXMLDoc = XMLUtils.Create();
            WriteData(vXMLDoc, AModel, ACompressData);
            if (AEncryptData)
                BRITETIXEncrypt.EncryptDocToFile(vXMLDoc, AFileName);
            else
                vXMLDoc.SaveToFile(AFileName);
        }

        public void WriteSchema(Braletor.Common.Xml.IXMLDocument AXMLDoc, IGSPModel AModel)
        {
            if (AXMLDoc == null)
                BRITETIXException.BRITETIXError("XML节点不能为空", -1);

            if (AXMLDoc.DocumentElement == null)
                AXMLDoc.CreateElement("BRITETIXModel");

            WriteSchema(AXMLDoc.DocumentElement, AModel);
        }

        public void WriteSchema(Braletor.Common.Xml.IXMLNode AXMLNode, IGSPModel AModel)
        {
            // ACompressData is fixed to true and the data flag to false, and both are still passed
            // on to every table writer.
            DoWrite(AXMLNode, AModel, true, true, false);
        }

        public void WriteSchema(Stream AStream, IGSPModel AModel)
        {
            IXMLDocument vXMLDoc;

            if (AStream == null)
                BRITETIXException.BRITETIXError("流非法", -1);

            vXMLDoc = XMLUtils.Create();
            WriteSchema(vXMLDoc, AModel);
            vXMLDoc.SaveToStream(AStream);
        }

        public void WriteSchema(string AFileName, IGSPModel AModel, bool AEncryptData)
        {
            IXMLDocument vXMLDoc;

            vXMLDoc = XMLUtils.Create();
            WriteSchema(vXMLDoc, AModel);
            if (AEncryptData)
                BRITETIXEncrypt.EncryptDocToFile(vXMLDoc, AFileName);
            else
                vXMLDoc.SaveToFile(AFileName);
        }

        /// <summary>
        /// Mirrors DoWrite one level down: Name is written in every case, while descriptive fields,
        /// scripts and definition lists are written only with AWriteSchema.
        /// </summary>
        private void DoWriteDatabase(Braletor.Common.Xml.IXMLNode AXMLNode, IGSPDatabase ADatabase, bool ACompressData, bool AWriteSchema, bool AWriteData)
        {
            Braletor.Common.Xml.IXMLNode vDatabaseNode;
            int i;

            vDatabaseNode = AXMLNode.AddChild("o:Database");
            BRITETIXHelper.WriteStrToXML(vDatabaseNode, "a:Name", ADatabase.Name, "");
            if (AWriteSchema)
            {
                BRITETIXHelper.WriteStrToXML(vDatabaseNode, "a:AliasName", ADatabase.AliasName, "");
                BRITETIXHelper.WriteStrToXML(vDatabaseNode, "a:DisplayName", ADatabase.DisplayName, "");
                BRITETIXHelper.WriteStrToXML(vDatabaseNode, "a:ExtData", ADatabase.ExtData, "");
                BRITETIXExtPropDefsXMLWriter.Write(vDatabaseNode, ADatabase.ExtPropDefs);
                BRITETIXScriptsXMLWriter.Write(vDatabaseNode, ADatabase.Scripts);
                BRITETIXHelper.WriteStrToXML(vDatabaseNode, "a:Remark", ADatabase.Remark, "");
                // LogCommand passes true as its default argument, where the string fields pass an
                // empty string.
                BRITETIXHelper.WriteBoolToXML(vDatabaseNode, "a:LogCommand", ADatabase.LogCommand, true);
                BRITETIXConstDefsXMLWriter.Write(vDatabaseNode, ADatabase.ConstDefs);
            }

            // vDatabaseNode is reused to point at the c:Tables collection. Because that node is
            // added before the count check, a database with zero tables still gets an empty
            // c:Tables element and no table writer is created.
            vDatabaseNode = vDatabaseNode.AddChild("c:Tables");
            if (ADatabase.Tables.Count == 0)
                return;
            // One table writer serves every table of this database, writing them in index order
            // with the flags passed through unchanged.
            BRITETIXTableXMLWriter vTableWriter = new BRITETIXTableXMLWriter();
            for (i = 0; i < ADatabase.Tables.Count; i++)
            {
                vTableWriter.DoWrite(vDatabaseNode, ADatabase.Tables[i], ACompressData, AWriteSchema, AWriteData);
            }
        }

        /// <summary>
        /// Creates the document with XMLUtils.Create(true, true) rather than the parameterless form
        /// used elsewhere; the stream is written to but left open.
        /// </summary>
        public void Write(Stream AStream, IGSPModel AModel, bool ACompressData, bool AEncryptData)
        {
            IXMLDocument vXMLDoc;

            vXMLDoc = XMLUtils.Create(true, true);
            Write(vXMLDoc, AModel, ACompressData);
            if (AEncryptData)
            {
                BRITETIXEncrypt.EncryptDocToStream(vXMLDoc, AStream);
            }
            else
            {
                vXMLDoc.SaveToStream(AStream);
            }
        }
    }
}
