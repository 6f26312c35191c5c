/*
 * Pointer helpers for native containers and geometry objects. The element accessors read a base
 * address from the first eight bytes of a container and add an index times a fixed element size.
 * Iterator-style wrappers store, read back and compare one pointer. Allocator helpers release
 * memory through the native delete and report size limits that keep index arithmetic within ulong.
 * A tolerance test compares doubles. Many members have empty bodies or return an argument
 * unchanged, so calling them has no effect beyond that.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using ggp;
using g;
using Microsoft.VisualC;
using Microsoft.VisualC.StlClr;
using Microsoft.VisualC.StlClr.Generic;
using StdNative;
using StdNative.tr1;
using Math = System.Math;

/// <summary>
/// Every member is static and the class keeps no state, so each helper works only on the pointers
/// passed to it.
/// </summary>
internal class Module1
{
	/// <summary>
	/// Native single-argument delete, called by every Deallocate* helper and by the symbol-block
	/// release paths; the two-argument delete further down is a separate managed method.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]

	internal static extern unsafe void delete(void* p0);

	/// <summary>
	/// Standard C memmove: copies p2 bytes from p1 to p0, stays correct when the regions overlap,
	/// and returns p0; CopyBytes is its only caller here.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	
	internal static extern unsafe void* memmove(void* p0, void* p1, ulong p2);

    /// <summary>
    /// Returns the left operand unchanged and never reads other; every OperatorPlus* method in this
    /// class behaves this way.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe NativeStructOne* OperatorPlusDz(NativeStructOne* self, NativeStructOne* other)
	{
		return self;
	}

    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe NativeStructTwo* OperatorPlusEb(NativeStructTwo* self, NativeStructTwo* other)
	{
		return self;
	}

    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe NativeStructThree* OperatorPlusEd(NativeStructThree* self, NativeStructThree* other)
	{
		return self;
	}

    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe NativeStructFour* OperatorPlusEf(NativeStructFour* self, NativeStructFour* other)
	{
		return self;
	}

    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe NativeStructFive* OperatorPlusEo(NativeStructFive* self, NativeStructFive* other)
	{
		return self;
	}

    /// <summary>
    /// Returns whatever the iterator's container() reports, typed as object, so callers must cast
    /// it themselves.
    /// </summary>
    internal static object GetIteratorContainer(IInputIterator<GenericPair<ulong, List<GeoPool.Geo>>> _Next)
	{
		return _Next.container();
	}

    /// <summary>
    /// Plain unsigned comparison; equal values give false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsLessULong(ulong _Left, ulong _Right)
	{
		return _Left < _Right;
	}

    /// <summary>
    /// A null p is skipped. Otherwise dma receives p while it is still allocated, and only
    /// afterwards is the memory released with delete, so this order must be kept. The allocator
    /// argument plays no part in the release.
    /// </summary>
    internal static unsafe void FreeSymbolBlock(fi* allocator, SymbolBlockItem* p)
	{
		if (p != null)
		{
			dma(p);
			delete(p);
		}
	}

    internal static unsafe void ClearDqBuffer(dq* buffer)
	{
		dnk((dw*)buffer);
	}

    /// <summary>
    /// Runs dma on item, then frees it only when bit 0 of flags is set: flags 1 or 3 free the
    /// memory, flags 0 or 2 leave it in place. item is returned either way, so after a freeing call
    /// the result must not be dereferenced. There is no null check before dma, unlike
    /// FreeSymbolBlock.
    /// </summary>
    internal static unsafe void* DestroySymbolBlock(SymbolBlockItem* item, uint flags)
	{
		dma(item);
		if ((flags & 1u) != 0u)
		{
			delete(item);
		}
		return item;
	}

    /// <summary>
    /// Delegates the whole clear to dnx.
    /// </summary>
    internal static unsafe void ClearDrBuffer(dr* buffer)
	{
		dnx(buffer);
	}

    /// <summary>
    /// Treats the first eight bytes of self as the base address of an array of 8-byte elements and
    /// returns the address of element _Pos: base 1000 with _Pos 3 gives 1024. Nothing compares _Pos
    /// with a count, so the caller must keep it in range. GetDsAtAlt computes the same address.
    /// </summary>
    internal static unsafe ds* GetDsAt(dr* self, ulong _Pos)
	{
		return (ds*)((long)(_Pos * 8uL) + *(long*)self);
	}

    internal static unsafe ds* GetDsAtAlt(dr* self, ulong _Pos)
	{
		return (ds*)((long)(_Pos * 8uL) + *(long*)self);
	}

    /// <summary>
    /// Same addressing as GetDsAt, with ulong elements.
    /// </summary>
    internal static unsafe ulong* GetUlongAt(dt* self, ulong _Pos)
	{
		return (ulong*)((long)(_Pos * 8uL) + *(long*)self);
	}

    /// <summary>
    /// Elements are 128 bytes wide here: base 1000 with _Pos 2 gives 1256. MaxSizeDu caps the count
    /// so that _Pos * 128 stays inside ulong.
    /// </summary>
    internal static unsafe di* GetDiAt(du* self, ulong _Pos)
	{
		return (di*)((long)(_Pos * 128uL) + *(long*)self);
	}

    internal static unsafe di* GetDiAtAlt(du* self, ulong _Pos)
	{
		return (di*)((long)(_Pos * 128uL) + *(long*)self);
	}

    /// <summary>
    /// A ds element holds a single pointer, so reading its first eight bytes yields the CGeometry
    /// it refers to. Together with GetDsAt this fetches the geometry at an index.
    /// </summary>
    internal static unsafe CGeometry* GetGeometryFromDs(ds* self)
	{
		return (CGeometry*)(*(long*)self);
	}

    internal static unsafe CGeometry* GetGeometryFromDsAlt(ds* self)
	{
		return (CGeometry*)(*(long*)self);
	}

    /// <summary>
    /// Copies only the first eight bytes, the stored pointer, from self into result and returns
    /// result. CopyDrToEh, CopyDtToEj and CopyDuToEl do the same for their types.
    /// </summary>
    internal static unsafe dh* CopyDvToDh(dv* self, dh* result)
	{
		*(long*)result = *(long*)self;
		return result;
	}

    /// <summary>
    /// dx holds a node pointer (see InitDxFromNode), and the returned address lies 24 bytes past
    /// that node, so a node at 2000 yields 2024. The node pointer must be set, because an empty one
    /// would produce address 24.
    /// </summary>
    internal static unsafe dy* GetDyFromDx(dx* self)
	{
		return (dy*)(*(long*)self + 24L);
	}

    /// <summary>
    /// Only the first eight bytes, the stored pointers, are compared. NotEqualDn is its exact
    /// negation.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool EqualDn(dn* self, dn* _Right)
	{
		return *(long*)self == *(long*)_Right;
	}

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool NotEqualDn(dn* self, dn* _Right)
	{
		return *(long*)self != *(long*)_Right;
	}

    /// <summary>
    /// Passes both pointers straight to dph and returns its result.
    /// </summary>
    internal static unsafe di* ForwardDi(di* self, di* matrix)
	{
		return dph(self, matrix);
	}

    internal static unsafe eh* CopyDrToEh(dr* self, eh* result)
	{
		*(long*)result = *(long*)self;
		return result;
	}

    internal static unsafe void NoOpDrDsRange(dr* self, ds* first, ds* last)
	{
	}

    internal static unsafe void NoOpEi(ei* self)
	{
	}

    internal static unsafe NativeStructOne* IdentityDz(NativeStructOne* self)
	{
		return self;
	}

    internal static unsafe ej* CopyDtToEj(dt* self, ej* result)
	{
		*(long*)result = *(long*)self;
		return result;
	}

    internal static unsafe void NoOpEk(ek* self)
	{
	}

    internal static unsafe el* CopyDuToEl(du* self, el* result)
	{
		*(long*)result = *(long*)self;
		return result;
	}

    internal static unsafe void NoOpDuDiRange(du* self, di* first, di* last)
	{
	}

    internal static unsafe void NoOpEm(em* self)
	{
	}

    internal static unsafe NativeStructThree* IdentityEd(NativeStructThree* self)
	{
		return self;
	}

    internal static unsafe void NoOpEn(en* self)
	{
	}

    internal static unsafe NativeStructFour* IdentityEf(NativeStructFour* self)
	{
		return self;
	}

    /// <summary>
    /// Hands the key pointer to dqh, stores the returned pointer in the first eight bytes of result
    /// and returns result. The caller reads the found position from result; self is only passed
    /// through to dqh.
    /// </summary>
    internal static unsafe dx* FindNodeByKey(dw* self, dx* result, ulong* _Keyval)
	{
		*(long*)result = (long)dqh(self, _Keyval);
		return result;
	}

    internal static unsafe NativeStructFive* IdentityEo(NativeStructFive* self)
	{
		return self;
	}

    /// <summary>
    /// Reads both keys as signed longs but casts them back to ulong before comparing, so the order
    /// is unsigned: a key with the top bit set, negative as a long, ranks above 1. self is not
    /// read.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsLessDp(dp* self, ulong* _Left, ulong* _Right)
	{
		return (ulong)(*(long*)_Left) < ((ulong)(*(long*)_Right));
	}

    internal static unsafe dh* InitDhFromPointer(dh* self, SymbolBlockItem** _Parg, _Container_base0* _Pvector)
	{
		*(long*)self = (long)_Parg;
		return self;
	}

    /// <summary>
    /// Stores the node pointer and ignores _Plist. GetDyFromDxAlt reads this slot back, and
    /// InitEtFromNode with GetNodeFromEt use the same layout.
    /// </summary>
    internal static unsafe dx* InitDxFromNode(dx* self, er._Node* _Pnode, es* _Plist)
	{
		*(long*)self = (long)_Pnode;
		return self;
	}

    internal static unsafe dy* GetDyFromDxAlt(dx* self)
	{
		return (dy*)(*(long*)self + 24L);
	}

    /// <summary>
    /// Reads back the node pointer written by InitEtFromNode.
    /// </summary>
    internal static unsafe er._Node* GetNodeFromEt(et* self)
	{
		return (er._Node*)(*(long*)self);
	}

    /// <summary>
    /// 2305843009213693951 is ulong.MaxValue / 8, rounded down, so any count up to it times the
    /// 8-byte stride of GetDsAt fits in ulong.
    /// </summary>
    internal static unsafe ulong MaxSizeDr(dr* self)
	{
		return 2305843009213693951uL;
	}

    /// <summary>
    /// Frees the block with the native delete; the count argument does not affect the release.
    /// </summary>
    internal static unsafe void DeallocateDs(NativeStructOne* self, ds* _Ptr, ulong __unnamed001)
	{
		delete(_Ptr);
	}

    internal static unsafe void NoOpDtRange(dt* self, ulong* _First, ulong* _Last)
	{
	}

    internal static unsafe void DeallocateUlong(NativeStructTwo* self, ulong* _Ptr, ulong __unnamed001)
	{
		delete(_Ptr);
	}

    /// <summary>
    /// 144115188075855871 is ulong.MaxValue / 128, rounded down, which matches the 128-byte stride
    /// of GetDiAt.
    /// </summary>
    internal static unsafe ulong MaxSizeDu(du* self)
	{
		return 144115188075855871uL;
	}

    internal static unsafe void NoOpDuDiRangeAlt(du* self, di* _First, di* _Last)
	{
	}

    internal static unsafe void DeallocateDi(NativeStructThree* self, di* _Ptr, ulong __unnamed001)
	{
		delete(_Ptr);
	}

    internal static unsafe void NoOpDvBlockRange(dv* self, SymbolBlockItem** _First, SymbolBlockItem** _Last)
	{
	}

    internal static unsafe void DeallocateBlockPointers(NativeStructFour* self, SymbolBlockItem** _Ptr, ulong __unnamed001)
	{
		delete(_Ptr);
	}

    /// <summary>
    /// Reinterprets the node as a pointer slot, so its first eight bytes can be read or written as
    /// a node pointer.
    /// </summary>
    internal static unsafe er._Node** CastNodeToPointer(er._Node* _Pnode)
	{
		return (er._Node**)_Pnode;
	}

    internal static unsafe void DeallocateNode(eu* self, er._Node* _Ptr, ulong __unnamed001)
	{
		delete(_Ptr);
	}

    internal static unsafe dm* InitDmFromPointer(dm* self, SymbolBlockItem** _Parg, _Container_base0* _Pvector)
	{
		*(long*)self = (long)_Parg;
		return self;
	}

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool NotEqualDm(dm* self, dm* _Right)
	{
		return *(long*)self != *(long*)_Right;
	}

    internal static unsafe dn* InitDnFromNode(dn* self, er._Node* _Pnode, es* _Plist)
	{
		*(long*)self = (long)_Pnode;
		return self;
	}

    internal static unsafe dy* GetDyFromDn(dn* self)
	{
		return (dy*)(*(long*)self + 24L);
	}

    internal static unsafe eh* InitEhFromPointer(eh* self, ds* _Parg, _Container_base0* _Pvector)
	{
		*(long*)self = (long)_Parg;
		return self;
	}

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool NotEqualDj(dj* self, dj* _Right)
	{
		return *(long*)self != *(long*)_Right;
	}

    internal static unsafe ej* InitEjFromPointer(ej* self, ulong* _Parg, _Container_base0* _Pvector)
	{
		*(long*)self = (long)_Parg;
		return self;
	}

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool NotEqualDk(dk* self, dk* _Right)
	{
		return *(long*)self != *(long*)_Right;
	}

    internal static unsafe el* InitElFromPointer(el* self, di* _Parg, _Container_base0* _Pvector)
	{
		*(long*)self = (long)_Parg;
		return self;
	}

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool NotEqualDl(dl* self, dl* _Right)
	{
		return *(long*)self != *(long*)_Right;
	}

    /// <summary>
    /// Same limit as MaxSizeDr, for the same 8-byte elements.
    /// </summary>
    internal static unsafe ulong MaxSizeDz(NativeStructOne* self)
	{
		return 2305843009213693951uL;
	}

    internal static unsafe ulong MaxSizeEd(NativeStructThree* self)
	{
		return 144115188075855871uL;
	}

    internal static unsafe er* InitErFromDp(er* self, dp* _Parg, NativeStructFive* _Al)
	{
		dp parg = *_Parg;
		return self;
	}

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool EqualDm(dm* self, dm* _Right)
	{
		return *(long*)self == *(long*)_Right;
	}

    internal static unsafe et* InitEtFromNode(et* self, er._Node* _Pnode, es* _Plist)
	{
		*(long*)self = (long)_Pnode;
		return self;
	}

    internal static unsafe dj* InitDjFromPointer(dj* self, ds* _Parg, _Container_base0* _Pvector)
	{
		*(long*)self = (long)_Parg;
		return self;
	}

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool EqualDj(dj* self, dj* _Right)
	{
		return *(long*)self == *(long*)_Right;
	}

    internal static unsafe dk* InitDkFromPointer(dk* self, ulong* _Parg, _Container_base0* _Pvector)
	{
		*(long*)self = (long)_Parg;
		return self;
	}

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool EqualDk(dk* self, dk* _Right)
	{
		return *(long*)self == *(long*)_Right;
	}

    internal static unsafe dl* InitDlFromPointer(dl* self, di* _Parg, _Container_base0* _Pvector)
	{
		*(long*)self = (long)_Parg;
		return self;
	}

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool EqualDl(dl* self, dl* _Right)
	{
		return *(long*)self == *(long*)_Right;
	}

    internal static unsafe ew* ReturnEw(ew* self, dp _Parg)
	{
		return self;
	}

    internal static unsafe void NoOpDmPair(dm* self, dm* other)
	{
	}

    /// <summary>
    /// Passes self to dsa as an et. This works because dn and et both keep a node pointer in their
    /// first eight bytes (see InitDnFromNode and InitEtFromNode). Returns self.
    /// </summary>
    internal static unsafe dn* ResetDn(dn* self)
	{
		dsa((et*)self);
		return self;
	}

    internal static unsafe void NoOpDjPair(dj* self, dj* other)
	{
	}

    internal static unsafe void NoOpDkPair(dk* self, dk* other)
	{
	}

    internal static unsafe void NoOpDlPair(dl* self, dl* other)
	{
	}

    internal static unsafe ds* ForwardDs(ds* _Val)
	{
		return _Val;
	}

    internal static unsafe di* ForwardDi2(di* _Val)
	{
		return _Val;
	}

    /// <summary>
    /// Delegates to dsj with a default non-scalar tag, the same tag type NonscalarTagDs yields for
    /// ds ranges, and returns dsj's result.
    /// </summary>
    internal static unsafe ds* CopyDsRange(ds* _First, ds* _Last, ds* _Dest)
	{
		_Nonscalar_ptr_iterator_tag _Dest_Category = default(_Nonscalar_ptr_iterator_tag);
		return dsj(_First, _Last, _Dest, _Dest_Category);
	}

    internal static unsafe dy* ForwardDy(dy* _Val)
	{
		return _Val;
	}

    internal static unsafe void NoOpEoDy(NativeStructFive* _Alval, dy* _Pdest)
	{
	}

    /// <summary>
    /// Reinterprets the address from GetDyFromDx, which lies 24 bytes into a node, as a ulong slot.
    /// </summary>
    internal static unsafe ulong* CastDyToUlongPointer(dy* _Val)
	{
		return (ulong*)_Val;
	}

    internal static unsafe void DestroyUlongRange(ulong* _First, ulong* _Last, NativeStructTwo* _Al)
	{
	}

    internal static unsafe void DestroyDiRange(di* _First, di* _Last, NativeStructThree* _Al)
	{
	}

    internal static unsafe void DestroyBlockRange(SymbolBlockItem** _First, SymbolBlockItem** _Last, NativeStructFour* _Al)
	{
	}

    internal static unsafe eu* ReturnEu(eu* self, NativeStructFive* allocator)
	{
		return self;
	}

    internal static unsafe void NoOpEoPtr(NativeStructFive* self, dy* _Ptr)
	{
	}

    internal static unsafe ds* ForwardDsArg(ds* _Arg)
	{
		return _Arg;
	}

    internal static unsafe ds* ForwardDsArg2(ds* _Arg)
	{
		return _Arg;
	}

    internal static unsafe di* ForwardDiArg(di* _Arg)
	{
		return _Arg;
	}

    internal static unsafe di* ForwardDiArg2(di* _Arg)
	{
		return _Arg;
	}

    /// <summary>
    /// Tag values carry no data; only their type matters. ds and di ranges get the non-scalar tag,
    /// while ulong, int and pointer ranges get the scalar one, and that type is what picks among
    /// the tagged Destroy* and NoOp* overloads.
    /// </summary>
    internal static unsafe _Nonscalar_ptr_iterator_tag NonscalarTagDs(ds* first, ds* last)
	{
		_Nonscalar_ptr_iterator_tag result = default(_Nonscalar_ptr_iterator_tag);
		return result;
	}

    internal static unsafe _Scalar_ptr_iterator_tag ScalarTagUlong(ulong* first, ulong* last)
	{
		_Scalar_ptr_iterator_tag result = default(_Scalar_ptr_iterator_tag);
		return result;
	}

    internal static unsafe _Nonscalar_ptr_iterator_tag NonscalarTagDi(di* first, di* last)
	{
		_Nonscalar_ptr_iterator_tag result = default(_Nonscalar_ptr_iterator_tag);
		return result;
	}

    internal static unsafe _Scalar_ptr_iterator_tag ScalarTagBlock(SymbolBlockItem** first, SymbolBlockItem** last)
	{
		_Scalar_ptr_iterator_tag result = default(_Scalar_ptr_iterator_tag);
		return result;
	}

    /// <summary>
    /// Forwards to dtz with the allocator, a zero argument and the non-scalar tag.
    /// CopyDiRangeWithAlloc does the same through duc for di elements.
    /// </summary>
    internal static unsafe ds* CopyDsRangeWithAlloc(ds* _First, ds* _Last, ds* _Dest, NativeStructOne* _Al)
	{
		_Nonscalar_ptr_iterator_tag _Dest_Category = default(_Nonscalar_ptr_iterator_tag);
		return dtz(_First, _Last, _Dest, _Al, 0L, _Dest_Category);
	}

    internal static unsafe void DestroyUlongRange(ulong* _First, ulong* _Last, NativeStructTwo* _Al, _Scalar_ptr_iterator_tag __unnamed003)
	{
	}

    internal static unsafe di* CopyDiRangeWithAlloc(di* _First, di* _Last, di* _Dest, NativeStructThree* _Al)
	{
		_Nonscalar_ptr_iterator_tag _Dest_Category = default(_Nonscalar_ptr_iterator_tag);
		return duc(_First, _Last, _Dest, _Al, 0L, _Dest_Category);
	}

    internal static unsafe void DestroyDiRange(di* _First, di* _Last, NativeStructThree* _Al, _Nonscalar_ptr_iterator_tag __unnamed003)
	{
	}

    internal static unsafe void DestroyBlockRange(SymbolBlockItem** _First, SymbolBlockItem** _Last, NativeStructFour* _Al, _Scalar_ptr_iterator_tag __unnamed003)
	{
	}

    internal static unsafe void NoOpDyPtr(dy* _Ptr)
	{
	}

    /// <summary>
    /// Reads back the pointer stored by InitDhFromPointer.
    /// </summary>
    internal static unsafe SymbolBlockItem** GetBlockPointerFromDh(dh* self)
	{
		return (SymbolBlockItem**)(*(long*)self);
	}

    internal static unsafe ds* ForwardDsArg3(ds* _Arg)
	{
		return _Arg;
	}

    internal static unsafe di* ForwardDiArg3(di* _Arg)
	{
		return _Arg;
	}

    /// <summary>
    /// Returns null whatever value is passed; NullDi, NullIntPtr and NullVertexPtr do the same.
    /// </summary>
    internal static unsafe ds* NullDs(ds* value)
	{
		return null;
	}

    internal static unsafe di* NullDi(di* value)
	{
		return null;
	}

    internal static unsafe void NoOpEdDi(NativeStructThree* _Alval, di* _Pdest)
	{
	}

    internal static unsafe void NoOpEdDiPtr(NativeStructThree* self, di* _Ptr)
	{
	}

    internal static unsafe void NoOpDi(di* _Ptr)
	{
	}

    internal static unsafe ds* ForwardDsArg4(ds* _Arg)
	{
		return _Arg;
	}

    internal static unsafe di* ForwardDiArg4(di* _Arg)
	{
		return _Arg;
	}

    /// <summary>
    /// Two-argument overload with an empty body. The failure paths of the Construct* helpers call
    /// it, and it releases nothing.
    /// </summary>
    internal static unsafe void delete(void* p0, void* p1)
	{
	}

    /// <summary>
    /// Returns _Where as the construction address without allocating; the size argument does not
    /// change the result.
    /// </summary>
    internal static unsafe void* PlacementNew(ulong __unnamed000, void* _Where)
	{
		return _Where;
	}

    internal static unsafe sbyte* ForwardSbytePtr(sbyte* _Arg)
	{
		return _Arg;
	}

    /// <summary>
    /// Swaps the two bytes through a temporary. Passing the same pointer twice leaves the byte
    /// unchanged.
    /// </summary>
    internal static unsafe void SwapSbyte(sbyte* _Left, sbyte* _Right)
	{
		sbyte temp = *_Left;
		*_Left = *_Right;
		*_Right = temp;
	}

	internal static double AbsDouble(double _X)
	{
		return Math.Abs(_X);
	}

    internal static unsafe void NoOpIteratorBase(_Iterator_base0* self, void* other)
	{
	}

    internal static unsafe int ReturnOne(MemoryStream* stream)
	{
		return 1;
	}

    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe NativeStructSix* OperatorPlusFs(NativeStructSix* self, NativeStructSix* other)
	{
		return self;
	}

    internal static unsafe fu* ReturnFu(fu* self, NativeStructSix* _Al)
	{
		return self;
	}

    internal static unsafe NativeStructSix* IdentityFs(NativeStructSix* self)
	{
		return self;
	}

    internal static unsafe void NoOpFu(fu* self)
	{
	}

    /// <summary>
    /// Copies _Count bytes from _First2 into _First1 and returns _First1, since memmove returns its
    /// destination. Overlapping ranges are allowed, and a count of zero copies nothing.
    /// </summary>
    internal static unsafe sbyte* CopyBytes(sbyte* _First1, sbyte* _First2, ulong _Count)
	{
		return (sbyte*)memmove(_First1, _First2, _Count);
	}

    /// <summary>
    /// The elements here are single bytes, so the limit is the whole ulong range.
    /// </summary>
    internal static unsafe ulong MaxSizeFs(NativeStructSix* self)
	{
		return ulong.MaxValue;
	}

    internal static unsafe ulong MaxSizeFr(fr* self)
	{
		return 18446744073709551614uL;
	}

    internal static unsafe void DeallocateSbyte(NativeStructSix* self, sbyte* _Ptr, ulong __unnamed001)
	{
		delete(_Ptr);
	}

    internal static unsafe void AssignSbyte(sbyte* _Left, sbyte* _Right)
	{
		*(sbyte*)_Left = *(sbyte*)_Right;
	}

    internal static void NoOpStatic()
	{
	}

    internal static unsafe void NoOpTimer(GTimer* timer)
	{
	}

    /// <summary>
    /// 4-byte stride: base 1000 with _Pos 5 gives 1020. MaxSizeGb and MaxSizeGj return
    /// ulong.MaxValue / 4, rounded down, to match.
    /// </summary>
    internal static unsafe int* GetIntAt(gb* self, ulong _Pos)
	{
		return (int*)((long)(_Pos * 4uL) + *(long*)self);
	}

    internal static unsafe CArc2d* GetArc2dFromGf(gf* self)
	{
		return (CArc2d*)(*(long*)self);
	}

    internal static unsafe CArc2d* GetArc2dFromGfAlt(gf* self)
	{
		return (CArc2d*)(*(long*)self);
	}

    /// <summary>
    /// Sets the stored pointer to zero, after which GetCurve3dFromGg returns null for this gg.
    /// </summary>
    internal static unsafe gg* ResetGg(gg* self)
	{
		*(long*)self = 0L;
		return self;
	}

    internal static unsafe CPlaneCurve3d* GetCurve3dFromGg(gg* self)
	{
		return (CPlaneCurve3d*)(*(long*)self);
	}

    internal static unsafe CPlaneCurve3d* GetCurve3dFromGgAlt(gg* self)
	{
		return (CPlaneCurve3d*)(*(long*)self);
	}

    internal static unsafe void NoOpGaVertexRange(ga* self, CPolyhedralVertex** first, CPolyhedralVertex** last)
	{
	}

    internal static unsafe void NoOpGl(gl* self)
	{
	}

    internal static unsafe NativeStructSeven* ForwardGh(NativeStructSeven* self)
	{
		return self;
	}

    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe NativeStructSeven* OperatorPlusGh(NativeStructSeven* self, NativeStructSeven* other)
	{
		return self;
	}

    internal static unsafe void NoOpGbIntRange(gb* self, int* first, int* last)
	{
	}

    internal static unsafe void NoOpGm(gm* self)
	{
	}

    internal static unsafe NativeStructEight* ForwardGj(NativeStructEight* self)
	{
		return self;
	}

    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe NativeStructEight* OperatorPlusGj(NativeStructEight* self, NativeStructEight* other)
	{
		return self;
	}

    internal static unsafe ulong MaxSizeGb(gb* self)
	{
		return 4611686018427387903uL;
	}

    internal static unsafe void DestroyIntRange(gb* self, int* _First, int* _Last)
	{
	}

    internal static unsafe void DeallocateInt(NativeStructEight* self, int* _Ptr, ulong __unnamed001)
	{
		delete(_Ptr);
	}

    internal static unsafe ulong MaxSizeGj(NativeStructEight* self)
	{
		return 4611686018427387903uL;
	}

    internal static unsafe CPolyhedralVertex** ForwardVertexPtr(CPolyhedralVertex** _Val)
	{
		return _Val;
	}

    internal static unsafe CPolyhedralVertex** ForwardVertexPtrAlt(CPolyhedralVertex** _Arg)
	{
		return _Arg;
	}

    /// <summary>
    /// Copies the pointer held at _Src into the slot at _Pdest. A null _Pdest skips the copy and
    /// still counts as success. The flag turns true only after the copy, so the finally block
    /// reaches the cleanup call only when the copy throws, and that call goes to the empty
    /// two-argument delete. Every Construct* helper below has this shape for its element type.
    /// </summary>
    internal static unsafe void ConstructVertexPtr(NativeStructSeven* _Alval, CPolyhedralVertex** _Pdest, CPolyhedralVertex** _Src)
	{
		CPolyhedralVertex** ptr = _Pdest;
		bool flag = false;
		try
		{
			if (_Pdest != null)
			{
				*(long*)_Pdest = *(long*)_Src;
			}
			flag = true;
		}
		finally
		{
			if (!flag)
			{
				delete(ptr, _Pdest);
			}
		}
	}

    internal static unsafe int* ForwardIntPtr(int* _Val)
	{
		return _Val;
	}

    internal static unsafe int* ForwardIntPtrAlt(int* _Arg)
	{
		return _Arg;
	}

    internal static unsafe void ConstructIntPtr(NativeStructEight* _Alval, int* _Pdest, int* _Src)
	{
		int* ptr = _Pdest;
		bool flag = false;
		try
		{
			if (_Pdest != null)
			{
				*_Pdest = *_Src;
			}
			flag = true;
		}
		finally
		{
			if (!flag)
			{
				delete(ptr, _Pdest);
			}
		}
	}

    internal static unsafe int* ForwardIntPtrThird(int* _Val)
	{
		return _Val;
	}

    internal static unsafe void ConstructIntPtrAlt(NativeStructEight* _Alval, int* _Pdest, int* _Src)
	{
		int* ptr = _Pdest;
		bool flag = false;
		try
		{
			if (_Pdest != null)
			{
				*_Pdest = *_Src;
			}
			flag = true;
		}
		finally
		{
			if (!flag)
			{
				delete(ptr, _Pdest);
			}
		}
	}

    /// <summary>
    /// Keeps a second copy of _Pdest as v and hands both to the cleanup call; otherwise it behaves
    /// like ConstructIntPtr.
    /// </summary>
    internal static unsafe void ConstructIntPtrBackup(NativeStructEight* _Alval, int* _Pdest, int* _Src)
	{
		void* v = _Pdest;
		int* ptr = _Pdest;
		bool flag = false;
		try
		{
			if (_Pdest != null)
			{
				*_Pdest = *_Src;
			}
			flag = true;
		}
		finally
		{
			if (!flag)
			{
				delete(ptr, v);
			}
		}
	}

    internal static unsafe void NoOpIntRange(int* _First, int* _Last, NativeStructEight* _Al)
	{
	}

    internal static unsafe void ConstructVertexPtrAlt(NativeStructSeven* allocator, CPolyhedralVertex** _Ptr, CPolyhedralVertex** _Val)
	{
		CPolyhedralVertex** ptr = _Ptr;
		bool flag = false;
		try
		{
			if (_Ptr != null)
			{
				*(long*)_Ptr = *(long*)_Val;
			}
			flag = true;
		}
		finally
		{
			if (!flag)
			{
				delete(ptr, _Ptr);
			}
		}
	}

    internal static unsafe void ConstructIntPtrThird(NativeStructEight* allocator, int* _Ptr, int* _Val)
	{
		void* v = _Ptr;
		int* ptr = _Ptr;
		bool flag = false;
		try
		{
			if (_Ptr != null)
			{
				*_Ptr = *_Val;
			}
			flag = true;
		}
		finally
		{
			if (!flag)
			{
				delete(ptr, v);
			}
		}
	}

    internal static unsafe void ConstructIntPtrFourth(NativeStructEight* allocator, int* _Ptr, int* _Val)
	{
		int* ptr = _Ptr;
		bool flag = false;
		try
		{
			if (_Ptr != null)
			{
				*_Ptr = *_Val;
			}
			flag = true;
		}
		finally
		{
			if (!flag)
			{
				delete(ptr, _Ptr);
			}
		}
	}

    internal static unsafe int* ForwardIntPtrFourth(int* _Arg)
	{
		return _Arg;
	}

    internal static unsafe void ConstructIntPtrFifth(NativeStructEight* allocator, int* _Ptr, int* _Val)
	{
		int* ptr = _Ptr;
		bool flag = false;
		try
		{
			if (_Ptr != null)
			{
				*_Ptr = *_Val;
			}
			flag = true;
		}
		finally
		{
			if (!flag)
			{
				delete(ptr, _Ptr);
			}
		}
	}

    internal static unsafe int* ForwardIntPtrFifth(int* _Arg)
	{
		return _Arg;
	}

    internal static unsafe _Scalar_ptr_iterator_tag ScalarTagInt(int* first, int* last)
	{
		_Scalar_ptr_iterator_tag result = default(_Scalar_ptr_iterator_tag);
		return result;
	}

    internal static unsafe void NoOpIntRange(int* _First, int* _Last, NativeStructEight* _Al, _Scalar_ptr_iterator_tag __unnamed003)
	{
	}

    internal static unsafe void ConstructIntSimple(int* _Ptr, int* _Val)
	{
		void* v = _Ptr;
		int* ptr = _Ptr;
		bool flag = false;
		try
		{
			if (_Ptr != null)
			{
				*_Ptr = *_Val;
			}
			flag = true;
		}
		finally
		{
			if (!flag)
			{
				delete(ptr, v);
			}
		}
	}

    internal static unsafe int* NullIntPtr(int* value)
	{
		return null;
	}

    internal static unsafe CPolyhedralVertex** NullVertexPtr(CPolyhedralVertex** value)
	{
		return null;
	}

    internal static unsafe void DestroyVertexRange(CPolyhedralVertex** _First, CPolyhedralVertex** _Last, NativeStructSeven* _Al, _Scalar_ptr_iterator_tag __unnamed003)
	{
	}

    internal static unsafe _Scalar_ptr_iterator_tag ScalarTagVertex(CPolyhedralVertex** first, CPolyhedralVertex** last)
	{
		_Scalar_ptr_iterator_tag result = default(_Scalar_ptr_iterator_tag);
		return result;
	}

    internal static unsafe void DestroyVertexRangeAlt(CPolyhedralVertex** _First, CPolyhedralVertex** _Last, NativeStructSeven* _Al)
	{
	}

    internal static unsafe void NoOpGaVertexRangeAlt(ga* self, CPolyhedralVertex** _First, CPolyhedralVertex** _Last)
	{
	}

    internal static unsafe void DeallocateVertex(NativeStructSeven* self, CPolyhedralVertex** _Ptr, ulong __unnamed001)
	{
		delete(_Ptr);
	}

    /// <summary>
    /// ulong.MaxValue / 8, rounded down, the limit for arrays of 8-byte vertex pointers; MaxSizeGa
    /// returns the same value.
    /// </summary>
    internal static unsafe ulong MaxSizeGh(NativeStructSeven* self)
	{
		return 2305843009213693951uL;
	}

    internal static unsafe ulong MaxSizeGa(ga* self)
	{
		return 2305843009213693951uL;
	}

    /// <summary>
    /// The test is strict, so |value| must lie below eps. An eps of zero or less makes every input
    /// false, and a NaN value is false too.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNearZeroPtr(double* typeData, double eps)
	{
		return Math.Abs(*typeData) < eps;
	}

    /// <summary>
    /// Tolerance test for two doubles. The tolerance is dEpsilon when it is nonzero, and a relative
    /// value derived from dVal1 when it is zero.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool AreNearlyEqual(double dVal1, double dVal2, double dEpsilon)
	{
		// A zero epsilon becomes 1e-12 times |dVal1|, with a floor of 1e-12. For dVal1 = 5e6 the
		// tolerance is 5e-6, while for dVal1 = 0.5 the product 5e-13 is raised to 1e-12. Only
		// dVal1 scales it, so swapping the arguments can change the answer.
		if (dEpsilon == 0.0)
		{
			dEpsilon = dVal1 * 1E-12;
			if (dEpsilon < 0.0)
			{
				dEpsilon = -dEpsilon;
			}
			if (dEpsilon < 1E-12)
			{
				dEpsilon = 1E-12;
			}
		}
		// Subtracting the smaller value from the larger keeps the difference non-negative without
		// Math.Abs. For example, 5e6 and 5e6 + 4e-6 differ by 4e-6, which is within 5e-6, so the
		// result is true. If either value is NaN, both comparisons fail and the result is false.
		if (dVal1 > dVal2)
		{
			return dVal1 - dVal2 <= dEpsilon;
		}
		return dVal2 - dVal1 <= dEpsilon;
	}

    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe jk* OperatorPlusJk(jk* self, jk* other)
	{
		return self;
	}

    internal static unsafe _Ignore* ForwardIgnore(_Ignore* self)
	{
		return self;
	}

    internal static unsafe CCurve3d* GetCurve3dFromJr(jr* self)
	{
		return (CCurve3d*)(*(long*)self);
	}

    internal static unsafe CCurve2d* GetCurve2dFromJs(js* self)
	{
		return (CCurve2d*)(*(long*)self);
	}

    /// <summary>
    /// jo stores gb values 32 bytes apart, and each gb can then be indexed with GetIntAt.
    /// </summary>
    internal static unsafe gb* GetGbAt(jo* self, ulong _Pos)
	{
		return (gb*)((long)(_Pos * 32uL) + *(long*)self);
	}

    internal static unsafe double* GetDoubleAt(hs* self, ulong _Pos)
	{
		return (double*)((long)(_Pos * 8uL) + *(long*)self);
	}

    /// <summary>
    /// 24-byte stride: base 1000 with _Pos 3 gives 1072.
    /// </summary>
    internal static unsafe gc* GetGcAt(jl* self, ulong _Pos)
	{
		return (gc*)((long)(_Pos * 24uL) + *(long*)self);
	}

    internal static unsafe CPolygon* GetPolygonFromJm(jm* self)
	{
		return (CPolygon*)(*(long*)self);
	}

    internal static unsafe CPolygon* GetPolygonFromJmAlt(jm* self)
	{
		return (CPolygon*)(*(long*)self);
	}

    /// <summary>
    /// 32-byte elements, and each jw is itself indexed by GetCoedgeInfoAt.
    /// </summary>
    internal static unsafe jw* GetJwAt(fh* self, ulong _Pos)
	{
		return (jw*)((long)(_Pos * 32uL) + *(long*)self);
	}

    /// <summary>
    /// Stride of one: the index is added to the base directly.
    /// </summary>
    internal static unsafe byte* GetByteAt(jx* self, ulong _Pos)
	{
		return (byte*)(*(long*)self + (long)_Pos);
	}

    /// <summary>
    /// 12-byte stride: base 1000 with _Pos 4 gives 1048.
    /// </summary>
    internal static unsafe CoedgeInfo* GetCoedgeInfoAt(jw* self, ulong _Pos)
	{
		return (CoedgeInfo*)((long)(_Pos * 12uL) + *(long*)self);
	}

    /// <summary>
    /// Delegates to egk. GetJyAt reads the same jn buffer in 8-byte slots, and GetLoopFromJy turns
    /// each slot into a CLoop pointer.
    /// </summary>
    internal static unsafe void ClearJn(jn* self)
	{
		egk(self);
	}

    internal static unsafe jy* GetJyAt(jn* self, ulong _Pos)
	{
		return (jy*)((long)(_Pos * 8uL) + *(long*)self);
	}

    internal static unsafe jy* GetJyAtAlt(jn* self, ulong _Pos)
	{
		return (jy*)((long)(_Pos * 8uL) + *(long*)self);
	}

    internal static unsafe CLoop* GetLoopFromJy(jy* self)
	{
		return (CLoop*)(*(long*)self);
	}

    internal static unsafe void ClearJz(jz* self)
	{
		egr(self);
	}

    /// <summary>
    /// 40-byte stride: base 1000 with _Pos 2 gives 1080.
    /// </summary>
    internal static unsafe ju* GetJuAt(jz* self, ulong _Pos)
	{
		return (ju*)((long)(_Pos * 40uL) + *(long*)self);
	}

    /// <summary>
    /// Zeroes the stored pointer, so GetEllipse2dFromKa then returns null.
    /// </summary>
    internal static unsafe ka* ResetKa(ka* self)
	{
		*(long*)self = 0L;
		return self;
	}

    internal static unsafe CEllipse2d* GetEllipse2dFromKa(ka* self)
	{
		return (CEllipse2d*)(*(long*)self);
	}

    internal static unsafe CPlane* GetPlaneFromKb(kb* self)
	{
		return (CPlane*)(*(long*)self);
	}

    internal static unsafe CPlane* GetPlaneFromKbAlt(kb* self)
	{
		return (CPlane*)(*(long*)self);
	}

    internal static unsafe void NoOpHgRange(hg* self, hd* first, hd* last)
	{
	}

    internal static unsafe void NoOpKv(kv* self)
	{
	}

    internal static unsafe NativeSwapperOne* ForwardKc(NativeSwapperOne* self)
	{
		return self;
	}

    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe NativeSwapperOne* OperatorPlusKc(NativeSwapperOne* self, NativeSwapperOne* other)
	{
		return self;
	}

    /// <summary>
    /// True when the first eight bytes are nonzero, meaning a pointer is held.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HasValueJp(jp* self)
	{
		return *(long*)self != 0;
	}

    internal static unsafe void NoOpJoRange(jo* self, gb* first, gb* last)
	{
	}

    internal static unsafe void NoOpKw(kw* self)
	{
	}

    internal static unsafe NativeSwapperTwo* ForwardKf(NativeSwapperTwo* self)
	{
		return self;
	}

    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe NativeSwapperTwo* OperatorPlusKf(NativeSwapperTwo* self, NativeSwapperTwo* other)
	{
		return self;
	}

    /// <summary>
    /// Returns self unchanged, as ForwardKc and ForwardKf do.
    /// </summary>
    internal static unsafe NativeSwapperThree* ForwardKh(NativeSwapperThree* self)
	{
		return self;
	}
}
