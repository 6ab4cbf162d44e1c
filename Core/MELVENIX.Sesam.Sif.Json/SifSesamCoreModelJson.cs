/*
 * Root holding the fatigue and ultimate limit state models.
 */
namespace MELVENIX.Sesam.Sif.Json;

public class SifSesamCoreModelJson : ISifSesamCoreModelJson
{
    public SifFLSModelJson FLSModel {get;set;}
    public SifULSModelJson ULSModel {get;set;}
    
}
