using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TORRARIO_PCServiceTool.Extensions
{
    /// <summary>
    /// An enumeration class: its values are the public static fields of the derived type, each with a
    /// Name that is shown and stored.
    /// </summary>
    public abstract class EnumBase
    {
        protected EnumBase(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public override string ToString() => Name;

        public static IEnumerable<T> GetAll<T>() where T : EnumBase
        {
            return typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly)
                .Select(f => f.GetValue(null)).OfType<T>().ToList();
        }

        /// <summary>
        /// The value with the given Name, or null when there is none.
        /// </summary>
        public static T FromDisplayName<T>(string displayName) where T : EnumBase
        {
            return GetAll<T>().FirstOrDefault(item => item.Name == displayName);
        }
    }
}
