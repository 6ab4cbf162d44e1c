/*
 * Wraps an import action: CanImport allows by default, and Import invokes ImportDelegate, which
 * must be set first.
 */
using System;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    public class ImportHandler
    {
        public Action ImportDelegate { get; set; }

        public virtual bool CanImport()
        {
            return true;
        }

        public virtual void Import()
        {
            ImportDelegate();
        }
    }
}
