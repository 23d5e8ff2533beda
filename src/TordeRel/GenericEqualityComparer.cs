/*
 * Compares two values of the same generic type T. Reference types go straight to object.Equals.
 * For a value type, the first call for a given T picks a strategy and caches it as a Compare<T>
 * delegate in a static dictionary, so later calls for that T skip the reflection. The choices are
 * an overload in this class for primitives, a hash code check for enums of at most 4 bytes, the
 * type's own public static Equals or op_Equality, or a hash-then-Equals fallback. Nullable types
 * take the same choices, judged by their underlying type.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using TordeRel.WinRT;
using UnityEngine;

namespace TordeRel
{
    public static class GenericEqualityComparer
    {
        /// <summary>
        /// Common shape for every cached strategy, so the static overloads below, a type's own
        /// static Equals or op_Equality, and the private helpers can all be stored and called the
        /// same way.
        /// </summary>
        private delegate Boolean Compare<T>(T a, T b);

        /// <summary>
        /// Keyed by T; each value is a Compare&lt;T&gt; for that same T, stored as Delegate so one
        /// dictionary can hold every T. Callers cast it back.
        /// </summary>
        private static readonly Dictionary<Type, Delegate> comparers = new Dictionary<Type, Delegate>();

        public static Boolean Equals<T>(T a, T b)
        {
            Type type = typeof(T);

            // Reference types are neither cached nor examined further.
            if (!WinRTHelper.IsValueType(type))
            {
                return object.Equals(a, b);
            }

            Delegate compare;
            // Every branch below stores its choice here before calling it, so the lookup runs once
            // per value type.
            if (comparers.TryGetValue(type, out compare))
                return ((Compare<T>)compare)(a, b);

            // A non-null result means T is Nullable<X>; the checks below then look at X instead of
            // T.
            Type underlyingType = Nullable.GetUnderlyingType(type);
            if (underlyingType != null)
            {
                // Binds the nullable overload in this class whose parameters are T, for example
                // Equals(Int32?, Int32?) for T = int?.
                if (WinRTHelper.IsPrimitive(underlyingType))
                {
                    MethodInfo methodInfo = WinRTHelper.GetMethod(typeof(GenericEqualityComparer), "Equals", BindingFlags.Static | BindingFlags.Public, type, type);
                    if (methodInfo == null)
                        throw new NotImplementedException("Equals for nullable Primitive not implemented. DO IT NOW!");
                    compare = (Compare<T>)WinRTHelper.CreateDelegate(typeof(Compare<T>), methodInfo);
                    comparers[type] = compare;
                    return ((Compare<T>)compare)(a, b);
                }
                if (WinRTHelper.IsEnum(underlyingType))
                {
                    // Enums of at most 4 bytes compare by hash code alone; wider ones fall back to
                    // a hash check confirmed by Equals.
                    if (Marshal.SizeOf(Enum.GetUnderlyingType(underlyingType)) <= 4)
                    {
                        comparers[type] = new Compare<T>(NullableEnumEquals);
                        return NullableEnumEquals(a, b);
                    }
                    comparers[type] = new Compare<T>(NullableValueTypeEquals);
                    return NullableValueTypeEquals(a, b);
                }
                // Looks on the underlying struct for a public static Equals that returns Boolean,
                // asking for two parameters of the nullable type T.
                MethodInfo nullableEquals = WinRTHelper.GetMethod(underlyingType, "Equals", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Static, type, type);
                if (nullableEquals != null && nullableEquals.ReturnType == typeof(Boolean))
                {
                    Compare<T> nullableEqualsDelegate = (Compare<T>)WinRTHelper.CreateDelegate(typeof(Compare<T>), nullableEquals);
                    comparers[type] = nullableEqualsDelegate;
                    return nullableEqualsDelegate(a, b);
                }
                // Nothing more specific found: null checks, then hash codes, then Equals.
                comparers[type] = new Compare<T>(NullableValueTypeEquals);
                return NullableValueTypeEquals(a, b);
            }
            // Binds this class's overload for the primitive; a primitive with no overload in the
            // region below throws here.
            if (WinRTHelper.IsPrimitive(type))
            {
                MethodInfo methodInfo = WinRTHelper.GetMethod(typeof(GenericEqualityComparer), "Equals", BindingFlags.Static | BindingFlags.Public, type, type);
                if (methodInfo == null)
                    throw new NotImplementedException("Equals for Primitive not implemented. DO IT NOW!");
                compare = (Compare<T>)WinRTHelper.CreateDelegate(typeof(Compare<T>), methodInfo);
                comparers[type] = compare;
                return ((Compare<T>)compare)(a, b);
            }
            // Same size rule as for nullable enums, applied to T itself.
            if (WinRTHelper.IsEnum(type))
            {
                if (Marshal.SizeOf(Enum.GetUnderlyingType(type)) <= 4)
                {
                    comparers[type] = new Compare<T>(EnumEquals);
                    return EnumEquals(a, b);
                }
                comparers[type] = new Compare<T>(ValueTypeEquals);
                return ValueTypeEquals(a, b);
            }
            // A type's own public static Equals(T, T) returning Boolean is preferred over
            // op_Equality.
            MethodInfo equals = WinRTHelper.GetMethod(type, "Equals", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Static, type, type);
            if (equals != null && equals.ReturnType == typeof(Boolean))
            {
                Compare<T> equalsDelegate = (Compare<T>)WinRTHelper.CreateDelegate(typeof(Compare<T>), equals);
                comparers[type] = equalsDelegate;
                return equalsDelegate(a, b);
            }
            // Second choice: the type's == operator, found by its metadata name op_Equality.
            equals = WinRTHelper.GetMethod(type, "op_Equality", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Static, type, type);
            if (equals != null && equals.ReturnType == typeof(Boolean))
            {
                Compare<T> equalsDelegate = (Compare<T>)WinRTHelper.CreateDelegate(typeof(Compare<T>), equals);
                comparers[type] = equalsDelegate;
                return equalsDelegate(a, b);
            }

            // Last resort for value types with neither method.
            comparers[type] = new Compare<T>(ValueTypeEquals);
            return ValueTypeEquals(a, b);
        }

        /// <summary>
        /// Different hash codes prove the values differ, so Equals runs only when the hashes match.
        /// </summary>
        private static Boolean ValueTypeEquals<T>(T a, T b)
        {
            if (a.GetHashCode() != b.GetHashCode())
                return false;
            return a.Equals(b);
        }
        /// <summary>
        /// For Nullable&lt;X&gt;, comparing with null tests HasValue: two nulls are equal, and one
        /// null alone is unequal.
        /// </summary>
        private static Boolean NullableValueTypeEquals<T>(T a, T b)
        {
            if (a == null)
            {
                return b == null;
            }
            if (b == null)
            {
                return false;
            }
            if (a.GetHashCode() != b.GetHashCode())
                return false;
            return a.Equals(b);
        }
        /// <summary>
        /// Decides by hash code alone; it is chosen only for enums whose underlying type is at most
        /// 4 bytes.
        /// </summary>
        private static Boolean EnumEquals<T>(T a, T b)
        {
            return a.GetHashCode() == b.GetHashCode();
        }
        /// <summary>
        /// Same null rules as NullableValueTypeEquals, then a hash-only comparison as in
        /// EnumEquals.
        /// </summary>
        private static Boolean NullableEnumEquals<T>(T a, T b)
        {
            if (a == null)
            {
                return b == null;
            }
            if (b == null)
            {
                return false;
            }
            return a.GetHashCode() == b.GetHashCode();
        }

        #region Compare for primitive types

        /// <summary>
        /// These public overloads are what Equals&lt;T&gt; finds by reflection for primitive T and
        /// its nullable form.
        /// </summary>
        public static Boolean Equals(Boolean a, Boolean b)
        {
            return a == b;
        }
        /// <summary>
        /// Both parts are needed: null and false both give false from GetValueOrDefault, and only
        /// HasValue tells them apart.
        /// </summary>
        public static Boolean Equals(Boolean? a, Boolean? b)
        {
            return a.GetValueOrDefault() == b.GetValueOrDefault() && a.HasValue == b.HasValue;
        }
        public static Boolean Equals(Byte a, Byte b)
        {
            return a == b;
        }
        public static Boolean Equals(Byte? a, Byte? b)
        {
            return a.GetValueOrDefault() == b.GetValueOrDefault() && a.HasValue == b.HasValue;
        }
        public static Boolean Equals(SByte a, SByte b)
        {
            return a == b;
        }
        public static Boolean Equals(SByte? a, SByte? b)
        {
            return a.GetValueOrDefault() == b.GetValueOrDefault() && a.HasValue == b.HasValue;
        }
        public static Boolean Equals(Char a, Char b)
        {
            return a == b;
        }
        public static Boolean Equals(Char? a, Char? b)
        {
            return a.GetValueOrDefault() == b.GetValueOrDefault() && a.HasValue == b.HasValue;
        }
        public static Boolean Equals(Int16 a, Int16 b)
        {
            return a == b;
        }
        public static Boolean Equals(Int16? a, Int16? b)
        {
            return a.GetValueOrDefault() == b.GetValueOrDefault() && a.HasValue == b.HasValue;
        }
        public static Boolean Equals(UInt16 a, UInt16 b)
        {
            return a == b;
        }
        public static Boolean Equals(UInt16? a, UInt16? b)
        {
            return a.GetValueOrDefault() == b.GetValueOrDefault() && a.HasValue == b.HasValue;
        }
        public static Boolean Equals(Int32 a, Int32 b)
        {
            return a == b;
        }
        public static Boolean Equals(Int32? a, Int32? b)
        {
            return a.GetValueOrDefault() == b.GetValueOrDefault() && a.HasValue == b.HasValue;
        }
        public static Boolean Equals(UInt32 a, UInt32 b)
        {
            return a == b;
        }
        public static Boolean Equals(UInt32? a, UInt32? b)
        {
            return a.GetValueOrDefault() == b.GetValueOrDefault() && a.HasValue == b.HasValue;
        }
        public static Boolean Equals(Int64 a, Int64 b)
        {
            return a == b;
        }
        public static Boolean Equals(Int64? a, Int64? b)
        {
            return a.GetValueOrDefault() == b.GetValueOrDefault() && a.HasValue == b.HasValue;
        }
        public static Boolean Equals(UInt64 a, UInt64 b)
        {
            return a == b;
        }
        public static Boolean Equals(UInt64? a, UInt64? b)
        {
            return a.GetValueOrDefault() == b.GetValueOrDefault() && a.HasValue == b.HasValue;
        }
        public static Boolean Equals(Single a, Single b)
        {
            return a == b;
        }
        public static Boolean Equals(Single? a, Single? b)
        {
            return a.GetValueOrDefault() == b.GetValueOrDefault() && a.HasValue == b.HasValue;
        }
        public static Boolean Equals(Double a, Double b)
        {
            return a == b;
        }
        public static Boolean Equals(Double? a, Double? b)
        {
            return a.GetValueOrDefault() == b.GetValueOrDefault() && a.HasValue == b.HasValue;
        }
        public static Boolean Equals(Decimal a, Decimal b)
        {
            return a == b;
        }
        public static Boolean Equals(Decimal? a, Decimal? b)
        {
            return a.GetValueOrDefault() == b.GetValueOrDefault() && a.HasValue == b.HasValue;
        }

        #endregion
    }
}
