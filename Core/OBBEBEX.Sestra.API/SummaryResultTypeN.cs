namespace OBBEBEX.Sestra.API
{
    /// <summary>
    /// The summary result kinds a listener receives (SestraGrpcAPI.MapResultType maps the engine's to these).
    /// </summary>
    public enum SummaryResultTypeN
    {
        MASS_CENTRE,
        MASS_MATRIX,
        NODAL_MASS_CENTRE,
        NODAL_MASS_MATRIX,
        LOAD_SUM,
        LOAD_SUM_COMPLEX,
        REACTION_FORCE_SUM,
        REACTION_FORCE_SUM_COMPLEX,
        MATRIX_ELEMENT_REACTION_FORCE_SUM,
        MATRIX_ELEMENT_REACTION_FORCE_SUM_COMPLEX,
        EIGENVALUES_AND_MULTIPLICITY,
        RCMS_EIGENVALUES_AND_MULTIPLICITY,
        HYDM_WET_SURFACE_AREA,
        HYDM_VOLUME_BELOW_WATER_LEVEL,
        HYDM_GLOBAL_ADDED_MASS
    }
}
