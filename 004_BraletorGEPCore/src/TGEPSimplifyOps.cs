/*
 * Looks up a fixed set of logical and comparison operators once from a TGEPFunctionCenter and
 * keeps them for reuse. And, Or, Not and Is are found by name, function type and a type code. Each
 * comparison operator is found by its symbol plus an operator class name, because several classes
 * share each symbol. The getters only return what the constructor stored and nothing is looked up
 * again, so an instance reflects the function center as it was at construction.
 */
namespace Braletor.GEP.Core
{
    public class TGEPSimplifyOps
    {
        /// <summary>
        /// AndOp, OrOp and NotOp return private auto-properties, while the other getters return
        /// plain fields.
        /// </summary>
        public IGEPBinaryOperator AndOp
        {
            get
            {
                {
                    return this.FAndOp;
                }
            }
        }

        public IGEPBinaryOperator OrOp
        {
            get
            {
                {
                    return this.FOrOp;
                }
            }
        }

        public IGEPUnaryOperator NotOp
        {
            get
            {
                {
                    return this.FNotOp;
                }
            }
        }

        /// <summary>
        /// The six Equal and six NotEqual getters each return the instance found under "=" or
        /// "&lt;&gt;" for one class name. The suffix letter is the same as in that class name.
        /// </summary>
        public IGEPBinaryOperator EqualIOp
        {
            get
            {
                {
                    return this.FEqualIOp;
                }
            }
        }

        public IGEPBinaryOperator EqualFOp
        {
            get
            {
                {
                    return this.FEqualFOp;
                }
            }
        }

        public IGEPBinaryOperator EqualBOp
        {
            get
            {
                {
                    return this.FEqualBOp;
                }
            }
        }

        public IGEPBinaryOperator EqualSOp
        {
            get
            {
                {
                    return this.FEqualSOp;
                }
            }
        }

        public IGEPBinaryOperator EqualDOp
        {
            get
            {
                {
                    return this.FEqualDOp;
                }
            }
        }

        public IGEPBinaryOperator EqualNOp
        {
            get
            {
                {
                    return this.FEqualNOp;
                }
            }
        }

        public IGEPBinaryOperator NotEqualIOp
        {
            get
            {
                {
                    return this.FNotEqualIOp;
                }
            }
        }

        public IGEPBinaryOperator NotEqualFOp
        {
            get
            {
                {
                    return this.FNotEqualFOp;
                }
            }
        }

        public IGEPBinaryOperator NotEqualBOp
        {
            get
            {
                {
                    return this.FNotEqualBOp;
                }
            }
        }

        public IGEPBinaryOperator NotEqualSOp
        {
            get
            {
                {
                    return this.FNotEqualSOp;
                }
            }
        }

        public IGEPBinaryOperator NotEqualDOp
        {
            get
            {
                {
                    return this.FNotEqualDOp;
                }
            }
        }

        public IGEPBinaryOperator NotEqualNOp
        {
            get
            {
                {
                    return this.FNotEqualNOp;
                }
            }
        }

        /// <summary>
        /// The ordering operators come only in I, F and D variants. There is no B, S or N getter
        /// for &gt;, &lt;, &gt;= or &lt;=.
        /// </summary>
        public IGEPBinaryOperator GreaterThanIOp
        {
            get
            {
                {
                    return this.FGreaterThanIOp;
                }
            }
        }

        public IGEPBinaryOperator GreaterThanFOp
        {
            get
            {
                {
                    return this.FGreaterThanFOp;
                }
            }
        }

        public IGEPBinaryOperator GreaterThanDOp
        {
            get
            {
                {
                    return this.FGreaterThanDOp;
                }
            }
        }

        public IGEPBinaryOperator LessThanIOp
        {
            get
            {
                {
                    return this.FLessThanIOp;
                }
            }
        }

        public IGEPBinaryOperator LessThanFOp
        {
            get
            {
                {
                    return this.FLessThanFOp;
                }
            }
        }

