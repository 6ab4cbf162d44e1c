namespace GALDALOR.Sesam.Commons.ElementModel
{
    /// <summary>
    /// Possible concept roles.
    /// </summary>
    public enum ConceptRole
    {
        /// <summary>
        /// Undefined concept role.
        /// </summary>
        Undefined = 0, 
        
        /// <summary>
        /// Stub part.
        /// </summary>
        Stub = 1, 
        
        /// <summary>
        /// Can part.
        /// </summary>
        Can = 2, 
        
        /// <summary>
        /// Cone part.
        /// </summary>
        Cone = 3, 
        
        /// <summary>
        /// Midsection part.
        /// </summary>
        MidSection = 4, 
        
        /// <summary>
        /// Chord part.
        /// </summary>
        Chord = 5, 
        
        /// <summary>
        /// Brace part.
        /// </summary>
        Brace = 6,
        
        /// <summary>
        /// Main pile part.
        /// </summary>
        MainPile = 7,
        
        /// <summary>
        /// Inner pile part.
        /// </summary>
        InnerPile = 8,
        
        /// <summary>
        /// Conductor pile part.
        /// </summary>
        ConductorPile = 9,
        
        /// <summary>
        /// Pile group.
        /// </summary>
        PileGroup = 10,
    }
}
