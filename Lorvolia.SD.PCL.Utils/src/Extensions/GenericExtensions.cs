/*
 * Produces a fallback value for T: a new instance from its parameterless constructor, or
 * default(T) for strings, primitives and types whose construction throws.
 */
using System;
using System.Reflection;
namespace Lorvolia.SD.PCL.Utils.Extensions
{
    public static class GenericExtensions
    {
        public static T GetDefault<T>()
        {
            Type type = typeof(T);
            // GetDefault<int>() gives 0 and GetDefault<string>() gives null without trying
            // construction, while an interface type throws inside CreateInstance and falls back to
            // null.
            if (type != typeof(String) && !type.GetTypeInfo().IsPrimitive)
            {
                try
                {
                    return Activator.CreateInstance<T>();
                }
                catch (Exception)
                {
                }
            }
            return default(T);
        }
    }
}
