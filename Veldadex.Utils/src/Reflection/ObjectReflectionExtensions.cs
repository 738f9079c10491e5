/*
 * Reads and writes a public instance field by name through reflection, looking it up on the
 * object's runtime type rather than on T.
 */
using System;
using System.Reflection;

namespace Veldadex.Utils.Reflection {
    public static class ObjectReflectionExtensions {
        /// <summary>
        /// Properties and non-public fields are not found; a missing field throws ArgumentException
        /// carrying the requested name.
        /// </summary>
        public static object GetFieldValue<T>(this T src, string varName) where T : class {
            // Type type、BindingFlags bindingAttr
            var fieldInfo = src.GetType().GetField(varName, BindingFlags.Instance | BindingFlags.Public);
            if (fieldInfo == null) {
                throw new ArgumentException(varName);
            }
            return fieldInfo.GetValue(src);
        }
        public static void SetFieldValue<T>(this T src, string varName, object value) where T : class {
            // Type type、BindingFlags bindingAttr
            var fieldInfo = src.GetType().GetField(varName, BindingFlags.Instance | BindingFlags.Public);
            if (fieldInfo == null) {
                throw new ArgumentException(varName);
            }
            // FieldInfo.SetValue throws ArgumentException when value cannot be assigned to the
            // field's type.
            fieldInfo.SetValue(src, value);
        }
    }
}
