/*
 * Contract with one method taking a Report and a Section, returning nothing.
 */
namespace GALDALOR.Sesam.Commons.ConceptCore.Reporting;

public interface IReportGenerator
{
    void GenerateReport(Report report, Section section);
}