        public IGEPBinaryOperator LessThanDOp
        {
            get
            {
                {
                    return this.FLessThanDOp;
                }
            }
        }

        public IGEPBinaryOperator GreaterEqualIOp
        {
            get
            {
                {
                    return this.FGreaterEqualIOp;
                }
            }
        }

        public IGEPBinaryOperator GreaterEqualFOp
        {
            get
            {
                {
                    return this.FGreaterEqualFOp;
                }
            }
        }

        public IGEPBinaryOperator GreaterEqualDOp
        {
            get
            {
                {
                    return this.FGreaterEqualDOp;
                }
            }
        }

        public IGEPBinaryOperator LessEqualIOp
        {
            get
            {
                {
                    return this.FLessEqualIOp;
                }
            }
        }

        public IGEPBinaryOperator LessEqualFOp
        {
            get
            {
                {
                    return this.FLessEqualFOp;
                }
            }
        }

        public IGEPBinaryOperator LessEqualDOp
        {
            get
            {
                {
                    return this.FLessEqualDOp;
                }
            }
        }

        /// <summary>
        /// Is is looked up like And and Or: by name, the binary operator type and the same type
        /// code.
        /// </summary>
        public IGEPBinaryOperator IsOp
        {
            get
            {
                {
                    return this.FIsOp;
                }
            }
        }

        /// <summary>
        /// AOwner must not be null, because the first Find call dereferences it. Each result is
        /// cast directly to the operator interface, so a found object of another type throws
        /// InvalidCastException. If Find yields null, the cast passes null through and the getter
        /// returns null.
        /// </summary>
        public TGEPSimplifyOps(TGEPFunctionCenter AOwner)
        {
            this.FAndOp = (IGEPBinaryOperator)AOwner.Find("And", TGEPFuncType.ftBinaryOperator, (byte)13);
            // Or uses the same function type and type code as And; only the name differs.
            this.FOrOp = (IGEPBinaryOperator)AOwner.Find("Or", TGEPFuncType.ftBinaryOperator, (byte)13);
            // Not is found under ftRightParamUnaryOperator instead of the binary type and is cast
            // to IGEPUnaryOperator.
            this.FNotOp = (IGEPUnaryOperator)AOwner.Find("Not", TGEPFuncType.ftRightParamUnaryOperator, (byte)13);
            // From here on the two-argument Find overload is used. Several classes share each
            // symbol, so the class name selects one.
            this.FEqualIOp = (IGEPBinaryOperator)AOwner.Find("=", "TGEPEqualIOperator");
            this.FEqualFOp = (IGEPBinaryOperator)AOwner.Find("=", "TGEPEqualFOperator");
            this.FEqualBOp = (IGEPBinaryOperator)AOwner.Find("=", "TGEPEqualBOperator");
            this.FEqualSOp = (IGEPBinaryOperator)AOwner.Find("=", "TGEPEqualSOperator");
            this.FEqualDOp = (IGEPBinaryOperator)AOwner.Find("=", "TGEPEqualDOperator");
            this.FEqualNOp = (IGEPBinaryOperator)AOwner.Find("=", "TGEPEqualNOperator");
            // The NotEqual lookups repeat the Equal class list, in the same order, under "<>".
            this.FNotEqualIOp = (IGEPBinaryOperator)AOwner.Find("<>", "TGEPNotEqualIOperator");
            this.FNotEqualFOp = (IGEPBinaryOperator)AOwner.Find("<>", "TGEPNotEqualFOperator");
            this.FNotEqualBOp = (IGEPBinaryOperator)AOwner.Find("<>", "TGEPNotEqualBOperator");
            this.FNotEqualSOp = (IGEPBinaryOperator)AOwner.Find("<>", "TGEPNotEqualSOperator");
            this.FNotEqualDOp = (IGEPBinaryOperator)AOwner.Find("<>", "TGEPNotEqualDOperator");
            this.FNotEqualNOp = (IGEPBinaryOperator)AOwner.Find("<>", "TGEPNotEqualNOperator");
            // Only the I, F and D classes are fetched for > and <.
            this.FGreaterThanIOp = (IGEPBinaryOperator)AOwner.Find(">", "TGEPGreaterThanIOperator");
            this.FGreaterThanFOp = (IGEPBinaryOperator)AOwner.Find(">", "TGEPGreaterThanFOperator");
            this.FGreaterThanDOp = (IGEPBinaryOperator)AOwner.Find(">", "TGEPGreaterThanDOperator");
            this.FLessThanIOp = (IGEPBinaryOperator)AOwner.Find("<", "TGEPLessThanIOperator");
            this.FLessThanFOp = (IGEPBinaryOperator)AOwner.Find("<", "TGEPLessThanFOperator");
            this.FLessThanDOp = (IGEPBinaryOperator)AOwner.Find("<", "TGEPLessThanDOperator");
            // The >= and <= lookups likewise cover only the I, F and D classes.
            this.FGreaterEqualIOp = (IGEPBinaryOperator)AOwner.Find(">=", "TGEPGreaterEqualIOperator");
            this.FGreaterEqualFOp = (IGEPBinaryOperator)AOwner.Find(">=", "TGEPGreaterEqualFOperator");
            this.FGreaterEqualDOp = (IGEPBinaryOperator)AOwner.Find(">=", "TGEPGreaterEqualDOperator");
            this.FLessEqualIOp = (IGEPBinaryOperator)AOwner.Find("<=", "TGEPLessEqualIOperator");
            this.FLessEqualFOp = (IGEPBinaryOperator)AOwner.Find("<=", "TGEPLessEqualFOperator");
            this.FLessEqualDOp = (IGEPBinaryOperator)AOwner.Find("<=", "TGEPLessEqualDOperator");
            this.FIsOp = (IGEPBinaryOperator)AOwner.Find("Is", TGEPFuncType.ftBinaryOperator, (byte)13);
        }

