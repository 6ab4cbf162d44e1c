namespace GALDALOR.HydroD.HydroD4JsTranslate
{
    /// <summary>
    /// Base class for H4 concept translators
    /// </summary>

#pragma warning disable S1694
    public abstract class H4ConceptBase
    {
        /// <summary>
        /// Each concrete subclass is registered by this key in the Translator constructor, so two
        /// subclasses returning the same value make that constructor throw on the duplicate key.
        /// </summary>
        public abstract string ConceptType { get; }
        public abstract string TranslateConceptBlock(ConceptBlock conceptBlock, string sourceFilePath, string targetDir);
    }
}
