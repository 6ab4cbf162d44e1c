/*
 * Extends the PropertyTools grid column definition with a multi-edit flag, the column's value
 * type, and a command name with its display name.
 */
using PropertyTools.Wpf;
using System;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    public class LocalColumnDefinition : ColumnDefinition
    {
        public bool IsMultiEditable { get; set; }

        public Type PropertyType { get; set; }

        public string CommandName { get; set; }

        public string CommandDisplayName { get; set; }
    }
}
