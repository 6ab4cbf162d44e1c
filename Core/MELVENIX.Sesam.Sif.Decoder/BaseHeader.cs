using System.IO;

using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder;

/// <summary>
/// Base class for all the other headers except the general header for SIF/SIU/SIN files
/// </summary>
public abstract class BaseHeader : IBaseHeader
{
    /// <summary>Constructor without name</summary>
    protected BaseHeader()
    {
        // empty Constructor for not setting the name field
    }

    /// <summary>Constructor with a fixed name</summary>
    /// <param name="name">Name of the header</param>
    protected BaseHeader(string name)
    {
        Name = name;
    }
    
    /// <summary>Number of fields in the header</summary>
    public int NFIELD { get; set; }

    /// <summary>
    /// Name in the header, used to identify the kind of header
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// Function used to decode from bytes to the header model
    /// </summary>
    /// <param name="bheaderAreaBytes">Byte array</param>
    /// <param name="start">Where to start</param>
    public abstract void Create(ref byte[] bheaderAreaBytes, int start);

    
    /// <summary>
    /// Function used to write to file
    /// </summary>
    /// <param name="sw">Write to this file</param>
    public void Write(StreamWriter sw)
    {
        // This method is not virtual, so a derived Write hides it only when called through the
        // derived type; a call through BaseHeader always throws.
        throw new NotImplementedException("BaseHeader.Write -- BaseHeader is an abstract class, Write be implemented by specializations.");
    }
}
