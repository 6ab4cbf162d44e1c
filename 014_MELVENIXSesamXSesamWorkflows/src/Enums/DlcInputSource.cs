/*
 * Three-valued enum naming the DLC input source: copy-paste, XML or Excel.
 */
namespace MELVENIX.SesamX.SesamWorkflows.Enums;

public enum DlcInputSource
{
    CopyPaste,
    XML,
    Excel
}
