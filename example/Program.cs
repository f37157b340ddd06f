/*
 * Builds a data file from a template and command-line values, then reads it back and prints it
 * along with the CAD block table. Each Name=Value argument after the first three fills the
 * same-named field in the first unit of every template component. The list saved is a BaseInfo
 * component holding the template's full path, followed by those components. After a successful
 * save, the output file is reread and each component's attributes, units and fields are printed,
 * followed by the block table sorted by name. Exit codes are 2 for too few arguments, 1 for a
 * failed save and 0 otherwise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BaseModule;

namespace Example
{
    /// <summary>
    /// Plays the library's caller: fills a template's fields with values, saves them as a data file,
    /// reads the file back and prints it, then prints the CAD block table.
    /// Usage: Example template.xml blocks.xml output.xml [Name=Value ...]
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: Example template.xml blocks.xml output.xml [Name=Value ...]");
                return 2;
            }
            // Each argument is split at its first '=' only, so "Note=a=b" maps Note to "a=b" and a
            // bare "Flag" maps to an empty string. A name given twice makes ToDictionary throw.
            var values = args.Skip(3).Select(a => a.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : "");
            var op = new operateXML();

            var list = new List<InfoFileModule>
            {
                new InfoFileModule
                {
                    // The template path is made absolute so the saved file names it regardless of
                    // the working directory the file is later read from.
                    ConfigName = "BaseInfo",
                    ModuleList = new List<List<ConfigSection>>
                    {
                        new List<ConfigSection> { new ConfigSection("ModelFilePath", null, null, Path.GetFullPath(args[0])) }
                    }
                }
            };
            foreach (var component in op.GetListInfoFileModule(args[0]))
            {
                // Only the first unit of each component is filled. Fields with no matching
                // argument keep whatever value the template reader gave them.
                foreach (var field in component.ModuleList[0])
                {
                    string value;
                    if (values.TryGetValue(field.xmlName, out value))
                        field.ConfigValue = value;
                }
                list.Add(component);
            }
            // A failed save ends the run with exit code 1 before anything is printed.
            if (!op.CreateXML(list, args[2]))
                return 1;
            Console.WriteLine("Saved " + args[2] + "; read back:");

            foreach (var component in op.ReadXML(args[2]))
            {
                Console.WriteLine(component.ConfigName + string.Concat(component.ConfigAttribute.Select(a => " " + a.Key + "=\"" + a.Value + "\"")));
                for (int i = 0; i < component.ModuleList.Count; i++)
                {
                    Console.WriteLine("  unit " + (i + 1));
                    foreach (var field in component.ModuleList[i])
                        Console.WriteLine("    " + field.xmlName + " = " + field.ConfigValue + " (PDMName " + field.PDMName + ", CADName " + field.CADName + ")");
                }
            }

            Console.WriteLine("CAD blocks:");
            var table = op.ReadAcdIntegrateVerInfo(args[1]);
            // Hashtable keys are untyped and come out in hash order, so they are cast to string
            // and sorted ordinally to give a stable, culture-independent listing.
            foreach (var name in table.Keys.Cast<string>().OrderBy(n => n, StringComparer.Ordinal))
                Console.WriteLine("  " + name + " -> " + table[name]);
            return 0;
        }
    }
}
