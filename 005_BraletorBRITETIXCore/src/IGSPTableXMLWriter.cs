/*
 * Writes a table to an XML node, document or file; only the file overload has defaults, with
 * compression off and encryption on.
 */
using System;

using Braletor.Common.Xml;

namespace Braletor.BRITETIX.Core
{
    public interface IGSPTableXMLWriter
    {
        void Write(IXMLNode AXMLNode, IGSPTable ATable, Boolean ACompressData);
        void Write(IXMLDocument AXMLDoc, IGSPTable ATable, Boolean ACompressData);
        void Write(String AXMLFile, IGSPTable ATable, bool ACompressData = false, bool AEncryptData = true);
    }
}
