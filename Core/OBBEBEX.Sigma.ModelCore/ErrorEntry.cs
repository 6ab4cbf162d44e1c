// Used by ErrorsContainer and the status and property grid views.
namespace OBBEBEX.Sigma.ModelCore
{
    /// <summary>One validation message with its severity.</summary>
    public record ErrorEntry(Severity Severity, string ErrorMessage)
    {
        public override string ToString() => ErrorMessage;
    }
}
