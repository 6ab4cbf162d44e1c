/*
 * Replaces the ribbon library's built-in interface strings with text from the application's
 * localization service. Localize runs through a fixed list of pairs, each joining one library
 * string name (SRName) to one member of the nested LocalizationKeys enum. SetLocalizedString turns
 * both enum values into their member names, asks the service for the translation under that key,
 * and hands the result to SR.SetCustomString. Because the enum member names are the lookup keys,
 * the spelling of each member decides which translation is found.
 */
using ActiproSoftware.Products.Ribbon;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.PresentationCore.Actipro
{
    // Do refactor carefully! The enum is used for case-sensitive translation keys.
    public class RibbonLocalizer
    {
        /// <summary>
        /// Supplies every translated string; it is stored as given without a null check, so a null
        /// service only fails later, with a NullReferenceException on the first lookup in Localize.
        /// </summary>
        private readonly ILocalizationService localizationService;

        public RibbonLocalizer(ILocalizationService localizationService)
        {
            this.localizationService = localizationService;
        }

        /// <summary>
        /// Makes thirty lookups, one per listed pair, in the order written. Each lookup and
        /// override is independent, so the order of the lines does not matter. Calling the method
        /// again asks the service again and sets each string again.
        /// </summary>
        public void Localize()
        {
            SetLocalizedString(SRName.ApplicationButtonLabelText, LocalizationKeys.ApplicationButtonLabelText);
            SetLocalizedString(SRName.ApplicationButtonScreenTipHeaderText, LocalizationKeys.ApplicationButtonScreenTipHeaderText);
            SetLocalizedString(SRName.ColorPickerGalleryItemShadeDarkerToolTip, LocalizationKeys.ColorPickerGalleryItemShadeDarkerToolTip);
            SetLocalizedString(SRName.ColorPickerGalleryItemShadeLighterToolTip, LocalizationKeys.ColorPickerGalleryItemShadeLighterToolTip);
            SetLocalizedString(SRName.CustomizeMenuItemMinimizeRibbonText, LocalizationKeys.CustomizeMenuItemMinimizeRibbonText);
            SetLocalizedString(SRName.CustomizeMenuItemCustomizeQatText, LocalizationKeys.CustomizeMenuItemCustomizeQatText);
            SetLocalizedString(SRName.CustomizeMenuItemAddToQatText, LocalizationKeys.CustomizeMenuItemAddToQatText);
            SetLocalizedString(SRName.CustomizeQatMenuHeaderText, LocalizationKeys.CustomizeQatMenuHeaderText);
            SetLocalizedString(SRName.CustomizeMenuItemMoreCommandsText, LocalizationKeys.CustomizeMenuItemMoreCommandsText);
            SetLocalizedString(SRName.CustomizeMenuItemRemoveFromQatText, LocalizationKeys.CustomizeMenuItemRemoveFromQatText);
            SetLocalizedString(SRName.CustomizeMenuItemShowAboveRibbonText, LocalizationKeys.CustomizeMenuItemShowAboveRibbonText);
            SetLocalizedString(SRName.CustomizeMenuItemShowBelowRibbonText, LocalizationKeys.CustomizeMenuItemShowBelowRibbonText);
            SetLocalizedString(SRName.CustomizeMenuItemShowQatAboveRibbonText, LocalizationKeys.CustomizeMenuItemShowQatAboveRibbonText);
            SetLocalizedString(SRName.CustomizeMenuItemShowQatBelowRibbonText, LocalizationKeys.CustomizeMenuItemShowQatBelowRibbonText);
            SetLocalizedString(SRName.CustomizeQatApplicationMenuText, LocalizationKeys.CustomizeQatApplicationMenuText);
            SetLocalizedString(SRName.CustomizeQatSeparatorText, LocalizationKeys.CustomizeQatSeparatorText);
            SetLocalizedString(SRName.CustomizeQatTabText, LocalizationKeys.CustomizeQatTabText);
            SetLocalizedString(SRName.PopupGalleryFilterAllText, LocalizationKeys.PopupGalleryFilterAllText);
            SetLocalizedString(SRName.QuickAccessToolBarCustomizeButtonToolTip, LocalizationKeys.QuickAccessToolBarCustomizeButtonToolTip);
            SetLocalizedString(SRName.QuickAccessToolBarOverflowButtonToolTip, LocalizationKeys.QuickAccessToolBarOverflowButtonToolTip);
            SetLocalizedString(SRName.RecentDocumentListHeaderText, LocalizationKeys.RecentDocumentListHeaderText);
            SetLocalizedString(SRName.RecentDocumentPinButtonPinAutomationName, LocalizationKeys.RecentDocumentPinButtonPinAutomationName);
            SetLocalizedString(SRName.RecentDocumentPinButtonUnpinAutomationName, LocalizationKeys.RecentDocumentPinButtonUnpinAutomationName);
            SetLocalizedString(SRName.RecentDocumentPinButtonPinToolTip, LocalizationKeys.RecentDocumentPinButtonPinToolTip);
            SetLocalizedString(SRName.RecentDocumentPinButtonUnpinToolTip, LocalizationKeys.RecentDocumentPinButtonUnpinToolTip);
            SetLocalizedString(SRName.ScreenTipPressF1ForMoreHelpText, LocalizationKeys.ScreenTipPressF1ForMoreHelpText);
            SetLocalizedString(SRName.ScreenTipToggleMinimizationDownDescription, LocalizationKeys.ScreenTipToggleMinimizationDownDescription);
            SetLocalizedString(SRName.ScreenTipToggleMinimizationDownHeader, LocalizationKeys.ScreenTipToggleMinimizationDownHeader);
            SetLocalizedString(SRName.ScreenTipToggleMinimizationUpDescription, LocalizationKeys.ScreenTipToggleMinimizationUpDescription);
            SetLocalizedString(SRName.ScreenTipToggleMinimizationUpHeader, LocalizationKeys.ScreenTipToggleMinimizationUpHeader);
        }

        /// <summary>
        /// For example, the pair (SRName.ApplicationButtonLabelText,
        /// LocalizationKeys.ApplicationButtonLabelText) becomes
        /// GetString("ApplicationButtonLabelText", type) and then
        /// SetCustomString("ApplicationButtonLabelText", result). The pairing comes only from the
        /// arguments passed in, not from the two names being equal.
        /// </summary>
        private void SetLocalizedString(SRName name, LocalizationKeys localizationKey)
        {
            // GetType() gives the runtime type, so a subclass would pass its own type to the
            // service rather than RibbonLocalizer. The service's return value goes straight to SR
            // with no check for null or empty.
            SR.SetCustomString(name.ToString(), localizationService.GetString(localizationKey.ToString(), GetType()));
        }

        /// <summary>
        /// Only the member names reach the service, through ToString, so reordering the members or
        /// changing their numeric values leaves the lookups unchanged, but renaming a member
        /// changes its key.
        /// </summary>
        public enum LocalizationKeys
        {
            ApplicationButtonLabelText,
            ApplicationButtonScreenTipHeaderText,
            ColorPickerGalleryItemShadeDarkerToolTip,
            ColorPickerGalleryItemShadeLighterToolTip,
            CustomizeMenuItemMinimizeRibbonText,
            CustomizeMenuItemCustomizeQatText,
            CustomizeMenuItemAddToQatText,
            CustomizeQatMenuHeaderText,
            CustomizeMenuItemMoreCommandsText,
            CustomizeMenuItemRemoveFromQatText,
            CustomizeMenuItemShowAboveRibbonText,
            CustomizeMenuItemShowBelowRibbonText,
            CustomizeMenuItemShowQatAboveRibbonText,
            CustomizeMenuItemShowQatBelowRibbonText,
            CustomizeQatApplicationMenuText,
            CustomizeQatSeparatorText,
            CustomizeQatTabText,
            PopupGalleryFilterAllText,
            QuickAccessToolBarCustomizeButtonToolTip,
            QuickAccessToolBarOverflowButtonToolTip,
            RecentDocumentListHeaderText,
            RecentDocumentPinButtonPinAutomationName,
            RecentDocumentPinButtonUnpinAutomationName,
            RecentDocumentPinButtonPinToolTip,
            RecentDocumentPinButtonUnpinToolTip,
            RibbonWindowTitleBarButtonCloseToolTip,
            RibbonWindowTitleBarButtonMaximizeToolTip,
            RibbonWindowTitleBarButtonMinimizeToolTip,
            RibbonWindowTitleBarButtonRestoreToolTip,
            ScreenTipPressF1ForMoreHelpText,
            ScreenTipToggleMinimizationDownDescription,
            ScreenTipToggleMinimizationDownHeader,
            ScreenTipToggleMinimizationUpDescription,
            ScreenTipToggleMinimizationUpHeader
        }
    }
 }
