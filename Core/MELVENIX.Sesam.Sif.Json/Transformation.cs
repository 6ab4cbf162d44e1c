/*
 * Describes a node's end offset: the node number, a transformation type and a list of double
 * values T, all marked Required.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace MELVENIX.Sesam.Sif.Json
{
    /// <summary>Node end offset.</summary>
    public class Transformation
    {
       [Required] public int NodeNumber { get; set; } = new int();
       [Required] public TransformationType Type { get; set; } = new TransformationType();
       [Required] public List<double> T { get ; set; }
    }
}
