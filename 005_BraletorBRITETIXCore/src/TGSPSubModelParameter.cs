/*
 * Represents a named parameter whose value is a typed engine data object. Setting DataType
 * replaces that object, and the As... properties read and write through whichever object is
 * current.
 */
namespace Braletor.BRITETIX.Core
{
    using System;
    using Braletor.Common.Xml;
    using Braletor.GEP.Core;
    using Braletor.BRITETIX.Graph;

    public class TGSPSubModelParameter
    {
        private TGSPSubModelParameters _owner;
        private string _code;
        private IGEPData _value;

        /// <summary>
        /// Delegates with data type 1, so the value object is created through the default engine
        /// before the code is assigned once more here.
        /// </summary>
        public TGSPSubModelParameter(string code) : this(code, 1)
        {
            _code = code;
        }

        public string Code
        {
            get
            {
                return _code;
            }
            set
            {
                _code = string.IsNullOrEmpty(value) ? "" : value.Trim();
            }
        }

        public int DataType
        {
            get
            {
                // Every constructor sets DataType, so _value exists once construction has
                // completed.
                BRITETIXDebug.Assert(_value != null, "");
                return _value.DataType;
            }
            set
            {
                // Changing the type replaces the value with a new, null one of that type, so the
                // previous value is lost. The engine comes through the owner chain, or is the
                // engine's default one when there is no owner.
                _value = (_owner != null ? _owner._owner.FGEPEngine : BRITETIXEngine.Instance().DefaultGEPEngine).DataTypeCenter.CreateData((byte)value);
                _value.IsNull = true;
            }
        }

        public IGEPData Value
        {
            get
            {
                return _value;
            }
        }

        public bool IsNull
        {
            get
            {
                // Forwards to the data object; right after a DataType change this is true until a
                // value is assigned.
                return _value.IsNull;
            }
            set
            {
                _value.IsNull = value;
            }
        }

        public string AsString
        {
            get
            {
                return _value.AsString;
            }
            set
            {
                _value.AsString = value;
            }
        }

        public double AsFloat
        {
            get
            {
                return _value.AsFloat;
            }
            set
            {
                _value.AsFloat = value;
            }
        }

        public int AsInteger
        {
            get
            {
                return _value.AsInteger;
            }
            set
            {
                _value.AsInteger = value;
            }
        }

        public bool AsBoolean
        {
            get
            {
                return _value.AsBoolean;
            }
            set
            {
                _value.AsBoolean = value;
            }
        }

        public object AsVariant
        {
            get
            {
                return _value.AsVariant;
            }
            set
            {
                _value.AsVariant = value;
            }
        }

        /// <summary>
        /// This constructor sets no owner, so the DataType setter takes the engine's default GEP
        /// engine.
        /// </summary>
        public TGSPSubModelParameter(string code, int dataType)
        {
            this._code = code;
            DataType = dataType;
        }

        public TGSPSubModelParameter(TGSPSubModelParameters owner, string code, int dataType)
        {
            this._owner = owner;
            this._code = code;
            DataType = dataType;
        }
    }
}
