/*
 * Starts the full interactive workbench. RunCore registers services on the container in a fixed
 * sequence and stops early when application configuration reports exiting. Otherwise it sets up
 * visualization, preferences, views and composition, and finally creates the shell. RunStartup,
 * called separately, parses the command line, leases licences and runs the startup logic, while
 * Exit and LeaseSelectedLicences forward to the container. Virtual members let subclasses change
 * exclusions, the visualization default and shutdown.
 */
using System;
using System.Linq;
using OBBEBEX.Sigma.ApplicationCore;
using OBBEBEX.Sigma.ApplicationCore.Autofac;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.Workbench.UI;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Shell
{
    public class Bootstrapper : ServiceContainerBootstrapper, IBootstrapper
    {
        public virtual Type[] ExcludedConcepts { get; set; }

        protected override IContainerAdapter CreateContainer()
        {
            return new ServiceContainerAdapter();
        }

        protected override void RunCore()
        {
            Container.InitOutput();
            Container.ConfigureXmlLocalization();
            Container.ConfigureJsonSerializer();
            Container.ConfigureUndoRedo();
            Container.ConfigureTelemetry();
            Container.ConfigureScripting();
            Container.ConfigureTaskExecution();
            Container.ConfigureTaskLicence();

            ConfigureRequiredLicences();

            var applicationResult = Container.ConfigureApplication();
            // When exiting is reported, visualization, preferences, views and the shell are never
            // set up.
            if (applicationResult.IsExiting())
            {
                return;
            }

            var visualizationService = Container.ConfigureVisualization();
            ConfigureVisualization(visualizationService);

            // Only failures from here on reach the exception service; exceptions thrown by the
            // earlier steps leave RunCore unhandled.
            try
            {
                // The culture comes from preferences and is applied before views and the shell are
                // created.
                LocalizationService.CurrentCulture = Container.ConfigurePreferences();
                Container.ConfigureViewManager();

                Container.ConfigureAutoCompletion();

                TraceStartupInfo();
                // ExcludedConcepts is passed as set, which is null when it was never assigned.
                Container.ConfigureCompositionExtension(this, ExcludedConcepts);
                Container.CreateShell();
            }
            catch (Exception e)
            {
                Container.ConfigureExceptionService().HandleException(e, this);
            }
        }

        public virtual void RunStartup()
        {
            // Arguments are parsed before leasing, so the licences named on the command line are
            // known by then.
            Container.ParseCommandLineArguments(this);
            Container.LeaseSelectedLicences(false);
            Container.RunStartup(this);
        }

        /// <summary>
        /// Leases the given licences (the command line's, the saved or the chosen ones when none are given);
        /// false when none could be leased.
        /// </summary>
        public virtual bool LeaseSelectedLicences(string[] licenseKeys = null)
        {
            return Container.LeaseSelectedLicences(licenseKeys, showWarningMessages: true);
        }

        public virtual void Exit()
        {
            ExitCore();
        }

        /// <summary>
        /// Overriding this changes shutdown, while Exit stays the public entry point.
        /// </summary>
        protected virtual void ExitCore()
        {
            Container.Exit();
        }

        /// <summary>
        /// Sets a fixed default visualization; a subclass overrides this to choose another.
        /// </summary>
        protected virtual void ConfigureVisualization(IVisualizationService visualizationService)
        {
            visualizationService.SetDefault("C3DC");
        }

        private static bool HasCommandLineArguments()
        {
            /* Remove the first argument from the list, as it contains the path to the 
             * application executable. */
            return Environment.GetCommandLineArgs().Skip(1).Any();
        }

        internal enum LocalizationKeys
        {
            StartupException
        }
    }
}
