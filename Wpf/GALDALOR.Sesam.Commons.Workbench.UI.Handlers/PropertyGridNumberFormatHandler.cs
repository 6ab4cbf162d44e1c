/*
 * Keeps the shared QuantityConverter's number formatting in step with the workspace. When a
 * workspace is opened, its scientific-notation thresholds and digit count replace the converter's
 * DoubleFormatter. A later format-change message does the same with its own values, and each
 * update installs a new formatter instance.
 */
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Handlers;

public class PropertyGridNumberFormatHandler : INumberFormatHandler
{
    private readonly QuantityConverter quantityConverter;

    public PropertyGridNumberFormatHandler(QuantityConverter quantityConverter)
    {
        this.quantityConverter = quantityConverter;
    }

    public void HandleWorkspaceChanged(WorkspaceChangedMessage message)
    {
        // Other workspace actions leave the formatter as it is; an opened workspace that is not a
        // WorkspaceBase is ignored as well.
        if (message.Action != WorkspaceChangeAction.Opened)
        {
            return;
        }

        if (message.Workspace is WorkspaceBase wb)
        {
            quantityConverter.DoubleFormatter = new DoubleFormatter(
                wb.ShowScientificNotationGreaterThanOrEqualTo,
                wb.ShowScientificNotationLessThan,
                wb.NumberOfDigits);
        }
    }

    public void HandleNumberFormatChanged(NumberFormatChangedMessage message)
    {
        quantityConverter.DoubleFormatter = new DoubleFormatter(
            message.ShowScientificNotationGreaterThanOrEqualTo,
            message.ShowScientificNotationLessThan,
            message.NumberOfDigits);
    }
}
