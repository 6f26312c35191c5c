/*
 * Holds a table's field definitions in order and keeps each field's byte Index equal to its
 * position after every insert, delete and move. Insert records the requested field kind before
 * adding, because CreateSchemaDef reads that kind to build the field through the registered class
 * factory. ChangeFieldKind swaps a field's class in place by chaining Insert, Assign and Delete.
 * HandleException turns name errors into field-specific messages.
 */
using System;

namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// 字段结构定义集合对象（表的所有字段的对象列表）
    /// </summary>
    public class TGSPFieldSchemas : TGSPSchemaDefs, IGSPFieldSchemas
    {
        /// <summary>
        /// 字段结构定义对象
        /// </summary>
        /// <param name="AIndex">对象索引</param>
        /// <returns>字段结构定义对象</returns>
        public new TGSPFieldSchema this[Int32 AIndex]
        {
            get
            {
                return base[AIndex] as TGSPFieldSchema;
            }
        }

        public object Tag { get; set; }

        public TGSPFieldSchemas(TGSPTableSchema AOwner)
            : base(AOwner)
        {

        }

        /// <summary>
        /// Kind that CreateSchemaDef uses for the next field it creates; the second constructor
        /// sets it, and so does every Insert.
        /// </summary>
        private TGSPFieldKind FNewFieldKind;

        public TGSPFieldSchemas(TGSPTableSchema AOwner, TGSPFieldKind tBRITETIXFieldKind)
            : this(AOwner)
        {
            FNewFieldKind = tBRITETIXFieldKind;
        }

        /// <summary>
        /// 增加字段结构定义到列表
        /// </summary>
        /// <returns>字段结构定义对象</returns>
        public IGSPFieldSchema Add(TGSPFieldKind AFieldKind)
        {
            IGSPFieldSchema LResult = Insert(-1, AFieldKind);
            return LResult;
        }

        protected override void CheckUniqueCode()
        {
            for (Int32 i = 0; i < Count; i++)
            {
            }
        }

        protected override TGSPSchemaDef CreateSchemaDef()
        {
            return BRITETIXTableSchemaUtils.FieldSchemaClassRegister.CreateInstance(FNewFieldKind, this);
        }

        public override void Delete(Int32 AIndex)
        {
            base.Delete(AIndex);
            // Fields after the removed one move down a place, so their Index values are rewritten;
            // deleting position 2 from 5 fields rewrites positions 2 and 3.
            for (Int32 i = AIndex; i < Count; i++)
            {
                this[i].Index = (Byte)i;
            }
        }

        IGSPFieldSchema IGSPFieldSchemas.this[Int32 AIndex]
        {
            get
            {
                return base[AIndex] as IGSPFieldSchema;
            }
        }

        public IGSPFieldSchema Find(String AFieldName)
        {
            return DoFind(AFieldName) as IGSPFieldSchema;
        }

        public TGSPFieldSchema FindObj(String AFieldName)
        {
            return DoFind(AFieldName) as TGSPFieldSchema;
        }

        public Int32 FindIndex(String AFieldName)
        {
            return IndexOf(AFieldName);
        }

        public IGSPFieldSchema Insert(Int32 AIndex, TGSPFieldKind AFieldKind)
        {
            // Index is stored as a Byte, so the list stops at 255 fields (positions 0 to 254); the
            // check runs before anything is added.
            if (Count == 255)
                BRITETIXException.BRITETIXTableSchemaError("字段个数不能超过[255]", FOwner, 5042);

            FNewFieldKind = AFieldKind;

            Int32 LIndex = DoInsert(AIndex);
            // Every field from the new position onward has shifted by one, so their Index values
            // are rewritten; inserting at 3 into a list of 6 renumbers positions 3 to 6.
            for (Int32 i = LIndex; i < Count; i++)
                this[i].Index = (Byte)i;

            IGSPFieldSchema LFieldSchema = this[LIndex];

            return LFieldSchema;
        }

        public void ChangeFieldKind(int AIndex, TGSPFieldKind ANewFieldKind)
        {
            if (this[AIndex].FieldKind != ANewFieldKind)
            {
                // The new-kind field goes in at AIndex and pushes the old one to AIndex+1; the old
                // field's settings are copied onto it and the old one is removed, so the field
                // keeps its position and Index.
                Insert(AIndex, ANewFieldKind);
                this[AIndex].Assign(this[AIndex+1]);
                Delete(AIndex+1);
            }
        }

        public override void Move(Int32 AFromIndex, Int32 AToIndex)
        {
            base.Move(AFromIndex, AToIndex);

            // Only the span between the two positions shifts, so only it is renumbered; moving 2
            // to 5 or 5 to 2 both rewrite positions 2 through 5.
            if (AFromIndex < AToIndex)
            {
                for (Int32 i = AFromIndex; i <= AToIndex; i++)
                    this[i].Index = (Byte)i;
            }
            else
            {
                for (Int32 i = AToIndex; i <= AFromIndex; i++)
                    this[i].Index = (Byte)i;
            }
        }

        public override void HandleException(Int32 AExceptionID, TGSPSchemaDef ASchemaDef, String exception = "", Exception ex = null)
        {
            switch (AExceptionID)
            {
                case 10: BRITETIXException.BRITETIXFieldSchemaError("字段名不能为空", (IGSPFieldSchema)(ASchemaDef), 8016, ex); break; //字段名不能为空
                case 11:
                case 12: BRITETIXException.BRITETIXFieldSchemaErrorFmt(String.Format("字段名[{0}]或别名重复", (Object)(ASchemaDef.Code)), (IGSPFieldSchema)(ASchemaDef), 8001, ex); break; //字段名或别名重复
                default:
                    base.HandleException(AExceptionID, ASchemaDef, exception, ex);
                    break;
            }
        }
    }
}
