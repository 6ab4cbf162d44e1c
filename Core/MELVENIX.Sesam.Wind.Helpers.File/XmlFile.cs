/*
 * Inspects XML workspace files. IsWorkspaceFile loads the document and tests for a settings node,
 * FileContainsText does a raw text search, and PathHasSpacesAndIsNotFloatingWorkspace combines a
 * space check on a path with that search. Failures are logged and reported as false.
 */
using MELVENIX.Sesam.Wind.Logger;
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.XPath;

namespace MELVENIX.Sesam.Wind.Helpers.File
{
    public static class XmlFile
    {
        private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        /// <summary>
        /// A missing file returns false without logging, while malformed XML throws in Load and is
        /// logged. The XPath is absolute, so the root element must be SesamWindExtensionSetUp with
        /// a direct ProjectSettings child, matched without namespaces and by exact case.
        /// </summary>
        public static bool IsWorkspaceFile(string xmlFile)
        {
            try
            {
                XmlDocument ReadXmlDocument()
                {
                    if (!System.IO.File.Exists(xmlFile))
                    {
                        return null;
                    }

                    var xmlDocument = new XmlDocument();
                    xmlDocument.Load(xmlFile);
                    return xmlDocument;
                }

                var xmlDocument = ReadXmlDocument();
                if (xmlDocument is null)
                {
                    return false;
                }

                if (xmlDocument.CreateNavigator()?.SelectSingleNode("/SesamWindExtensionSetUp/ProjectSettings") is null)
                {
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                Log.Error("Exception in:" + MethodBase.GetCurrentMethod()?.Name + " => ", e);
                return false;
            }
        }

        /// <summary>
        /// Searches the raw text, not the parsed XML, with a case-sensitive match, so extra
        /// whitespace inside the tag prevents a match.
        /// </summary>
        public static bool FileContainsText(string filePath, string text)
        {
            try
            {
                if (!System.IO.File.Exists(filePath))
                {
                    return false;
                }

                string fullDocument = System.IO.File.ReadAllText(filePath);
                return fullDocument.Contains(text);
            }
            catch (Exception e)
            {
                Log.Error("Exception in:" + MethodBase.GetCurrentMethod()?.Name + " => ", e);
                return false;
            }
        }

        /// <summary>
        /// Returns true only for a non-empty path containing a space, unless the workspace file
        /// contains the exact FloatingOWT element. A missing or unreadable workspace file counts as
        /// not floating. Example: "C:\My Work" with a floating workspace gives false.
        /// </summary>
        public static bool PathHasSpacesAndIsNotFloatingWorkspace(string path, string workspaceFilePath = null)
        {
            if (string.IsNullOrEmpty(path) || !path.Contains(' '))
            {
                return false;
            }
            if (!string.IsNullOrEmpty(workspaceFilePath) && FileContainsText(workspaceFilePath, "<StructureType>FloatingOWT</StructureType>"))
            {
                return false;
            }
            return true;
        }
    }
}
