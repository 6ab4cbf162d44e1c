namespace OBBEBEX.Sigma.ApplicationCore {
    public enum PythonPreferenceKeys {
        // The directory where the python runtime is installed
        PythonHome
    }
}
