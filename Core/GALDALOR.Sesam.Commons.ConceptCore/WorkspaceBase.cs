/*
 * Abstract root of a modeling workspace. It holds the file name, creation and save metadata,
 * history and variables. It also keeps every application service handed to it by
 * IWorkspace.InitializeWorkspace and exposes them to the inherited concept code through overridden
 * getters. Construction builds a unit provider, makes it the process-wide QuantityTypes default,
 * and fills default display units and number format while the services flag is still false, so
 * nothing cascades or publishes then. After initialization, setting mass, length or force rebuilds
 * the dependent unit names as composed strings, and number-format and modified-state changes
 * publish messages through the event aggregator.
 */
using GALDALOR.Sesam.Commons.ApplicationCore.Licensing;
using System;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Reflection;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations.Schema;
using MELVENIX.Sesam.Telemetry.Logger.Interfaces;
using OBBEBEX.Sigma.ApplicationCore;
using OBBEBEX.Sigma.ModelCore;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.Quantities;
using QuantityTypes;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    /// <summary>
    /// <para>
    /// The workspace base is for conceptual modeling, actual types with additional features is defined elsewhere, example of a services provided:
    /// </para>
    /// <para>
    /// <ul>
    /// <li> a background worker </li>
    /// <li>an error table</li>
    /// <li> an event aggregator</li>
    /// <li> undo/redo buffer</li>
    /// <li> messages</li>
    /// </ul>
    /// </para>
    /// </summary>
    public abstract class WorkspaceBase : Folder, IWorkspace, IRelationalObject, IModifiableObject, IInputOutputFileProvider, IArchiveFileProvider
    {
        #region Fields

        /// <summary>
        /// Absolute path of the workspace file. It is null until IWorkspace.SetFileName stores one;
        /// GetFileName, GetDirectoryName and GetArchiveFiles all read it from here.
        /// </summary>
        private string fileName;
        /// <summary>
        /// Backing flag for IModifiableObject.IsModified. The interface setter changes it only
        /// after initialization and then publishes a message, while SetFileName clears it directly
        /// without any message.
        /// </summary>
        private bool isModified;
        private DateTime created;
        private DateTime? lastModified;
        private string createdBy;
        private string lastModifiedBy;
        private string savedInVersion;
        /// <summary>
        /// Created on first access through History, so until then this stays null.
        /// </summary>
        private ObservableCollection<WorkspaceHistoryItem> history;
        private List<WorkspaceVariable> variables;
        private IApplicationConstants applicationConstants;
        /// <summary>
        /// Set true only as the last step of InitializeWorkspace. Until then IsModified ignores
        /// writes, number-format changes publish nothing, and mass, length and force changes update
        /// only their own display unit without deriving the dependent unit names.
        /// </summary>
        private bool areServicesInitialized;
        /// <summary>
        /// This and the following service fields stay null until InitializeWorkspace copies them
        /// from the configuration. The getters below return them as they are, so a caller reaching
        /// one earlier gets null.
        /// </summary>
        private IBackgroundWorkerService backgroundWorkerService;
        private IChangeNotificationService changeNotificationService;
        private IEventAggregator eventAggregator;
        private IMessageBoxService messageBoxService;
        private IOpenFileDialogService openFileDialogService;
        private IJournalService journalService;
        private IJsonSerializer jsonSerializer;
        private ISaveFileDialogService saveFileDialogService;
        private ILocalizationService localizationService;
        private IPlotExportService plotExportService;
        private IVisualizationService visualizationService;
        private IPreferencesService preferencesService;
        private ITelemetryLogger telemetryLogger;
        private IApplicationPreferences applicationPreferences;
        private IScriptBuilder scriptBuilder;
        private IScriptingService scriptingService;
        private IEntitlementService iEntitlementService;
        private ITaskExecutionService taskExecutionService;
        private IUndoRedoService undoRedoService;
        private IWorkspaceService workspaceService;
        private IObjectFactory objectFactory;
        private IRenderingService renderingService;
        private IExceptionService exceptionService;
        private IContainerFacade containerFacade;
        private IProcessService processService;
        /// <summary>
        /// Assigned by SetUnitProvider during construction, before any unit property is set,
        /// because every unit setter ends in SetDisplayUnit, which dereferences this field.
        /// </summary>
        private IUnitProvider unitProvider;
        /// <summary>
        /// The two scientific-notation limits and the digit count start null and are filled by
        /// ConfigureUnits with 100000, 0.1 and 5.
        /// </summary>
        private double? showScientificNotationGreaterThanOrEqualTo;
        private double? showScientificNotationLessThan;
        private int? numberOfDigits;
        /// <summary>
        /// One display unit name per quantity. Each is written through its property, so the unit
        /// provider's display unit for that quantity follows the stored string.
        /// </summary>
        private string massUnit;
        private string lengthUnit;
        private string forceUnit;
        private string angleUnit;
        private string timeUnit;
        private string accelerationUnit;
        private string densityUnit;
        private string velocityUnit;
        private string areaUnit;
        private string volumeUnit;
        private string kinematicViscosityUnit;
        private string fractionUnit;
        private string momentUnit;
        private string momentAngleUnit;
        private string lengthAngleUnit;
        private string pressureUnit;
        private string frequencyUnit;
        private string massLengthUnit;
        private string massMomentOfInertiaUnit;
        private string waveSpectralDensityUnit;
        private string stiffnessUnit;
        private string forceTimeDividedByLengthUnit;
        private string forceTimeLengthUnit;
        private string linearMomentumUnit;
        private string forceTimeSquaredDividedByLengthSquaredUnit;
        private string forceTimeSquaredLengthUnit;
        private string angularFrequencyUnit;

        #endregion Fields

        #region Initialization

        #region Constructors

        /// <summary> 
        /// for serialization only. 
        /// </summary> 
        protected WorkspaceBase()
        {
            // Each constructor configures units because each builds its own unit provider and
            // default names. Here the services flag is still false, so no dependent unit is
            // recomputed and no number-format message goes out.
            ConfigureUnits();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkspaceBase"/> class with the specified parent container  and name.
        /// </summary>
        /// <param name="parent">
        /// The container to add this object to.
        /// </param>
        /// <param name="name">
        /// The name of the new object.
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown if <paramref name="parent"/> or <paramref name="name"/> are <c>null</c>.
        /// </exception>
        protected WorkspaceBase(CompositeConcept parent, string name) : base(parent, name)
        {
            // Runs after the base constructor has attached the object to parent. As in the
            // parameterless constructor, the defaults are applied while the services flag is still
            // false.
            ConfigureUnits();
        }
        #endregion
        #endregion

        #region Properties
        #region Properties for serialization
        /// <summary>
        /// Get or set the scripting language to use in this workspace.
        /// </summary>
        [DataMember]
        public ScriptingLanguage ScriptingLanguage { get; set; }
        /// <summary>
        /// Text name of the ScriptingLanguage enum value, recomputed on every read.
        /// </summary>
        public string ScriptingLanguageName => ScriptingLanguage.ToString();
        /// <summary>
        /// Gets or sets the timestamp of when this model was first created.
        /// </summary>
        [DataMember]
        public DateTime Created
        {
            get => created;
            set
            {
                // An equal assignment returns early, so no PropertyChanged is raised for it; the
                // other metadata setters below use the same guard.
                if (created == value)
                    return;
                created = value;
                RaisePropertyChanged("Created");
            }
        }

        /// <summary>
        /// Gets or sets the timestamp of when this model was last modified.
        /// May be left empty if this model was never modified since it was created.
        /// </summary>
        [DataMember]
        public DateTime? LastModified
        {
            get => lastModified;
            set
            {
                // Null is a valid value here. InitializeTemplate resets it to null and
                // OnSerializing sets it to the local save time.
                if (lastModified == value)
                    return;
                lastModified = value;
                RaisePropertyChanged("LastModified");
            }
        }

        /// <summary>
        /// Gets or sets the name of the user that created this model.
        /// </summary>
        [DataMember]
        public string CreatedBy
        {
            get => createdBy;
            set
            {
                if (createdBy == value)
                    return;
                createdBy = value;
                RaisePropertyChanged("CreatedBy");
            }
        }

        /// <summary>
        /// Gets or sets the name of the user that last modified this model.
        /// </summary>
        [DataMember]
        public string LastModifiedBy
        {
            get => lastModifiedBy;
            set
            {
                if (lastModifiedBy == value)
                    return;
                lastModifiedBy = value;
                RaisePropertyChanged("LastModifiedBy");
            }
        }

        /// <summary>
        /// Gets or sets application version this object has been saved with.
        /// </summary>
        [DataMember]
        public string SavedInVersion
        {
            get => savedInVersion;
            set
            {
                // OnSerializing writes the running application's version here as a string on each
                // save.
                if (savedInVersion == value)
                    return;
                savedInVersion = value;
                RaisePropertyChanged("SavedInVersion");
            }
        }

        /// <summary>
        /// Gets the history of actions for this workspace.
        /// </summary>
        [DataMember]
        public ObservableCollection<WorkspaceHistoryItem> History => history ?? (history = new ObservableCollection<WorkspaceHistoryItem>());

        /// <summary> A list of the variables of this Workspace </summary> 
        [Scriptable(false)]
        [DataMember]
        public List<WorkspaceVariable> Variables => variables ?? (variables = new List<WorkspaceVariable>());
        #endregion Properties for serialization
        #region IModifiableObject

        /// <summary>
        /// Explicit implementation, reachable only through an IModifiableObject reference.
        /// </summary>
        bool IModifiableObject.IsModified
        {
            get => isModified;
            set
            {
                // Before InitializeWorkspace has run, eventAggregator is null, so writes are
                // dropped instead of stored. An unchanged value is also ignored, so each real
                // transition publishes one WorkspaceChangedMessage with the Modified action.
                if (!AreServicesInitialized() || isModified == value)
                    return;
                isModified = value;
                eventAggregator.Publish(new WorkspaceChangedMessage(WorkspaceChangeAction.Modified, this));
            }
        }
        #endregion IModifiableObject
        #region Numbers format

        /// <summary>
        /// Gets csv culture, which is used while getting data to clipboard.
        /// </summary>
        public Culture CsvCulture => preferencesService.Get(PreferenceKeys.CsvCultureLocal, Culture.Local);

        /// <summary>
        /// Gets serialization format, which is used while getting data to clipboard.
        /// </summary>
        public SerializationFormat ClipboardSerializationFormat => preferencesService.Get(PreferenceKeys.ClipboardSerializationFormat, SerializationFormat.XML);
        #endregion Number format
        /// <summary>
        /// Gets or sets start up directory.
        /// </summary>
        public string StartupDirectory { get; set; }

        #endregion Properties

        #region IComposite

        /// <summary>
        /// Accepts any child type assignable to FilteringFolderType; throwException and
        /// includeMultiplicityCheck have no effect on the result.
        /// </summary>
        public override bool CanAdd(Type childType, bool throwException = false, bool includeMultiplicityCheck = true)
        {
            return FilteringFolderType.IsAssignableFrom(childType);
        }

        /// <summary>
        /// The workspace root reports that it can be neither deleted nor renamed.
        /// </summary>
        public override bool CanDelete()
        {
            return false;
        }

        public override bool CanRename()
        {
            return false;
        }

        public CompositeConcept FirstValidParent(Type type)
        {
            // Walks the descendants in the order GetDescendants(false) yields them. It returns the
            // first composite whose CanAdd accepts type, called with throwing disabled. The
            // workspace itself is only the fallback: if no descendant composite accepts type, the
            // result is this.
            return (CompositeConcept)this.GetDescendants(false).FirstOrDefault(d => d is CompositeConcept && ((ICompositeConcept)d).CanAdd(type, false)) ?? this;
        }

        #endregion

        #region Workspace

        /// <summary>
        /// File-drop and template-export hooks left to each concrete workspace.
        /// </summary>
        public abstract bool CanDropFile(string filename);
        public abstract void DropFile(string filename);
        public abstract void ExportAsTemplate();

        /// <summary>
        /// Finds absolute path from a given relative path.
        /// </summary>
        /// <param name="path">
        /// The relative path.
        /// </param>
        /// <returns>
        /// Absolute path.
        /// </returns>
        public string GetAbsolutePath(string path)
        {
            // A relative path resolves against StartupDirectory when it is set, otherwise against
            // GetPhysicalPath(). SetFileName refreshes StartupDirectory, so after a file name is
            // assigned the base is whatever GetPhysicalPath returned at that moment.
            return PathUtilities.GetAbsolutePath(StartupDirectory ?? GetPhysicalPath(), path);
        }

        #region Complete workspace
        /// <summary>
        /// Returns a list of the filenames included in this archive file.
        /// </summary>
        /// <returns>
        /// A list of the filenames included in this archive file.
        /// </returns>
        public IEnumerable<string> GetArchiveFiles()
        {
            // Yields the workspace file first, which is null if no file name has been set. Then it
            // yields a dependencies.json path resolved through GetAbsolutePath against the startup
            // directory.
            yield return GetFileName();
            yield return GetAbsolutePath("dependencies.json");
        }

        /// <summary>
        /// Gets the directory name of the file that contains this workspace.
        /// </summary>
        /// <returns>
        /// The directory name of the file that contains this workspace.
        /// </returns>
        public string GetDirectoryName()
        {
            // Path.GetDirectoryName returns null for a null path, so a workspace without a file
            // name yields null here.
            return Path.GetDirectoryName(GetFileName());
        }

        /// <summary>
        /// Gets the name of the file that contains this workspace.
        /// Absolute path to the containing file or <see langword="null"/> if the workspace has not been saved yet.
        /// </summary>
        /// <seealso cref="IWorkspace.Save()">
        /// Save
        /// </seealso>
        /// <seealso cref="IWorkspace.SaveAs(string)">
        /// SaveAs
        /// </seealso>
        /// <returns>
        /// The file name in which this workspace is or gets saved.
        /// </returns>
        public string GetFileName()
        {
            return fileName;
        }

        /// <summary>
        /// Returns a list of the inputfiles for this workspace.
        /// </summary>
        /// <returns>
        /// A list of the filenames of inputfiles for this file.
        /// </returns>
        public IEnumerable<string> GetInputFiles()
        {
            // Neither input nor output files are declared for the workspace itself; both
            // enumerations are empty.
            yield break;
        }

        /// <summary>
        /// Returns a list of the filenames that may be output from this file.
        /// </summary>
        /// <returns>
        /// A list of the filenames that may be output from this file.
        /// </returns>
        public IEnumerable<string> GetOutputFiles()
        {
            yield break;
        }

        /// <summary>
        /// Gets the changenotification service.
        /// </summary>
        /// <returns>
        /// A shared changenotification service.
        /// </returns>
        protected override IChangeNotificationService GetChangeNotificationService()
        {
            // These overrides hand the shared services to the inherited concept code. Each returns
            // the field InitializeWorkspace stored, or null before that call.
            return changeNotificationService;
        }

        /// <summary>
        /// Gets the background worker service.
        /// </summary>
        /// <returns>
        /// A shared background worker service.
        /// </returns>
        protected override IBackgroundWorkerService GetBackgroundWorkerService()
        {
            return backgroundWorkerService;
        }

        /// <summary>
        /// Gets the licence service.
        /// </summary>
        /// <returns>
        /// A shared licence service.
        /// </returns>
        public IEntitlementService GetLicenceService()
        {
            // Exposes the entitlement service under a licence-named accessor. It is the same
            // instance that InitializeWorkspace took from the configuration's EntitlementService.
            return iEntitlementService;
        }

        /// <summary>
        /// Gets the event aggregator.
        /// </summary>
        /// <returns>
        /// A shared event aggregator.
        /// </returns>
        protected override IEventAggregator GetEventAggregator()
        {
            return eventAggregator;
        }

        /// <summary>
        /// Gets the message box service.
        /// </summary>
        /// <returns>
        /// A shared messagebox service.
        /// </returns>
        protected override IMessageBoxService GetMessageBoxService()
        {
            return messageBoxService;
        }

        /// <summary>
        /// Gets the open file dialog service.
        /// </summary>
        /// <returns>
        /// A shared OpenFileDialog service.
        /// </returns>
        protected override IOpenFileDialogService GetOpenFileDialogService()
        {
            return openFileDialogService;
        }

        protected override IJournalService GetJournalService()
        {
            return journalService;
        }

        protected override IJsonSerializer GetJsonSerializer()
        {
            return jsonSerializer;
        }

        protected override ISaveFileDialogService GetSaveFileDialogService()
        {
            return saveFileDialogService;
        }

        protected override ILocalizationService GetLocalizationService()
        {
            return localizationService;
        }

        /// <summary>
        /// Gets plot export service.
        /// </summary>
        /// <returns>
        /// A shared plot export service
        /// </returns>
        protected override IPlotExportService GetPlotExportService()
        {
            return plotExportService;
        }

        /// <summary>
        /// Gets a visualization service.
        /// </summary>
        /// <returns>
        /// A shared visualization service.
        /// </returns>
        protected override IVisualizationService GetVisualizationService()
        {
            return visualizationService;
        }

        /// <summary>
        /// Gets preferences 
        /// </summary>
        /// <returns>
        /// A application service.
        /// </returns>
        public override IPreferencesService GetPreferencesService()
        {
            // Public, unlike most of these getters. The same field is queried on every read of
            // CsvCulture and ClipboardSerializationFormat, so those properties need
            // InitializeWorkspace to have run first.
            return preferencesService;
        }

        /// <summary>
        /// Gets telemetry logger
        /// </summary>
        /// <returns>
        /// A application service.
        /// </returns>
        public override ITelemetryLogger GetTelemetryLogger()
        {
            return telemetryLogger;
        }

        protected override IApplicationPreferences GetApplicationPreferences()
        {
            return applicationPreferences;
        }

        public override IApplicationConstants GetApplicationConstants()
        {
            // Application constants, likewise null until InitializeWorkspace.
            return applicationConstants;
        }

        protected override IScriptBuilder GetScriptBuilder()
        {
            return scriptBuilder;
        }

        protected override IScriptingService GetScriptingService()
        {
            return scriptingService;
        }

        public override ITaskExecutionService GetTaskExecutionService()
        {
            return taskExecutionService;
        }

        /// <summary>
        /// Gets an undo/redo service.
        /// </summary>
        /// <returns>
        /// A shared undo/redo service.
        /// </returns>
        protected override IUndoRedoService GetUndoRedoService()
        {
            return undoRedoService;
        }

        /// <summary>
        /// Gets a workspace service.
        /// </summary>
        /// <returns>
        /// A shared workspace service.
        /// </returns>
        public override IWorkspaceService GetWorkspaceService()
        {
            return workspaceService;
        }

        public override IObjectFactory GetObjectFactory()
        {
            return objectFactory;
        }

        /// <summary>
        /// Gets a rendering service.
        /// </summary>
        /// <returns>
        /// A shared rendering service.
        /// </returns>
        protected override IRenderingService GetRenderingService()
        {
            return renderingService;
        }

        /// <summary>
        /// Gets a process service.
        /// </summary>
        /// <returns>
        /// A shared process service.
        /// </returns>
        protected override IProcessService GetProcessService()
        {
            return processService;
        }

        #endregion Complete workspace

        #region Workspace defaults

        /// <summary>
        /// Gets or sets Scientific notation greater than limit      
        /// </summary>
        [Scriptable(true)]
        [DataMember]
        [Required]
        [GreaterThanZero]
        [GreaterThanValueOf(nameof(ShowScientificNotationLessThan))]
        public double? ShowScientificNotationGreaterThanOrEqualTo
        {
            get => showScientificNotationGreaterThanOrEqualTo;

            set
            {
                // PublishNumberFormatChanged runs only when SetValue reports a real change, and
                // its own error check then decides whether a message goes out. For example, 0.05
                // against a lower limit of 0.1 is stored, but if GetErrors reports the
                // GreaterThanValueOf rule for it, nothing is published.
                if (SetValue(ref showScientificNotationGreaterThanOrEqualTo, value, propertyName: nameof(ShowScientificNotationGreaterThanOrEqualTo)))
                {
                    PublishNumberFormatChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets Scientific notation less than limit     
        /// </summary>
        [Scriptable(true)]
        [DataMember]
        [Required]
        [GreaterThanZero]
        public double? ShowScientificNotationLessThan
        {
            get => showScientificNotationLessThan;

            set
            {
                if (SetValue(ref showScientificNotationLessThan, value, propertyName: nameof(ShowScientificNotationLessThan)))
                {
                    PublishNumberFormatChanged();
                    // The upper limit's GreaterThanValueOf rule compares against this property.
                    // PropertyChanged for the upper limit is therefore raised too, so observers of
                    // that property see that its comparison may have changed.
                    RaisePropertyChanged(nameof(ShowScientificNotationGreaterThanOrEqualTo));
                }
            }
        }

        /// <summary>
        /// Gets or sets Number Of Digits used when presenting scientific notation or rounded numbers
        /// </summary>
        [Scriptable(true)]
        [Required]
        [DataMember]
        [Range(1, 15)]
        public int? NumberOfDigits
        {
            get => numberOfDigits;

            set
            {
                // Declared with Range(1, 15). Publishing follows the same change check and error
                // check as the two limits, so a value of 20 stays unpublished if GetErrors reports
                // it.
                if (SetValue(ref numberOfDigits, value, propertyName: nameof(NumberOfDigits)))
                {
                    PublishNumberFormatChanged();
                }
            }
        }
        #endregion

        #endregion

        #region Companion service

        /// <summary>
        /// Serialization hook that stamps the running version, the current user name and the local
        /// time, each through its setter. It then appends one SavedWorkspace entry, so the history
        /// grows by one item on every serialization, including repeated saves of the same
        /// workspace.
        /// </summary>
        void IRelationalObject.OnSerializing()
        {
            SavedInVersion = ApplicationUtilities.GetApplicationVersion().ToString();
            LastModifiedBy = Environment.UserName;
            LastModified = DateTime.Now;
            var x = new WorkspaceHistoryItem();
            // The entry text is looked up by the SavedWorkspace key of the private
            // LocalizationKeys enum, scoped to WorkspaceBase.
            x.Initialize(this.GetLocalizedString<WorkspaceBase>(LocalizationKeys.SavedWorkspace));
            History.Add(x);
        }

        /// <summary>
        /// Performs a check that all necessary services are injected before any operation is performed.
        /// </summary>
        /// <returns>
        /// <see langword="true"/> if all necessary services are present; <see langword="false"/> otherwise.
        /// </returns>
        public override bool AreServicesInitialized()
        {
            // Only reflects the flag set at the end of InitializeWorkspace; the individual service
            // fields are not re-checked.
            return areServicesInitialized;
        }
        /// <summary>
        /// Explicit IWorkspace accessors. Several return the same fields as the protected overrides
        /// above, so a caller holding only an IWorkspace gets the same service instances as the
        /// concept tree.
        /// </summary>
        IContainerFacade IWorkspace.GetContainerFacade()
        {
            return containerFacade;
        }

        IEventAggregator IWorkspace.GetEventAggregator()
        {
            return eventAggregator;
        }

        IJournalService IWorkspace.GetJournalService()
        {
            return journalService;
        }

        IScriptBuilder IWorkspace.GetScriptBuilder()
        {
            return scriptBuilder;
        }

        IScriptingService IWorkspace.GetScriptingService()
        {
            return scriptingService;
        }

        IUndoRedoService IWorkspace.GetUndoRedoService()
        {
            return undoRedoService;
        }

        /// <summary>
        /// Within this class the exception service and the container facade are returned only
        /// through these explicit implementations.
        /// </summary>
        IExceptionService IWorkspace.GetExceptionService()
        {
            return exceptionService;
        }

        IProcessService IWorkspace.GetProcessService()
        {
            return processService;
        }

        /// <summary>
        /// Initializes this workspace with the services it needs for the workspace operation.
        /// </summary>
        /// <param name="serviceConfiguration">
        /// Container for all service dependecies.
        /// </param>
        /// <exception cref="InvalidOperationException">
        /// Thrown if one or more services are missing in <paramref name="serviceConfiguration"/>.
        /// </exception>
        void IWorkspace.InitializeWorkspace(WorkspaceServiceConfiguration serviceConfiguration)
        {
            // All base services are checked before any is stored. A null one throws
            // InvalidOperationException while the workspace still holds whatever services it had
            // before.
            VerifyService(serviceConfiguration.ContainerFacade);
            VerifyService(serviceConfiguration.LocalizationService);
            VerifyService(serviceConfiguration.JsonSerializer);
            VerifyService(serviceConfiguration.SaveFileDialogService);
            VerifyService(serviceConfiguration.PreferencesService);
            VerifyService(serviceConfiguration.ApplicationPreferences);
            VerifyService(serviceConfiguration.ApplicationConstants);
            VerifyService(serviceConfiguration.TaskExecutionService);
            VerifyService(serviceConfiguration.EventAggregator);
            VerifyService(serviceConfiguration.MessageBoxService);
            VerifyService(serviceConfiguration.OpenFileDialogService);
            VerifyService(serviceConfiguration.JournalService);
            VerifyService(serviceConfiguration.UndoRedoService);
            VerifyService(serviceConfiguration.ScriptBuilder);
            VerifyService(serviceConfiguration.ScriptingService);
            VerifyService(serviceConfiguration.BackgroundWorkerService);
            VerifyService(serviceConfiguration.WorkspaceService);
            VerifyService(serviceConfiguration.ObjectFactory);
            VerifyService(serviceConfiguration.ChangeNotificationService);
            VerifyService(serviceConfiguration.ExceptionService);
            VerifyService(serviceConfiguration.EntitlementService);
            VerifyService(serviceConfiguration.TelemetryLogger);
            VerifyService(serviceConfiguration.ProcessService);

            // Copies each verified service into its field. This list must stay in step with the
            // verification calls above, because a service stored without being verified may be
            // null.
            containerFacade = serviceConfiguration.ContainerFacade;
            localizationService = serviceConfiguration.LocalizationService;
            jsonSerializer = serviceConfiguration.JsonSerializer;
            saveFileDialogService = serviceConfiguration.SaveFileDialogService;
            preferencesService = serviceConfiguration.PreferencesService;
            applicationPreferences = serviceConfiguration.ApplicationPreferences;
            applicationConstants = serviceConfiguration.ApplicationConstants;
            taskExecutionService = serviceConfiguration.TaskExecutionService;
            eventAggregator = serviceConfiguration.EventAggregator;
            messageBoxService = serviceConfiguration.MessageBoxService;
            openFileDialogService = serviceConfiguration.OpenFileDialogService;
            journalService = serviceConfiguration.JournalService;
            undoRedoService = serviceConfiguration.UndoRedoService;
            scriptBuilder = serviceConfiguration.ScriptBuilder;
            scriptingService = serviceConfiguration.ScriptingService;
            backgroundWorkerService = serviceConfiguration.BackgroundWorkerService;
            workspaceService = serviceConfiguration.WorkspaceService;
            objectFactory = serviceConfiguration.ObjectFactory;
            changeNotificationService = serviceConfiguration.ChangeNotificationService;
            exceptionService = serviceConfiguration.ExceptionService;
            iEntitlementService = serviceConfiguration.EntitlementService;
            telemetryLogger = serviceConfiguration.TelemetryLogger;
            processService = serviceConfiguration.ProcessService;

            // The configuration must be a ConceptWorkspaceServiceConfiguration. Otherwise this
            // cast throws InvalidCastException after the base services are already stored, and the
            // flag stays false. The same happens if a plot export, visualization or rendering
            // service is missing.
            var conceptWorkspaceServiceConfiguration = (ConceptWorkspaceServiceConfiguration)serviceConfiguration;
            VerifyService(conceptWorkspaceServiceConfiguration.PlotExportService);
            VerifyService(conceptWorkspaceServiceConfiguration.VisualizationService);
            VerifyService(conceptWorkspaceServiceConfiguration.RenderingService);
            plotExportService = conceptWorkspaceServiceConfiguration.PlotExportService;
            visualizationService = conceptWorkspaceServiceConfiguration.VisualizationService;
            renderingService = conceptWorkspaceServiceConfiguration.RenderingService;

            // Set last so that nothing gated on AreServicesInitialized runs against a partly
            // filled set of services.
            areServicesInitialized = true;
        }

        /// <summary>
        /// Resets creation metadata for a workspace started from a template. Creator and creation
        /// time become the current user and moment, the modification fields are cleared, and the
        /// history is reduced to a single CreatedWorkspace entry.
        /// </summary>
        public void InitializeTemplate()
        {
            Created = DateTime.Now;
            CreatedBy = Environment.UserName;
            LastModified = null;
            LastModifiedBy = null;
            History.Clear();
            var x = new WorkspaceHistoryItem();
            x.Initialize(this.GetLocalizedString<WorkspaceBase>(LocalizationKeys.CreatedWorkspace));
            History.Add(x);
        }

        void IWorkspace.SetFileName(string newFileName)
        {
            // The new name is stored before StartupDirectory is recomputed from GetPhysicalPath,
            // so GetAbsolutePath resolves against the value obtained right after the rename.
            fileName = newFileName;
            StartupDirectory = GetPhysicalPath();
            // Writing the field directly clears the modified state without publishing a
            // WorkspaceChangedMessage, unlike the IModifiableObject setter.
            isModified = false;
        }

        IConcept IWorkspace.Find(Predicate<IConcept> predicate)
        {
            // Delegates to the inherited Find with the same predicate.
            return Find(predicate);
        }

        private static void VerifyService<T>(T service)
        {
            // The check happens through the generic parameter; for the interface-typed services
            // passed here it is a plain reference null test.
            if (service == null)
            {
                // typeof(T) is the declared type of the configuration property, so the message
                // names that type rather than the runtime type of any object.
                throw new InvalidOperationException($"{typeof(T)} is not specified.");
            }
        }
        #endregion Command services

        #region Workspace defaults

        /// <summary>
        /// Get unit provider for this workspace
        /// </summary>
        /// <returns>unit provider class</returns>
        public IUnitProvider GetUnitProvider()
        {
            // Returns the provider built in the constructor. It is also
            // QuantityTypes.UnitProvider.Default unless a workspace constructed later replaced it.
            return unitProvider;
        }

        /// <summary>
        /// Get units for a chosen unit type
        /// </summary>
        /// <param name="unitType">unit type inherited from IQuantity</param>
        /// <returns>enumerable of unit names in string</returns>
        public IEnumerable<string> GetUnits(Type unitType)
        {
            // Returns only the unit names, which are the keys of the provider's unit dictionary
            // for unitType.
            return unitProvider.GetUnits(unitType).Keys;
        }
        #region Convenience methods
        public string GetDisplayUnit(Type type)
        {
            // Types that do not implement IQuantity, such as string or double, get null instead of
            // a provider lookup.
            if (!typeof(IQuantity).IsAssignableFrom(type))
            {
                return null;
            }

            return GetUnitProvider().GetDisplayUnit(type);
        }


        /// <summary>
        /// Set units from a user defined parameter semicolon file
        /// </summary>
        /// <param name="inputUnitFile"></param>
        public void SetInputUnits(string inputUnitFile)
        {
            // Reads the file one line at a time. The reader is disposed both when the loop ends
            // and when an exception escapes from a setter.
            using (var reader = new StreamReader(inputUnitFile))
            {
                while (true)
                {
                    var line = reader.ReadLine();
                    if (line == null)
                    {
                        break;
                    }

                    // Only the first two semicolon-separated fields are used. Extra fields are
                    // ignored, and lines with fewer than two fields, including blank lines, are
                    // skipped. For example, "Length;mm;note" sets LengthUnit to "mm".
                    var parameterParts = line.Split(';');
                    if (parameterParts.Length >= 2)
                    {
                        var parameterName = parameterParts[0];
                        var parameterValue = parameterParts[1];

                        // Names match case-sensitively and unknown names are skipped. Each
                        // assignment goes through the property setter, so after initialization the
                        // cascades fire and line order matters. With MassUnit "tonne", "Force;kN"
                        // then "Length;mm" ends with ForceUnit "N", because the length change
                        // derives "tonne*mm/s^2", mapped to "N"; the reverse order keeps "kN".
                        switch(parameterName)
                        {
                            case "Length":
                                LengthUnit = parameterValue;
                                break;
                            case "Mass":
                                MassUnit = parameterValue;
                                break;
                            case "Time":
                                TimeUnit = parameterValue;
                                break;
                            case "Force":
                                ForceUnit = parameterValue;
                                break;
                            case "Angle":
                                AngleUnit = parameterValue;
                                break;
                            case "Acceleration":
                                AccelerationUnit = parameterValue;
                                break;
                            case "Density":
                                DensityUnit = parameterValue;
                                break;
                            case "Velocity":
                                VelocityUnit = parameterValue;
                                break;
                            case "Area":
                                AreaUnit = parameterValue;
                                break;
                            case "Volume":
                                VolumeUnit = parameterValue;
                                break;
                            case "KinematicViscosity":
                                KinematicViscosityUnit = parameterValue;
                                break;
                            case "Fraction":
                                FractionUnit = parameterValue;
                                break;
                            case "LengthAngle":
                                LengthAngleUnit = parameterValue;
                                break;
                            case "MomentAngle":
                                MomentAngleUnit = parameterValue;
                                break;
                            case "Moment":
                                MomentUnit = parameterValue;
                                break;
                            case "Pressure":
                                PressureUnit = parameterValue;
                                break;
                            case "Frequency":
                                FrequencyUnit = parameterValue;
                                break;
                            case "MassLength":
                                MassLengthUnit = parameterValue;
                                break;
                            case "MassMomentOfInertia":
                                MassMomentOfInertiaUnit = parameterValue;
                                break;
                            case "WaveSpectralDensity":
                                WaveSpectralDensityUnit = parameterValue;
                                break;
                            case "AngularFrequency":
                                AngularFrequencyUnit = parameterValue;
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Initializes the workspace's scientific notation properties from the specified preference service.
        /// </summary>
        /// <param name="thePreferenceService">The preference service to extract values from.</param>
        public void InitializeFromPreferences(IPreferencesService thePreferenceService)
        {
            // Passes 100000, 0.1 and 5 as the defaults for each preference lookup, the same values
            // ConfigureUnits applies. The three values then go through SetNumberFormat, which uses
            // the property setters.
            SetNumberFormat(thePreferenceService.Get(PreferenceKeys.ShowScientificNotationGreaterThanOrEqualTo, 100000d),
                            thePreferenceService.Get(PreferenceKeys.ShowScientificNotationLessThan, 0.1),
                            thePreferenceService.Get(PreferenceKeys.NumberOfDigits, 5));
        }
        #endregion Convenience methods
        #region Private methods
        /// <summary>
        /// These helpers build derived unit names purely by string composition. A result is only
        /// adopted if the provider has a unit registered under exactly that string.
        /// GetAccelerationUnit("ft") gives "ft/s^2"; the helpers taking only a length hard-code "s"
        /// instead of reading TimeUnit.
        /// </summary>
        private static string GetAccelerationUnit(string length) => $"{length}/s^2";
        private static string GetDensityUnit(string mass, string length) => $"{mass}/{length}^3";
        private static string GetVelocityUnit(string length) => $"{length}/s";
        private static string GetAreaUnit(string length) => $"{length}^2";
        private static string GetVolumeUnit(string length) => $"{length}^3";
        private static string GetKinematicViscosityUnit(string length) => $"{length}^2/s";
        /// <summary>
        /// For torque, "kN" and "m" give "kN*m", which is registered.
        /// </summary>
        private static string GetTorqueUnit(string force, string length) => $"{force}*{length}";
        private static string GetMassLengthUnit(string mass, string length) => $"{mass}*{length}";
        private static string GetWaveSpectralDensityUnit(string length) => $"{length}^2*s";
        private static string GetMassMomentOfInertiaUnit(string mass, string length) => $"{mass}*{length}^2";
        private static string GetLengthAngleUnit(string length) => $"{length}*rad";
        /// <summary>
        /// For example, "N" and "mm" give "N*mm*rad", one of the registered TorqueAngle names.
        /// </summary>
        private static string GetMomentAngleUnit(string force, string length) => $"{force}*{length}*rad";

        private static string GetPressureUnit(string force, string length)
        {
            // The composed force-per-area name is replaced by a named pressure unit when it
            // matches one of the four listed strings. "N" with "mm" gives "N/mm^2", returned as
            // "MPa". "kipf" with "in" stays "kipf/in^2", which is registered. "kN" with "mm" gives
            // "kN/mm^2", which has no entry, so ChangePressureUnit keeps the previous name.
            string pressureUnit = $"{force}/{length}^2";
            pressureUnit = pressureUnit switch
            {
                "N/m^2" => "Pa",
                "kN/m^2" => "kPa",
                "N/mm^2" or "MN/m^2" => "MPa",  
                _ => pressureUnit
            };

            return pressureUnit;
        }

        /// <summary>
        /// "N" with "mm" gives "N/mm", registered as 1000 N/m.
        /// </summary>
        private static string GetStiffnessUnit(string force, string length) => $"{force}/{length}";
        /// <summary>
        /// These force-time helpers read the time name passed in, so ForceUnit "kN", LengthUnit "m"
        /// and TimeUnit "s" give "kN*s*m".
        /// </summary>
        private static string GetForceTimeLengthUnit(string force, string length, string time) => $"{force}*{time}*{length}";
        private static string GetForceTimeDividedByLengthUnit(string force, string length, string time) => $"{force}*{time}/{length}";
        private static string GetForceTimeSquaredDividedByLengthSquaredUnit(string force, string length, string time) => $"{force}*{time}^2/{length}^2";
        private static string GetForceTimeSquaredLengthUnit(string force, string length, string time) => $"{force}*{time}^2*{length}";
        /// <summary>
        /// "tonne", "m" and "s" give "tonne*m/s", which is registered.
        /// </summary>
        private static string GetLinearMomentumUnit(string mass, string length, string time) => $"{mass}*{length}/{time}";

        private static string GetForceUnit(string mass, string length)
        {
            // Imperial masses are mapped straight to a force name before any composition: "kips"
            // gives "kipf", and "lb" or "slug" give "lbf", whatever the length unit.
            switch(mass)
            {
                case "kips":
                    return "kipf";  // special case
                case "lb":
                case "slug":
                    return "lbf";   // special case
            }

            var unit = $"{mass}*{length}/s^2";
            // Other masses give a mass*length/s^2 string that is renamed when it matches. "tonne"
            // with "m" becomes "kN" and "tonne" with "mm" becomes "N". Any other pair, such as "g"
            // with "m", stays "g*m/s^2", and ChangeForceUnit only adopts that if the provider has
            // it registered.
            unit = unit switch
            {
                "kg*m/s^2" or "kg*mm/s^2" or "tonne*mm/s^2" => "N",
                "tonne*m/s^2" => "kN",
                _ => unit
            };

            return unit;
        }
        #region Units
        /// <summary>
        /// Maps a quantity type name to unit names marked special in SetUnitProvider. A dependent
        /// unit currently holding one of these is left alone by the Change methods. It is
        /// initialized at its declaration, so it exists before the constructor bodies call
        /// ConfigureUnits.
        /// </summary>
        private readonly Dictionary<string, List<string>> specialUnits = new Dictionary<string, List<string>>();

        private void RegisterSpecialUnits<T>(string unit) where T : IQuantity
        {
            // Entries are keyed by the quantity type's simple Name. Registering the same unit
            // twice keeps both copies, which does not change what IsSpecialUnit answers.
            var quantityName = typeof(T).Name;
            if (specialUnits.TryGetValue(quantityName, out var units))
            {
                units.Add(unit);
                return;
            }

            specialUnits.Add(quantityName, new List<string> { unit });
        }

        private bool IsSpecialUnit<T>(string unit) where T : IQuantity
        {
            var quantityName = typeof(T).Name;
            // Given the registrations in SetUnitProvider, only Time, Force, Density, Velocity,
            // Volume and AngularFrequency have entries. For every other quantity this returns
            // false at this check.
            if (!specialUnits.ContainsKey(quantityName))
            {
                return false;
            }

            var special = specialUnits[quantityName];
            return special.Contains(unit);
        }

        private void OnAccelerationUnitChanged(string oldValue, string value)
        {
            // The single-quantity handlers only mirror the new name into the provider's display
            // unit. They ignore oldValue and touch no other unit.
            SetDisplayUnit<Acceleration>(value);
        }

        private void OnAngleUnitChanged(string oldValue, string value)
        {
            SetDisplayUnit<Angle>(value);
        }

        private void OnAreaUnitChanged(string oldValue, string value)
        {
            SetDisplayUnit<Area>(value);
        }

        private void OnDensityUnitChanged(string oldValue, string value)
        {

            SetDisplayUnit<Density>(value);
        }

        private void OnForceUnitChanged(string oldValue, string value)
        {
            // The display unit is updated first, even when the checks below stop the cascade.
            SetDisplayUnit<Force>(value);
            // During construction, before InitializeWorkspace, only the display unit changes and
            // no dependent unit is recomputed.
            if (!areServicesInitialized)
            {
                return;
            }

            // A special force such as "kgf" or "tonnef" keeps moment, pressure, stiffness and the
            // force-time names as they were, since none of their compositions would be meaningful.
            // With "kN" and LengthUnit "m", MomentUnit becomes "kN*m", PressureUnit "kPa" and
            // StiffnessUnit "kN/m".
            if (IsSpecialUnit<Force>(ForceUnit))
            {
                return;
            }

            ChangeMomentUnit();
            ChangeMomentAngleUnit();
            ChangePressureUnit();
            ChangeForceTimeLengthUnit();
            ChangeForceTimeDividedByLengthUnit();
            ChangeStiffnessUnit();
            ChangeForceTimeSquaredDividedByLengthSquared();
            ChangeForceTimeSquaredLength();
        }

        private void OnStiffnessUnitChanged(string oldValue, string value)
        {
            SetDisplayUnit<Stiffness>(value);
        }

        private void OnForceTimeLengthUnitChanged(string oldValue, string value)
        {
            SetDisplayUnit<ForceTimeLength>(value);
        }

        private void OnForceTimeDividedByLengthUnitChanged(string oldValue, string value)
        {
            SetDisplayUnit<ForceTimeDividedByLength>(value);
        }

        private void OnForceTimeSquaredDividedByLengthSquaredUnitChanged(string oldValue, string value)
        {
            SetDisplayUnit<ForceTimeSquaredDividedByLengthSquared>(value);
        }

        private void OnForceTimeSquaredLengthUnitChanged(string oldValue, string value)
        {
            SetDisplayUnit<ForceTimeSquaredLength>(value);
        }

        private void OnAngularFrequencyUnitChanged(string oldValue, string value)
        {
            SetDisplayUnit<AngularFrequency>(value);
        }

        private void OnLinearMomentumUnitChanged(string oldValue, string value)
        {
            SetDisplayUnit<LinearMomentum>(value);
        }

        private void OnFractionUnitChanged(string oldValue, string value)
        {
            SetDisplayUnit<Fraction>(value);
        }

        private void OnKinematicViscosityUnitChanged(string oldValue, string value)
        {
            SetDisplayUnit<KinematicViscosity>(value);
        }

        private void OnLengthUnitChanged(string oldValue, string value)
        {
            SetDisplayUnit<Length>(value);
            if (!areServicesInitialized)
            {
                return;
            }

            // ChangeForceUnit runs first, so the force-based names computed afterwards use the
            // updated force. Any force change it makes already triggers OnForceUnitChanged, and
            // the later calls recompute the same names. With MassUnit "tonne", switching from "m"
            // to "mm" gives ForceUnit "N", MomentUnit "N*mm", PressureUnit "MPa", AccelerationUnit
            // "mm/s^2", DensityUnit "tonne/mm^3" and AreaUnit "mm^2".
            ChangeForceUnit();
            ChangeAccelerationUnit();
            ChangeDensityUnit();
            ChangeVelocityUnit();
            ChangeAreaUnit();
            ChangeVolumeUnit();
            ChangeKinematicViscosityUnit();
            ChangeMomentUnit();
            ChangeLengthAngleUnit();
            ChangeMomentAngleUnit();
            ChangePressureUnit();
            ChangeMassLengthUnit();
            ChangeMassMomentOfInertiaUnit();
            ChangeWaveSpectralDensityUnit();
            ChangeStiffnessUnit();
            ChangeForceTimeLengthUnit();
            ChangeLinearMomentumUnit();
            ChangeForceTimeDividedByLengthUnit();
            ChangeForceTimeSquaredDividedByLengthSquared();
            ChangeForceTimeSquaredLength();
        }

        private void OnMassUnitChanged(string oldValue, string value)
        {
            SetDisplayUnit<Mass>(value);
            if (!areServicesInitialized)
            {
                return;
            }

            // A mass change reaches only mass-based names, with force derived first. An "lb" mass
            // gives ForceUnit "lbf", and the force cascade then gives MomentUnit "lbf*ft" when
            // LengthUnit is "ft". With "m", "lbf*m" has no entry and MomentUnit keeps its previous
            // name.
            ChangeForceUnit();
            ChangeDensityUnit();
            ChangeMassLengthUnit();
            ChangeMassMomentOfInertiaUnit();
            ChangeLinearMomentumUnit();
        }

        private void OnMomentAngleUnitChanged(string oldValue, string value)
        {
            // MomentAngleUnit drives the TorqueAngle quantity's display unit.
            SetDisplayUnit<TorqueAngle>(value);
        }

        private void OnLengthAngleUnitChanged(string oldValue, string value)
        {
            SetDisplayUnit<LengthAngle>(value);
        }

        private void OnPressureUnitChanged(string oldValue, string value)
        {
            SetDisplayUnit<Pressure>(value);
        }

        private void OnFrequencyUnitChanged(string oldValue, string value)
        {
            SetDisplayUnit<Frequency>(value);
        }

        private void OnMassLengthUnitChanged(string oldValue, string value)
        {
            SetDisplayUnit<MassLength>(value);
        }

        private void OnMassMomentOfInertiaUnitChanged(string oldValue, string value)
        {
            SetDisplayUnit<MassMomentOfInertia>(value);
        }

        private void OnWaveSpectralDensityUnitChanged(string oldValue, string value)
        {
            // WaveSpectralDensityUnit drives the LengthSquaredTime quantity's display unit.
            SetDisplayUnit<LengthSquaredTime>(value);
        }

        private void OnTimeUnitChanged(string oldValue, string value)
        {
            // A time change updates only its own display unit. The force-time and linear-momentum
            // names pick up TimeUnit the next time a force, length or mass change recomputes them.
            SetDisplayUnit<Time>(value);
        }

        private void OnMomentUnitChanged(string oldValue, string value)
        {
            // MomentUnit drives the Torque quantity's display unit.
            SetDisplayUnit<Torque>(value);
        }
        private void OnVelocityUnitChanged(string oldValue, string value)
        {
            SetDisplayUnit<Velocity>(value);
        }

        private void OnVolumeUnitChanged(string oldValue, string value)
        {
            SetDisplayUnit<Volume>(value);
        }
        #endregion Units
        #region Scientific notation
        private void SetDisplayUnit<T>(string value) where T : IQuantity<T>
        {
            // Forwards the name to the provider and ignores any result, so the property keeps the
            // string it was given either way.
            unitProvider.TrySetDisplayUnit<T>(value);
        }

        /// <summary>
        /// Setting values for the follwing properties:
        /// ShowScientificNotationGreaterThanOrEqualTo, ShowScientificNotationLessThan, NumberOfDigits
        /// </summary>
        /// <param name="upperBound">ShowScientificNotationGreaterThanOrEqualTo</param>
        /// <param name="lowerBound">ShowScientificNotationLessThan</param>
        /// <param name="digitsCount">NumberOfDigits</param>
        private void SetNumberFormat(double upperBound, double lowerBound, int digitsCount)
        {
            // Assigns through the property setters, so up to three change notifications and three
            // messages can follow. The upper limit is stored first, so its publish step sees the
            // previous lower limit and digit count.
            ShowScientificNotationGreaterThanOrEqualTo = upperBound;
            ShowScientificNotationLessThan = lowerBound;
            NumberOfDigits = digitsCount;
        }

        private void PublishNumberFormatChanged()
        {
            // Nothing is published before InitializeWorkspace, which keeps the constructor's
            // SetNumberFormat call silent.
            if (!AreServicesInitialized())
            {
                return;
            }

            // A message goes out only when none of the three properties has errors. It carries all
            // three current values, so any single change republishes the whole format.
            var errors = GetErrors();
            if (errors[nameof(ShowScientificNotationGreaterThanOrEqualTo)].Any() ||
                errors[nameof(ShowScientificNotationLessThan)].Any() ||
                errors[nameof(NumberOfDigits)].Any())
            {
                return;
            }

            GetEventAggregator().Publish(new NumberFormatChangedMessage(ShowScientificNotationGreaterThanOrEqualTo,
                ShowScientificNotationLessThan, NumberOfDigits));
        }
        #endregion Scientific notation
        #region Unit handler functions
        private void ConfigureUnits()
        {
            // The provider has to exist before the first unit property is set, because every
            // setter calls SetDisplayUnit on it.
            SetUnitProvider();

            // ??= fills only null names, and in a fresh instance all of them are null, so every
            // listed default applies. The stiffness, linear-momentum and four force-time names get
            // no default here. They stay null until, after initialization, a force, length or mass
            // change derives them.
            FrequencyUnit ??= "rad/s";
            MassLengthUnit ??= "kg*m";
            MassMomentOfInertiaUnit ??= "kg*m^2";
            WaveSpectralDensityUnit ??= "m^2*s";
            AngularFrequencyUnit ??= "deg/s";
            MassUnit ??= "kg";
            LengthUnit ??= "m";
            ForceUnit ??= "N";
            AngleUnit ??= "deg";
            TimeUnit ??= "s";
            AccelerationUnit ??= "m/s^2";
            DensityUnit ??= "kg/m^3";
            VelocityUnit ??= "m/s";
            AreaUnit ??= "m^2";
            VolumeUnit ??= "m^3";
            KinematicViscosityUnit ??= "m^2/s";
            FractionUnit ??= "%";
            MomentUnit ??= "N*m";
            MomentAngleUnit ??= "N*m*rad";
            LengthAngleUnit ??= "m*rad";
            PressureUnit ??= "Pa";

            // Same values that InitializeFromPreferences uses as defaults; publishing is
            // suppressed because the services are not yet initialized.
            SetNumberFormat(100000, 0.1, 5);
        }

        private void SetUnitProvider()
        {
            // Built with InvariantCulture. The local variable shadows the field, and the field is
            // assigned only after every registration is done.
            var unitProvider = new UnitProvider(System.Globalization.CultureInfo.InvariantCulture);
            // register new units
            unitProvider.RegisterUnit(Length.Metre, "m");
            // Each RegisterUnit pairs a unit value, usually an SI unit times a conversion factor,
            // with the exact name that the composition helpers produce.
            unitProvider.RegisterUnit(Length.Millimetre, "mm");
            unitProvider.RegisterUnit(Length.Foot, "ft");
            unitProvider.RegisterUnit(Length.Inch, "in");

            unitProvider.RegisterUnit(Mass.Kilogram, "kg");
            unitProvider.RegisterUnit(Mass.Tonne, "tonne");
            unitProvider.RegisterUnit(Mass.Kips, "kips");
            unitProvider.RegisterUnit(Mass.Pound, "lb");
            unitProvider.RegisterUnit(Mass.Slug, "slug");

            unitProvider.RegisterUnit(Time.Second, "s");
            unitProvider.RegisterUnit(Time.Hour, "h");
            // A year is registered as exactly 365 days, and the "y" variants of the wave spectral
            // density units below follow the same rule.
            unitProvider.RegisterUnit(365.0 * Time.Day, "y");

            unitProvider.RegisterUnit(Force.Newton, "N");
            // "kN" and "MN" are 1000 and 1000000 newtons; "tonnef" is 1000 kilogram-force.
            unitProvider.RegisterUnit(1000 * Force.Newton, "kN");
            unitProvider.RegisterUnit(1000000 * Force.Newton, "MN");
            unitProvider.RegisterUnit(Force.KilogramForce, "kgf");
            unitProvider.RegisterUnit(1000 * Force.KilogramForce, "tonnef");
            unitProvider.RegisterUnit(Force.KipForce, "kipf");
            unitProvider.RegisterUnit(4.4482216152605 * Force.Newton, "lbf");

            unitProvider.RegisterUnit(Angle.Radian, "rad");
            unitProvider.RegisterUnit(Angle.Degree, "deg");
            unitProvider.RegisterUnit(AngularFrequency.DegreesPerSecond, "deg/s");

            unitProvider.RegisterUnit(Acceleration.MetrePerSecondSquared, "m/s^2");
            // Length-scaled entries reuse the length factors: "mm/s^2" is 1e-3 m/s^2 and "ft/s^2"
            // uses 0.3048, the foot in metres.
            unitProvider.RegisterUnit(Acceleration.MetrePerSecondSquared * 1e-3, "mm/s^2");
            unitProvider.RegisterUnit(Acceleration.MetrePerSecondSquared * 0.3048, "ft/s^2");
            unitProvider.RegisterUnit(Acceleration.MetrePerSecondSquared * 0.0254, "in/s^2");

            unitProvider.RegisterUnit(Density.KilogramPerCubicMetre, "kg/m^3");
            // "kg/mm^3" is 1e9 kg/m^3 because a cubic metre holds 1e9 cubic millimetres;
            // "tonne/mm^3" multiplies by a further 1e3.
            unitProvider.RegisterUnit(Density.KilogramPerCubicMetre * 1e9, "kg/mm^3");
            unitProvider.RegisterUnit(Density.KilogramPerCubicMetre * 1e3, "tonne/m^3");
            unitProvider.RegisterUnit(Density.KilogramPerCubicMetre * 1e12, "tonne/mm^3");
            unitProvider.RegisterUnit(Density.GramPerMillilitre, "g/mL");
            unitProvider.RegisterUnit(Density.KilogramPerCubicMetre * 16018.4633739601, "kips/ft^3");
            unitProvider.RegisterUnit(Density.KilogramPerCubicMetre * 27679904.7102031, "kips/in^3");
            unitProvider.RegisterUnit(Density.PoundPerCubicFoot, "lb/ft^3");
            unitProvider.RegisterUnit(Density.PoundPerCubicInch, "lb/in^3");
            unitProvider.RegisterUnit(Density.KilogramPerCubicMetre * 515.378841516962, "slug/ft^3");

            unitProvider.RegisterUnit(Velocity.MetrePerSecond, "m/s");
            unitProvider.RegisterUnit(Velocity.MetrePerSecond * 1e-3, "mm/s");
            unitProvider.RegisterUnit(Velocity.KilometrePerHour, "km/h");
            unitProvider.RegisterUnit(Velocity.Knot, "knot");
            unitProvider.RegisterUnit(Velocity.MetrePerSecond * 0.3048, "ft/s");
            unitProvider.RegisterUnit(Velocity.MetrePerSecond * 0.0254, "in/s");
            unitProvider.RegisterUnit(Velocity.MetrePerSecond * 0.44704, "mi/h");

            unitProvider.RegisterUnit(Area.SquareMetre, "m^2");
            unitProvider.RegisterUnit(Area.SquareMetre * 1e-6, "mm^2");
            unitProvider.RegisterUnit(Area.SquareFoot, "ft^2");
            // The "in^2" factor 0.00064516 is 0.0254 squared, and the "in^3" factor is 0.0254
            // cubed.
            unitProvider.RegisterUnit(Area.SquareMetre * 0.00064516, "in^2");

            unitProvider.RegisterUnit(Volume.CubicMetre, "m^3");
            unitProvider.RegisterUnit(Volume.CubicMetre * 1e-9, "mm^3");
            unitProvider.RegisterUnit(Volume.Litre, "L");
            unitProvider.RegisterUnit(Volume.CubicMetre * 0.028316846592, "ft^3");
            unitProvider.RegisterUnit(Volume.CubicMetre * 0.000016387064, "in^3");

            unitProvider.RegisterUnit(KinematicViscosity.SquareMetrePerSecond, "m^2/s");
            unitProvider.RegisterUnit(KinematicViscosity.SquareMillimetrePerSecond, "mm^2/s");
            unitProvider.RegisterUnit(KinematicViscosity.SquareMetrePerSecond * 0.09290304, "ft^2/s");
            unitProvider.RegisterUnit(KinematicViscosity.SquareMetrePerSecond * 0.00064516, "in^2/s");

            unitProvider.RegisterUnit(Fraction.Frac, string.Empty);
            unitProvider.RegisterUnit(Fraction.Percent, "%");
            unitProvider.RegisterUnit(Fraction.Permil, "‰");
            unitProvider.RegisterUnit(Fraction.PartPerMillion, "ppm");

            unitProvider.RegisterUnit(Torque.NewtonMetre, "N*m");
            unitProvider.RegisterUnit(Torque.NewtonMetre * 1e-3, "N*mm");
            unitProvider.RegisterUnit(Torque.NewtonMetre * 1000, "kN*m");
            // "kN*mm" shares the plain newton-metre value because 1000 N times 0.001 m is 1 N*m;
            // "MN*mm" is likewise 1000 N*m.
            unitProvider.RegisterUnit(Torque.NewtonMetre, "kN*mm");
            unitProvider.RegisterUnit(Torque.NewtonMetre * 1e6, "MN*m");
            unitProvider.RegisterUnit(Torque.NewtonMetre * 1000, "MN*mm");
            unitProvider.RegisterUnit(Torque.NewtonMetre * 1355.8179483314, "kipf*ft");
            unitProvider.RegisterUnit(Torque.NewtonMetre * 112.984829027617, "kipf*in");
            unitProvider.RegisterUnit(Torque.NewtonMetre * 1.3558179483314, "lbf*ft");
            unitProvider.RegisterUnit(Torque.NewtonMetre * 0.112984829027617, "lbf*in");

            // "N/mm" and "kN/m" both equal 1000 N/m, and "kN/mm" and "MN/m" both equal 1e6 N/m, so
            // some sizes have two names.
            unitProvider.RegisterUnit(Stiffness.NewtonPerMetre * 1e3, "N/mm");
            unitProvider.RegisterUnit(Stiffness.NewtonPerMetre * 1e3, "kN/m");
            unitProvider.RegisterUnit(Stiffness.NewtonPerMetre * 1e6, "kN/mm");
            unitProvider.RegisterUnit(Stiffness.NewtonPerMetre * 1e6, "MN/m");
            unitProvider.RegisterUnit(Stiffness.NewtonPerMetre * 1e9, "MN/mm");
            unitProvider.RegisterUnit(Stiffness.NewtonPerMetre * 14.5939041995, "lbf/ft");
            unitProvider.RegisterUnit(Stiffness.NewtonPerMetre * 175.1268503937, "lbf/in");
            unitProvider.RegisterUnit(Stiffness.NewtonPerMetre * 14593.902887139, "kipf/ft");
            unitProvider.RegisterUnit(Stiffness.NewtonPerMetre * 175126.83464567, "kipf/in");

            unitProvider.RegisterUnit(LengthAngle.MetreRadian, "m*rad");
            unitProvider.RegisterUnit(LengthAngle.MetreRadian * 1e-3, "mm*rad");
            unitProvider.RegisterUnit(LengthAngle.MetreRadian * 0.3048, "ft*rad");
            unitProvider.RegisterUnit(LengthAngle.MetreRadian * 0.0254, "in*rad");

            unitProvider.RegisterUnit(TorqueAngle.NewtonMetreRadian, "N*m*rad");
            unitProvider.RegisterUnit(TorqueAngle.NewtonMetreRadian * 1e-3, "N*mm*rad");
            unitProvider.RegisterUnit(TorqueAngle.NewtonMetreRadian * 1e3, "kN*m*rad");
            unitProvider.RegisterUnit(TorqueAngle.NewtonMetreRadian, "kN*mm*rad");
            unitProvider.RegisterUnit(TorqueAngle.NewtonMetreRadian * 1e6, "MN*m*rad");
            unitProvider.RegisterUnit(TorqueAngle.NewtonMetreRadian * 1e3, "MN*mm*rad");
            unitProvider.RegisterUnit(TorqueAngle.NewtonMetreRadian * 1355.8179483314, "kipf*ft*rad");
            unitProvider.RegisterUnit(TorqueAngle.NewtonMetreRadian * 112.984829027617, "kipf*in*rad");
            unitProvider.RegisterUnit(TorqueAngle.NewtonMetreRadian * 1.3558179483314, "lbf*ft*rad");
            unitProvider.RegisterUnit(TorqueAngle.NewtonMetreRadian * 0.112984829027617, "lbf*in*rad");

            unitProvider.RegisterUnit(Pressure.Pascal, "Pa");
            unitProvider.RegisterUnit(Pressure.Kilopascal, "kPa");
            unitProvider.RegisterUnit(Pressure.Megapascal, "MPa");
            unitProvider.RegisterUnit(Pressure.Pascal * 47880.2589803358, "kipf/ft^2");
            unitProvider.RegisterUnit(Pressure.Pascal * 6894757.29316836, "kipf/in^2");
            unitProvider.RegisterUnit(Pressure.Pascal * 47.8802589803358, "lbf/ft^2");
            unitProvider.RegisterUnit(Pressure.Pascal * 6894.75729316836, "lbf/in^2");

            // "rad/s" is registered as a Frequency of 1/(2π) Hz, and FrequencyUnit defaults to it.
            unitProvider.RegisterUnit(Frequency.Hertz * (1.0 / 2.0 / Math.PI), "rad/s");
            unitProvider.RegisterUnit(Frequency.Hertz, "Hz");

            unitProvider.RegisterUnit(MassLength.KilogramMetre, "kg*m");
            unitProvider.RegisterUnit(MassLength.KilogramMetre * 1e-3, "kg*mm");
            unitProvider.RegisterUnit(MassLength.KilogramMetre * 1e3, "tonne*m");
            // "tonne*mm" is 1000 kg times 0.001 m, which equals 1 kg*m.
            unitProvider.RegisterUnit(MassLength.KilogramMetre, "tonne*mm");
            unitProvider.RegisterUnit(MassLength.KilogramMetre * 138.254954376, "kips*ft");
            unitProvider.RegisterUnit(MassLength.KilogramMetre * 11.521246198, "kips*in");
            unitProvider.RegisterUnit(MassLength.KilogramMetre * 0.138254954376, "lb*ft");
            unitProvider.RegisterUnit(MassLength.KilogramMetre * 0.011521246198, "lb*in");
            unitProvider.RegisterUnit(MassLength.KilogramMetre * 4.44822162, "slug*ft");

            unitProvider.RegisterUnit(MassMomentOfInertia.KilogramMetreSquared, "kg*m^2");
            unitProvider.RegisterUnit(MassMomentOfInertia.KilogramMetreSquared * 1e-6, "kg*mm^2");
            unitProvider.RegisterUnit(MassMomentOfInertia.KilogramMetreSquared * 1e3, "tonne*m^2");
            // "tonne*mm^2" is 1000 kg times 1e-6 m^2, which is 0.001 kg*m^2.
            unitProvider.RegisterUnit(MassMomentOfInertia.KilogramMetreSquared * 0.001, "tonne*mm^2");
            unitProvider.RegisterUnit(MassMomentOfInertia.PoundFootSquared, "lb*ft^2");
            unitProvider.RegisterUnit(MassMomentOfInertia.PoundInchSquared, "lb*in^2");
            unitProvider.RegisterUnit(MassMomentOfInertia.PoundFootSquared * 1e3, "kips*ft^2");
            unitProvider.RegisterUnit(MassMomentOfInertia.PoundInchSquared * 1e3, "kips*in^2");
            unitProvider.RegisterUnit(MassMomentOfInertia.PoundFootSquared * 32.174049, "slug*ft^2");

            unitProvider.RegisterUnit(LengthSquaredTime.MeterSquaredSecond * Length.Metre.Value * Length.Metre.Value * Time.Second.Value, "m^2*s"); // Equals Pa*s
            unitProvider.RegisterUnit(LengthSquaredTime.MeterSquaredSecond * Length.Metre.Value * Length.Metre.Value * Time.Hour.Value, "m^2*h");
            unitProvider.RegisterUnit(LengthSquaredTime.MeterSquaredSecond * Length.Metre.Value * Length.Metre.Value * 365 * Time.Day.Value, "m^2*y");

            // These entries scale MeterSquaredSecond by the length unit's Value squared and the
            // time unit's Value. "mm^2*h" is therefore the millimetre's Value squared times the
            // hour's Value.
            unitProvider.RegisterUnit(LengthSquaredTime.MeterSquaredSecond * Length.Millimetre.Value * Length.Millimetre.Value * Time.Second.Value, "mm^2*s");
            unitProvider.RegisterUnit(LengthSquaredTime.MeterSquaredSecond * Length.Millimetre.Value * Length.Millimetre.Value * Time.Hour.Value, "mm^2*h");
            unitProvider.RegisterUnit(LengthSquaredTime.MeterSquaredSecond * Length.Millimetre.Value * Length.Millimetre.Value * 365 * Time.Day.Value, "mm^2*y");

            unitProvider.RegisterUnit(LengthSquaredTime.MeterSquaredSecond * Length.Foot.Value * Length.Foot.Value * Time.Second.Value, "ft^2*s");
            unitProvider.RegisterUnit(LengthSquaredTime.MeterSquaredSecond * Length.Foot.Value * Length.Foot.Value * Time.Hour.Value, "ft^2*h");
            unitProvider.RegisterUnit(LengthSquaredTime.MeterSquaredSecond * Length.Foot.Value * Length.Foot.Value * 365 * Time.Day.Value, "ft^2*y");

            unitProvider.RegisterUnit(LengthSquaredTime.MeterSquaredSecond * Length.Inch.Value * Length.Inch.Value * Time.Second.Value, "in^2*s");
            unitProvider.RegisterUnit(LengthSquaredTime.MeterSquaredSecond * Length.Inch.Value * Length.Inch.Value * Time.Hour.Value, "in^2*h");
            unitProvider.RegisterUnit(LengthSquaredTime.MeterSquaredSecond * Length.Inch.Value * Length.Inch.Value * 365 * Time.Day.Value, "in^2*y");

            unitProvider.RegisterUnit(LinearMomentum.KilogramMeterPerSecond * 1e-3, "kg*mm/s");
            unitProvider.RegisterUnit(LinearMomentum.KilogramMeterPerSecond * 1e3, "tonne*m/s");
            // "tonne*mm/s" is 1000 kg times 0.001 m per second, so it gets a factor of 1.
            unitProvider.RegisterUnit(LinearMomentum.KilogramMeterPerSecond, "tonne*mm/s");
            unitProvider.RegisterUnit(LinearMomentum.KilogramMeterPerSecond * 0.138254954376, "lb*ft/s");
            unitProvider.RegisterUnit(LinearMomentum.KilogramMeterPerSecond * 0.011521246198, "lb*in/s");
            unitProvider.RegisterUnit(LinearMomentum.KilogramMeterPerSecond * 138.254954376, "kips*ft/s");
            unitProvider.RegisterUnit(LinearMomentum.KilogramMeterPerSecond * 11.521246198, "kips*in/s");
            unitProvider.RegisterUnit(LinearMomentum.KilogramMeterPerSecond * 4.44822162, "slug*ft/s");

            unitProvider.RegisterUnit(ForceTimeLength.NewtonSecondMeter * 1e-3, "N*s*mm");
            unitProvider.RegisterUnit(ForceTimeLength.NewtonSecondMeter * 1e3, "kN*s*m");
            // As with torque, "kN*s*mm" and "MN*s*mm" equal 1 and 1000 N*s*m.
            unitProvider.RegisterUnit(ForceTimeLength.NewtonSecondMeter, "kN*s*mm");
            unitProvider.RegisterUnit(ForceTimeLength.NewtonSecondMeter * 1e6, "MN*s*m");
            unitProvider.RegisterUnit(ForceTimeLength.NewtonSecondMeter * 1e3, "MN*s*mm");
            unitProvider.RegisterUnit(ForceTimeLength.NewtonSecondMeter * 1355.8179483314, "kipf*s*ft");
            unitProvider.RegisterUnit(ForceTimeLength.NewtonSecondMeter * 112.984829027617, "kipf*s*in");
            unitProvider.RegisterUnit(ForceTimeLength.NewtonSecondMeter * 1.3558179483314, "lbf*s*ft");
            unitProvider.RegisterUnit(ForceTimeLength.NewtonSecondMeter * 0.112984829027617, "lbf*s*in");

            unitProvider.RegisterUnit(ForceTimeDividedByLength.NewtonSecondDividedByMeter * 1e3, "N*s/mm");
            // "N*s/mm" and "kN*s/m" share the 1e3 factor, in the same pattern as the stiffness
            // names.
            unitProvider.RegisterUnit(ForceTimeDividedByLength.NewtonSecondDividedByMeter * 1e3, "kN*s/m");
            unitProvider.RegisterUnit(ForceTimeDividedByLength.NewtonSecondDividedByMeter * 1e6, "kN*s/mm");
            unitProvider.RegisterUnit(ForceTimeDividedByLength.NewtonSecondDividedByMeter * 1e6, "MN*s/m");
            unitProvider.RegisterUnit(ForceTimeDividedByLength.NewtonSecondDividedByMeter * 1e9, "MN*s/mm");
            unitProvider.RegisterUnit(ForceTimeDividedByLength.NewtonSecondDividedByMeter * 14593.902887139, "kipf*s/ft");
            unitProvider.RegisterUnit(ForceTimeDividedByLength.NewtonSecondDividedByMeter * 175126.83464567, "kipf*s/in");
            unitProvider.RegisterUnit(ForceTimeDividedByLength.NewtonSecondDividedByMeter * 14.5939041995, "lbf*s/ft");
            unitProvider.RegisterUnit(ForceTimeDividedByLength.NewtonSecondDividedByMeter * 175.1268503937, "lbf*s/in");

            unitProvider.RegisterUnit(ForceTimeSquaredDividedByLengthSquared.NewtonSecondSquaredDividedByMeterSquared * 1e6, "N*s^2/mm^2");
            unitProvider.RegisterUnit(ForceTimeSquaredDividedByLengthSquared.NewtonSecondSquaredDividedByMeterSquared * 1e3, "kN*s^2/m^2");
            unitProvider.RegisterUnit(ForceTimeSquaredDividedByLengthSquared.NewtonSecondSquaredDividedByMeterSquared * 1e9, "kN*s^2/mm^2");
            unitProvider.RegisterUnit(ForceTimeSquaredDividedByLengthSquared.NewtonSecondSquaredDividedByMeterSquared * 1e6, "MN*s^2/m^2");
            unitProvider.RegisterUnit(ForceTimeSquaredDividedByLengthSquared.NewtonSecondSquaredDividedByMeterSquared * 1e12, "MN*s^2/mm^2");
            unitProvider.RegisterUnit(ForceTimeSquaredDividedByLengthSquared.NewtonSecondSquaredDividedByMeterSquared * 47880.2589803358, "kipf*s^2/ft^2");
            unitProvider.RegisterUnit(ForceTimeSquaredDividedByLengthSquared.NewtonSecondSquaredDividedByMeterSquared * 6894757.29316836, "kipf*s^2/in^2");
            unitProvider.RegisterUnit(ForceTimeSquaredDividedByLengthSquared.NewtonSecondSquaredDividedByMeterSquared * 47.8802589803358, "lbf*s^2/ft^2");
            unitProvider.RegisterUnit(ForceTimeSquaredDividedByLengthSquared.NewtonSecondSquaredDividedByMeterSquared * 6894.75729316836, "lbf*s^2/in^2");

            unitProvider.RegisterUnit(ForceTimeSquaredLength.NewtonSecondSquaredMeter * 1e-3, "N*s^2*mm");
            unitProvider.RegisterUnit(ForceTimeSquaredLength.NewtonSecondSquaredMeter * 1e3, "kN*s^2*m");
            unitProvider.RegisterUnit(ForceTimeSquaredLength.NewtonSecondSquaredMeter, "kN*s^2*mm");
            unitProvider.RegisterUnit(ForceTimeSquaredLength.NewtonSecondSquaredMeter * 1e6, "MN*s^2*m");
            unitProvider.RegisterUnit(ForceTimeSquaredLength.NewtonSecondSquaredMeter * 1e3, "MN*s^2*mm");
            unitProvider.RegisterUnit(ForceTimeSquaredLength.NewtonSecondSquaredMeter * 1355.8179483314, "kipf*s^2*ft");
            unitProvider.RegisterUnit(ForceTimeSquaredLength.NewtonSecondSquaredMeter * 112.984829027617, "kipf*s^2*in");
            unitProvider.RegisterUnit(ForceTimeSquaredLength.NewtonSecondSquaredMeter * 1.3558179483314, "lbf*s^2*ft");
            unitProvider.RegisterUnit(ForceTimeSquaredLength.NewtonSecondSquaredMeter * 0.112984829027617, "lbf*s^2*in");

            // Set the default display unit for the 'unregistered' unit of waveSpectralDensity
            unitProvider.TrySetDisplayUnit(typeof(LengthSquaredTime), "m^2*s");

            // Register the remaining quantities that have typical field units
            unitProvider.RegisterUnits(typeof(ForceTimeLength));
            // These quantities get their units from the provider's RegisterUnits(Type) instead of
            // explicit names, after the explicit entries above.
            unitProvider.RegisterUnits(typeof(ForceTimeDividedByLength));
            unitProvider.RegisterUnits(typeof(ForceTimeSquaredDividedByLengthSquared));
            unitProvider.RegisterUnits(typeof(ForceTimeSquaredLength));
            unitProvider.RegisterUnits(typeof(LinearMomentum));
            unitProvider.RegisterUnits(typeof(Stiffness));
            unitProvider.RegisterUnits(typeof(Curvature));
            unitProvider.RegisterUnits(typeof(Energy));
            unitProvider.RegisterUnits(typeof(FirstMomentOfArea));
            unitProvider.RegisterUnits(typeof(RotationalStiffness));
            unitProvider.RegisterUnits(typeof(SecondMomentOfArea));
            unitProvider.RegisterUnits(typeof(SectionModulus));
            unitProvider.RegisterUnits(typeof(Temperature));
            unitProvider.RegisterUnits(typeof(TemperatureDifference));
            unitProvider.RegisterUnits(typeof(TypographicResolution));

            // Register all 'special' units with multiple variants. Conversion rates cannot be recognized from unit string.
            RegisterSpecialUnits<Time>("h");
            RegisterSpecialUnits<Time>("y");
            // Of these, only the force names can stop a cascade in OnForceUnitChanged. A ForceUnit
            // of "kgf" or "tonnef" is also never replaced by ChangeForceUnit.
            RegisterSpecialUnits<Force>("kgf");
            RegisterSpecialUnits<Force>("tonnef");
            RegisterSpecialUnits<Density>("g/mL");
            RegisterSpecialUnits<Velocity>("km/h");
            RegisterSpecialUnits<Velocity>("knot");
            RegisterSpecialUnits<Velocity>("mi/h");
            RegisterSpecialUnits<Volume>("L");
            RegisterSpecialUnits<AngularFrequency>("deg/s");

            // The field is set only now, and the same instance becomes
            // QuantityTypes.UnitProvider.Default. Since both constructors call this, each new
            // workspace replaces that process-wide default with its own provider.
            this.unitProvider = unitProvider;
            QuantityTypes.UnitProvider.Default = this.unitProvider;
        }

        private void ChangeForceUnit()
        {
            // All Change methods share one shape. They skip when the current name is special,
            // compose a candidate from the current base names, and assign it only if the provider
            // lists that exact name for the quantity. Otherwise the previous name stays, so a
            // ForceUnit of "kgf" survives any mass or length change.
            if (IsSpecialUnit<Force>(ForceUnit))
            {
                return;
            }

            var newUnit = GetForceUnit(MassUnit, LengthUnit);
            // A candidate such as "g*m/s^2" is not a key, so ForceUnit keeps its previous value.
            if (unitProvider.GetUnits<Force>().ContainsKey(newUnit))
            {
                ForceUnit = newUnit;
            }
        }

        private void ChangeLinearMomentumUnit()
        {
            if (IsSpecialUnit<LinearMomentum>(LinearMomentumUnit))
            {
                return;
            }

            var newUnit = GetLinearMomentumUnit(MassUnit, LengthUnit, TimeUnit);
            if (unitProvider.GetUnits<LinearMomentum>().ContainsKey(newUnit))
            {
                LinearMomentumUnit = newUnit;
            }
        }

        private void ChangeForceTimeLengthUnit()
        {
            if (IsSpecialUnit<ForceTimeLength>(ForceTimeLengthUnit))
            {
                return;
            }

            // Reads TimeUnit, so "kN", "m" and "s" yield the registered "kN*s*m".
            var newUnit = GetForceTimeLengthUnit(ForceUnit, LengthUnit, TimeUnit);
            if (unitProvider.GetUnits<ForceTimeLength>().ContainsKey(newUnit))
            {
                ForceTimeLengthUnit = newUnit;
            }
        }

        private void ChangeForceTimeDividedByLengthUnit()
        {
            if (IsSpecialUnit<ForceTimeDividedByLength>(ForceTimeDividedByLengthUnit))
            {
                return;
            }

            var newUnit = GetForceTimeDividedByLengthUnit(ForceUnit, LengthUnit, TimeUnit);
            if (unitProvider.GetUnits<ForceTimeDividedByLength>().ContainsKey(newUnit))
            {
                ForceTimeDividedByLengthUnit = newUnit;
            }
        }

        private void ChangeForceTimeSquaredDividedByLengthSquared()
        {
            if (IsSpecialUnit<ForceTimeSquaredDividedByLengthSquared>(ForceTimeSquaredDividedByLengthSquaredUnit))
            {
                return;
            }

            var newUnit = GetForceTimeSquaredDividedByLengthSquaredUnit(ForceUnit, LengthUnit, TimeUnit);
            if (unitProvider.GetUnits<ForceTimeSquaredDividedByLengthSquared>().ContainsKey(newUnit))
            {
                ForceTimeSquaredDividedByLengthSquaredUnit = newUnit;
            }
        }

        private void ChangeForceTimeSquaredLength()
        {
            if (IsSpecialUnit<ForceTimeSquaredLength>(ForceTimeSquaredLengthUnit))
            {
                return;
            }

            // With "lbf", "ft" and "s" the candidate is "lbf*s^2*ft", which is registered.
            var newUnit = GetForceTimeSquaredLengthUnit(ForceUnit, LengthUnit, TimeUnit);
            if (unitProvider.GetUnits<ForceTimeSquaredLength>().ContainsKey(newUnit))
            {
                ForceTimeSquaredLengthUnit = newUnit;
            }
        }

        private void ChangeStiffnessUnit()
        {
            if (IsSpecialUnit<Stiffness>(StiffnessUnit))
            {
                return;
            }

            var newUnit = GetStiffnessUnit(ForceUnit, LengthUnit);
            if (unitProvider.GetUnits<Stiffness>().ContainsKey(newUnit))
            {
                StiffnessUnit = newUnit;
            }
        }

        private void ChangeAccelerationUnit()
        {
            if (IsSpecialUnit<Acceleration>(AccelerationUnit))
            {
                return;
            }

            // "ft" gives "ft/s^2", which is registered; TimeUnit is not consulted for
            // acceleration.
            var newUnit = GetAccelerationUnit(LengthUnit);
            if (unitProvider.GetUnits<Acceleration>().ContainsKey(newUnit))
            {
                AccelerationUnit = newUnit;
            }
        }

        private void ChangeDensityUnit()
        {
            if (IsSpecialUnit<Density>(DensityUnit))
            {
                return;
            }

            // "kips" with "in" gives "kips/in^3", which is registered.
            var newUnit = GetDensityUnit(MassUnit, LengthUnit);
            if (unitProvider.GetUnits<Density>().ContainsKey(newUnit))
            {
                DensityUnit = newUnit;
            }
        }

        private void ChangeVelocityUnit()
        {
            // "km/h", "knot" and "mi/h" are special, so a length change leaves them. "m/s" becomes
            // "ft/s" when LengthUnit becomes "ft".
            if (IsSpecialUnit<Velocity>(VelocityUnit))
            {
                return;
            }

            var newUnit = GetVelocityUnit(LengthUnit);
            if (unitProvider.GetUnits<Velocity>().ContainsKey(newUnit))
            {
                VelocityUnit = newUnit;
            }
        }

        private void ChangeAreaUnit()
        {
            if (IsSpecialUnit<Area>(AreaUnit))
            {
                return;
            }

            var newUnit = GetAreaUnit(LengthUnit);
            if (unitProvider.GetUnits<Area>().ContainsKey(newUnit))
            {
                AreaUnit = newUnit;
            }
        }

        private void ChangeVolumeUnit()
        {
            // "L" is special, so volume stays in litres when the length changes; "m^3" becomes
            // "mm^3" for "mm".
            if (IsSpecialUnit<Volume>(VolumeUnit))
            {
                return;
            }

            var newUnit = GetVolumeUnit(LengthUnit);
            if (unitProvider.GetUnits<Volume>().ContainsKey(newUnit))
            {
                VolumeUnit = newUnit;
            }
        }

        private void ChangeKinematicViscosityUnit()
        {
            if (IsSpecialUnit<KinematicViscosity>(KinematicViscosityUnit))
            {
                return;
            }

            var newUnit = GetKinematicViscosityUnit(LengthUnit);
            if (unitProvider.GetUnits<KinematicViscosity>().ContainsKey(newUnit))
            {
                KinematicViscosityUnit = newUnit;
            }
        }

        private void ChangeMomentUnit()
        {
            if (IsSpecialUnit<Torque>(MomentUnit))
            {
                return;
            }

            var newUnit = GetTorqueUnit(ForceUnit, LengthUnit);
            if (unitProvider.GetUnits<Torque>().ContainsKey(newUnit))
            {
                MomentUnit = newUnit;
            }
        }

        private void ChangeMassLengthUnit()
        {
            if (IsSpecialUnit<MassLength>(MassLengthUnit))
            {
                return;
            }

            var newUnit = GetMassLengthUnit(MassUnit, LengthUnit);
            if (unitProvider.GetUnits<MassLength>().ContainsKey(newUnit))
            {
                MassLengthUnit = newUnit;
            }
        }

        private void ChangeMassMomentOfInertiaUnit()
        {
            if (IsSpecialUnit<MassMomentOfInertia>(MassMomentOfInertiaUnit))
            {
                return;
            }

            var newUnit = GetMassMomentOfInertiaUnit(MassUnit, LengthUnit);
            if (unitProvider.GetUnits<MassMomentOfInertia>().ContainsKey(newUnit))
            {
                MassMomentOfInertiaUnit = newUnit;
            }
        }

        private void ChangeWaveSpectralDensityUnit()
        {
            if (IsSpecialUnit<LengthSquaredTime>(WaveSpectralDensityUnit))
            {
                return;
            }

            var newUnit = GetWaveSpectralDensityUnit(LengthUnit);
            // Candidates always end in "*s", so "ft" gives "ft^2*s". An "h" or "y" variant chosen
            // earlier is replaced whenever the length changes to a unit with a registered "*s"
            // entry, since no LengthSquaredTime name is special.
            if (unitProvider.GetUnits<LengthSquaredTime>().ContainsKey(newUnit))
            {
                WaveSpectralDensityUnit = newUnit;
            }
        }

        private void ChangePressureUnit()
        {
            if (IsSpecialUnit<Pressure>(PressureUnit))
            {
                return;
            }

            // The candidate passes through the pressure renaming, so the key check sees "MPa"
            // rather than "N/mm^2".
            var newUnit = GetPressureUnit(ForceUnit, LengthUnit);
            if (unitProvider.GetUnits<Pressure>().ContainsKey(newUnit))
            {
                PressureUnit = newUnit;
            }
        }

        private void ChangeMomentAngleUnit()
        {
            if (IsSpecialUnit<TorqueAngle>(MomentAngleUnit))
            {
                return;
            }

            var newUnit = GetMomentAngleUnit(ForceUnit, LengthUnit);
            if (unitProvider.GetUnits<TorqueAngle>().ContainsKey(newUnit))
            {
                MomentAngleUnit = newUnit;
            }
        }

        private void ChangeLengthAngleUnit()
        {
            if (IsSpecialUnit<LengthAngle>(LengthAngleUnit))
            {
                return;
            }

            var newUnit = GetLengthAngleUnit(LengthUnit);
            if (unitProvider.GetUnits<LengthAngle>().ContainsKey(newUnit))
            {
                LengthAngleUnit = newUnit;
            }
        }
        #endregion Unit handler functions
        #endregion Scientific notation

        #endregion Workspace defaults

        #region Unit properties

        /// <summary>
        /// Each unit property follows the same pattern: capture the old value, store through
        /// SetValue, and call its handler only when SetValue reports a change. The new name is
        /// already visible through the property when the handler runs, which the Change methods
        /// rely on when they read MassUnit, LengthUnit, ForceUnit and TimeUnit.
        /// </summary>
        [DataMember]
        [Scriptable(true)]
        [UnitList(typeof(Mass))]
        [ValidUnit(typeof(Mass))]
        public string MassUnit
        {
            get => massUnit;
            set
            {
                var oldValue = massUnit;
                if (SetValue(ref massUnit, value, propertyName: nameof(MassUnit)))
                {
                    OnMassUnitChanged(oldValue, value);
                }
            }
        }

        /// <summary>
        /// The length setter triggers the widest cascade, reaching force and about twenty dependent
        /// names.
        /// </summary>
        [DataMember]
        [Scriptable(true)]
        [UnitList(typeof(Length))]
        [ValidUnit(typeof(Length))]
        public string LengthUnit
        {
            get => lengthUnit;
            set
            {
                var oldValue = lengthUnit;
                if (SetValue(ref lengthUnit, value, propertyName: nameof(LengthUnit)))
                {
                    OnLengthUnitChanged(oldValue, value);
                }
            }
        }

        /// <summary>
        /// ForceUnit is set both directly and by ChangeForceUnit. A later mass or length change can
        /// therefore replace a hand-chosen force unless it is "kgf" or "tonnef".
        /// </summary>
        [DataMember]
        [Scriptable(true)]
        [UnitList(typeof(Force))]
        [ValidUnit(typeof(Force))]
        public string ForceUnit
        {
            get => forceUnit;
            set
            {
                var oldValue = forceUnit;
                if (SetValue(ref forceUnit, value, propertyName: nameof(ForceUnit)))
                {
                    OnForceUnitChanged(oldValue, value);
                }
            }
        }

        [DataMember]
        [Scriptable(true)]
        [UnitList(typeof(Angle))]
        [ValidUnit(typeof(Angle))]
        public string AngleUnit
        {
            get => angleUnit;
            set
            {
                var oldValue = angleUnit;
                if (SetValue(ref angleUnit, value, propertyName: nameof(AngleUnit)))
                {
                    OnAngleUnitChanged(oldValue, value);
                }
            }
        }

        /// <summary>
        /// Changing the time unit triggers no cascade of its own.
        /// </summary>
        [DataMember]
        [Scriptable(true)]
        [UnitList(typeof(Time))]
        [ValidUnit(typeof(Time))]
        public string TimeUnit
        {
            get => timeUnit;
            set
            {
                var oldValue = timeUnit;
                if (SetValue(ref timeUnit, value, propertyName: nameof(TimeUnit)))
                {
                    OnTimeUnitChanged(oldValue, value);
                }
            }
        }

        [DataMember]
        [Scriptable(true)]
        [UnitList(typeof(Acceleration))]
        [ValidUnit(typeof(Acceleration))]
        public string AccelerationUnit
        {
            get => accelerationUnit;
            set
            {
                var oldValue = accelerationUnit;
                if (SetValue(ref accelerationUnit, value, propertyName: nameof(AccelerationUnit)))
                {
                    OnAccelerationUnitChanged(oldValue, value);
                }
            }
        }

        [DataMember]
        [Scriptable(true)]
        [UnitList(typeof(Density))]
        [ValidUnit(typeof(Density))]
        public string DensityUnit
        {
            get => densityUnit;
            set
            {
                var oldValue = densityUnit;
                if (SetValue(ref densityUnit, value, propertyName: nameof(DensityUnit)))
                {
                    OnDensityUnitChanged(oldValue, value);
                }
            }
        }

        [DataMember]
        [Scriptable(true)]
        [UnitList(typeof(Velocity))]
        [ValidUnit(typeof(Velocity))]
        public string VelocityUnit
        {
            get => velocityUnit;
            set
            {
                var oldValue = velocityUnit;
                if (SetValue(ref velocityUnit, value, propertyName: nameof(VelocityUnit)))
                {
                    OnVelocityUnitChanged(oldValue, value);
                }
            }
        }

        [DataMember]
        [Scriptable(true)]
        [UnitList(typeof(Area))]
        [ValidUnit(typeof(Area))]
        public string AreaUnit
        {
            get => areaUnit;
            set
            {
                var oldValue = areaUnit;
                if (SetValue(ref areaUnit, value, propertyName: nameof(AreaUnit)))
                {
                    OnAreaUnitChanged(oldValue, value);
                }
            }
        }

        [DataMember]
        [Scriptable(true)]
        [UnitList(typeof(Volume))]
        [ValidUnit(typeof(Volume))]
        public string VolumeUnit
        {
            get => volumeUnit;
            set
            {
                var oldValue = volumeUnit;
                if (SetValue(ref volumeUnit, value, propertyName: nameof(VolumeUnit)))
                {
                    OnVolumeUnitChanged(oldValue, value);
                }
            }
        }

        [DataMember]
        [Scriptable(true)]
        [UnitList(typeof(KinematicViscosity))]
        [ValidUnit(typeof(KinematicViscosity))]
        public string KinematicViscosityUnit
        {
            get => kinematicViscosityUnit;
            set
            {
                var oldValue = kinematicViscosityUnit;
                if (SetValue(ref kinematicViscosityUnit, value, propertyName: nameof(KinematicViscosityUnit)))
                {
                    OnKinematicViscosityUnitChanged(oldValue, value);
                }
            }
        }

        [DataMember]
        [Scriptable(true)]
        [UnitList(typeof(Fraction))]
        [ValidUnit(typeof(Fraction))]
        public string FractionUnit
        {
            get => fractionUnit;
            set
            {
                var oldValue = fractionUnit;
                if (SetValue(ref fractionUnit, value, propertyName: nameof(FractionUnit)))
                {
                    OnFractionUnitChanged(oldValue, value);
                }
            }
        }

        [DataMember]
        [Scriptable(true)]
        [UnitList(typeof(Torque))]
        [ValidUnit(typeof(Torque))]
        public string MomentUnit
        {
            get => momentUnit;
            set
            {
                var oldValue = momentUnit;
                if (SetValue(ref momentUnit, value, propertyName: nameof(MomentUnit)))
                {
                    OnMomentUnitChanged(oldValue, value);
                }
            }
        }

        [DataMember]
        [Scriptable(true)]
        [UnitList(typeof(TorqueAngle))]
        [ValidUnit(typeof(TorqueAngle))]
        public string MomentAngleUnit
        {
            get => momentAngleUnit;
            set
            {
                var oldValue = momentAngleUnit;
                if (SetValue(ref momentAngleUnit, value, propertyName: nameof(MomentAngleUnit)))
                {
                    OnMomentAngleUnitChanged(oldValue, value);
                }
            }
        }

        [DataMember]
        [Scriptable(true)]
        [UnitList(typeof(LengthAngle))]
        [ValidUnit(typeof(LengthAngle))]
        public string LengthAngleUnit
        {
            get => lengthAngleUnit;
            set
            {
                var oldValue = lengthAngleUnit;
                if (SetValue(ref lengthAngleUnit, value, propertyName: nameof(LengthAngleUnit)))
                {
                    OnLengthAngleUnitChanged(oldValue, value);
                }
            }
        }

        [DataMember]
        [Scriptable(true)]
        [UnitList(typeof(Pressure))]
        [ValidUnit(typeof(Pressure))]
        public string PressureUnit
        {
            get => pressureUnit;
            set
            {
                var oldValue = pressureUnit;
                if (SetValue(ref pressureUnit, value, propertyName: nameof(PressureUnit)))
                {
                    OnPressureUnitChanged(oldValue, value);
                }
            }
        }

        /// <summary>
        /// Independent of AngularFrequencyUnit; the two drive the Frequency and AngularFrequency
        /// display units separately.
        /// </summary>
        [DataMember]
        [Scriptable(true)]
        [UnitList(typeof(Frequency))]
        [ValidUnit(typeof(Frequency))]
        public string FrequencyUnit
        {
            get => frequencyUnit;
            set
            {
                var oldValue = frequencyUnit;
                if (SetValue(ref frequencyUnit, value, propertyName: nameof(FrequencyUnit)))
                {
                    OnFrequencyUnitChanged(oldValue, value);
                }
            }
        }

        [DataMember]
        [Scriptable(true)]
        [UnitList(typeof(MassLength))]
        [ValidUnit(typeof(MassLength))]
        public string MassLengthUnit
        {
            get => massLengthUnit;
            set
            {
                var oldValue = massLengthUnit;
                if (SetValue(ref massLengthUnit, value, propertyName: nameof(MassLengthUnit)))
                {
                    OnMassLengthUnitChanged(oldValue, value);
                }
            }
        }

        [DataMember]
        [Scriptable(true)]
        [UnitList(typeof(MassMomentOfInertia))]
        [ValidUnit(typeof(MassMomentOfInertia))]
        public string MassMomentOfInertiaUnit
        {
            get => massMomentOfInertiaUnit;
            set
            {
                var oldValue = massMomentOfInertiaUnit;
                if (SetValue(ref massMomentOfInertiaUnit, value, propertyName: nameof(MassMomentOfInertiaUnit)))
                {
                    OnMassMomentOfInertiaUnitChanged(oldValue, value);
                }
            }
        }

        /// <summary>
        /// SetUnitProvider already set the LengthSquaredTime display unit to "m^2*s", and
        /// ConfigureUnits then stores the same name here.
        /// </summary>
        [DataMember]
        [Scriptable(true)]
        [UnitList(typeof(LengthSquaredTime))]
        [ValidUnit(typeof(LengthSquaredTime))]
        public string WaveSpectralDensityUnit
        {
            get => waveSpectralDensityUnit;
            set
            {
                var oldValue = waveSpectralDensityUnit;
                if (SetValue(ref waveSpectralDensityUnit, value, propertyName: nameof(WaveSpectralDensityUnit)))
                {
                    OnWaveSpectralDensityUnitChanged(oldValue, value);
                }
            }
        }

        /// <summary>
        /// Starts null, because ConfigureUnits gives it no default, and is written by the force and
        /// length cascades.
        /// </summary>
        [DataMember]
        [Scriptable(true)]
        [UnitList(typeof(Stiffness))]
        [ValidUnit(typeof(Stiffness))]
        public string StiffnessUnit
        {
            get => stiffnessUnit;
            set
            {
                var oldValue = stiffnessUnit;
                if (SetValue(ref stiffnessUnit, value, propertyName: nameof(StiffnessUnit)))
                {
                    OnStiffnessUnitChanged(oldValue, value);
                }
            }
        }

        [DataMember]
        [Scriptable(true)]
        [UnitList(typeof(ForceTimeDividedByLength))]
        [ValidUnit(typeof(ForceTimeDividedByLength))]
        public string ForceTimeDividedByLengthUnit
        {
            get => forceTimeDividedByLengthUnit;
            set
            {
                var oldValue = forceTimeDividedByLengthUnit;
                if (SetValue(ref forceTimeDividedByLengthUnit, value, propertyName: nameof(ForceTimeDividedByLengthUnit)))
                {
                    OnForceTimeDividedByLengthUnitChanged(oldValue, value);
                }
            }
        }

        [DataMember]
        [Scriptable(true)]
        [UnitList(typeof(ForceTimeLength))]
        [ValidUnit(typeof(ForceTimeLength))]
        public string ForceTimeLengthUnit
        {
            get => forceTimeLengthUnit;
            set
            {
                var oldValue = forceTimeLengthUnit;
                if (SetValue(ref forceTimeLengthUnit, value, propertyName: nameof(ForceTimeLengthUnit)))
                {
                    OnForceTimeLengthUnitChanged(oldValue, value);
                }
            }
        }

        /// <summary>
        /// Written by the mass and length cascades, which compose it from MassUnit, LengthUnit and
        /// TimeUnit.
        /// </summary>
        [DataMember]
        [Scriptable(true)]
        [UnitList(typeof(LinearMomentum))]
        [ValidUnit(typeof(LinearMomentum))]
        public string LinearMomentumUnit
        {
            get => linearMomentumUnit;
            set
            {
                var oldValue = linearMomentumUnit;
                if (SetValue(ref linearMomentumUnit, value, propertyName: nameof(LinearMomentumUnit)))
                {
                    OnLinearMomentumUnitChanged(oldValue, value);
                }
            }
        }

        [DataMember]
        [Scriptable(true)]
        [UnitList(typeof(ForceTimeSquaredDividedByLengthSquared))]
        [ValidUnit(typeof(ForceTimeSquaredDividedByLengthSquared))]
        public string ForceTimeSquaredDividedByLengthSquaredUnit
        {
            get => forceTimeSquaredDividedByLengthSquaredUnit;
            set
            {
                var oldValue = forceTimeSquaredDividedByLengthSquaredUnit;
                if (SetValue(ref forceTimeSquaredDividedByLengthSquaredUnit, value, propertyName: nameof(ForceTimeSquaredDividedByLengthSquaredUnit)))
                {
                    OnForceTimeSquaredDividedByLengthSquaredUnitChanged(oldValue, value);
                }
            }
        }

        [DataMember]
        [Scriptable(true)]
        [UnitList(typeof(ForceTimeSquaredLength))]
        [ValidUnit(typeof(ForceTimeSquaredLength))]
        public string ForceTimeSquaredLengthUnit
        {
            get => forceTimeSquaredLengthUnit;
            set
            {
                var oldValue = forceTimeSquaredLengthUnit;
                if (SetValue(ref forceTimeSquaredLengthUnit, value, propertyName: nameof(ForceTimeSquaredLengthUnit)))
                {
                    OnForceTimeSquaredLengthUnitChanged(oldValue, value);
                }
            }
        }

        /// <summary>
        /// Defaults to "deg/s", which SetUnitProvider also marks as a special AngularFrequency
        /// unit.
        /// </summary>
        [DataMember]
        [Scriptable(true)]
        [UnitList(typeof(AngularFrequency))]
        [ValidUnit(typeof(AngularFrequency))]
        public string AngularFrequencyUnit
        {
            get => angularFrequencyUnit;
            set
            {
                var oldValue = angularFrequencyUnit;
                if (SetValue(ref angularFrequencyUnit, value, propertyName: nameof(AngularFrequencyUnit)))
                {
                    OnAngularFrequencyUnitChanged(oldValue, value);
                }
            }
        }

        #endregion Unit properties

        /// <summary>
        /// Localization resource enum holder
        /// </summary>
        private enum LocalizationKeys
        {
            /// <summary>
            /// Keys for the history entry texts that InitializeTemplate and OnSerializing look up
            /// for WorkspaceBase.
            /// </summary>
            CreatedWorkspace,
            SavedWorkspace
        }
    }
}
