// Stand-in for the Seldavex.MvvmTools toolkit: only the members Common.Data calls.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;

namespace Seldavex.MvvmTools.Helpers.Implementations
{
    [AttributeUsage(AttributeTargets.Property)]
    public class CloneIgnoreAttribute : Attribute
    {
    }

    public static class CloneExtensions
    {
        public static T CloneObject<T>(this T source) where T : class
        {
            if (source == null)
            {
                return null;
            }
            var type = source.GetType();
            var target = Activator.CreateInstance(type, true);
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.GetGetMethod() == null || property.GetSetMethod(true) == null
                    || property.GetIndexParameters().Length > 0
                    || property.IsDefined(typeof(CloneIgnoreAttribute), true))
                {
                    continue;
                }
                property.SetValue(target, CloneValue(property.GetValue(source)));
            }
            return (T)target;
        }

        private static object CloneValue(object value)
        {
            if (value == null)
            {
                return null;
            }
            var type = value.GetType();
            if (type.IsValueType || value is string)
            {
                return value;
            }
            if (value is ICloneable cloneable)
            {
                return cloneable.Clone();
            }
            if (value is IList list && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list)
                {
                    copy.Add(CloneValue(item));
                }
                return copy;
            }
            if (type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null) != null)
            {
                return value.CloneObject();
            }
            return value;
        }
    }
}
