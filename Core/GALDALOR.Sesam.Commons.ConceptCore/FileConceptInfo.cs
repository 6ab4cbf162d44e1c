/*
 * Pairs a file path with the concept it came from; two instances are equal when the paths match
 * ignoring case and the concepts share an Id, and GetHashCode uses the same two parts.
 */
using GALDALOR.Commons.ModelCore;

namespace GALDALOR.Sesam.Commons.ConceptCore {
	public class FileConceptInfo {
		public string     FilePath      { get; set; }
		public IConcept   SourceConcept { get; set; }

		public override bool Equals(object obj) {
			return obj is FileConceptInfo info && Equals(info);
		}

        public override int GetHashCode() {
			return ((FilePath != null ? FilePath.ToLower().GetHashCode(true).Int : 0) * 397) ^ SourceConcept.Id.GetHashCode();
		}

		protected bool Equals(FileConceptInfo other) {
			return string.Equals(FilePath?.ToLower(), other.FilePath?.ToLower()) && Equals(SourceConcept.Id, other.SourceConcept.Id);
		}
    }
}
