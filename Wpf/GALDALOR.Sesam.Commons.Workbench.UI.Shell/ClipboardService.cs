/*
 * Maps the workbench clipboard onto the WPF system clipboard, reading empty text when it holds
 * none and storing null as empty.
 */
using System.Windows;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Shell;

/// <summary>The workbench's clipboard: the system clipboard's text.</summary>
public class ClipboardService : IClipboardService
{
    public string GetText() => Clipboard.ContainsText() ? Clipboard.GetText() : string.Empty;

    public void SetText(string text) => Clipboard.SetText(text ?? string.Empty);
}
