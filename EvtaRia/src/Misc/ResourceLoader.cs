/*
 * Reads an assembly's compiled resource bundle named "<assembly>.g.resources". For each BAML entry
 * whose root object is a ResourceDictionary, it adds a pack-URI ResourceDictionary to the
 * application's merged dictionaries. LoadAssemblyResources walks the entries, and
 * IsResourceDictionary peeks at each BAML stream to decide.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows;
using System.Windows.Baml2006;
using System.Xaml;

namespace EvtaRia.Misc
{
    public static class ResourceLoader
    {
        /// <summary>
        /// Merges every compiled ResourceDictionary (BAML) of the assembly into the application's
        /// resources, so a plug-in's styles and templates are found by key. Other compiled XAML
        /// (windows, controls) is left alone.
        /// </summary>
        public static void LoadAssemblyResources(Assembly assembly)
        {
            var name = assembly.GetName().Name;
            using var resources = assembly.GetManifestResourceStream(name + ".g.resources");
            // Nothing happens without the bundle or without a running Application, since the
            // dictionaries are merged into Application.Current.Resources.
            if (resources == null || Application.Current == null)
            {
                return;
            }

            using var reader = new ResourceReader(resources);
            foreach (DictionaryEntry entry in reader)
            {
                var path = (string)entry.Key;
                if (path.EndsWith(".baml") && entry.Value is Stream baml && IsResourceDictionary(baml, assembly))
                {
                    Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary
                    {
                        Source = new Uri($"pack://application:,,,/{name};component/{path.Substring(0, path.Length - 5)}.xaml")
                    });
                }
            }
        }

        private static bool IsResourceDictionary(Stream baml, Assembly assembly)
        {
            using var reader = new Baml2006Reader(baml, new XamlReaderSettings { LocalAssembly = assembly });
            while (reader.Read())
            {
                if (reader.NodeType == XamlNodeType.StartObject)
                {
                    // Only the first StartObject, the document's root element, decides; a stream
                    // with no object node yields false.
                    return typeof(ResourceDictionary).IsAssignableFrom(reader.Type.UnderlyingType);
                }
            }
            return false;
        }
    }
}
