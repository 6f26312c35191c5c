/*
 * Declares the expression tree node contract. Each node has a node type, a parent and left and
 * right children, and holds its value in an IGEPData. It exposes that value through typed As
 * properties with null and invalid flags, and can be evaluated or rendered back to text.
 */
using System;

namespace Braletor.GEP.Core
{
    public interface IGEPNode
    {
        void Evaluate();

        TGEPNodeType NodeType { get; }

        IGEPNode Parent { get; }

        IGEPNode LeftChild { get; set; }

        IGEPNode RightChild { get; set; }

        IGEPData Data { get; }

        string GetExpression(IGEPTransTokenEvent ATransToken, object AInfo);

        string Token { get; }

        object Tag { get; set; }

        byte DataType { get; }

        String AsString { get; set; }

        double AsFloat { get; set; }

        int AsInteger { get; set; }

        long AsInt64 { get; set; }

        bool AsBoolean { get; set; }

        object AsPointer { get; set; }

        object AsInterface { get; set; }

        object AsVariant { get; set; }

        bool IsNull { get; set; }

        bool IsInvalid { get; set; }
    }
}
