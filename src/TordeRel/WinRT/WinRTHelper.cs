using System;
using System.Reflection;

namespace TordeRel.WinRT
{
    /// <summary>
    /// Reflection calls in one place, so that each platform's API differences stay here.
    /// </summary>
    public static class WinRTHelper
    {
        public static bool IsValueType(Type type)
        {
            return type.IsValueType;
        }

        public static bool IsPrimitive(Type type)
        {
            return type.IsPrimitive;
        }

        public static bool IsEnum(Type type)
        {
            return type.IsEnum;
        }

        /// <summary>
        /// Finds the method whose parameters have exactly the given types, or returns null.
        /// </summary>
        public static MethodInfo GetMethod(Type type, string name, BindingFlags bindingFlags, params Type[] parameterTypes)
        {
            return type.GetMethod(name, bindingFlags | BindingFlags.ExactBinding, null, parameterTypes, null);
        }

        public static Delegate CreateDelegate(Type type, MethodInfo methodInfo)
        {
            return Delegate.CreateDelegate(type, methodInfo);
        }
    }
}
