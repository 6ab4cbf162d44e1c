#pragma warning disable CS0169, CS0649, CS8618, CS1591

using System;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Documents;
using Avalonia.Data;

namespace CompiledAvaloniaXaml
{
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    public partial class ii
    {
        /// <summary>
        /// Fills rootDictionary in place and returns nothing, so the caller keeps ownership and
        /// sees every entry once the call returns; sp is used only by the context built on the next
        /// line. Inputs are not checked. With a null rootDictionary the capacity step is skipped
        /// and the first Add throws a NullReferenceException. A key that is already present makes
        /// Add throw, as Dictionary.Add does, and every entry added before it stays in place. A
        /// second call on the same dictionary therefore fails at the first key.
        /// </summary>
        public static void bec(global::System.IServiceProvider sp, Avalonia.Controls.ResourceDictionary rootDictionary)
        {
            // The context pairs the service provider with a one-element parent array and the
            // resource's own URI string. After this, every entry is written through local aliases,
            // and only the name-scope step at the end uses the context again.
            var context = new XamlIlContext.Context<Avalonia.Controls.ResourceDictionary>(sp, new object[]{ii.iq.Singleton}, "avares://MELVENIX.One.Licensing.Thales.LicenceManager/Lang/es.axaml");
            // RootObject and IntermediateRoot both point at the caller's dictionary, so the
            // context describes the same object that receives the entries, not a copy of it.
            context.RootObject = rootDictionary;
            context.IntermediateRoot = rootDictionary;
            // Three locals end up naming the same rootDictionary. scopeTarget is kept for the
            // name-scope check at the end, target is the object being filled, and resources is the
            // object every Add call goes through, so no entry lands anywhere but the caller's
            // dictionary.
            Avalonia.Controls.ResourceDictionary scopeTarget;
            scopeTarget = rootDictionary;
            Avalonia.Controls.ResourceDictionary target;
            target = rootDictionary;
            Avalonia.Controls.ResourceDictionary resources;
            // The as-cast cannot change the type here, because target is already a
            // ResourceDictionary. dict and resources are null only when rootDictionary itself is
            // null.
            var dict = resources = target as Avalonia.Controls.ResourceDictionary;
            // Count + 265 equals the number of Add calls that follow, so the backing table is
            // sized once and does not grow repeatedly while the entries go in. For example, an
            // empty dictionary is sized for 265 entries, and one already holding 10 is sized for
            // 275. When entries are added or removed below, this number has to change with them to
            // keep the single sizing.
            if (dict != null) {dict.EnsureCapacity(dict.Count + 265);}
            // Keys and values are cast to object to match Add's object parameters. Lookups go by
            // key, so the order of these calls matters only because the first duplicate key stops
            // the method and leaves the later entries out.
            resources.Add((object)"NoActiveLicenseDetected", (object)"No se detectó ninguna licencia activa para el software. ");
            resources.Add((object)"ForInformationOnObtaining", (object)"Para obtener información sobre cómo obtener e instalar su licencia, visite:");
            // The \n escape stores a real line-break character in the value, so the message spans
            // two lines in any text control that honours newlines. SelectProductGroupDescription
            // below uses the same escape.
            resources.Add((object)"ActivationWithAccessKeyInformationMessage", (object)"Necesitará una clave de acceso para activar el software.\nPara obtener ayuda para conseguir su clave de acceso, visite la:");
            resources.Add((object)"IfThisIsUnexpected", (object)"Si esto es inesperado, póngase en contacto con el soporte técnico.");
            resources.Add((object)"Reset", (object)"Restablecer");
            resources.Add((object)"Close", (object)"Cerrar");
            // ActivateTextOnly and Activate hold the same word but are separate keys, so one can
            // be reworded without touching the other.
            resources.Add((object)"ActivateTextOnly", (object)"Activar");
            // The four Activate... variants differ only in which placeholders they carry. This one
            // needs three values in order: "X", "v2" and "D" give "Activar X v2 (Publicado: D)".
            // The three shorter keys need two, two and one. Passing any of them to String.Format
            // with fewer arguments than its highest index plus one throws a FormatException.
            resources.Add((object)"ActivateTextDescriptionVersionLabelVersionDate", (object)"Activar {0} {1} (Publicado: {2})");
            resources.Add((object)"ActivateTextDescriptionVersionDate", (object)"Activar {0} (Publicado: {1})");
            resources.Add((object)"ActivateTextDescriptionVersionLabel", (object)"Activar {0} {1}");
            resources.Add((object)"ActivateTextDescription", (object)"Activar {0}");
            resources.Add((object)"EnterAccessKey", (object)"Ingrese la clave de acceso de portal.example");
            resources.Add((object)"Activate", (object)"Activar");
            resources.Add((object)"LockToDevice", (object)"Bloquear en el dispositivo");
            resources.Add((object)"ActivateWithAccessKey", (object)"Activar usando una clave de acceso");
            resources.Add((object)"Back", (object)"Regresar");
            // The labels from here to LockedWithAnotherKey are separate short states (activated,
            // locked, not locked, locking impossible, locked with another key). Each is its own
            // key, so a change to one wording leaves the others as they are.
            resources.Add((object)"ActivationSuccessful", (object)"Activación exitosa");
            resources.Add((object)"Activated", (object)"Activado");
            resources.Add((object)"Locked", (object)"Bloqueado");
            resources.Add((object)"NotLocked", (object)"No bloqueado");
            resources.Add((object)"LockingNotPossible", (object)"Bloqueo no posible");
            resources.Add((object)"LockedWithAnotherKey", (object)"Bloqueado con otra clave");
            resources.Add((object)"ActivateLicense", (object)"Activar Licencia");
            resources.Add((object)"ActivationConfirmationMessage", (object)"Esta operación de activación solo puede ser revertida por MELVENIX. ¿Está seguro de que ha seleccionado los productos correctos para la activación?");
            // The three date labels are captions only and contain no placeholder, so the date
            // itself has to be placed beside them rather than formatted into them.
            resources.Add((object)"ExpirationDate", (object)"Fecha de vencimiento");
            resources.Add((object)"SlaEndDate", (object)"Fecha de finalización del SLA");
            resources.Add((object)"LeaseExpirationDate", (object)"Vencimiento del arrendamiento");
            // SeatsAvailable holds only a caption. SeatsAvailableFormat on the next line takes two
            // values in order: 3 and 10 give "3 de 10".
            resources.Add((object)"SeatsAvailable", (object)"Cantidad");
            resources.Add((object)"SeatsAvailableFormat", (object)"{0} de {1}");
            resources.Add((object)"KeyEnteredSuccessful", (object)"Clave de acceso válida registrada.");
            resources.Add((object)"Products", (object)"Productos");
            resources.Add((object)"ProductAddOns", (object)"Complementos del producto");
            resources.Add((object)"ProductName", (object)"Nombre del Producto");
            resources.Add((object)"Information", (object)"Estado");
            resources.Add((object)"Actions", (object)"Acciones");
            resources.Add((object)"Concurrent", (object)"Concurrente");
            resources.Add((object)"RestartApplication", (object)"Reiniciar la aplicación");
            resources.Add((object)"SelectOneOrMoreProducts", (object)"Seleccione uno o más productos para bloquear en su dispositivo");
            resources.Add((object)"SelectAll", (object)"Seleccionar todo");
            resources.Add((object)"ChooseOneOfTheFollowing", (object)"Elija uno de los métodos siguientes para continuar:");
            resources.Add((object)"SelectProductGroup", (object)"Seleccionar grupo de productos");
            resources.Add((object)"SelectProductGroupDescription", (object)"Hay disponibles varios grupos de productos.\nSeleccione el producto que desea activar:");
            // ActivateOfflineDisabled repeats ActivateOffline with an added note in parentheses,
            // so the two keys must stay worded alike apart from that note.
            resources.Add((object)"ActivateOfflineDisabled", (object)"Activar en una computadora sin conexión (no disponible actualmente)");
            resources.Add((object)"ActivateOffline", (object)"Activar en una computadora sin conexión");
            resources.Add((object)"Next", (object)"Siguiente");
            // In Avalonia menu and label text, a leading underscore marks the next letter as the
            // access key, so "_Archivo" shows as "Archivo" with A as its mnemonic. SettingsTitle
            // and AboutTitle below repeat Settings and About without the underscore, so they can
            // be shown where no access-key processing takes place.
            resources.Add((object)"File", (object)"_Archivo");
            resources.Add((object)"Exit", (object)"_Salir");
            resources.Add((object)"Language", (object)"_Idioma");
            // The language names are written in Spanish, so this dictionary names each language as
            // a Spanish reader would, not in that language itself.
            resources.Add((object)"English", (object)"Inglés");
            resources.Add((object)"Spanish", (object)"Español");
            resources.Add((object)"Chinese", (object)"Chino");
            resources.Add((object)"Help", (object)"_Ayuda");
            resources.Add((object)"Settings", (object)"_Configuración");
            resources.Add((object)"SettingsTitle", (object)"Configuración");
            resources.Add((object)"About", (object)"_Acerca de");
            resources.Add((object)"AboutTitle", (object)"Acerca de");
            resources.Add((object)"LicenceActivation", (object)"Activación de licencia");
            resources.Add((object)"Version", (object)"Versión");
            resources.Add((object)"OK", (object)"Aceptar");
            resources.Add((object)"Save", (object)"Guardar");
            resources.Add((object)"Cancel", (object)"Cancelar");
            resources.Add((object)"LogLevel", (object)"Nivel de registro");
            // The three logging labels are independent captions (basic file, extended, console).
            // Each is its own key, so the text sets no link between them.
            resources.Add((object)"LoggingToFileEnabled", (object)"Registro básico en archivo habilitado");
            resources.Add((object)"LoggingToThalesFileEnabled", (object)"Registro extendido habilitado (¡lento!)");
            resources.Add((object)"LoggingToConsoleEnabled", (object)"Registro en la consola habilitado");
            resources.Add((object)"DisablePingCheck", (object)"Deshabilitar verificación de ping (omitir prueba de accesibilidad de red)");
            // The range in this caption, 1000-60000 milliseconds, matches the next message, which
            // states it in seconds: 1000 ms is 1 s and 60000 ms is 60 s. Neither string checks a
            // value; both only describe the limits.
            resources.Add((object)"MaxRetryDelayMs", (object)"Retraso máximo de reintento (milisegundos, 1000-60000)");
            resources.Add((object)"MaxRetryDelayMustBeBetween1And60Seconds", (object)"El retraso máximo de reintento debe estar entre 1 y 60 segundos");
            // "65.535" uses the Spanish thousands separator as literal text. The number is part of
            // the stored string and is not formatted for the current culture at run time.
            resources.Add((object)"ServerPortMustBeBetween1And65535", (object)"El puerto del servidor debe estar entre 1 y 65.535");
            resources.Add((object)"AccessKey", (object)"Clave de acceso");
            resources.Add((object)"InvalidAccessKey", (object)"Clave de acceso inválida. Por favor, verifique e intente nuevamente.");
            resources.Add((object)"LicenceMode", (object)"Tipo de licencia");
            resources.Add((object)"SCPEnvironmentVariable", (object)"Variable de entorno del sistema de licencias");
            resources.Add((object)"Perpetual", (object)"Perpetua");
            resources.Add((object)"NotApplicable", (object)"N/D");
            resources.Add((object)"NotActivated", (object)"No activado");
            resources.Add((object)"ProductNotCheckedYet", (object)"Producto no verificado aún");
            resources.Add((object)"ActivationNotPossible", (object)"Activación no posible");
            // ExpiresIn and ExpiresInHours both take a count first and a second value in
            // parentheses: 5 and "X" give "Caduca en 5 días (X)". Whether days or hours applies is
            // decided outside this method, by whichever key is looked up.
            resources.Add((object)"ExpiresIn", (object)"Caduca en {0} días ({1})");
            resources.Add((object)"ExpiresInHours", (object)"Caduca en {0} horas ({1})");
            resources.Add((object)"NotLicensed", (object)"Sin licencia");
            resources.Add((object)"ResetLicence", (object)"Restablecer licencia");
            resources.Add((object)"ForceSynchronization", (object)"Forzar sincronización");
            resources.Add((object)"AreYouSureYouWouldLikeToReset", (object)"¿Está seguro de que desea restablecer la licencia?");
            resources.Add((object)"LicenceSlaValid", (object)"Válido hasta {0}");
            // The three licence-file messages cover separate failures: nothing selected, a file
            // that does not exist, and an empty file. None has a placeholder, so the file name is
            // not part of the text.
            resources.Add((object)"NoLicenceFileSelected", (object)"No se ha seleccionado ningún archivo de licencia");
            resources.Add((object)"LicenceFileDoesNotExist", (object)"El archivo de licencia no existe");
            resources.Add((object)"LicenceFileIsEmpty", (object)"El archivo de licencia está vacío");
            resources.Add((object)"LogFilePath", (object)"Ruta del archivo de registro (incluido el nombre del archivo)");
            // Debug, LogLevelInformation, LogLevelWarning and Error run from the widest level to
            // the narrowest, and each text names what that level includes.
            resources.Add((object)"Debug", (object)"Depurar (todos los mensajes)");
            resources.Add((object)"LogLevelInformation", (object)"Información (incluye advertencias y errores)");
            resources.Add((object)"LogLevelWarning", (object)"Advertencia (incluye errores)");
            resources.Add((object)"Error", (object)"Error (solo errores)");
            // The four log-path messages each name one validation rule (required, directory
            // exists, valid path, has an extension). They carry no placeholder, so the offending
            // path is not shown in them.
            resources.Add((object)"LogFilePathRequired", (object)"Se requiere la ruta del archivo de registro");
            resources.Add((object)"LogFilePathDirectoryDoesNotExist", (object)"El directorio de la ruta del archivo de registro no existe");
            resources.Add((object)"LogFilePathMustBeAValidPath", (object)"La ruta del archivo de registro debe ser una ruta válida");
            resources.Add((object)"LogFilePathMustHaveAnExtension", (object)"La ruta del archivo de registro debe tener una extensión");
            resources.Add((object)"ReturnLicense", (object)"Devolver licencia");
            resources.Add((object)"ActivateANewLicense", (object)"Agregar otra clave de acceso");
            resources.Add((object)"FeatureNotAvailable", (object)"La licencia para {0} no está disponible");
            // This message takes two values in order, {0} before {1}. Giving only one makes
            // String.Format throw, as with the other multi-placeholder keys.
            resources.Add((object)"LicenseVersionNotHighEnough", (object)"Esta versión solo es compatible con los SLA que vencen después del {0}. El SLA de licencia actual venció el {1}");
            resources.Add((object)"LicenseExpired", (object)"La licencia ha vencido.");
            // The single placeholder receives an error code; any value passed is inserted
            // unchanged between the colon and the closing period.
            resources.Add((object)"ThalesError", (object)"Error interno. Código de error de Thales: {0}.");
            resources.Add((object)"CloudLicenseError", (object)"Error de licencia en la nube. La clave de acceso puede haber caducado o no es válida.");
            resources.Add((object)"InvalidThalesErrorXml", (object)"Error interno al procesar el archivo XML de Thales");
            resources.Add((object)"LicenceDoesNotSupportThisVersion", (object)"La licencia no es compatible con esta versión");
            resources.Add((object)"AllLicencesInUse", (object)"Todas las licencias en uso");
            resources.Add((object)"ImportAnotherLicence", (object)"Importar otro archivo de licencia");
            // The disable and enable texts differ in a single word, so they must be kept as a pair
            // when either is reworded.
            resources.Add((object)"DisableTheLicenseInYourLocalConfiguration", (object)"Deshabilitar esta licencia en su configuración local");
            resources.Add((object)"EnableTheLicenseInYourLocalConfiguration", (object)"Habilitar esta licencia en su configuración local");
            resources.Add((object)"LicenceStatusTextOnly", (object)"Estado de la licencia");
            // The LicenceStatus... keys copy the pattern of the Activate... keys above: three,
            // two, two and one placeholders, plus a text-only variant with none.
            resources.Add((object)"LicenceStatusTextDescriptionVersionLabelVersionDate", (object)"Estado de la licencia para {0} {1} (Publicado: {2})");
            resources.Add((object)"LicenceStatusTextDescriptionVersionDate", (object)"Estado de la licencia para {0} (Publicado: {1})");
            resources.Add((object)"LicenceStatusTextDescriptionVersionLabel", (object)"Estado de la licencia para {0} {1}");
            resources.Add((object)"LicenceStatusTextDescription", (object)"Estado de la licencia para {0}");
            resources.Add((object)"RemoteConnectionError", (object)"Esta configuración de licencia no admite el uso a través de una conexión remota");
            // One placeholder receives the error detail, placed after the colon.
            resources.Add((object)"UnexpectedErrorConfiguringLicensing", (object)"Error inesperado al configurar la licencia: {0}");
            // This message and its uninstall sibling take one value each. The last install
            // message, FailedToInstallNetworkLicense, takes two, separated by " - " in the text.
            resources.Add((object)"FailedToUninstallNetworkLicenseLicenseInUse", (object)"No se pudo desinstalar la licencia para la función {0} porque la licencia está en uso. Salga del producto y vuelva a intentarlo.");
            resources.Add((object)"FailedToUninstallNetworkLicense", (object)"No se pudo desinstalar la licencia: {0}");
            resources.Add((object)"FailedToInstallNetworkLicenseDuplicateLine", (object)"No se pudo instalar la licencia. Se detectó una línea de licencia duplicada: {0}");
            resources.Add((object)"FailedToInstallNetworkLicenseInvalidLockingCode", (object)"No se pudo instalar la licencia. Código de bloqueo no válido: {0}");
            resources.Add((object)"FailedToInstallNetworkLicense", (object)"No se pudo instalar la línea de licencia: {0} - {1}");
            resources.Add((object)"FailedToCancelLease", (object)"No se pudo cancelar el contrato de arrendamiento: {0}");
            // CloudUsage takes two counts in the same order as SeatsAvailableFormat: 2 and 5 give
            // "2 de 5 asientos disponibles".
            resources.Add((object)"CloudUsage", (object)"{0} de {1} asientos disponibles");
            resources.Add((object)"NoCloudLicensesAvailable", (object)"No hay licencias de nube disponibles");
            resources.Add((object)"NoNetworkLicensesAvailable", (object)"No hay licencias de red disponibles");
            resources.Add((object)"ActivateUsingNetworkServer", (object)"Activar usando un servidor de red");
            resources.Add((object)"EnterNetworkServer", (object)"Introduzca la dirección del servidor de licencias de red.");
            // This single prompt covers three kinds of input (cloud key, device-locked key, server
            // name), while EnterNetworkServer above covers only the server address.
            resources.Add((object)"EnterUnifiedActivationEntry", (object)"Ingrese una clave de nube o dispositivo bloqueado, o el nombre de un servidor de licencias aquí.");
            resources.Add((object)"NetworkServerUnreachable", (object)"No se pudo conectar al servidor de red");
            resources.Add((object)"CannotContactLicenseServer", (object)"No se puede contactar con el servidor de licencias. Compruebe su conexión de red e inténtelo de nuevo.");
            // The ping message takes only a server name. The port message on the next line takes a
            // name and then a port: "srv" and 7070 give "El servidor de red 'srv' no es accesible
            // en el puerto 7070".
            resources.Add((object)"NetworkServerNotReachablePing", (object)"El servidor de red '{0}' no es accesible (falló el ping)");
            resources.Add((object)"NetworkServerNotReachablePort", (object)"El servidor de red '{0}' no es accesible en el puerto {1}");
            // The environment variable's name is literal text in this message and the next, so
            // renaming the variable does not change these strings.
            resources.Add((object)"MultipleScpConfigPaths", (object)"Se encontraron varias rutas especificadas en la SCP_CONFIG_FILEPATH_DNVAS. Esto causará problemas al comprobar las licencias.");
            resources.Add((object)"NoScpEnvironmentVariableDefined", (object)"La SCP_CONFIG_FILEPATH_DNVAS no está configurada. Esto causará problemas al comprobar las licencias.");
            resources.Add((object)"UsageLimitReached", (object)"Todas las licencias están actualmente en uso.");
            resources.Add((object)"LicenseModeNotSet", (object)"El modo de licencia no ha sido establecido");
            resources.Add((object)"FileError", (object)"Error al leer el archivo de licencia");
            resources.Add((object)"DownloadNotAllowed", (object)"Activación no posible.");
            resources.Add((object)"VendorUsageData", (object)"Datos de uso del proveedor");
            // Variant 1 takes two customer names in order and variant 2 takes one. They are
            // separate keys, so both must exist for whichever one is looked up.
            resources.Add((object)"NewAccessKeyDifferentCustomer1", (object)"La nueva clave de acceso está relacionada con el cliente {0}. La clave de acceso anterior estaba relacionada con {1}; no es posible usar una clave de acceso de cliente diferente. Contacte con el soporte técnico.");
            resources.Add((object)"NewAccessKeyDifferentCustomer2", (object)"La nueva clave de acceso está relacionada con el cliente {0}; no es posible usar una clave de acceso de cliente diferente. Contacte con el soporte técnico.");
            // One placeholder, placed after the dash, receives the failure detail.
            resources.Add((object)"EMSAvailabilityError", (object)"No se pudo conectar al servidor de licencias en la nube - {0}. Verifique su conexión a internet y la configuración del firewall.");
            resources.Add((object)"ConfigurationFileNotFound", (object)"No se encontró el archivo de configuración '{0}'.");
            resources.Add((object)"ErrorReadingFile", (object)"Error al leer el archivo: '{0}'.");
            resources.Add((object)"LicenseSupport", (object)"Soporte de licencia");
            resources.Add((object)"CheckingLicences", (object)"Verificando licencias");
            resources.Add((object)"ViewLicenceDetails", (object)"Ver Detalles de la Licencia");
            resources.Add((object)"EnableLoggingInSettings", (object)"Habilitar registro en configuración");
            resources.Add((object)"RemoteConnection", (object)"Conexión remota.");
            resources.Add((object)"ServerNameLabel", (object)"Servidor");
            resources.Add((object)"ServerPortLabel", (object)"Puerto");
            resources.Add((object)"ServerNameColumnHeader", (object)"Server Name");
            resources.Add((object)"ConnectionTestColumnHeader", (object)"Connection Test");
            resources.Add((object)"PriorityColumnHeader", (object)"Priority");
            resources.Add((object)"ServerConnectionTestColumnHeader", (object)"Server Connection Test");
            resources.Add((object)"LicenceCheckColumnHeader", (object)"Licence Check");
            // The keys from here to UpdatePleaseWait are progress texts. Only
            // OverlaySynchronizingDetail takes values: two of them, on either side of the em dash,
            // so "A" and "B" give "A — tiempo transcurrido B".
            resources.Add((object)"SynchronizingLicencesPleaseWait", (object)"Sincronizando licencias, por favor espere...");
            resources.Add((object)"LicencesSynchronized", (object)"Licencias sincronizadas.");
            resources.Add((object)"UpdatePleaseWait", (object)"Actualizando, por favor espere ...");
            resources.Add((object)"OverlaySynchronizing", (object)"Sincronizando licencias bloqueadas por dispositivo");
            resources.Add((object)"OverlaySynchronizingDetail", (object)"{0} — tiempo transcurrido {1}");
            resources.Add((object)"OverlaySynchronizingStarting", (object)"Contactando con el servidor de licencias ...");
            resources.Add((object)"LicenceTypeDeviceLocked", (object)"Bloqueada por dispositivo");
            // The \" escapes store literal double quotes around the placeholder, so "srv" shows as
            // Comprobando el servidor "srv".
            resources.Add((object)"OverlayCheckingServer", (object)"Comprobando el servidor \"{0}\"");
            resources.Add((object)"OverlayCheckingCloudLicence", (object)"Comprobando licencia en la nube");
            resources.Add((object)"OverlayCheckingNetworkLicence", (object)"Comprobando licencia de red");
            resources.Add((object)"OverlayCheckingAvailability", (object)"Comprobando disponibilidad de licencia");
            resources.Add((object)"OverlayRefreshingView", (object)"Actualizando la vista de licencias");
            // Most of the ...PleaseWait texts that follow have no placeholder.
            // CheckingEntitlementLicensesPleaseWait and ResettingLeaseForEntitlementPleaseWait
            // each take exactly one value.
            resources.Add((object)"CheckingAvailabilityPleaseWait", (object)"Comprobando disponibilidad, por favor espere...");
            resources.Add((object)"DownloadingLeaseLicencesPleaseWait", (object)"Descargando licencia(s) de arrendamiento, por favor espere...");
            resources.Add((object)"DeviceLockedSynchronizationMayTakeMinutes", (object)"Actualizando las licencias bloqueadas en el dispositivo. La sincronización puede tardar varios minutos; espere...");
            resources.Add((object)"DeviceLockedSynchronizationInProgressRetryLater", (object)"La sincronización todavía está en curso en segundo plano. Espere y reinicie la aplicación más tarde para volver a intentarlo.");
            resources.Add((object)"RefreshingAvailabilityPleaseWait", (object)"Actualizando disponibilidad, por favor espere...");
            resources.Add((object)"RefreshingViewPleaseWait", (object)"Actualizando vista, por favor espere...");
            resources.Add((object)"CheckingLeaseLicensesPleaseWait", (object)"Comprobando licencias de arrendamiento, por favor espere...");
            // The three LeaseEntitlement... messages separate three outcomes: no internet
            // connection, refresh failed, and entitlement gone. The first two say the last known
            // data is kept; the third says the entitlement has been removed.
            resources.Add((object)"LeaseEntitlementRefreshUnavailable", (object)"La conexión a Internet no está disponible. Se utilizará la última información conocida de las licencias bloqueadas por dispositivo.");
            resources.Add((object)"LeaseEntitlementRefreshFailed", (object)"No se puede actualizar el derecho. Se utilizará la última información conocida de las licencias bloqueadas por dispositivo.");
            resources.Add((object)"LeaseEntitlementNotAvailable", (object)"El derecho ya no está disponible o no tiene autorización para acceder a él. El derecho se ha eliminado de este dispositivo.");
            resources.Add((object)"CheckingEntitlementLicensesPleaseWait", (object)"Comprobando licencias de derecho {0}, por favor espere...");
            resources.Add((object)"GettingProductKeysPleaseWait", (object)"Obteniendo claves de producto, por favor espere...");
            resources.Add((object)"DownloadingProductKeysPleaseWait", (object)"Descargando claves de producto, por favor espere...");
            resources.Add((object)"UpdatingProductListPleaseWait", (object)"Actualizando lista de productos, por favor espere...");
            resources.Add((object)"UpdatingViewPleaseWait", (object)"Actualizando vista, por favor espere...");
            resources.Add((object)"ResettingLeaseForEntitlementPleaseWait", (object)"Restableciendo arrendamiento para el derecho número {0}, por favor espere...");
            resources.Add((object)"ResettingSettingsPleaseWait", (object)"Restableciendo configuración, por favor espere...");
            resources.Add((object)"UpdatingProductsPleaseWait", (object)"Actualizando productos, por favor espere...");
            resources.Add((object)"RemovingProductsPleaseWait", (object)"Eliminando productos, por favor espere...");
            resources.Add((object)"ResettingFinished", (object)"Restablecimiento finalizado.");
            resources.Add((object)"ConfiguringNetworkServerPleaseWait", (object)"Configurando la conexión del servidor de red, por favor espere...");
            resources.Add((object)"TestingNetworkServerPleaseWait", (object)"Probando la conexión del servidor de red, por favor espere...");
            resources.Add((object)"ResettingNetworkPleaseWait", (object)"Restableciendo, por favor espere...");
            resources.Add((object)"ResettingAccessKeyPleaseWait", (object)"Restableciendo clave de acceso, por favor espere...");
            resources.Add((object)"Entitlements", (object)"Clave de acceso");
            // The angle brackets are plain characters stored in a string value, so they are shown
            // as written and not read as markup.
            resources.Add((object)"NoProducts", (object)"<Sin Productos>");
            resources.Add((object)"OpenLogfile", (object)"Abrir archivo de registro");
            resources.Add((object)"OpenNativeLogfile", (object)"Abrir archivo de registro nativo");
            resources.Add((object)"OpenExtendedLogfile", (object)"Abrir archivo de registro extendido");
            resources.Add((object)"AnalyzeLogs", (object)"Analizar registros");
            resources.Add((object)"LogAnalysisTitle", (object)"Análisis de registros");
            resources.Add((object)"LogAnalysisHeader", (object)"Informe de análisis de registros de licencias");
            resources.Add((object)"LogAnalysisInProgress", (object)"Analizando archivos de registro...");
            resources.Add((object)"CopyToClipboard", (object)"Copiar al portapapeles");
            // The five summary lines cover none, all and some of the products, for both the
            // activated and the available states. Each is a whole sentence with no placeholder.
            resources.Add((object)"NoProductsWithAvailableLicences", (object)"No hay productos con licencias disponibles.");
            resources.Add((object)"AllProductsActivated", (object)"Todos los productos están bloqueados.");
            resources.Add((object)"SomeProductsActivated", (object)"Algunos productos están bloqueados.");
            resources.Add((object)"AllProductsAvailableForActivation", (object)"Todos los productos disponibles para activación.");
            resources.Add((object)"SomeProductsAvailableForActivation", (object)"Algunos productos disponibles para activación.");
            resources.Add((object)"ProductFeatures", (object)"Características del Producto");
            resources.Add((object)"FeatureAvailability", (object)"Disponibilidad de características");
            // The three mode-specific captions extend FeatureAvailability by naming network, cloud
            // or device-locked mode.
            resources.Add((object)"FeatureAvailabilityNetwork", (object)"Disponibilidad de características en modo de red");
            resources.Add((object)"FeatureAvailabilityCloud", (object)"Disponibilidad de características en modo nube");
            resources.Add((object)"FeatureAvailabilityDeviceLocked", (object)"Disponibilidad de características en modo bloqueado por dispositivo");
            resources.Add((object)"RefreshServerTooltip", (object)"Volver a comprobar este servidor");
            resources.Add((object)"CheckingFeatures", (object)"Comprobando disponibilidad de características...");
            resources.Add((object)"Available", (object)"Disponible");
            resources.Add((object)"NotAvailable", (object)"No Disponible");
            resources.Add((object)"AccessKeyTabHeader", (object)"Clave de acceso");
            resources.Add((object)"NetworkServerTabHeader", (object)"Servidor de red");
            // AddServerButton, AddEntryButton and AddKeyButton share one word but stay separate
            // keys, so each button's caption can change on its own.
            resources.Add((object)"AddServerButton", (object)"Agregar");
            resources.Add((object)"AddEntryButton", (object)"Agregar");
            resources.Add((object)"DescriptionWatermark", (object)"(opcional)");
            // The parenthetical tells the user that list order sets priority, with the first entry
            // highest. The string itself enforces no ordering.
            resources.Add((object)"ConfiguredServersLabel", (object)"Servidores configurados (primero = mayor prioridad)");
            resources.Add((object)"NetworkLicenceTabLabel", (object)"Licencias de red");
            resources.Add((object)"MoveUpTooltip", (object)"Subir (mayor prioridad)");
            resources.Add((object)"MoveDownTooltip", (object)"Bajar (menor prioridad)");
            resources.Add((object)"RemoveServerTooltip", (object)"Eliminar servidor");
            resources.Add((object)"ActiveCloudKeyLabel", (object)"Clave de nube activa");
            resources.Add((object)"ChangeCloudKeyButton", (object)"Cambiar clave");
            resources.Add((object)"ActiveLeaseKeysLabel", (object)"Claves de acceso activadas");
            resources.Add((object)"RevokeKeyButton", (object)"Revocar");
            // The revoke progress, success and failure texts form a set. Only
            // FailedToRevokeLeaseKey takes a value, the failure detail.
            resources.Add((object)"RevokingLeaseKeyPleaseWait", (object)"Revocando clave de acceso, por favor espere...");
            resources.Add((object)"LeaseKeyRevoked", (object)"Clave de acceso revocada correctamente.");
            resources.Add((object)"CloudKeyRemoved", (object)"Clave de nube eliminada correctamente.");
            resources.Add((object)"FailedToRevokeLeaseKey", (object)"Error al revocar la clave de acceso: {0}");
            resources.Add((object)"LicenseModePriorityLabel", (object)"Prioridad de verificación de licencia:");
            // These move tooltips repeat the server-list tooltips above word for word but are
            // separate keys, so mode priority and server priority can be worded apart.
            resources.Add((object)"MoveModeUpTooltip", (object)"Subir (mayor prioridad)");
            resources.Add((object)"MoveModeDownTooltip", (object)"Bajar (menor prioridad)");
            resources.Add((object)"AllowChangePriorityCheckbox", (object)"Cambiar el orden predeterminado recomendado");
            resources.Add((object)"AddKeyButton", (object)"Agregar");
            resources.Add((object)"EnterAccessKeyDescription", (object)"Ingrese una clave de acceso de nube o arrendamiento.");
            resources.Add((object)"ConfiguredAccessKeysLabel", (object)"Claves de acceso configuradas");
            resources.Add((object)"CloudLicenceTabLabel", (object)"Licencias en la nube");
            resources.Add((object)"KeyColumnHeader", (object)"Clave de acceso");
            resources.Add((object)"AccessKeyOrServerNameLabel", (object)"Clave de acceso o nombre del servidor");
            resources.Add((object)"KeyTypeColumnHeader", (object)"Tipo");
            // The message states a limit of one cloud key. The limit itself is not applied here;
            // this entry is only its text.
            resources.Add((object)"OnlyOneCloudKeyAllowed", (object)"Solo se permite una clave de nube. Elimine la clave de nube existente primero.");
            resources.Add((object)"RemoveKeyTooltip", (object)"Eliminar clave");
            resources.Add((object)"DeviceLockedListLabel", (object)"Licencias bloqueadas en dispositivo");
            // ResetDeviceLocked, ResetNetwork and Reset all hold the same word as separate keys,
            // and ActivateNetworkServerButton does the same with Activate.
            resources.Add((object)"ResetDeviceLocked", (object)"Restablecer");
            resources.Add((object)"ResetNetwork", (object)"Restablecer");
            resources.Add((object)"ActivateNetworkServerButton", (object)"Activar");
            // StatusOk holds "OK", while the OK key above holds "Aceptar", so the two keys are not
            // interchangeable even though their names match.
            resources.Add((object)"StatusOk", (object)"OK");
            resources.Add((object)"StatusFailed", (object)"Error");
            resources.Add((object)"StatusCheckFailed", (object)"Verificación fallida");
            resources.Add((object)"StatusSkipped", (object)"Omitido");
            resources.Add((object)"StatusNoFeaturesConfigured", (object)"No hay características configuradas");
            resources.Add((object)"StatusNoProductsAvailable", (object)"No hay productos disponibles");
            resources.Add((object)"StatusCheckingPleaseWait", (object)"Verificando, por favor espere...");
            resources.Add((object)"StatusDisabledInSettings", (object)"Deshabilitado en Configuración");
            resources.Add((object)"StatusExpiredActivationKey", (object)"Clave de activación expirada");
            resources.Add((object)"StatusNoCloudLicenseAvailable", (object)"No hay una licencia en la nube disponible para los productos configurados");
            resources.Add((object)"DescriptionLabel", (object)"Descripción (opcional)");
            resources.Add((object)"DescriptionColumnHeader", (object)"Descripción");
            // This is the last Add. Counting from NoActiveLicenseDetected through this one gives
            // 265 entries, the number reserved by EnsureCapacity.
            resources.Add((object)"CannotRemoveKeyWithDeviceLockedProducts", (object)"No es posible eliminar la clave cuando uno o más productos están bloqueados en el equipo.");
            // The name scope is attached only when the scope target is a StyledElement. A
            // ResourceDictionary is not one in Avalonia, so for this root the branch is skipped
            // and only the completion below runs.
            if ((object)scopeTarget is global::Avalonia.StyledElement styled) {
                global::Avalonia.Controls.NameScope.SetNameScope(styled, context.AvaloniaNameScope);
            }
            // Complete runs unconditionally and last, after every entry is in place, so the
            // context's name scope is marked completed whether or not it was attached to an
            // element.
            context.AvaloniaNameScope.Complete();
        }
    }
}
