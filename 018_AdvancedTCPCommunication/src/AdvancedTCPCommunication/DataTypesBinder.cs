using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace AdvancedTCPCommunication
{
    /// <summary>
    /// Lets the binary formatter rebuild only data: primitives, strings, enums, decimals, dates, time spans,
    /// arrays and the generic collections of them, and the types given. Any other type in the stream is refused.
    /// </summary>
    public class DataTypesBinder : SerializationBinder
    {
        private readonly Type[] m_AllowedTypes;

        public DataTypesBinder(params Type[] allowedTypes)
        {
            m_AllowedTypes = allowedTypes;
        }

        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName, false);
            if (type == null || !IsAllowed(type))
                throw new SerializationException("Type not allowed: " + typeName);
            return type;
        }

        private bool IsAllowed(Type type)
        {
            if (type.IsArray)
                return IsAllowed(type.GetElementType());
            if (type.IsGenericType)
                return type.Namespace == "System.Collections.Generic"
                    && (type.Assembly == typeof(List<>).Assembly || type.Assembly == typeof(SortedList<,>).Assembly)
                    && Array.TrueForAll(type.GetGenericArguments(), IsAllowed);
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)
                || type == typeof(TimeSpan) || Array.IndexOf(m_AllowedTypes, type) != -1;
        }
    }
}
