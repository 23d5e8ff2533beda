/*
 * Marker attribute for fields only, not inherited, once per field.
 */
using System;

namespace TordeRel
{
    [AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
    public class InjectedAttribute : Attribute
    {
    }
}
