namespace OBBEBEX.Sigma.ApplicationCore {
    public interface IScriptingLanguageSelector {
        // set's default value in menus
        ScriptingLanguage ScriptingLanguage { get; set; }

    }

}
