namespace OBBEBEX.Sestra.API
{
    /// <summary>
    /// Receives the engine's progress (a fraction) and status text during a run.
    /// </summary>
    public interface ISestraInfoN
    {
        void ReportProgress(double a);

        void SetStatus(string a);
    }
}
