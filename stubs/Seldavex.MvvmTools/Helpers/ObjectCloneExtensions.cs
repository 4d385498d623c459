// Stand-in for the Seldavex.MvvmTools toolkit: only the members Common.Data calls.
using System.Reflection;

public static class ObjectCloneExtensions
{
    public static T Clone<T>(this object source, T target) where T : class
    {
        var targetType = target.GetType();
        foreach (var property in source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
        {
            if (property.GetGetMethod() == null || property.GetSetMethod() == null || property.GetIndexParameters().Length > 0)
            {
                continue;
            }
            var targetProperty = targetType.GetProperty(property.Name, BindingFlags.Public | BindingFlags.Instance);
            if (targetProperty != null && targetProperty.PropertyType == property.PropertyType
                && targetProperty.GetSetMethod() != null && targetProperty.GetIndexParameters().Length == 0)
            {
                targetProperty.SetValue(target, property.GetValue(source));
            }
        }
        return target;
    }
}
