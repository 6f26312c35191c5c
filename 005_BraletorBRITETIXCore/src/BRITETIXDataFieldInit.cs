/*
 * Registers a field builder for each of seven field kinds with UnityContainer, so field objects
 * can be created by kind. Each TGSPFieldBuilder keeps the kind it was made with. Its Create turns
 * an owner record and a byte index into the matching field class. BRITETIXEngine's static
 * constructor runs Initialization along with the other registration steps.
 */
using Braletor.Common;
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core
{
	// 数据字段初始化类
	public class BRITETIXDataFieldInit : IGSPInitialization
	{
		/// <summary>
		/// Each kind gets its own builder instance, keyed by the same kind it was constructed with.
		/// </summary>
		public void Initialization()
		{
			UnityContainer.RegisterFieldClass(new TGSPFieldBuilder(TGSPFieldKind.fkNormalData),
				TGSPFieldKind.fkNormalData);
			UnityContainer.RegisterFieldClass(new TGSPFieldBuilder(TGSPFieldKind.fkNullExprData),
				TGSPFieldKind.fkNullExprData);
			UnityContainer.RegisterFieldClass(new TGSPFieldBuilder(TGSPFieldKind.fkEnum),
				TGSPFieldKind.fkEnum);
			UnityContainer.RegisterFieldClass(new TGSPFieldBuilder(TGSPFieldKind.fkPrimaryKey),
				TGSPFieldKind.fkPrimaryKey);
			UnityContainer.RegisterFieldClass(new TGSPFieldBuilder(TGSPFieldKind.fkForeignKey),
				TGSPFieldKind.fkForeignKey);
			UnityContainer.RegisterFieldClass(new TGSPFieldBuilder(TGSPFieldKind.fkExpr),
				TGSPFieldKind.fkExpr);
			UnityContainer.RegisterFieldClass(new TGSPFieldBuilder(TGSPFieldKind.fkCalc),
				TGSPFieldKind.fkCalc);
		}
	}

    // 创建字段的类
    public class TGSPFieldBuilder : IObjectBuilder
    {
        private TGSPFieldKind _fieldKind;

        public TGSPFieldBuilder(TGSPFieldKind fieldKind)
        {
            _fieldKind = fieldKind;
        }

        /// <summary>
        /// Callers must pass exactly two arguments. The first is cast with as, so a non-record
        /// gives a null owner. The second must be a boxed byte, because unboxing a boxed int with
        /// (byte) throws InvalidCastException.
        /// </summary>
        public object Create(params object[] args)
        {
            BRITETIXDebug.Assert(args != null && args.Length == 2, "");
            TGSPRecord __owner = args[0] as TGSPRecord;
            byte __index = (byte)args[1];
            switch (_fieldKind)
            {
                case TGSPFieldKind.fkNormalData: return new TGSPDataField(__owner, __index);
                case TGSPFieldKind.fkNullExprData: return new TGSPNullExprDataField(__owner, __index);
                case TGSPFieldKind.fkEnum: return new TGSPEnumField(__owner, __index);
                case TGSPFieldKind.fkPrimaryKey: return new TGSPPrimaryKeyField(__owner, __index);
                case TGSPFieldKind.fkForeignKey: return new TGSPForeignKeyField(__owner, __index);
                case TGSPFieldKind.fkExpr: return new TGSPExprField(__owner, __index);
                case TGSPFieldKind.fkCalc: return new TGSPCalcField(__owner, __index);
                // A kind with no case here asserts and yields null.
                default:
                    BRITETIXDebug.Assert(false, "未知的字段类型!");
                    return null;
            }
        }
    }
}
