using System;

namespace LootGrinder
{
    /// <summary>
    /// Marks the content name of an enum value (and the types that read or write it) for the content importer.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ContentVariableAttribute : Attribute
    {
        /// <summary>
        /// The arguments are not kept in fields; they live only in the attribute's metadata, where
        /// tools can read them.
        /// </summary>
        public ContentVariableAttribute(string name) { }

        public ContentVariableAttribute(string name, Type helper) { }

        public ContentVariableAttribute(string name, string readerType) { }

        public ContentVariableAttribute(string name, string readerType, string writerType) { }
    }
}
