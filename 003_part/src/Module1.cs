/*
 * Helpers that work on raw container, string and date memory through fixed byte offsets: list and
 * vector iterators, vectors of list positions, strings, Phone and PhoneLine records, hash maps,
 * COleDateTime and COleDateTimeSpan arithmetic, string formatting wrappers, and registration of
 * exit callbacks. The vectors handled here keep a word at offset 0 that iterators copy as their
 * owner, the allocator at 8, the first element at 12, one past the last at 16 and the end of
 * storage at 20. Element counts are the byte span divided by the element size. Iterators hold the
 * owner word at 0 and the element pointer at 4. The checked operations call
 * _invalid_parameter_noinfo when an owner or range check fails. Phones and PhonesLines assignment
 * copies the vector first, then each embedded hash map.
 */
using System;
using Microsoft.VisualC;
using System.Runtime.CompilerServices;


internal partial class Module1
{
    /// <summary>
    /// Treats the list iterator's storage as a const_iterator and passes it to cxk. It then returns
    /// the same pointer so the caller can chain on it.
    /// </summary>
    internal static unsafe std.list.iterator* list_iterator_ctor(std.list.iterator* e)
    {
        cxk((std.list.const_iterator*)e);
        return e;
    }
    /// <summary>
    /// Zeroes both words, the owner at offset 0 and the node pointer at 4, so the iterator refers
    /// to no list and no node.
    /// </summary>
    internal static unsafe std.list.const_iterator* list_const_iterator_ctor(std.list.const_iterator* e)
    {
        *(int*)e = 0;
        *(int*)((int)e + 4) = 0;
        return e;
    }
    /// <summary>
    /// Stores the node at offset 4, then copies the list's first word into offset 0 as the owner. A
    /// null list reports through _invalid_parameter_noinfo before that copy.
    /// </summary>
    internal static unsafe std.list.const_iterator* list_const_iterator_ctor(std.list.const_iterator* e, std._List_nod._Node* _Pnode, std.list* _Plist)
    {
        *(int*)e = 0;
        *(int*)((int)e + 4) = (int)_Pnode;
        if (_Plist == null)
            _invalid_parameter_noinfo();
        *(int*)e = *(int*)_Plist;
        return e;
    }
    /// <summary>
    /// Does the same work as the checked const_iterator constructor, storing the node at 4 and the
    /// list's first word at 0, but with no zeroing first and no null check on the list.
    /// </summary>
    internal static unsafe std.list.sc* cwx(std.list.sc* e, std._List_nod._Node* _Pnode, std.list* _Plist)
    {
        *(int*)((int)e + 4) = (int)_Pnode;
        *(int*)e = *(int*)_Plist;
        return e;
    }
    /// <summary>
    /// Sets the single word of the object to zero and returns it.
    /// </summary>
    internal static unsafe std.tx* cwy(std.tx* e)
    {
        *(int*)e = 0;
        return e;
    }
    /// <summary>
    /// Sets the single word of the object to zero and returns it.
    /// </summary>
    internal static unsafe std.ty* cwz(std.ty* e)
    {
        *(int*)e = 0;
        return e;
    }
    internal static unsafe std.tn* cxc(std.tn* e, std.tc* _Al)
    {
        void* h = @new(4u);
        std._Aux_cont* s;
        std._Aux_cont* t = (std._Aux_cont*)h;
        bool v = false;
        try
        {
            if (h != null)
            {
                *(int*)h = (int)e;
                s = (std._Aux_cont*)h;
                v = true;
            }
            else
            {
                s = null;
                v = true;
            }
        }
        finally
        {
            // Both branches of the try set v, so this delete runs only when an exception leaves
            // the try before v is set. That frees the block instead of leaking it.
            if (!v)
            {
                Module1.delete(t, h);
            }
        }
        *(int*)e = (int)s;
        return e;
    }
    /// <summary>
    /// Copies the node pointer held in _Val into the slot at _Ptr. A null destination is skipped
    /// and nothing is written.
    /// </summary>
    internal static unsafe void allocator_construct(std.allocator_Nodeptr* e, std._List_nod._Node** _Ptr, std._List_nod._Node** _Val)
    {
        if (_Ptr != null)
        {
            *(int*)_Ptr = *(int*)_Val;
        }
    }
    /// <summary>
    /// Follows the same pattern as cxc. It builds a 4-byte block that points back at e and stores
    /// the block, or null, in e's first word. The block is freed in the finally only if an
    /// exception escapes before v is set.
    /// </summary>
    internal static unsafe std.tu* cxh(std.tu* e, std.allocator_List_position* _Al)
    {
        void* h = @new(4u);
        std._Aux_cont* s;
        std._Aux_cont* t = (std._Aux_cont*)h;
        bool v = false;
        try
        {
            if (h != null)
            {
                *(int*)h = (int)e;
                s = (std._Aux_cont*)h;
                v = true;
            }
            else
            {
                s = null;
                v = true;
            }
        }
        finally
        {
            if (!v)
            {
                Module1.delete(t, h);
            }
        }
        *(int*)e = (int)s;
        return e;
    }
    /// <summary>
    /// Returns a fixed maximum element count, whatever the allocator holds.
    /// </summary>
    internal static unsafe uint allocator_max_size(std.allocator_List_position* e)
    {
        return 536870911;
    }
    /// <summary>
    /// Uses the same back-pointer block pattern as cxc, here for the list node holder. After it
    /// runs, e's first word holds a block whose only word is e's own address.
    /// </summary>
    internal static unsafe std._List_nod* _List_nod_ctor(std._List_nod* e, std.tc* _Al)
    {
        void* h = @new(4u);
        std._Aux_cont* s;
        std._Aux_cont* t = (std._Aux_cont*)h;
        bool v = false;
        try
        {
            if (h != null)
            {
                *(int*)h = (int)e;
                s = (std._Aux_cont*)h;
                v = true;
            }
            else
            {
                s = null;
                v = true;
            }
        }
        finally
        {
            if (!v)
            {
                Module1.delete(t, h);
            }
        }
        *(int*)e = (int)s;
        return e;
    }
    /// <summary>
    /// Reads the first element pointer at offset 12 and checks that it does not pass the last
    /// pointer at 16. It then fills the iterator with the vector's owner word and that pointer. The
    /// iterator's owner is zeroed first, so it holds no owner until the check has run.
    /// </summary>
    internal static unsafe std.vector_List_position_iterator* vector_begin(std.vector_List_position* e, std.vector_List_position_iterator* h)
    {
        stdext.sy._List_position* s = (stdext.sy._List_position*)(*(int*)((int)e + 12));
        *(int*)h = 0;
        if (!((uint)s <= (uint)(*(int*)((int)e + 16))))
            _invalid_parameter_noinfo();
        *(int*)h = *(int*)e;
        *(int*)((int)h + 4) = (int)s;
        return h;
    }
    /// <summary>
    /// Mirrors vector_begin, but uses the one-past-last pointer at 16 and checks that the first
    /// pointer at 12 is not above it.
    /// </summary>
    internal static unsafe std.vector_List_position_iterator* vector_end(std.vector_List_position* e, std.vector_List_position_iterator* h)
    {
        stdext.sy._List_position* s = (stdext.sy._List_position*)(*(int*)((int)e + 16));
        *(int*)h = 0;
        if (!((uint)(*(int*)((int)e + 12)) <= (uint)s))
            _invalid_parameter_noinfo();
        *(int*)h = *(int*)e;
        *(int*)((int)h + 4) = (int)s;
        return h;
    }
    /// <summary>
    /// Forwards all arguments to vector__Insert_n, which does the insertion of _Count copies of
    /// _Val before _Where.
    /// </summary>
    internal static unsafe void vector_insert(std.vector_List_position* e, std.vector_List_position_const_iterator _Where, uint _Count, stdext.sy._List_position* _Val)
    {
        vector__Insert_n(e, _Where, _Count, _Val);
    }
    internal static unsafe uint list_max_size(std.list* e)
    {
        return 536870911;
    }
    /// <summary>
    /// Uses the same back-pointer block pattern as cxc. A 4-byte block holding e's address is
    /// stored in e's first word, or null if the allocation returns null.
    /// </summary>
    internal static unsafe std.tp* cxt(std.tp* e, std.tc* _Al)
    {
        void* h = @new(4u);
        std._Aux_cont* s;
        std._Aux_cont* t = (std._Aux_cont*)h;
        bool v = false;
        try
        {
            if (h != null)
            {
                *(int*)h = (int)e;
                s = (std._Aux_cont*)h;
                v = true;
            }
            else
            {
                s = null;
                v = true;
            }
        }
        finally
        {
            if (!v)
            {
                Module1.delete(t, h);
            }
        }
        *(int*)e = (int)s;
        return e;
    }
    /// <summary>
    /// Builds a checked iterator. _Pvector must be non-null and _Ptr must lie within [first, last],
    /// inclusive of the end. Otherwise _invalid_parameter_noinfo is called. Example: first 0x1000
    /// and last 0x1010 accept _Ptr 0x1010 but reject 0x1018.
    /// </summary>
    internal static unsafe std.vector_List_position_iterator* vector_iterator_ctor(std.vector_List_position_iterator* e, stdext.sy._List_position* _Ptr, std._Container_base_aux* _Pvector)
    {
        *(int*)e = 0;
        if (_Pvector == null || !((uint)(*(int*)((int)_Pvector + 12)) <= (uint)_Ptr)
            ||
        !((uint)_Ptr <= (uint)(*(int*)((int)_Pvector + 16))))
        _invalid_parameter_noinfo();

        *(int*)e = *(int*)_Pvector;
        *(int*)((int)e + 4) = (int)_Ptr;
        return e;
    }
    /// <summary>
    /// Both iterators must share the same non-zero owner word, or _invalid_parameter_noinfo is
    /// called. After that check, only the element pointers at offset 4 are compared.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe Boolean vector_const_iterator_not_equal(std.vector_List_position_const_iterator* e, std.vector_List_position_const_iterator* _Right)
    {
        uint h = (uint)(*(int*)e);
        int s;
        if (h == 0U)
            s = 0;
        else
            s = 1;
        if (s == 0 || ((int)h != (*(int*)_Right)))
            _invalid_parameter_noinfo();
        return *(int*)((int)e + 4) != *(int*)((int)_Right + 4);
    }
    internal static unsafe uint allocator_max_size(std.tc* e)
    {
        return 536870911;
    }
    /// <summary>
    /// Computes the capacity as (end of storage minus first) shifted right by 3, that is, divided
    /// by an 8-byte element. Example: first 0x1000 and end 0x1040 give 64 bytes and so 8 elements.
    /// A null first pointer gives 0 without reading the end pointer.
    /// </summary>
    internal static unsafe uint vector_capacity(std.vector_List_position* e)
    {
        uint h = (uint)(*(int*)((int)e + 12));
        int s;
        if (h == 0U)
            s = 0;
        else
            s = *(int*)((int)e + 20) - (int)h >> 3;
        return (uint)s;
    }
    /// <summary>
    /// Applies the same owner and range checks as vector_iterator_ctor, but produces a const
    /// iterator. A null _Pvector, or a _Ptr outside [first, last], reports an invalid parameter.
    /// </summary>
    internal static unsafe std.vector_List_position_const_iterator* vector_const_iterator_ctor(std.vector_List_position_const_iterator* e, stdext.sy._List_position* _Ptr, std._Container_base_aux* _Pvector)
    {
        *(int*)e = 0;
        if (_Pvector == null
        || !((uint)(*(int*)((int)_Pvector + 12)) <= (uint)_Ptr)
        || !((uint)_Ptr <= (uint)(*(int*)((int)_Pvector + 16)))
        )
            _invalid_parameter_noinfo();
        *(int*)e = *(int*)_Pvector;
        *(int*)((int)e + 4) = (int)_Ptr;
        return e;
    }
    /// <summary>
    /// Runs the same owner check as vector_const_iterator_not_equal. It returns true when both
    /// element pointers at offset 4 match.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe Boolean vector_const_iterator_equal(std.vector_List_position_const_iterator* e, std.vector_List_position_const_iterator* _Right)
    {
        uint h = (uint)(*(int*)e);
        int s;
        if (h == 0U)
            s = 0;
        else
            s = 1;
        if (s == 0 || ((int)h != (*(int*)_Right)))
            _invalid_parameter_noinfo();
        return *(int*)((int)e + 4) == *(int*)((int)_Right + 4);
    }
    internal static unsafe std.ua* cyd(std.ua* e)
    {
        *(int*)e = 0;
        return e;
    }
    internal static unsafe std.ub* cye(std.ub* e)
    {
        *(int*)e = 0;
        return e;
    }
    internal static unsafe std.allocator_List_position* allocator_ctor(std.allocator_List_position* e, std.tc* h)
    {
        return e;
    }
    /// <summary>
    /// XORs the key with a fixed constant. This is a one-to-one mapping, so equal keys always hash
    /// equally and distinct keys never collide before bucket reduction.
    /// </summary>
    internal static unsafe uint hash_value(uint *_Keyval)
    {
        return (uint)(*(int*)_Keyval ^ -559038737);
    }
    /// <summary>
    /// Does nothing. A raw node holds nothing that needs teardown here.
    /// </summary>
    internal static unsafe void _Destroy(std._List_nod._Node* _Ptr)
    {
    }
    internal static unsafe void _Destroy(std._List_nod._Node** _Ptr)
    {
    }
    internal static unsafe void _Destroy_range(stdext.sy._List_position* _First, stdext.sy._List_position* _Last, std.allocator_List_position* _Al)
    {
    }
    /// <summary>
    /// Always reports equality, so any two allocators of this type count as interchangeable.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe Boolean allocator_equal(std.tc* e, std.tc* h)
    {
        return true;
    }
    /// <summary>
    /// Passes a default forward_iterator_tag, which selects the list__Insert overload for iterator
    /// ranges. It inserts [_First, _Last) before _Where.
    /// </summary>
    internal static unsafe void list_insert(std.list* e, std.list.const_iterator _Where, std.list.const_iterator _First, std.list.const_iterator _Last)
    {
        std.forward_iterator_tag h;
        Module1.list__Insert(e, _Where, _First, _Last, h);
    }
    internal static unsafe std.allocator_Nodeptr* allocator_ctor(std.allocator_Nodeptr* e, std.tc* h)
    {
        return e;
    }
    /// <summary>
    /// Copies the pointer from _Val into _Ptr's slot. It skips the write when _Ptr is null, like
    /// allocator_construct.
    /// </summary>
    internal static unsafe void _Construct(std._List_nod._Node** _Ptr, std._List_nod._Node** _Val)
    {
        if (_Ptr != null)
        {
            *(int*)_Ptr = *(int*)_Val;
        }
    }
    internal static unsafe std.hj* allocator_ctor(std.hj* e, std.allocator_List_position* h)
    {
        return e;
    }
    internal static unsafe std.tq* allocator_ctor(std.tq* e, std.tc* h)
    {
        return e;
    }
    internal static unsafe std.hj* allocator_ctor(std.hj* e, std.tc* h)
    {
        return e;
    }
    /// <summary>
    /// Returns a default _Nonscalar_ptr_iterator_tag. Callers pass it on to pick the tagged
    /// _Destroy_range overload.
    /// </summary>
    internal static unsafe std._Nonscalar_ptr_iterator_tag _Ptr_cat(stdext.sy._List_position** e, stdext.sy._List_position** h)
    {
        std._Nonscalar_ptr_iterator_tag s;
        return s;
    }
    internal static unsafe void _Destroy_range(stdext.sy._List_position* _First, stdext.sy._List_position* _Last, std.allocator_List_position* _Al, std._Nonscalar_ptr_iterator_tag __unnamed003)
    {
    }
    internal static unsafe std.bidirectional_iterator_tag* _Iter_cat(std.bidirectional_iterator_tag* e, std.list.const_iterator* h)
    {
        return e;
    }
    /// <summary>
    /// Reads the raw element pointer stored in the iterator's first word.
    /// </summary>
    internal static unsafe stdext.sy._List_position* _Checked_base(stdext.sy._List_position** _It)
    {
        return (stdext.sy._List_position*)(*(int*)_It);
    }
    internal static unsafe std.random_access_iterator_tag* _Iter_random(std.random_access_iterator_tag* e, stdext.sy._List_position** h, stdext.sy._List_position** s)
    {
        return e;
    }
    internal static unsafe std._Undefined_move_tag _Move_cat(stdext.sy._List_position** e)
    {
        std._Undefined_move_tag h;
        return h;
    }
    internal static unsafe void allocator_destroy(std.allocator_List_position* e, stdext.sy._List_position* _Ptr)
    {
    }
    internal static unsafe stdext.sy._List_position* _Checked_base(stdext.sy._List_position** _It, std._Unchanged_checked_iterator_base_type_tag __unnamed001)
    {
        return (stdext.sy._List_position*)(*(int*)_It);
    }
    internal static unsafe void _Destroy(stdext.sy._List_position* _Ptr)
    {
    }
    /// <summary>
    /// Registers dbb through _atexit_m so that it is called at exit.
    /// </summary>
    internal static unsafe void dba()
    {
        _atexit_m((delegate*<void>)(&dbb));
    }
    /// <summary>
    /// Forwards to _vsnprintf with the caller's buffer, its size and the argument list, and returns
    /// that call's result unchanged.
    /// </summary>
    internal static unsafe int ssnprintf(sbyte* pA, uint nCount, sbyte* pFmtA, sbyte* vl)
    {
        return _vsnprintf(pA, nCount, pFmtA, vl);
    }
    /// <summary>
    /// Treats the CStdStringA as a std.basic_string and runs that destructor on the same memory.
    /// </summary>
    internal static unsafe void CStdStringA_dtor(CStdStringA* e)
    {
        basic_string_dtor((std.basic_string*)e);
    }
    internal static unsafe void dck()
    {
        _atexit_m((delegate*<void>)(&dcl));
    }
    /// <summary>
    /// Constructs the object in place as a basic_string and returns e.
    /// </summary>
    internal static unsafe CStdStringA* CStdStringA_ctor(CStdStringA* e)
    {
        basic_string_ctor((std.basic_string*)e);
        return e;
    }
    /// <summary>
    /// Replaces the contents with the C string pA through ssasn and returns e for chaining.
    /// </summary>
    internal static unsafe CStdStringA* CStdStringA_assign(CStdStringA* e, sbyte *pA)
    {
        ssasn((std.basic_string*)e, pA);
        return e;
    }
    /// <summary>
    /// Elements are 488 bytes wide. The count is (last minus first) / 488, and _Pos at or past it
    /// calls _invalid_parameter_noinfo. Example: a span of 976 bytes holds 2 elements, and _Pos 1
    /// resolves to first + 488.
    /// </summary>
    internal static unsafe CallAlertAction* vector_subscript(std.vector_CallAlertAction* e, uint _Pos)
    {
        if (_Pos >= (uint)((*(int*)((int)e + 16) - *(int*)((int)e + 12)) / 488))
            _invalid_parameter_noinfo();
        return (CallAlertAction*)((int)(_Pos * 488U) + *(int*)((int)e + 12));
    }
    internal static unsafe void CStdStringA_Format(CStdStringA* e, sbyte* szFmt, sbyte* v)
    {
        CStdStringA_Fmt(e, szFmt, v);
    }
    /// <summary>
    /// Returns the pointer to the smaller value. On a tie, arg1 is returned, because only a
    /// strictly smaller *arg2 wins.
    /// </summary>
    internal static unsafe int* SSMIN(int* arg1, int* arg2)
    {
        int* e;
        if (*arg2 < *arg1)
            e = arg2;
        else
            e = arg1;
        return e;
    }
    /// <summary>
    /// Stores the address of the caller's char pointer, not the string itself. FmtArg_call later
    /// returns that same address.
    /// </summary>
    internal static unsafe FmtArg_char_ptr* FmtArg_ctor(FmtArg_char_ptr* e, sbyte **arg)
    {
        *(int*)e = (int)arg;
        return e;
    }
    internal static unsafe sbyte **FmtArg_call(FmtArg_char_ptr* e)
    {
        return (sbyte **)(*(int*)e);
    }
    internal static unsafe void dec()
    {
        _atexit_m((delegate*<void>)(&ded));
    }
    /// <summary>
    /// Dereferences v1 and v2 and passes those words as the two format arguments to
    /// CStdStringA_Fmt.
    /// </summary>
    internal static unsafe void CStdStringA_Format(CStdStringA* e, sbyte *szFmt, sbyte**v1, sbyte**v2)
    {
        CStdStringA_Fmt(e, szFmt, *(int*)v1, *(int*)v2);
    }
    internal static unsafe void dfm()
    {
        _atexit_m((delegate*<void>)(&dfn));
    }
    /// <summary>
    /// Stores the span value in days at offset 0 and a status word at offset 8. The status is 0, or
    /// 1 when the value lies outside ±3.615897E+06.
    /// </summary>
    internal static unsafe ATL.COleDateTimeSpan* COleDateTimeSpan_ctor(ATL.COleDateTimeSpan* e, Double dblSpanSrc)
    {
        *(Double*)e = dblSpanSrc;
        *(int*)((int)e + 8) = 0;
        if (dblSpanSrc < -3.615897E+06 || dblSpanSrc > 3.615897E+06)
            *(int*)((int)e + 8) = 1;
        return e;
    }
    /// <summary>
    /// Adds a tiny offset with the span's own sign, scales by 1440, and truncates toward zero
    /// through the long cast. Example: 1/1440 stored as 0.00069444443 gives 0.99999998 without the
    /// offset, which would truncate to 0. With the offset it gives about 1.008, which truncates to
    /// 1.
    /// </summary>
    internal static unsafe Double COleDateTimeSpan_GetTotalMinutes(ATL.COleDateTimeSpan* e)
    {
        Double h;
        if (*(Double*)e < 0.0)
            h = -5.787037037037037E-06;
        else
            h = 5.787037037037037E-06;
        return (double)((long)((*(Double*)e + h) * 1440.0));
    }
    /// <summary>
    /// Can only set the status to 1. It never clears an earlier 1 back to 0, even for an in-range
    /// value.
    /// </summary>
    internal static unsafe void COleDateTimeSpan_CheckRange(ATL.COleDateTimeSpan* e)
    {
        if (*(Double*)e < -3.615897E+06 || *(Double*)e > 3.615897E+06)
            *(int*)((int)e + 8) = 1;
    }
    /// <summary>
    /// Negative dates are folded to a linear day count before subtracting, as ceiling minus the
    /// fraction below it. Example: -1.25 has ceiling -1 and becomes -1 - (-0.25) = -0.75. Then 1.5
    /// minus -1.25 yields a span of 1.5 - (-0.75) = 2.25. The result goes into h with its status
    /// set by the same range test as the span constructor.
    /// </summary>
    internal static unsafe ATL.COleDateTimeSpan* COleDateTime_subtract(ATL.COleDateTime* e, ATL.COleDateTimeSpan* h, ATL.COleDateTime* date)
    {
        Double right;
        Double left = *(Double*)e;
        Double span, rightCeiling, rightLinear, leftCeiling, leftLinear;
        if (left >= 0.0)
            leftLinear = left;
        else
        {
            leftCeiling = Math.Ceiling(left);
            leftLinear = leftCeiling - (left - leftCeiling);
        }
        right = *(Double*)date;
        if (right >= 0.0)
            rightLinear = right;
        else
        {
            rightCeiling = Math.Ceiling(right);
            rightLinear = rightCeiling - (right - rightCeiling);
        }
        span = leftLinear - rightLinear;
        *(Double*)h = span;
        *(int*)((int)h + 8) = 0;
        if (span < -3.615897E+06 || span > 3.615897E+06)
            *(int*)((int)h + 8) = 1;
        return h;
    }
    /// <summary>
    /// Applies the same fold on its own. Non-negative dates pass through unchanged. Example: -2.5
    /// has ceiling -2 and becomes -2 - (-0.5) = -1.5.
    /// </summary>
    internal static Double COleDateTime_DoubleFromDate(Double date)
    {
        if (date >= 0.0)
            return date;
        Double e = Math.Ceiling(date);
        return e - (date - e);
    }
    /// <summary>
    /// Keeps a pointer to the caller's string. FmtArg_call reads c_str from it at call time, so the
    /// string must outlive this object.
    /// </summary>
    internal static unsafe FmtArg_string* FmtArg_ctor(FmtArg_string* e, std.basic_string* arg)
    {
        *(int*)e = (int)arg;
        return e;
    }
    internal static unsafe sbyte* FmtArg_call(FmtArg_string* e)
    {
        return basic_string_c_str((std.basic_string*)(*(int*)e));
    }
    internal static unsafe void dhb()
    {
        _atexit_m((delegate*<void>)(&dhc));
    }
    /// <summary>
    /// Does nothing with the Daemon passed in.
    /// </summary>
    internal static unsafe void dhd(Daemon* e)
    {
    }
    /// <summary>
    /// Does nothing with the Daemon passed in.
    /// </summary>
    internal static unsafe void dhe(Daemon* e)
    {
    }
    /// <summary>
    /// Treats the AdminTasks object as its Daemon part and runs only Daemon_dtor on it.
    /// </summary>
    internal static unsafe void AdminTasks_dtor(AdminTasks* e)
    {
        Daemon_dtor((Daemon*)e);
    }
    /// <summary>
    /// With no arguments, the format string is assigned as it stands through ssasn. No specifier in
    /// szFmt is expanded.
    /// </summary>
    internal static unsafe void CStdStringA_Format(CStdStringA* e, sbyte* szFmt)
    {
        ssasn((std.basic_string*)e, szFmt);
    }
    /// <summary>
    /// Strings are 28 bytes wide, so the size is (last minus first) / 28.
    /// </summary>
    internal static unsafe uint vector_size(std.vector_string* e)
    {
        return (uint)((*(int*)((int)e + 16) - *(int*)((int)e + 12)) / 28);
    }
    /// <summary>
    /// Uses the same bounds check as the CallAlertAction subscript, with a 28-byte stride. Example:
    /// _Pos 2 resolves to first + 56.
    /// </summary>
    internal static unsafe std.basic_string* vector_subscript(std.vector_string* e, uint _Pos)
    {
        if (_Pos >= (uint)((*(int*)((int)e + 16) - *(int*)((int)e + 12)) / 28))
            _invalid_parameter_noinfo();
        return (std.basic_string*)((int)(_Pos * 28U) + *(int*)((int)e + 12));
    }
    /// <summary>
    /// Frees the block whose address is held in the object's first word.
    /// </summary>
    internal static unsafe void dhw(std.acr* e)
    {
        delete((void*)(*(int*)e));
    }
    /// <summary>
    /// When storage exists, destroys every string from first up to last, then frees the block. The
    /// three pointers are zeroed in both cases, so the vector ends up empty with no capacity.
    /// </summary>
    internal static unsafe void vector__Tidy(std.vector_string* e)
    {
        std.basic_string* h, s;
        uint t = (uint)(*(int*)((int)e + 12));
        if (t != 0U)
        {
            s = (std.basic_string*)(*(int*)((int)e + 16));
            h = (std.basic_string*)t;
            if (((IntPtr)h) != ((IntPtr)s))
            {
                do
                {
                    basic_string_dtor(h);
                    h = (std.basic_string*)((int)h + 28);
                }
                while (((IntPtr)h) != ((IntPtr)s));
            }
            // The address is reread from offset 12 rather than taken from t. Both hold the same
            // value here, since nothing between them writes offset 12.
            delete((void*)(*(int*)((int)e + 12)));
        }
        *(int*)((int)e + 12) = 0;
        *(int*)((int)e + 16) = 0;
        *(int*)((int)e + 20) = 0;
    }
    /// <summary>
    /// Frees the block whose address is held in the object's first word.
    /// </summary>
    internal static unsafe void dhy(std.acs* e)
    {
        delete((void*)(*(int*)e));
    }
    /// <summary>
    /// Destroys each 28-byte string in [_First, _Last). The guard keeps the do-while from touching
    /// anything when the range is empty. The vector argument is not used.
    /// </summary>
    internal static unsafe void vector__Destroy(std.vector_string* e, std.basic_string* _First, std.basic_string* _Last)
    {
        std.basic_string* h = _First
        ;
        if (((IntPtr)_First) != ((IntPtr)_Last))
        {
            do
            {
                basic_string_dtor(h);
                h = (std.basic_string*)((int)h + 28);
            }
            while (((IntPtr)h) != ((IntPtr)_Last));
        }
    }
    /// <summary>
    /// Frees the block. The element count argument is ignored.
    /// </summary>
    internal static unsafe void allocator_deallocate(std.allocator_string* e, std.basic_string* _Ptr, uint __unnamed001)
    {
        delete(_Ptr);
    }
    /// <summary>
    /// Destroys strings in [_First, _Last) at a 28-byte stride. An empty range does nothing.
    /// </summary>
    internal static unsafe void _Destroy_range(std.basic_string* _First, std.basic_string* _Last, std.allocator_string* _Al)
    {
        std.basic_string* e = _First;
        if (((IntPtr)_First) != ((IntPtr)_Last))
        {
            do
            {
                basic_string_dtor(e);
                e = (std.basic_string*)((int)e + 28);
            }
            while (((IntPtr)e) != ((IntPtr)_Last));
        }
    }
    /// <summary>
    /// Returns a default tag. Callers pass it on to choose the tagged _Destroy_range overload for
    /// strings.
    /// </summary>
    internal static unsafe std._Nonscalar_ptr_iterator_tag _Ptr_cat(std.basic_string **e, std.basic_string **h)
    {
        std._Nonscalar_ptr_iterator_tag s;
        return s;
    }
    /// <summary>
    /// Same walk as the untagged overload, but it advances _First itself instead of a copy.
    /// </summary>
    internal static unsafe void _Destroy_range(std.basic_string* _First, std.basic_string* _Last, std.allocator_string* _Al, std._Nonscalar_ptr_iterator_tag __unnamed003)
    {
        if (((IntPtr)_First) != ((IntPtr)_Last))
        {
            do
            {
                basic_string_dtor(_First);
                _First = (std.basic_string*)((int)_First + 28);
            }
            while (((IntPtr)_First) != ((IntPtr)_Last));
        }
    }
    internal static unsafe void allocator_destroy(std.allocator_string* e, std.basic_string* _Ptr)
    {
        basic_string_dtor(_Ptr);
    }
    internal static unsafe void _Destroy(std.basic_string* _Ptr)
    {
        basic_string_dtor(_Ptr);
    }
    /// <summary>
    /// Always runs the destructor. It frees the memory only when bit 0 of h is set, and it returns
    /// e in both cases.
    /// </summary>
    internal static unsafe void* basic_string_deleting_dtor(std.basic_string* e, uint h)
    {
        basic_string_dtor(e);
        if ((h & 1U) != 0U)
        {
            delete(e);
        }
        return e;
    }
    /// <summary>
    /// Registers djo through _atexit_m so that it is called at exit.
    /// </summary>
    internal static unsafe void djn()
    {
        _atexit_m((delegate*<void>)(&djo));
    }
    /// <summary>
    /// Registers dkw through _atexit_m so that it is called at exit.
    /// </summary>
    internal static unsafe void dkv()
    {
        _atexit_m((delegate*<void>)(&dkw));
    }
    /// <summary>
    /// Returns true only when the status word at offset 8 is 0 and VariantTimeToSystemTime reports
    /// success. A non-zero status skips the conversion entirely, and sysTime is not written.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe Boolean COleDateTime_GetAsSystemTime(ATL.COleDateTime* e, _SYSTEMTIME* sysTime)
    {
        int h;
        if (*(int*)((int)e + 8) == 0 && VariantTimeToSystemTime(*(Double*)e, sysTime) != 0)
            h = 1;
        else
            h = 0;
        return h != 0;
    }
    internal static unsafe void dms()
    {
        _atexit_m((delegate*<void>)(&dmt));
    }
    /// <summary>
    /// Passes year, month, day, hour, minute and second to COleDateTime_SetDateTime. Any fraction
    /// of a second in time is dropped.
    /// </summary>
    internal static unsafe ATL.COleDateTime* COleDateTime_assign(ATL.COleDateTime* e, System.DateTime time)
    {
        COleDateTime_SetDateTime(e, time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second);
        return e;
    }
    internal static unsafe void doe()
    {
        _atexit_m((delegate*<void>)(&dof));
    }
    internal static unsafe void dpq()
    {
        _atexit_m((delegate*<void>)(&dpr));
    }
    /// <summary>
    /// Calls ctr and does nothing more.
    /// </summary>
    internal static void main1()
    {
        ctr();
    }
    /// <summary>
    /// Runs TapiMonitor_dtor, then frees the object only when bit 0 of h is set. It returns e
    /// either way.
    /// </summary>
    internal static unsafe void* TapiMonitor_deleting_dtor(TapiMonitor* e, uint h)
    {
        TapiMonitor_dtor(e);
        if ((h & 1U) != 0U)
        {
            delete(e);
        }
        return e;
    }
    /// <summary>
    /// Runs TapiContext_dtor, then frees the object only when bit 0 of h is set. It returns e
    /// either way.
    /// </summary>
    internal static unsafe void* TapiContext_deleting_dtor(TapiContext* e, uint h)
    {
        TapiContext_dtor(e);
        if ((h & 1U) != 0U)
        {
            delete(e);
        }
        return e;
    }
    internal static unsafe void dra()
    {
        _atexit_m((delegate*<void>)(&drb));
    }
    /// <summary>
    /// Treats the map as its underlying hash table and destroys it with _Hash_dtor.
    /// </summary>
    internal static unsafe void hash_map_dtor(stdext.ans* e)
    {
        _Hash_dtor((stdext.amd*)(void*)((IntPtr)e));
    }
    internal static unsafe void hash_map_dtor(stdext.ant* e)
    {
        _Hash_dtor((stdext.amk*)(void*)((IntPtr)e));
    }
    internal static unsafe void hash_map_dtor(stdext.anu* e)
    {
        _Hash_dtor((stdext.amr*)(void*)((IntPtr)e));
    }
    /// <summary>
    /// The Phone vector sits at offset 0 and the hash map at 24. vector_assign makes its own
    /// self-assignment check. The map copy is skipped when both map addresses match, which happens
    /// only when e and h are the same object.
    /// </summary>
    internal static unsafe Phones* Phones_assign(Phones* e, Phones* h)
    {
        vector_assign((std.vector_Phone*)(void*)((IntPtr)e), (std.vector_Phone*)(void*)((IntPtr)h));
        stdext.ans* map;
        stdext.ans* rightMap = (stdext.ans*)((int)h + 24);
        map = (stdext.ans*)((int)e + 24);
        if (((IntPtr)map) != ((IntPtr)rightMap))
        {
            _Hash__Copy((stdext.amd*)map, (stdext.amd*)rightMap);
        }
        return e;
    }
    /// <summary>
    /// Layout used here: PhoneLine vector at 0, the first map at 24, the second map at 96, and a
    /// Tracer at 168. They are copied in that order. Each map copy is skipped on self-assignment,
    /// while Tracer_assign is always called.
    /// </summary>
    internal static unsafe PhonesLines* PhonesLines_assign(PhonesLines* e, PhonesLines* h)
    {
        vector_assign((std.vector_PhoneLine*)(void*)((IntPtr)e), (std.vector_PhoneLine*)(void*)((IntPtr)h));
        stdext.anu* map2, rightMap2;
        stdext.ant* map1;
        stdext.ant* rightMap1 = (stdext.ant*)((int)h + 24);
        map1 = (stdext.ant*)((int)e + 24);
        if (((IntPtr)map1) != ((IntPtr)rightMap1))
        {
            _Hash__Copy((stdext.amk*)(void*)((IntPtr)map1), (stdext.amk*)(void*)((IntPtr)rightMap1));
        }
        rightMap2 = (stdext.anu*)((int)h + 96);
        map2 = (stdext.anu*)((int)e + 96);
        if (((IntPtr)map2) != ((IntPtr)rightMap2))
        {
            _Hash__Copy((stdext.amr*)map2, (stdext.amr*)rightMap2);
        }
        Module1.Tracer_assign((SimpleTracer.Tracer*)((int)e + 168), (SimpleTracer.Tracer*)((int)h + 168));
        return e;
    }
    /// <summary>
    /// Copies only when the two maps are distinct objects, so self-assignment leaves the map
    /// untouched.
    /// </summary>
    internal static unsafe stdext.ans* hash_map_assign(stdext.ans* e, stdext.ans* h)
    {
        if (((IntPtr)e) != ((IntPtr)h))
        {
            _Hash__Copy((stdext.amd*)e, (stdext.amd*)h);
        }
        return e;
    }
    internal static unsafe stdext.ant* hash_map_assign(stdext.ant* e, stdext.ant* h)
    {
        if (((IntPtr)e) != ((IntPtr)h))
        {
            _Hash__Copy((stdext.amk*)e, (stdext.amk*)h);
        }
        return e;
    }
    internal static unsafe stdext.anu* hash_map_assign(stdext.anu* e, stdext.anu* h)
    {
        if (((IntPtr)e) != ((IntPtr)h))
        {
            _Hash__Copy((stdext.amr*)e, (stdext.amr*)h);
        }
        return e;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe Boolean dsh(MonitorConfig* e)
    {
        return *(byte*)((int)e + 796) != 0;
    }
    /// <summary>
    /// Copy-constructs the map by passing both objects to _Hash_ctor as their underlying hash type.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe stdext.ans* hash_map_ctor(stdext.ans* e, stdext.ans* h)
    {
        _Hash_ctor((stdext.amd*)e, (stdext.amd*)h);
        return e;
    }
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe stdext.ant* hash_map_ctor(stdext.ant* e, stdext.ant* h)
    {
        _Hash_ctor((stdext.amk*)e, (stdext.amk*)h);
        return e;
    }
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe stdext.anu* hash_map_ctor(stdext.anu* e, stdext.anu* h)
    {
        _Hash_ctor((stdext.amr*)e, (stdext.amr*)h);
        return e;
    }
    /// <summary>
    /// Handles three cases by comparing the source size with this vector's size and capacity, using
    /// 144-byte Phone elements. An empty source just clears this vector. Self-assignment returns at
    /// once.
    /// </summary>
    internal static unsafe std.vector_Phone* vector_assign(std.vector_Phone* e, std.vector_Phone* _Right)
    {
        if (((IntPtr)e) != ((IntPtr)_Right))
        {
            int first;
            Phone* old, tail;
            int rightSize;
            Phone* oldEnd, mid;
            int source, capacity;
            Phone* tailEnd, copiedEnd;
            int size, last, rightFirst;
            int rightLast = *(int*)((int)_Right + 16);
            rightFirst = *(int*)((int)_Right + 12);
            rightSize = (rightLast - rightFirst) / 144;
            if (rightSize == 0)
                vector_clear(e);
            else
            {
                last = *(int*)((int)e + 16);
                first = *(int*)((int)e + 12);
                size = (last - first) / 144;
                // The source fits in the existing elements. They are overwritten, the surplus tail
                // is destroyed, and last becomes first + rightSize * 144. Example: 5 held and 3
                // copied gives 3 assigned, 2 destroyed, and last = first + 432.
                if ((uint)rightSize <= (uint)size)
                {
                    copiedEnd = unchecked_copy((Phone*)rightFirst, (Phone*)rightLast, (Phone*)first);
                    tailEnd = (Phone*)(*(int*)((int)e + 16));
                    tail = copiedEnd;
                    if (((IntPtr)tail) != ((IntPtr)tailEnd))
                    {
                        do
                        {
                            Phone_dtor(tail);
                            tail = (Phone*)((int)tail + 144);
                        }
                        while (((IntPtr)tail) != ((IntPtr)tailEnd));
                    }
                    *(int*)((int)e + 16) = (*(int*)((int)_Right + 16) - *(int*)((int)_Right + 12)) / 144 * 144 + *(int*)((int)e + 12);
                }
                else
                {
                    if (first == 0)
                        capacity = 0;
                    else
                        capacity = (*(int*)((int)e + 20) - first) / 144;
                    // The source fits in the spare capacity. The first `size` source elements are
                    // assigned over the live ones. vector__Ucopy constructs the rest into raw
                    // storage from mid onward and returns the new last. Example: size 2, capacity
                    // 8, source 5 gives mid = source + 288 and 3 new elements.
                    if ((uint)rightSize <= (uint)capacity)
                    {
                        source = *(int*)((int)_Right + 12);
                        mid = (Phone*)(size * 144 + source);
                        unchecked_copy((Phone*)source, mid, (Phone*)first);
                        *(int*)((int)e + 16) = (int)vector__Ucopy(e, mid, (Phone*)(*(int*)((int)_Right + 16)), (Phone*)(*(int*)((int)e + 16)));
                    }
                    else
                    {
                        // The capacity is too small. Every element is destroyed and the block
                        // freed before vector__Buy allocates exactly the source count. All source
                        // elements are then constructed into the new block.
                        if (first != 0)
                        {
                            oldEnd = (Phone*)last;
                            old = (Phone*)first;
                            if (((IntPtr)old) != ((IntPtr)oldEnd))
                            {
                                do
                                {
                                    Phone_dtor(old);
                                    old = (Phone*)((int)old + 144);
                                }
                                while (((IntPtr)old) != ((IntPtr)oldEnd));
                            }
                            delete((void*)(*(int*)((int)e + 12)));
                        }
                        uint count = (uint)((*(int*)((int)_Right + 16) - *(int*)((int)_Right + 12)) / 144);
                        if (vector__Buy(e, count))
                        {
                            *(int*)((int)e + 16) = (int)vector__Ucopy(e, (Phone*)(*(int*)((int)_Right + 12)), (Phone*)(*(int*)((int)_Right + 16)), (Phone*)(*(int*)((int)e + 12)));
                        }
                    }
                }
            }
        }
        return e;
    }
    /// <summary>
    /// Phones are 144 bytes wide, so the size is (last minus first) / 144.
    /// </summary>
    internal static unsafe uint vector_size(std.vector_Phone* e)
    {
        return (uint)((*(int*)((int)e + 16) - *(int*)((int)e + 12)) / 144);
    }
    /// <summary>
    /// Copies only when the two tables are distinct, so self-assignment leaves the table untouched.
    /// </summary>
    internal static unsafe stdext.amd* _Hash_assign(stdext.amd* e, stdext.amd* _Right)
    {
        if (((IntPtr)e) != ((IntPtr)_Right))
        {
            _Hash__Copy(e, _Right);
        }
        return e;
    }
    /// <summary>
    /// Follows the same three-case plan as the Phone vector_assign, with 60-byte elements. Surplus
    /// elements and old contents are destroyed through _Destroy_range with the allocator at offset
    /// 8. Example: 4 held and 1 copied gives 1 assigned, 3 destroyed, and last = first + 60.
    /// </summary>
    internal static unsafe std.vector_PhoneLine* vector_assign(std.vector_PhoneLine* e, std.vector_PhoneLine* _Right)
    {
        if (((IntPtr)e) != ((IntPtr)_Right))
        {
            int first, rightSize;
            PhoneLine* mid;
            int source, capacity, size, last, rightFirst;
            int rightLast = *(int*)((int)_Right + 16);
            rightFirst = *(int*)((int)_Right + 12);
            rightSize = (rightLast - rightFirst) / 60;
            if (rightSize == 0)
                vector_clear(e);
            else
            {
                last = *(int*)((int)e + 16);
                first = *(int*)((int)e + 12);
                size = (last - first) / 60;
                if ((uint)rightSize <= (uint)size)
                {
                    _Destroy_range(unchecked_copy((PhoneLine*)rightFirst, (PhoneLine*)rightLast, (PhoneLine*)first), (PhoneLine*)(*(int*)((int)e + 16)), (std.allocator_PhoneLine*)((int)e + 8));
                    *(int*)((int)e + 16) = (*(int*)((int)_Right + 16) - *(int*)((int)_Right + 12)) / 60 * 60 + *(int*)((int)e + 12);
                }
                else
                {
                    if (first == 0)
                        capacity = 0;
                    else
                        capacity = (*(int*)((int)e + 20) - first) / 60;
                    if ((uint)rightSize <= (uint)capacity)
                    {
                        source = *(int*)((int)_Right + 12);
                        mid = (PhoneLine*)(size * 60 + source);
                        unchecked_copy((PhoneLine*)source, mid, (PhoneLine*)first);
                        *(int*)((int)e + 16) = (int)vector__Ucopy(e, mid, (PhoneLine*)(*(int*)((int)_Right + 16)), (PhoneLine*)(*(int*)((int)e + 16)));
                    }
                    else
                    {
                        if (first != 0)
                        {
                            _Destroy_range((PhoneLine*)first, (PhoneLine*)last, (std.allocator_PhoneLine*)((int)e + 8));
                            delete((void*)(*(int*)((int)e + 12)));
                        }
                        uint count = (uint)((*(int*)((int)_Right + 16) - *(int*)((int)_Right + 12)) / 60);
                        if (vector__Buy(e, count))
                        {
                            *(int*)((int)e + 16) = (int)vector__Ucopy(e, (PhoneLine*)(*(int*)((int)_Right + 12)), (PhoneLine*)(*(int*)((int)_Right + 16)), (PhoneLine*)(*(int*)((int)e + 12)));
                        }
                    }
                }
            }
        }
        return e;
    }
    /// <summary>
    /// Copies only when the two tables are distinct, so self-assignment leaves the table untouched.
    /// </summary>
    internal static unsafe stdext.amk* _Hash_assign(stdext.amk* e, stdext.amk* _Right)
    {
        if (((IntPtr)e) != ((IntPtr)_Right))
        {
            _Hash__Copy(e, _Right);
        }
        return e;
    }
    /// <summary>
    /// Copies only when the two tables are distinct, so self-assignment leaves the table untouched.
    /// </summary>
    internal static unsafe stdext.amr* _Hash_assign(stdext.amr* e, stdext.amr* _Right)
    {
        if (((IntPtr)e) != ((IntPtr)_Right))
        {
            _Hash__Copy(e, _Right);
        }
        return e;
    }
    /// <summary>
    /// Frees the block whose address is held in the object's first word.
    /// </summary>
    internal static unsafe void dtj(std.aoa* e)
    {
        delete((void*)(*(int*)e));
    }
    internal static unsafe void dtk(stdext.aob* e)
    {
    }
    internal static unsafe void dtl(stdext.aoc* e)
    {
    }
    internal static unsafe void dtm(stdext.aod* e)
    {
    }
    internal static unsafe void dtn(std.aoe* e)
    {
        delete((void*)(*(int*)e));
    }
    /// <summary>
    /// Capacity is (end of storage minus first) / 144. A vector with no storage gives 0.
    /// </summary>
    internal static unsafe uint vector_capacity(std.vector_Phone* e)
    {
        uint h = (uint)(*(int*)((int)e + 12));
        int s;
        if (h == 0U)
            s = 0;
        else
            s = (*(int*)((int)e + 20) - (int)h) / 144;
        return (uint)s;
    }
    /// <summary>
    /// Uses the same checks as the list-position vector_begin. It requires first &lt;= last, then
    /// stores the owner word and the first Phone pointer.
    /// </summary>
    internal static unsafe std.vector_Phone_iterator* vector_begin(std.vector_Phone* e, std.vector_Phone_iterator* h)
    {
        Phone* s = (Phone*)(*(int*)((int)e + 12));
        *(int*)h = 0;
        if (!((uint)s <= (uint)(*(int*)((int)e + 16))))
            _invalid_parameter_noinfo();
        *(int*)h = *(int*)e;
        *(int*)((int)h + 4) = (int)s;
        return h;
    }
    /// <summary>
    /// Uses the end pointer at 16 and requires first &lt;= end before building the iterator.
    /// </summary>
    internal static unsafe std.vector_Phone_iterator* vector_end(std.vector_Phone* e, std.vector_Phone_iterator* h)
    {
        Phone* s = (Phone*)(*(int*)((int)e + 16));
        *(int*)h = 0;
        if (!((uint)(*(int*)((int)e + 12)) <= (uint)s))
            _invalid_parameter_noinfo();
        *(int*)h = *(int*)e;
        *(int*)((int)h + 4) = (int)s;
        return h;
    }
    /// <summary>
    /// The pointers are cleared first, so the vector is empty if this returns false or if the
    /// allocation throws. A zero capacity returns false without allocating. Above 29826161
    /// elements, vector__Xlen is called. On success, first and last both point at the new block,
    /// and the end of storage is block + capacity * 144.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe Boolean vector__Buy(std.vector_Phone* e, uint _Capacity)
    {
        *(int*)((int)e + 12) = 0;
        *(int*)((int)e + 16) = 0;
        *(int*)((int)e + 20) = 0;
        if (_Capacity == 0U)
            return false;
        if (29826161U
        < _Capacity)
            vector__Xlen();
        Phone* h = allocator_allocate((std.allocator_Phone*)((int)e + 8), _Capacity);
        *(int*)((int)e + 12) = (int)h;
        *(int*)((int)e + 16) = (int)h;
        *(int*)((int)e + 20) = (int)_Capacity * 144 + (int)h;
        return true;
    }
    /// <summary>
    /// Runs Phone_dtor on each 144-byte element in [_First, _Last). An empty range does nothing,
    /// and the vector argument is not used.
    /// </summary>
    internal static unsafe void vector__Destroy(std.vector_Phone* e, Phone* _First, Phone* _Last)
    {
        Phone* h = _First;
        if (((IntPtr)_First) != ((IntPtr)_Last))
        {
            do
            {
                Phone_dtor(h);
                h = (Phone*)((int)h + 144);
            }
            while (((IntPtr)h) != ((IntPtr)_Last));
        }
    }
    /// <summary>
    /// Uses the same teardown as the string vector__Tidy, with a 144-byte stride and Phone_dtor. It
    /// leaves all three pointers zero.
    /// </summary>
    internal static unsafe void vector__Tidy(std.vector_Phone* e)
    {
        Phone* h, s;
        uint t = (uint)(*(int*)((int)e + 12));
        if (t != 0U)
        {
            s = (Phone*)(*(int*)((int)e + 16));
            h = (Phone*)t;
            if (((IntPtr)h) != ((IntPtr)s))
            {
                do
                {
                    Phone_dtor(h);
                    h = (Phone*)((int)h + 144);
                }
                while (((IntPtr)h) != ((IntPtr)s));
            }
            delete((void*)(*(int*)((int)e + 12)));
        }
        *(int*)((int)e + 12) = 0;
        *(int*)((int)e + 16) = 0;
        *(int*)((int)e + 20) = 0;
    }
    /// <summary>
    /// Uses the same back-pointer block pattern as cxc, here with a Phone allocator argument that
    /// is not used. A 4-byte block holding e's address is stored in e's first word.
    /// </summary>
    internal static unsafe std.aoa* dtv(std.aoa* e, std.allocator_Phone* _Al)
    {
        void* h = @new(4u);
        std._Aux_cont* s;
        std._Aux_cont* t = (std._Aux_cont*)h;
        bool v = false;
        try
        {
            if (h != null)
            {
                *(int*)h = (int)e;
                s = (std._Aux_cont*)h;
                v = true;
            }
            else
            {
                s = null;
                v = true;
            }
        }
        finally
        {
            if (!v)
            {
                Module1.delete(t, h);
            }
        }
        *(int*)e = (int)s;
        return e;
    }
    /// <summary>
    /// Frees the block whose address is held in the object's first word.
    /// </summary>
    internal static unsafe void dtw(std.aof* e)
    {
        delete((void*)(*(int*)e));
    }
    internal static unsafe std.allocator_Phone* allocator_ctor(std.allocator_Phone* e)
    {
        return e;
    }
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe std.allocator_Phone* allocator_ctor(std.allocator_Phone* e, std.allocator_Phone* h)
    {
        return e;
    }
    /// <summary>
    /// Frees the block. The element count argument is ignored.
    /// </summary>
    internal static unsafe void allocator_deallocate(std.allocator_Phone* e, Phone* _Ptr, uint __unnamed001)
    {
        delete(_Ptr);
    }
    /// <summary>
    /// Returns h unchanged. The map e is not read.
    /// </summary>
    internal static unsafe std.aoh* dtz(stdext.amd* e, std.aoh* h)
    {
        return h;
    }
    internal static unsafe std.aoh* duc(std.aoh* e)
    {
        return e;
    }
}
