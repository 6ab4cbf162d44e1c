/*
 * Attribute that tags a class with one or more feature names, each readable through Name.
 */
using System;

namespace GALDALOR.Sesam.Commons.ConceptCore {
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class FeatureAttribute : Attribute {

		public FeatureAttribute(string featureName) {
			Name = featureName;
		}

		public string Name { get; }
	}
}
