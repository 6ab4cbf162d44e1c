/*
 * Fills a caller-supplied Avalonia ResourceDictionary with Chinese UI strings for a licence
 * manager, each stored under a fixed string key. Views can then resolve a string by key, and some
 * entries are composite format patterns with numbered placeholders. The one method builds a XAML
 * loading context around the dictionary and reserves room for every entry. It then adds the
 * entries in a fixed sequence and finally attaches and completes the context's name scope. No
 * state is kept between calls, so each call writes into whichever dictionary it is given.
 */
namespace CompiledAvaloniaXaml {
    using System.Collections.Generic;
    using System.ComponentModel;
    using Avalonia;
    using Avalonia.Controls;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public partial class ii {

        /// <summary>
        /// Expects a dictionary that does not yet hold any of these keys. Each entry goes in
        /// through IDictionary.Add, and under that contract a key that is already present throws
        /// ArgumentException. A second call on the same dictionary would therefore fail at the
        /// first entry.
        /// </summary>
        public static void PopulateChineseResources(global::System.IServiceProvider serviceProvider, ResourceDictionary resourceDictionary) {
            // The context is built from the service provider, a one-element object array and a
            // source URI string. It supplies the AvaloniaNameScope used at the end of this method.
            XamlIlContext.Context<ResourceDictionary> context = new XamlIlContext.Context<ResourceDictionary>(serviceProvider, new object[] {
                        ((object)(ii.ir.Singleton))}, "avares://MELVENIX.One.Licensing.Thales.LicenceManager/Lang/zh-CHS.axaml");
            // The target dictionary becomes both the root and the intermediate root, so the
            // name-scope step works on the same object the entries are added to.
            context.RootObject = resourceDictionary;
            context.IntermediateRoot = resourceDictionary;
            // A second reference to the root is kept so the StyledElement check at the end names
            // the root explicitly rather than the working variable.
            ResourceDictionary rootResourceDictionary = resourceDictionary;
            // The null check only guards the capacity call. With a null dictionary the cast below
            // yields null and the first Add throws NullReferenceException.
            if (resourceDictionary != null) {
                // Exactly 265 Add calls follow, so the capacity covers all of them in one step.
                // For example, an empty dictionary grows to 265, and one that already holds 10
                // entries grows to 275.
                resourceDictionary.EnsureCapacity(resourceDictionary.Count + 265);
            }
            // Adding through the generic IDictionary interface stores each string directly under
            // its key. Keys and values are both typed as object here.
            IDictionary<object, object> resources = (IDictionary<object, object>)resourceDictionary;
            // From here on the order of the Add calls does not change any lookup result, because
            // every key is distinct and lookups go by key.
            resources.Add("NoActiveLicenseDetected", "未检测到该软件的有效许可证。");
            resources.Add("ForInformationOnObtaining", "有关获取和安装许可证的信息，请访问：");
            // The embedded \n splits the message over two lines when it is shown. The second line
            // ends with a colon, followed by no text.
            resources.Add("ActivationWithAccessKeyInformationMessage", "您需要访问密钥来激活软件。\n如需帮助获取您的访问密钥，请访问：");
            resources.Add("IfThisIsUnexpected", "如果这是意外情况，请联络支援人员。");
            resources.Add("Reset", "重置");
            resources.Add("Close", "关闭");
            resources.Add("ActivateTextOnly", "激活");
            // Three placeholders in order: {0} and {1} come first, then {2} inside the full-width
            // parentheses. For example, String.Format with "Tool", "2.0" and "2024-01" fills them
            // left to right in that order.
            resources.Add("ActivateTextDescriptionVersionLabelVersionDate", "激活{0} {1}（已发布：{2}）");
            // Same pattern with the middle value dropped, so only {0} and {1} are used. A caller
            // passing three arguments would leave the third unused.
            resources.Add("ActivateTextDescriptionVersionDate", "激活{0}（已发布：{1}）");
            resources.Add("ActivateTextDescriptionVersionLabel", "激活 {0} {1}");
            resources.Add("ActivateTextDescription", "激活 {0}");
            resources.Add("EnterAccessKey", "输入来自 licensing-portal.example 的使用权密钥");
            resources.Add("Activate", "激活");
            resources.Add("LockToDevice", "锁定到设备");
            resources.Add("ActivateWithAccessKey", "使用访问密钥激活");
            resources.Add("Back", "后退");
            resources.Add("ActivationSuccessful", "激活成功");
            resources.Add("Activated", "已激活");
            resources.Add("Locked", "已锁定");
            resources.Add("NotLocked", "未锁定");
            resources.Add("LockingNotPossible", "无法锁定");
            resources.Add("LockedWithAnotherKey", "已使用其他密钥锁定");
            resources.Add("ActivateLicense", "激活许可证");
            resources.Add("ActivationConfirmationMessage", "此激活操作只能由DNV回退。您确定已选择正确的产品进行激活吗？");
            resources.Add("ExpirationDate", "到期日期");
            resources.Add("SlaEndDate", "SLA 结束日期");
            resources.Add("LeaseExpirationDate", "租赁到期");
            resources.Add("SeatsAvailable", "数量");
            // A pure format pattern with no Chinese text. For example, the values 3 and 5 produce
            // "3 / 5", read as available over total.
            resources.Add("SeatsAvailableFormat", "{0} / {1}");
            resources.Add("KeyEnteredSuccessful", "已注册有效访问密钥。");
            resources.Add("Products", "产品");
            resources.Add("ProductAddOns", "产品附加组件");
            resources.Add("ProductName", "产品名称");
            resources.Add("Information", "状态");
            resources.Add("Actions", "操作");
            resources.Add("Concurrent", "并发");
            resources.Add("RestartApplication", "重启应用程式");
            resources.Add("SelectOneOrMoreProducts", "选择一个或多个产品以锁定到您的设备");
            resources.Add("SelectAll", "选择全部");
            resources.Add("ChooseOneOfTheFollowing", "选择以下方法之一继续:");
            resources.Add("SelectProductGroup", "选择产品组");
            // Another entry with an embedded \n, which puts the prompt on a second line.
            resources.Add("SelectProductGroupDescription", "有多个产品组可用。\n请选择您要激活的产品：");
            resources.Add("ActivateOfflineDisabled", "激活在离线计算机（当前不可用）");
            resources.Add("ActivateOffline", "激活在离线电脑");
            resources.Add("Next", "下一个");
            // The menu labels from here through the About entry start with an underscore. Avalonia
            // treats an underscore as the access-key marker in menu headers, so the character
            // after it becomes the keyboard mnemonic. The title variants without underscores are
            // for window titles.
            resources.Add("File", "_文件");
            resources.Add("Exit", "_出口");
            resources.Add("Language", "_语言");
            resources.Add("English", "英语");
            resources.Add("Spanish", "西班牙语");
            resources.Add("Chinese", "汉语");
            resources.Add("Help", "_帮助");
            resources.Add("Settings", "_设置");
            resources.Add("SettingsTitle", "设置");
            resources.Add("About", "_关于");
            resources.Add("AboutTitle", "关于");
            resources.Add("LicenceActivation", "许可证激活");
            resources.Add("Version", "版本");
            resources.Add("OK", "确定");
            resources.Add("Save", "保存");
            resources.Add("Cancel", "取消");
            resources.Add("LogLevel", "日志级别");
            resources.Add("LoggingToFileEnabled", "已启用基本文件日志记录");
            resources.Add("LoggingToThalesFileEnabled", "已启用扩展日志记录（慢！）");
            resources.Add("LoggingToConsoleEnabled", "已启用控制台日志记录");
            resources.Add("DisablePingCheck", "禁用 ping 检查（跳过网络可访问性测试）");
            // The 1000 to 60000 range is stated only in the label text. This method enforces no
            // range itself.
            resources.Add("MaxRetryDelayMs", "最大重试延迟（毫秒，1000-60000）");
            // This message and the port message below are plain strings with no placeholders. They
            // repeat their numeric ranges literally, so any range change has to be edited in the
            // text as well.
            resources.Add("MaxRetryDelayMustBeBetween1And60Seconds", "最大重试延迟必须在 1000 到 60000 毫秒之间（1-60 秒）");
            resources.Add("ServerPortMustBeBetween1And65535", "服务器端口号必须介于 1 和 65535 之间。");
            resources.Add("AccessKey", "使用权密钥");
            resources.Add("InvalidAccessKey", "无效的访问密钥。请检查并重试。");
            resources.Add("LicenceMode", "许可证类型");
            resources.Add("SCPEnvironmentVariable", "许可系统环境变量");
            resources.Add("Perpetual", "永久");
            resources.Add("NotApplicable", "不适用");
            resources.Add("NotActivated", "未激活");
            resources.Add("ProductNotCheckedYet", "产品尚未检查");
            resources.Add("ActivationNotPossible", "无法激活");
            // {0} is a count of days and {1} is a second value shown in parentheses. For example,
            // 5 and "2025-06-01" yield text with 5 before the day unit and the second value in
            // brackets.
            resources.Add("ExpiresIn", "{0} 天后过期 ({1})");
            // Hour-based counterpart of the entry above with the same two-placeholder layout, so
            // callers can swap keys without changing their arguments.
            resources.Add("ExpiresInHours", "{0} 小时后过期 ({1})");
            resources.Add("NotLicensed", "未获许可");
            resources.Add("ResetLicence", "重置许可证");
            resources.Add("ForceSynchronization", "强制同步");
            resources.Add("AreYouSureYouWouldLikeToReset", "您确定要重置许可证吗？");
            resources.Add("LicenceSlaValid", "有效期至{0}");
            resources.Add("NoLicenceFileSelected", "未选择许可证文件");
            resources.Add("LicenceFileDoesNotExist", "许可证文件不存在");
            resources.Add("LicenceFileIsEmpty", "许可证文件是空");
            resources.Add("LogFilePath", "日志文件路径（包括文件名）");
            resources.Add("Debug", "调试（所有消息）");
            resources.Add("LogLevelInformation", "信息（包括警告和错误）");
            resources.Add("LogLevelWarning", "警告（包括错误）");
            resources.Add("Error", "错误（仅错误）");
            resources.Add("LogFilePathRequired", "日志文件路径为必需");
            resources.Add("LogFilePathDirectoryDoesNotExist", "日志文件路径目录不存在");
            resources.Add("LogFilePathMustBeAValidPath", "日志文件路径必须是有效路径");
            resources.Add("LogFilePathMustHaveAnExtension", "日志文件路径必须有扩展名");
            resources.Add("ReturnLicense", "返还许可证");
            resources.Add("ActivateANewLicense", "添加另一个访问密钥");
            resources.Add("FeatureNotAvailable", "{0} 的许可证不可用");
            // Two placeholders in sentence order, both filled by callers with date-like values.
            resources.Add("LicenseVersionNotHighEnough", "此版本仅与在 {0} 后到期的 SLA 兼容。当前许可 SLA 已于 {1} 到期");
            resources.Add("LicenseExpired", "许可证已过期");
            resources.Add("ThalesError", "内部错误。Thales 错误代码：{0}。");
            resources.Add("CloudLicenseError", "云许可证错误。访问密钥可能已过期或无效。");
            resources.Add("InvalidThalesErrorXml", "处理 Thales Xml 文件时出现内部错误");
            resources.Add("LicenceDoesNotSupportThisVersion", "许可证不支持此版本");
            resources.Add("AllLicencesInUse", "所有许可证正在使用");
            resources.Add("ImportAnotherLicence", "导入另一个许可证文件");
            resources.Add("DisableTheLicenseInYourLocalConfiguration", "在你的本地配置中禁用这许可证");
            resources.Add("EnableTheLicenseInYourLocalConfiguration", "在你的本地配置中启用这许可证");
            resources.Add("LicenceStatusTextOnly", "许可证状态");
            resources.Add("LicenceStatusTextDescriptionVersionLabelVersionDate", "{0} {1} 的许可证状态（已发布：{2}）");
            // The text has two spaces between {0} and the following word. It differs from the
            // related status entries only in that spacing and in having one placeholder fewer than
            // the entry above it.
            resources.Add("LicenceStatusTextDescriptionVersionDate", "{0}  的许可证状态（已发布：{1}）");
            resources.Add("LicenceStatusTextDescriptionVersionLabel", "{0} {1} 的许可状态");
            resources.Add("LicenceStatusTextDescription", "{0} 的许可状态");
            resources.Add("RemoteConnectionError", "此许可证配置不支持 远程连接使用");
            resources.Add("UnexpectedErrorConfiguringLicensing", "配置许可时发生意外错误：{0}");
            resources.Add("FailedToUninstallNetworkLicenseLicenseInUse", "无法卸载 {0}功能 的许可证，因为许可证正在使用中。请退出产品并重试。");
            resources.Add("FailedToUninstallNetworkLicense", "无法卸载许可证：{0}");
            resources.Add("FailedToInstallNetworkLicenseDuplicateLine", "无法安装许可证。检测到重复的许可证行：{0}");
            resources.Add("FailedToInstallNetworkLicenseInvalidLockingCode", "无法安装许可证。无效锁定代码：{0}");
            // Two placeholders separated by " - ". A caller must supply both, or String.Format
            // throws FormatException.
            resources.Add("FailedToInstallNetworkLicense", "无法安装许可证行：{0} - {1}");
            resources.Add("FailedToCancelLease", "无法取消租赁：{0}");
            // {0} is the remaining count and {1} the total. For example, 2 and 10 report two
            // remaining out of ten.
            resources.Add("CloudUsage", "剩余 {0} 个位（共 {1} 个）");
            resources.Add("NoCloudLicensesAvailable", "没有可用的云许可证");
            resources.Add("NoNetworkLicensesAvailable", "没有可用的网络许可证");
            resources.Add("ActivateUsingNetworkServer", "使用网络服务器激活");
            resources.Add("EnterNetworkServer", "输入网络许可证服务器的地址。");
            resources.Add("EnterUnifiedActivationEntry", "在此输入云或设备锁定密钥，或许可证服务器名称。");
            resources.Add("NetworkServerUnreachable", "无法连接到网络服务器");
            resources.Add("CannotContactLicenseServer", "无法联系许可证服务器。请检查您的网络连接，然后重试。");
            // The \' escape is just an apostrophe in C#. The single quotes wrap the server name
            // supplied as {0}.
            resources.Add("NetworkServerNotReachablePing", "网络服务器 \'{0}\' 不可访问（网络连通性测试失败）");
            // {0} is the server name and {1} the port number. Both are needed for String.Format.
            resources.Add("NetworkServerNotReachablePort", "网络服务器 \'{0}\' 在端口 {1} 上不可访问");
            resources.Add("MultipleScpConfigPaths", "在 SCP_CONFIG_FILEPATH_DNVAS 环境变量中发现指定了多个路径。这将在检查许可证时导致问题。");
            resources.Add("NoScpEnvironmentVariableDefined", "SCP_CONFIG_FILEPATH_DNVAS 环境变量尚未设置。这将导致检查许可证时出现问题。");
            resources.Add("UsageLimitReached", "所有许可证目前均在使用中。");
            resources.Add("LicenseModeNotSet", "许可证模式尚未设置");
            resources.Add("FileError", "读取许可证文件时出错");
            resources.Add("DownloadNotAllowed", "无法激活。");
            resources.Add("VendorUsageData", "供应商的使用数据");
            // The first variant takes two customer values, {0} for the new key and {1} for the
            // previous one. The next entry keeps only {0}.
            resources.Add("NewAccessKeyDifferentCustomer1", "新的密钥与客户 {0} 相关。之前的密钥与 {1} 相关，因此无法使用其他客户访问密钥。请联系支持人员。");
            resources.Add("NewAccessKeyDifferentCustomer2", "新的密钥与客户 {0} 相关，无法使用其他客户访问密钥。请联系支持人员。");
            resources.Add("EMSAvailabilityError", "无法连接到云许可证服务器 - {0}。请检查您的互联网连接和防火墙设置。");
            // Quoted placeholder again. {0} is filled with the configuration file name or path.
            resources.Add("ConfigurationFileNotFound", "找不到配置文件 \'{0}\'。");
            resources.Add("ErrorReadingFile", "读取文件时出错: \'{0}\'。");
            resources.Add("LicenseSupport", "许可支持");
            resources.Add("CheckingLicences", "正在检查许可证");
            resources.Add("ViewLicenceDetails", "查看許可證詳細信息");
            resources.Add("EnableLoggingInSettings", "在设置中启用日志记录");
            resources.Add("RemoteConnection", "远程连接。");
            resources.Add("ServerNameLabel", "服务器");
            resources.Add("ServerPortLabel", "服务器端口");
            resources.Add("ServerNameColumnHeader", "服务器名称");
            resources.Add("ConnectionTestColumnHeader", "连接测试");
            resources.Add("PriorityColumnHeader", "优先级");
            resources.Add("ServerConnectionTestColumnHeader", "服务器连接测试");
            resources.Add("LicenceCheckColumnHeader", "许可证检查");
            resources.Add("SynchronizingLicencesPleaseWait", "正在同步许可证，请稍候...");
            resources.Add("LicencesSynchronized", "许可证已同步。");
            resources.Add("UpdatePleaseWait", "正在更新，请稍候 ...");
            resources.Add("OverlaySynchronizing", "正在同步设备锁定许可证");
            // {0} and {1} are separated by an em dash. {1} is shown after the word for elapsed
            // time, so callers pass the elapsed value second.
            resources.Add("OverlaySynchronizingDetail", "{0} — 已用时 {1}");
            resources.Add("OverlaySynchronizingStarting", "正在联系许可证服务器 ...");
            resources.Add("LicenceTypeDeviceLocked", "设备锁定");
            // Unlike the ASCII quotes used earlier, the server name placeholder sits inside
            // full-width Chinese quotation marks.
            resources.Add("OverlayCheckingServer", "正在检查服务器“{0}”");
            resources.Add("OverlayCheckingCloudLicence", "正在检查云许可证");
            resources.Add("OverlayCheckingNetworkLicence", "正在检查网络许可证");
            resources.Add("OverlayCheckingAvailability", "正在检查许可证可用性");
            resources.Add("OverlayRefreshingView", "正在刷新许可证视图");
            resources.Add("CheckingAvailabilityPleaseWait", "正在检查可用性，请稍候...");
            resources.Add("DownloadingLeaseLicencesPleaseWait", "正在下载租赁许可证，请稍候...");
            resources.Add("DeviceLockedSynchronizationMayTakeMinutes", "正在更新设备锁定许可证。同步可能需要几分钟，请稍候...");
            resources.Add("DeviceLockedSynchronizationInProgressRetryLater", "同步仍在后台进行。请稍候，稍后重新启动应用程序再试。");
            resources.Add("RefreshingAvailabilityPleaseWait", "正在刷新可用性，请稍候...");
            resources.Add("RefreshingViewPleaseWait", "正在刷新视图，请稍候...");
            resources.Add("CheckingLeaseLicensesPleaseWait", "正在检查租赁许可证，请稍候...");
            resources.Add("LeaseEntitlementRefreshUnavailable", "互联网连接不可用。正在使用已知的最新设备锁定许可证信息。");
            resources.Add("LeaseEntitlementRefreshFailed", "无法刷新使用权。正在使用已知的最新设备锁定许可证信息。");
            resources.Add("LeaseEntitlementNotAvailable", "该使用权已不再可用，或者您无权访问。该使用权已从此设备中移除。");
            // {0} is placed between words, so the value passed becomes part of the sentence.
            resources.Add("CheckingEntitlementLicensesPleaseWait", "正在检查权利 {0} 许可证，请稍候...");
            resources.Add("GettingProductKeysPleaseWait", "正在获取产品密钥，请稍候...");
            resources.Add("DownloadingProductKeysPleaseWait", "正在下载产品密钥，请稍候...");
            resources.Add("UpdatingProductListPleaseWait", "正在更新产品列表，请稍候...");
            resources.Add("UpdatingViewPleaseWait", "正在更新视图，请稍候...");
            resources.Add("ResettingLeaseForEntitlementPleaseWait", "正在重置权利 {0} 的租赁，请稍候...");
            resources.Add("ResettingSettingsPleaseWait", "正在重置设置，请稍候...");
            resources.Add("UpdatingProductsPleaseWait", "正在更新产品，请稍候...");
            resources.Add("RemovingProductsPleaseWait", "正在删除产品，请稍候...");
            resources.Add("ResettingFinished", "重置已完成。");
            resources.Add("ConfiguringNetworkServerPleaseWait", "正在配置网络服务器连接，请稍候...");
            resources.Add("TestingNetworkServerPleaseWait", "正在测试网络服务器连接，请稍候...");
            resources.Add("ResettingNetworkPleaseWait", "正在重置，请稍候...");
            resources.Add("ResettingAccessKeyPleaseWait", "正在重置访问密钥，请稍候...");
            resources.Add("Entitlements", "访问密钥");
            // The angle brackets are literal characters in the stored string, not markup, because
            // this is a plain resource value.
            resources.Add("NoProducts", "<无产品>");
            resources.Add("OpenLogfile", "打开日志文件");
            resources.Add("OpenNativeLogfile", "打开原生日志文件");
            resources.Add("OpenExtendedLogfile", "打开扩展日志文件");
            resources.Add("AnalyzeLogs", "分析日志");
            resources.Add("LogAnalysisTitle", "日志分析");
            resources.Add("LogAnalysisHeader", "许可日志分析报告");
            resources.Add("LogAnalysisInProgress", "正在分析日志文件...");
            resources.Add("CopyToClipboard", "复制到剪贴板");
            resources.Add("NoProductsWithAvailableLicences", "没有可用许可证的产品。");
            resources.Add("AllProductsActivated", "所有产品均已锁定。");
            resources.Add("SomeProductsActivated", "部分产品已锁定。");
            resources.Add("AllProductsAvailableForActivation", "所有产品均可激活。");
            resources.Add("SomeProductsAvailableForActivation", "部分产品可供激活。");
            resources.Add("ProductFeatures", "产品功能");
            resources.Add("FeatureAvailability", "功能可用性");
            resources.Add("FeatureAvailabilityNetwork", "网络模式下的功能可用性");
            resources.Add("FeatureAvailabilityCloud", "云模式下的功能可用性");
            resources.Add("FeatureAvailabilityDeviceLocked", "设备锁定模式下的功能可用性");
            resources.Add("RefreshServerTooltip", "重新检查此服务器");
            resources.Add("CheckingFeatures", "正在检查功能可用性...");
            resources.Add("Available", "可用");
            resources.Add("NotAvailable", "不可用");
            resources.Add("AccessKeyTabHeader", "访问密钥");
            resources.Add("NetworkServerTabHeader", "网络服务器");
            // Several entries share the same text under different keys, such as the Add, Reset,
            // Move Up and Move Down labels. Each view binds its own key, so one can be changed
            // without touching the others.
            resources.Add("AddServerButton", "添加");
            resources.Add("AddEntryButton", "添加");
            resources.Add("DescriptionWatermark", "(可选)");
            // The label text states that the first server in the list has the highest priority. It
            // is display text only.
            resources.Add("ConfiguredServersLabel", "已配置的服务器（第一个 = 最高优先级）");
            resources.Add("NetworkLicenceTabLabel", "网络许可证");
            resources.Add("MoveUpTooltip", "上移（提高优先级）");
            resources.Add("MoveDownTooltip", "下移（降低优先级）");
            resources.Add("RemoveServerTooltip", "删除服务器");
            resources.Add("ActiveCloudKeyLabel", "活动的云密钥");
            resources.Add("ChangeCloudKeyButton", "更改密钥");
            resources.Add("ActiveLeaseKeysLabel", "已激活的访问密钥");
            resources.Add("RevokeKeyButton", "撤销");
            resources.Add("RevokingLeaseKeyPleaseWait", "正在撤销访问密钥，请稍候...");
            resources.Add("LeaseKeyRevoked", "访问密钥已成功撤销。");
            resources.Add("CloudKeyRemoved", "云密钥已成功移除。");
            resources.Add("FailedToRevokeLeaseKey", "撤销访问密钥失败：{0}");
            resources.Add("LicenseModePriorityLabel", "许可证检查优先级：");
            resources.Add("MoveModeUpTooltip", "上移（提高优先级）");
            resources.Add("MoveModeDownTooltip", "下移（降低优先级）");
            resources.Add("AllowChangePriorityCheckbox", "更改推荐的默认顺序");
            resources.Add("AddKeyButton", "添加");
            resources.Add("EnterAccessKeyDescription", "输入云或租赁访问密钥。");
            resources.Add("ConfiguredAccessKeysLabel", "已配置的访问密钥");
            resources.Add("CloudLicenceTabLabel", "云端许可证");
            resources.Add("KeyColumnHeader", "访问密钥");
            resources.Add("AccessKeyOrServerNameLabel", "访问密钥或服务器名称");
            resources.Add("KeyTypeColumnHeader", "类型");
            resources.Add("OnlyOneCloudKeyAllowed", "只允许一个云密钥。请先删除现有的云密钥。");
            resources.Add("RemoveKeyTooltip", "删除密钥");
            resources.Add("DeviceLockedListLabel", "设备锁定许可证");
            resources.Add("ResetDeviceLocked", "重置");
            resources.Add("ResetNetwork", "重置");
            resources.Add("ActivateNetworkServerButton", "激活");
            // Kept as the Latin text OK rather than translated, unlike the dialog button entry
            // above it that has a Chinese value.
            resources.Add("StatusOk", "OK");
            resources.Add("StatusFailed", "失败");
            resources.Add("StatusCheckFailed", "检查失败");
            resources.Add("StatusSkipped", "已跳过");
            resources.Add("StatusNoFeaturesConfigured", "未配置功能");
            resources.Add("StatusNoProductsAvailable", "没有可用的产品");
            resources.Add("StatusCheckingPleaseWait", "正在检查，请稍候...");
            resources.Add("StatusDisabledInSettings", "在设置中已禁用");
            resources.Add("StatusExpiredActivationKey", "激活密钥已过期");
            resources.Add("StatusNoCloudLicenseAvailable", "配置的产品没有可用的云许可证");
            resources.Add("DescriptionLabel", "描述（可选）");
            resources.Add("DescriptionColumnHeader", "描述");
            // This is the 265th and last Add, matching the capacity reserved earlier. Adding
            // entries without raising that number still works, but the dictionary may then need to
            // grow again.
            resources.Add("CannotRemoveKeyWithDeviceLockedProducts", "当一个或多个产品已锁定到此计算机时，无法删除该密钥。");
            // The root is cast to StyledElement, and the name scope is set only when that cast
            // succeeds. Otherwise the step is skipped.
            StyledElement styledElement = ((object)rootResourceDictionary) as StyledElement;
            if (styledElement != null) {
                NameScope.SetNameScope(styledElement, context.AvaloniaNameScope);
            }
            // Complete is called on every run, whether or not the scope was attached above. After
            // this call the context's name scope is finished.
            context.AvaloniaNameScope.Complete();
        }
    }
}