        /// <summary>
        /// And, Or and Not are stored in private auto-properties, and the rest in plain fields.
        /// Both kinds are set only in the constructor and read only by the public getters.
        /// </summary>
        private IGEPBinaryOperator FAndOp
        {
            get;
            set;
        }

        private IGEPBinaryOperator FOrOp
        {
            get;
            set;
        }

        private IGEPUnaryOperator FNotOp
        {
            get;
            set;
        }

        /// <summary>
        /// Backing fields for the comparison getters, declared in the same order as the constructor
        /// fills them.
        /// </summary>
        private IGEPBinaryOperator FEqualIOp;

        private IGEPBinaryOperator FEqualFOp;

        private IGEPBinaryOperator FEqualBOp;

        private IGEPBinaryOperator FEqualSOp;

        private IGEPBinaryOperator FEqualDOp;

        private IGEPBinaryOperator FEqualNOp;

        private IGEPBinaryOperator FNotEqualIOp;

        private IGEPBinaryOperator FNotEqualFOp;

        private IGEPBinaryOperator FNotEqualBOp;

        private IGEPBinaryOperator FNotEqualSOp;

        private IGEPBinaryOperator FNotEqualDOp;

        private IGEPBinaryOperator FNotEqualNOp;

        private IGEPBinaryOperator FGreaterThanIOp;

        private IGEPBinaryOperator FGreaterThanFOp;

        private IGEPBinaryOperator FGreaterThanDOp;

        private IGEPBinaryOperator FLessThanIOp;

        private IGEPBinaryOperator FLessThanFOp;

        private IGEPBinaryOperator FLessThanDOp;

        private IGEPBinaryOperator FGreaterEqualIOp;

        private IGEPBinaryOperator FGreaterEqualFOp;

        private IGEPBinaryOperator FGreaterEqualDOp;

        private IGEPBinaryOperator FLessEqualIOp;

        private IGEPBinaryOperator FLessEqualFOp;

        private IGEPBinaryOperator FLessEqualDOp;

        /// <summary>
        /// Backing field for IsOp, filled by the last lookup in the constructor.
        /// </summary>
        private IGEPBinaryOperator FIsOp;
    }
}
