using System;
using System.Collections;
using System.IO;

namespace Rendavan.GenericPackageInstaller
{
/// <summary>
/// INFParser class
/// Reads a driver INF file: the hardware ids of the given device descriptions of the given
/// manufacturer. A name may be given as the INF writes it (%token%) or as its [Strings] text.
/// </summary>
   public class INFParser
   {
       private Hashtable sections = new Hashtable(StringComparer.OrdinalIgnoreCase);
       private ArrayList hardwareIDs = new ArrayList();

       /// <summary>
       /// INFParser constructor
       /// </summary>
       /// <param name="infFile">the INF file</param>
       /// <param name="manufacturer">the manufacturer whose models are read</param>
       /// <param name="deviceDescriptors">the device descriptions whose hardware ids are read</param>
       public INFParser(String infFile, String manufacturer, String[] deviceDescriptors)
       {
          ArrayList lines = null;
          foreach (String line in File.ReadAllLines(infFile))
          {
             String text = line.Split(';')[0].Trim();
             if (text.StartsWith("[") && text.EndsWith("]"))
             {
                lines = new ArrayList();
                sections[text.Substring(1, text.Length - 2).Trim()] = lines;
             }
             else if (text.Length > 0 && lines != null)
                lines.Add(text);
          }

          foreach (String[] mfg in Entries("Manufacturer"))
          {
             if (!Matches(mfg[0], new String[] {manufacturer}))
                continue;
             String[] models = mfg[1].Split(',');
             for (int i = 0; i < models.Length; i++)
             {
                String section = i == 0 ? models[0].Trim() : models[0].Trim() + "." + models[i].Trim();
                foreach (String[] device in Entries(section))
                {
                   String[] ids = device[1].Split(',');
                   if (ids.Length > 1 && Matches(device[0], deviceDescriptors) && !hardwareIDs.Contains(ids[1].Trim()))
                      hardwareIDs.Add(ids[1].Trim());
                }
             }
          }
       }

       /// <summary>
       /// The hardware ids found, comma-separated.
       /// </summary>
       public String HardwareID
       {
          get
          {
             return String.Join(",", (String[])hardwareIDs.ToArray(typeof(String)));
          }
       }

       /// <summary>
       /// The "name = value" lines of a section.
       /// </summary>
       private ArrayList Entries(String section)
       {
          ArrayList entries = new ArrayList();
          if (sections[section] != null)
             foreach (String line in (ArrayList)sections[section])
             {
                int equals = line.IndexOf('=');
                if (equals > 0)
                   entries.Add(new String[] {line.Substring(0, equals).Trim(), line.Substring(equals + 1).Trim()});
             }
          return entries;
       }

       /// <summary>
       /// Whether the INF name, or its [Strings] text, is one of the names.
       /// </summary>
       private bool Matches(String name, String[] names)
       {
          String text = name;
          if (name.StartsWith("%") && name.EndsWith("%") && name.Length > 1)
             foreach (String[] str in Entries("Strings"))
                if (String.Compare(str[0], name.Trim('%'), true) == 0)
                   text = str[1].Trim('"');
          foreach (String wanted in names)
             if (wanted != null && (String.Compare(wanted, name, true) == 0 || String.Compare(wanted, text, true) == 0))
                return true;
          return false;
       }
   }
}
