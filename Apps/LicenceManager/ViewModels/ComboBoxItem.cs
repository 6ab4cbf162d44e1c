/*
 * Pairs display text with a value; both start as empty strings.
 */
namespace MELVENIX.One.Licensing.Thales.LicenseManager.ViewModels
{
    public class ComboBoxItem
    {
        public string Text { get; init; } = "";
        public string Value { get; init; } = "";
    }
}
