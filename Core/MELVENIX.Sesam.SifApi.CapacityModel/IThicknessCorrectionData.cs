/*
 * Three read-only values passed to a thickness correction computer's update.
 */
namespace MELVENIX.Sesam.SifApi.CapacityModel;

public interface IThicknessCorrectionData
{
    double t_ref { get; }

    double t_cut { get; }

    double t_exp { get; }
}
