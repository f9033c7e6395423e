/*
 * Loads the building-part code list from the embedded BuildingParts.xml resource into a dictionary
 * keyed by each element's Number attribute. The list is either complete or limited to elements
 * marked IsPartOfSimpleList. Each variant is cached in its own static field after the first read,
 * and later calls return the cached list. Every list starts with the "-1" entry for all building
 * parts; callers who don't want it get a copy with that key removed, so the cached lists always
 * keep it.
 */
using Qualeria.Calculation.Common.LookupValue;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Linq;

namespace Qualeria.Calculation.Common.Utils
{
    public class BuildingPartUtil
    {
        /// <summary>
        /// The id of the Chapter lookup values, as lower-case text: the form a Guid column has in a query's text comparison.
        /// </summary>
        public static readonly string ChapterLookupId = LookupValueTypeBase.Chapter.ToString();

        // Maintains a persistent list of building parts in-memory.
        private static Dictionary<string, CodeNameItem> extendedList = null;
        /// <summary>
        /// Null until the first call that asks for the simple list; it then holds only the
        /// simple-list parts plus the "-1" entry.
        /// </summary>
        private static Dictionary<string, CodeNameItem> simpleList = null;
        
        /// <summary>
        /// Henter NS377:1 på contstant format for alle bygningsdeler
        /// </summary>
        public static Dictionary<string, CodeNameItem> GetBuildingPartsFromEmbeddedXml(bool addAllBuildingPartItem, bool returnExtendedList = true)
        {
            // With addAllBuildingPartItem true, the cached dictionary itself is returned, so
            // changes a caller makes to it are seen by every later caller.
            if (returnExtendedList && extendedList != null)
            {
                //Jobber i det persistente minnet.
                if (!addAllBuildingPartItem)
                {
                    return RemoveItemAllFromList(extendedList);
                }
                return extendedList;
            }

            if (!returnExtendedList && simpleList != null)
            {
                //Jobber i det persistente minnet.
                if (!addAllBuildingPartItem)
                {
                    return RemoveItemAllFromList(simpleList);
                }
                return simpleList;
            }

            //Må lese inn listen på nytt i minnet.
            Dictionary<string, CodeNameItem> list = new Dictionary<string, CodeNameItem>
            {
                {"-1", new CodeNameItem { Code = "-1", Text = "Alle bygningsdeler" }}
            };
            
            Assembly assembly = Assembly.GetExecutingAssembly();

            using (Stream stream = assembly.GetManifestResourceStream("Qualeria.Calculation.Common.Resources.BuildingParts.xml"))
            {
                XDocument document = XDocument.Load(stream);
                XElement root = document.Root;

                // Descendants walks every element below the root at any depth, so nested parts are
                // included; elements lacking a Name or Number attribute are skipped.
                foreach (XElement node in root.Descendants())
                {

                    // Bare legg til bygningsdeler som er markert som IsPartOfSimple. Veldig enkelt forslå dette, siden
                    // IsPartOfSimpleList er et felt som er kvalitetssett og visstnok i bruk.

                    var isPartOfSimpleList = node.Attribute("IsPartOfSimpleList");
                    // The comparison is exact and case-sensitive, so only the value "True" marks a
                    // simple-list part.
                    var isValid = (isPartOfSimpleList != null && isPartOfSimpleList.Value == "True");

                    if (returnExtendedList || isValid)
                    {
                        XAttribute nameAttribute = node.Attribute("Name");
                        XAttribute numberAttribute = node.Attribute("Number");

                        if (nameAttribute != null && numberAttribute != null)
                        {
                            // A Number that repeats in the file, or that equals "-1", makes Add
                            // throw and ends the read.
                            list.Add(numberAttribute.Value,
                                                        new CodeNameItem()
                                                        {
                                                            Code = numberAttribute.Value,
                                                            Text = nameAttribute.Value
                                                        }
                                                        );
                        }
                    }
                }
            }

            // The cache is set only after the whole file has been read, so a failed read leaves
            // the field null and the next call reads the file again.
            if (returnExtendedList)
            {
                extendedList = list;
            }
            else
            {
                simpleList = list;
            }

            if (!addAllBuildingPartItem)
            {
                return RemoveItemAllFromList(list);
            }
            return list;
        }

        private static Dictionary<string, CodeNameItem> RemoveItemAllFromList(Dictionary<string, CodeNameItem> list)
        {
            // Copying before removing keeps the "-1" entry in the cached dictionary that was
            // passed in.
            Dictionary<string, CodeNameItem> newList = new Dictionary<string, CodeNameItem>(list);
            newList.Remove("-1");
            return newList;
        }
    }
}
