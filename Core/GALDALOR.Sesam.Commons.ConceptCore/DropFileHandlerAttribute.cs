/*
 * Class-level attribute that stores a list of file extension strings exactly as passed to its
 * constructor.
 */
using System;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    [AttributeUsage(AttributeTargets.Class)]
    public class DropFileHandlerAttribute : Attribute
    {
        public DropFileHandlerAttribute(params string[] fileExtensions)
        {
            FileExtensions = fileExtensions;
        }

        public string[] FileExtensions { get; }
    }
}
