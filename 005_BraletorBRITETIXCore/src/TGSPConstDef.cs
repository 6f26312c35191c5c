/*
 * Defines a named constant inside a schema definition collection. Its code, description and value
 * are trimmed, with null becoming the empty string, before they are stored. Each setter first asks
 * the owner whether modification is allowed and then raises the owner's schema-changed
 * notification. Compile requires a non-empty value that parses without any variable references.
 * Problems are passed to the owner's HandleException with codes 20, 21 or 22.
 */
using System;
using Braletor.Common;

namespace Braletor.BRITETIX.Core
{
    public class TGSPConstDef : TGSPSchemaDef, IGSPConstDef
    {
        private String FDescription = string.Empty;
        private String FValue = string.Empty;

        #region IGSPConstDef 成员

        public override String Code
        {
            get
            {
                return FCode;
            }
            set
            {
                FOwner.CheckCanModify();
                String LValue = string.IsNullOrEmpty(value) ? "" : value.Trim();
                if (!string.IsNullOrEmpty(LValue))
                {
                    try
                    {
                        // Only a non-empty code is verified; an empty code is stored without
                        // checks.
                        BRITETIXHelper.VerifyRefCodeEx(LValue,"常量代码");
                    }
                    catch (Exception E)
                    {
                        // A failed verification goes to the owner's handler with code 20; the
                        // assignment below runs only if that handler returns instead of throwing.
                        FOwner.HandleException(20, this, E.Message, E);
                    }
                }
                FCode = LValue;
                // The owner keeps a lookup by code, so it has to be discarded whenever a code
                // changes, or lookups would find the old code.
                FOwner.FreeCodeHash();
                FOwner.OnSchemaChanged();
            }
        }

        public String Description
        {
            get
            {
                return FDescription;
            }
            set
            {
                FOwner.CheckCanModify();
                FDescription = string.IsNullOrEmpty(value) ? "" : value.Trim();
                FOwner.OnSchemaChanged();
            }
        }

        public String Value
        {
            get
            {
                return FValue;
            }
            set
            {
                Owner.CheckCanModify();
                FValue = string.IsNullOrEmpty(value) ? "" : value.Trim();
                Owner.OnSchemaChanged();
            }
        }

        #endregion

        public TGSPConstDef(TGSPSchemaDefs AOwner)
            : base(AOwner)
        {
        }

        public override void Compile()
        {
            if (string.IsNullOrEmpty(FValue))
            {
                FOwner.HandleException(21, this, "", null);
            }
            // The value is parsed with the GEP engine of the owning constant collection, which the
            // cast assumes is a TGSPTableConstDefs.
            TGSPParser VParser = TGSPParserFactory.CreateParser(FValue, false, false, (FOwner as TGSPTableConstDefs).GetGEPEngine());
            // A constant must be a closed expression: any reference to a field, parameter or macro
            // gives code 22.
            if (VParser.VarCount != 0)
            {
                FOwner.HandleException(22, this, "", null); ;
            }
        }
    }
}
