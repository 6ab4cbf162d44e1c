/*
 * Starts a headless, scripted session. RunCore configures output, localization, scripting, task
 * execution and licences, then preferences and composition. It has no visualization, views or
 * shell, and no early exit check. RunStartup does nothing, and licence leasing passes headlessMode
 * as true.
 */
using System;
using OBBEBEX.Sigma.ApplicationCore;
using OBBEBEX.Sigma.ApplicationCore.Autofac;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Shell
{
    public class ScriptedModeBootstrapper : ServiceContainerBootstrapper, IBootstrapper
    {
        protected override IContainerAdapter CreateContainer()
        {
            return new ServiceContainerAdapter();
        }
        protected override void RunCore()
        {
            Container.InitOutput();
            Container.ConfigureXmlLocalization();
            Container.ConfigureScripting();
            Container.ConfigureTaskExecution();
            Container.ConfigureTaskLicence();

            ConfigureRequiredLicences();

            // Only preference and composition failures reach the exception service; exceptions
            // from earlier steps leave RunCore unhandled.
            try
            {
                LocalizationService.CurrentCulture = Container.ConfigurePreferences();
                // Unlike Bootstrapper, no exclusion list is passed here.
                Container.ConfigureCompositionExtension(this);
            }
            catch (Exception e)
            {
                Container.ConfigureExceptionService().HandleException(e, this);
            }
        }

        public void RunStartup()
        {
        }

        /// <summary>
        /// Shutdown goes straight to the container, with no overridable step in between.
        /// </summary>
        public void Exit()
        {
            Container.Exit();
        }
        public Type[] ExcludedConcepts { get; set; }

        /// <summary>
        /// A null key list is forwarded as is (saved or chosen licences are then leased), and failures are shown in
        /// message boxes.
        /// </summary>
        public bool LeaseSelectedLicences(string[] licenseKeys = null)
        {
            return Container.LeaseSelectedLicences(licenseKeys, showWarningMessages: true, headlessMode: true);
        }
    }
}
