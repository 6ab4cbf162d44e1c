using MELVENIX.Sesam.Core.Directives;

namespace MELVENIX.Sesam.Core.Jnl.Uls.Directives.Select;

#region Code of practice
/// <summary>
/// An Code of Practice directive.
/// </summary>
public class CodeOfPracticeDirective : ExecutionDirective<ISelectable>, ISelectable
{
    #region Public Properties

    /// <summary>
    /// Gets or sets the type of the directive.
    /// </summary>
    public CodeOfPractice CodeOfPractice { get; set; }

    #endregion

    #region Methods

    /// <summary>
    /// Gets the moniker of the directive.
    /// </summary>
    /// <returns>The moniker.</returns>
    public override string GetMoniker()
    {
        // Moniker used both in the printed command and by the base class text.
        return "CODE-OF-PRACTICE";
    }

    /// <summary>
    /// Returns a readable string that represents this instance.
    /// </summary>
    /// <returns>A readable string that represents this instance.</returns>
    public override string ToString()
    {
        string code;
        // Only Norsok has a keyword; Unknown and any value cast from an out-of-range integer print
        // UNKNOWN.
        if(this.CodeOfPractice == CodeOfPractice.Norsok)
        {
            code = "NORSOK";
        }
        else
        {
            code = "UNKNOWN";
        }
        // Builds the SELECT prefix itself instead of using base.ToString().
        return $"SELECT {this.GetMoniker()} {code}";
    }
    #endregion

}

/// <summary>
/// Type of code of practice.
/// </summary>
public enum CodeOfPractice
{
    Unknown,
    /// <summary>
    /// Unknown comes first, so a new directive defaults to Unknown until a code is set.
    /// </summary>
    Norsok
}

#endregion
