using System;

namespace MELVENIX.Sesam.Wind.Helpers
{
    /// <summary>
    /// Indicates the type of parameter validation used in an assertion method.
    /// </summary>
    public enum AssertionConditionType
    {
        /// <summary>Indicates that the marked parameter should be evaluated to true.</summary>
        IS_TRUE,

        /// <summary>Indicates that the marked parameter should be evaluated to false.</summary>
        IS_FALSE,

        /// <summary>Indicates that the marked parameter should be evaluated to null value.</summary>
        IS_NULL,

        /// <summary>Indicates that the marked parameter should be evaluated to not null value.</summary>
        IS_NOT_NULL
    }

    /// <summary>
    /// UpdatedContent (6) includes the ModifyExistingContent bit (2) plus bit 4, so a flag test for
    /// ModifyExistingContent also passes for it.
    /// </summary>
    [Flags]
    public enum CollectionAccessType
    {
        /// <summary>Indicates that the collection is not accessed at all.</summary>
        None = 0,

        /// <summary>Indicates that the collection is accessed for reading.</summary>
        Read = 1,

        /// <summary>Indicates that the collection content is modified.</summary>
        ModifyExistingContent = 2,

        /// <summary>Indicates that the collection is modified.</summary>
        UpdatedContent = 6
    }

    /// <summary>
    /// Specifies the details of an implicitly used symbol.
    /// </summary>
    [Flags]
    public enum ImplicitUseKindFlags
    {
        /// <summary>
        /// Combines bits 1, 2 and 4 to give 7; defining it before the members it uses is allowed
        /// for enum constants.
        /// </summary>
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,

        /// <summary>Indicates that the symbol is used as marked.</summary>
        Access = 1,

        /// <summary>
        /// Indicates that the symbol could be implicitly assigned, or otherwise initialized.
        /// </summary>
        Assign = 2,

        /// <summary>Indicates that the field is evaluated via implicit call to its constructor.</summary>
        InstantiatedWithFixedConstructorSignature = 4,

        /// <summary>
        /// Bit 8, not part of Default, so it has to be requested explicitly.
        /// </summary>
        InstantiatedNoFixedConstructorSignature = 8
    }

    /// <summary>
    /// Specifies what is considered to be used implicitly.
    /// </summary>
    [Flags]
    public enum ImplicitUseTargetFlags
    {
        /// <summary>
        /// Equal to Itself (1), so Default never covers members.
        /// </summary>
        Default = Itself,

        /// <summary>
        /// Bit 1: the marked symbol itself.
        /// </summary>
        Itself = 1,

        /// <summary>
        /// Bit 2: the members of the marked symbol.
        /// </summary>
        Members = 2,

        /// <summary>
        /// 1 + 2 gives 3, both bits, the same as Itself | Members since the bits don't overlap.
        /// </summary>
        WithMembers = Itself + Members
    }
}
