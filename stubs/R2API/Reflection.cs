// Working replacement for R2API.Utils.Reflection: reads and writes fields and properties and calls
// methods by name with real reflection, public or not, declared on the object's type or a base type.
using System;
using System.Linq;
using System.Reflection;

namespace R2API.Utils
{
    /// <summary>
    /// Each call looks the member up again, unlike R2API's Reflection, which caches the members and
    /// delegates it finds.
    /// </summary>
    public static class Reflection
    {
        private const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static T Find<T>(Type type, string name, Func<Type, T> lookup) where T : MemberInfo
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                T member = lookup(t);
                if (member != null)
                    return member;
            }
            throw new MissingMemberException(type.FullName, name);
        }

        private static FieldInfo Field(object instance, string name)
            => Find(instance.GetType(), name, t => t.GetField(name, All));

        private static PropertyInfo Property(object instance, string name)
            => Find(instance.GetType(), name, t => t.GetProperty(name, All));

        public static T GetFieldValue<T>(this object instance, string fieldName)
            => (T)Field(instance, fieldName).GetValue(instance);

        public static void SetFieldValue<T>(this object instance, string fieldName, T value)
            => Field(instance, fieldName).SetValue(instance, value);

        public static void SetPropertyValue<T>(this object instance, string propName, T value)
        {
            PropertyInfo property = Property(instance, propName);
            MethodInfo setter = property.GetSetMethod(true)
                ?? throw new MissingMethodException(property.DeclaringType.FullName, "set_" + propName);
            setter.Invoke(instance, new object[] { value });
        }

        // The overload whose parameters accept the arguments (null fits any reference type).
        public static object InvokeMethod(this object instance, string methodName, params object[] methodParams)
        {
            methodParams = methodParams ?? new object[0];
            MethodInfo method = Find(instance.GetType(), methodName, t => t.GetMethods(All).FirstOrDefault(m =>
            {
                ParameterInfo[] ps = m.GetParameters();
                return m.Name == methodName && !m.IsGenericMethodDefinition && ps.Length == methodParams.Length
                    && ps.Select((p, i) => methodParams[i] == null ? !p.ParameterType.IsValueType : p.ParameterType.IsInstanceOfType(methodParams[i])).All(ok => ok);
            }));
            try
            {
                return method.Invoke(instance, methodParams);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }
}
