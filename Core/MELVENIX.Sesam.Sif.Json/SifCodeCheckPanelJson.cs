/*
 * Panel for a code check, described only by a list of element numbers.
 */
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using System.ComponentModel.DataAnnotations;

using System.Collections.Generic;

namespace MELVENIX.Sesam.Sif.Json;

public class SifCodeCheckPanelJson :ISifCodeCheckPanelJson
{
        public List<int> Elements { get; set; }

    
}
