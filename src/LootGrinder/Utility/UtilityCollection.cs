/*
 * Provides a seeded shuffle and an XML-serializable collection. ShuffleList builds a new list by
 * repeatedly drawing random elements from a copy of the input. SerializableList writes its items
 * as one List<T> element and reads them back. It passes XmlSerializer every concrete subtype of T
 * found in T's assembly, so derived items survive the round trip.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace LootGrinder.Utility
{
    public static class UtilityCollection
    {
        public static List<T> ShuffleList<T>(double randVal, IEnumerable<T> original)
        {
            List<T> remaining = new List<T>(original);
            List<T> shuffled = new List<T>();
            // The same seed gives the same sequence, so equal randVal and input produce the same
            // order. For example, randVal 0.5 gives seed 1073741823 (2147483647 × 0.5, truncated).
            Random random = new Random((int)(randVal * int.MaxValue));
            while (remaining.Count > 0)
            {
                int i = random.Next(remaining.Count);
                T picked = remaining[i];
                remaining.Remove(picked);
                shuffled.Add(picked);
            }
            return shuffled;
        }

        /**
         * Serializable list.
         */
        public class SerializableList<T> : Collection<T>, IXmlSerializable
        {
            public XmlSchema GetSchema()
            {
                return null;
            }

            public void WriteXml(XmlWriter writer)
            {
                List<T> list = new List<T>(base.Items);
                Serialize(list, writer, GetExtraTypesInAssembly(typeof(T)));
            }

            public void ReadXml(XmlReader reader)
            {
                // A self-closing element holds no items; reading past it leaves the collection
                // unchanged.
                if (reader.IsEmptyElement)
                {
                    reader.Read();
                    return;
                }
                reader.ReadStartElement();
                List<T> list = Deserialize<List<T>>(reader.ReadSubtree(), GetExtraTypesInAssembly(typeof(T)));
                reader.ReadEndElement();
                foreach (T t in list)
                {
                    base.Items.Add(t);
                }
                // The first ReadEndElement closes the serialized list element, and this one closes
                // the wrapper element. Items are added after any items already in the collection.
                reader.ReadEndElement();
            }

            public static void Serialize<TT>(TT obj, XmlWriter writer, Type[] extraTypes)
            {
                XmlSerializer serializer = new XmlSerializer(typeof(TT), extraTypes);
                serializer.Serialize(writer, obj);
            }

            public static TT Deserialize<TT>(XmlReader reader, Type[] extraTypes)
            {
                XmlSerializer serializer = new XmlSerializer(typeof(TT), extraTypes);
                return (TT)serializer.Deserialize(reader);
            }

            public static Type[] GetExtraTypesInAssembly(Type BaseType)
            {
                List<Type> result = new List<Type>();
                System.Reflection.Assembly assembly = BaseType.Assembly;
                foreach (Type t in assembly.GetTypes())
                {
                    // T itself is included when it is concrete, since IsAssignableFrom is true for
                    // the same type. Types from other assemblies are not found.
                    if (!t.IsAbstract && !t.IsInterface && BaseType.IsAssignableFrom(t))
                    {
                        result.Add(t);
                    }
                }
                return result.ToArray();
            }
        }
    }

}
