namespace GALDALOR.Sesam.Commons.ElementModel
{
    /// <summary>
    /// Possible concept types.
    /// </summary>
    public enum ConceptType
    {
        /// <summary>
        /// Undefined csc.
        /// </summary>
        Undefined = 0, 
        
        /// <summary>
        /// Csc is a joint.
        /// </summary>
        Joint = 1, 
        
        /// <summary>
        /// Csc is a segment.
        /// </summary>
        Segment = 2, 
        
        /// <summary>
        /// Csc is a member.
        /// </summary>
        Member = 3,

        /// <summary>
        /// Csc is a joint in a pile sequence
        /// </summary>
        PileJoint = 4, 
        
        /// <summary>
        /// Csc is a segment in a pile sequence
        /// </summary>
        PileSegment = 5,

        /// <summary>  
        /// Csc is a pile
        /// </summary> 
        Pile = 6,
        
        /// <summary>
        /// Segmented beam - one or more parts, typically a slip joint
        /// </summary>
        SegmentedBeam = 7,
    }
}
