/*
 * Turns a field schema into the data kind that chooses its storage. Key, enum and nested-table
 * fields are decided by their field kind alone. Every other field is decided by its data type. An
 * expression field then has that kind moved 9 positions further along TGSPDataKind.
 */
namespace Braletor.BRITETIX.Core {

    public class BRITETIXFieldHelper {
        
        public static TGSPDataKind DataKindOf(IGSPFieldSchema AFieldSchema) {
            TGSPDataKind result;
            // The field kind is tested first, so a primary or foreign key of any data type still
            // yields its key kind and never reaches the data-type switch.
            switch (AFieldSchema.FieldKind) {
                case TGSPFieldKind.fkPrimaryKey:
                    result = TGSPDataKind.dkPrimaryKey;
                    break;
                case TGSPFieldKind.fkForeignKey:
                    result = TGSPDataKind.dkForeignKey;
                    break;
                case TGSPFieldKind.fkEnum:
                    result = TGSPDataKind.dkEnum;
                    break;
                case TGSPFieldKind.fkNestedTable:
                    result = TGSPDataKind.dkNestedTable;
                    break;
                default:
                    // Several data types share one kind. Double, decimal and datetime all give
                    // dkNormalData_Double, and string, text and blob all give dkNormalData_String.
                    switch (AFieldSchema.DataType) {
                        case TGSPDataType.dtDouble:
                        case TGSPDataType.dtDecimal:
                        case TGSPDataType.dtDateTime:
                            result = TGSPDataKind.dkNormalData_Double;
                            break;
                        case TGSPDataType.dtString:
                        case TGSPDataType.dtText:
                        case TGSPDataType.dtBlob:
                            result = TGSPDataKind.dkNormalData_String;
                            break;
                        case TGSPDataType.dtLongInt:
                            result = TGSPDataKind.dkNormalData_LongInt;
                            break;
                        case TGSPDataType.dtBoolean:
                            result = TGSPDataKind.dkNormalData_Boolean;
                            break;
                        case TGSPDataType.dtShortInt:
                            result = TGSPDataKind.dkNormalData_ShortInt;
                            break;
                        case TGSPDataType.dtByte:
                            result = TGSPDataKind.dkNormalData_Byte;
                            break;
                        case TGSPDataType.dtSmallInt:
                            result = TGSPDataKind.dkNormalData_SmallInt;
                            break;
                        case TGSPDataType.dtWord:
                            result = TGSPDataKind.dkNormalData_Word;
                            break;
                        case TGSPDataType.dtInt64:
                            result = TGSPDataKind.dkNormalData_Int64;
                            break;
                        default:
                            // An unlisted data type trips the assert and falls back to
                            // dkPrimaryKey, and an fkExpr field would still have that fallback
                            // shifted below.
                            result = TGSPDataKind.dkPrimaryKey;
                            BRITETIXDebug.Assert(false);
                            break;
                    }
                    // The shift is plain enum arithmetic, so inserting or reordering members of
                    // TGSPDataKind changes what it yields. For example, an fkExpr field of type
                    // dtDecimal gets the value of dkNormalData_Double plus 9.
                    if((AFieldSchema.FieldKind == TGSPFieldKind.fkExpr)) {
                        result = (result + 9);
                    }
                    break;
            }
            return result;
        }
    }
}
