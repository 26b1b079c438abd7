namespace VocomInterface
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    /// <summary>
    /// The text that crosses to and from the native DLLs: one Name=Value line a field, records split by an empty line.
    /// </summary>
    internal static class NativeText
    {
        /// <summary>
        /// Creates a T whose fields, and the fields of the objects it holds, take the values of the lines named like them.
        /// </summary>
        internal static T Parse<T>(string text) where T : new()
        {
            var target = new T();

            foreach (var line in text.Split('\n'))
            {
                var index = line.IndexOf('=');

                if (index > 0)
                    Set(target, line.Substring(0, index), line.Substring(index + 1).TrimEnd('\r'));
            }

            return target;
        }

        /// <summary>
        /// Splits a text into its records.
        /// </summary>
        internal static IEnumerable<string> Records(string text)
        {
            return text.Replace("\r", string.Empty).Split(new[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries).Where(record => record.Trim().Length > 0);
        }

        /// <summary>
        /// Writes the fields of an object as Name=Value lines.
        /// </summary>
        internal static string Format(object source)
        {
            return string.Join("\n", source.GetType().GetFields().Select(field => field.Name + "=" + FormatValue(field.GetValue(source))));
        }

        private static string FormatValue(object value)
        {
            return value is bool flag ? (flag ? "1" : "0") : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static bool Set(object target, string name, string value)
        {
            foreach (var field in target.GetType().GetFields())
            {
                if (field.Name == name)
                {
                    field.SetValue(target, ToType(value, field.FieldType));
                    return true;
                }

                if (field.FieldType.IsClass && field.FieldType != typeof(string) && Set(field.GetValue(target), name, value))
                    return true;
            }

            return false;
        }

        private static object ToType(string value, Type type)
        {
            if (type.IsEnum)
                return Enum.Parse(type, value, true);

            if (type == typeof(bool))
                return value == "1" || value.Equals(bool.TrueString, StringComparison.OrdinalIgnoreCase);

            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
