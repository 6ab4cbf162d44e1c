/*
 * Reads a concept template from a file path and writes one to a file path.
 */
namespace GALDALOR.Sesam.Commons.ApplicationCore {
    public interface IConceptTemplateService {
        IConceptTemplate ImportTemplate (string filePath);

        void ExportTemplate (IConceptTemplate conceptTemplate, string filePath);
    }
}
