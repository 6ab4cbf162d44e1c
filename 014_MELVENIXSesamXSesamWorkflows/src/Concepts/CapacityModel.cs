using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using System.Xml.Serialization;

using MELVENIX.Sesam.Sif.Json;
using MELVENIX.SesamX.SesamWorkflows.Concepts.Uls.CapacityModel;

using GALDALOR.Commons.ModelCore;
using GALDALOR.HydroD.HydroModeling;
using GALDALOR.Sesam.Commons;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;

using PropertyTools.DataAnnotations;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts;

/// <summary> This concept serves as a container to the capacity model for utilization calculation of SigmaHeart. </summary>
[RequiredParent(typeof(ModelsFolder))]
public class CapacityModel : Concept, IInputOutputFileProvider
{
    #region Fields

    /// <summary>
    /// Holds the file path, relative to the workspace when a workspace path exists, otherwise
    /// exactly as set.
    /// </summary>
    private string capacityModelFileName;
    private SifBucklingModel bucklingModel;
    private List<EntSGCMn> panels;
    private Reference<ElementModel> elementModel;
    #endregion

    #region Constructors

    /// <summary> Initializes a new instance of the <see cref="CapacityModel"/> class. </summary>
    public CapacityModel()
    {
    }

    /// <summary> Initializes a new instance of the <see cref="CapacityModel"/> class. </summary>
    /// <param name="parent">  The parent concept.</param>
    /// <param name="name">    The name of the concept.</param>
    public CapacityModel(CompositeConcept parent, string name) : base(parent, name)
    {
    }
    #endregion

    #region Properties

    /// <summary> Gets or sets the capacity file name. The file that contain the results of the Sestra analysis. </summary>
    [DataMember]
    [InputFilePathAttribute(null, "All files|*.json")]
    [Scriptable]
    [Required]
    public string CapacityModelFileName
    {
        get => this.capacityModelFileName;
        set
        {
            string old = this.capacityModelFileName;
            string modelPath = value;
            // Without a physical workspace path the value is stored as given. LoadCapacityModel
            // then resolves it against the startup directory.
            var workspace = this.GetWorkspace()?.GetPhysicalPath();
            if (!string.IsNullOrEmpty(workspace))
                modelPath = GetRelativePath(value, workspace);
            // The change handler, and so the JSON load, runs only when SetValue reports that the
            // stored value actually changed.
            if (this.SetValue(ref this.capacityModelFileName, modelPath, PropertyChangedFlags.RequiresRefreshing, nameof(this.CapacityModelFileName)))
            {
                this.OnCapacityModelFileNameChanged(old, modelPath);
            }
        }
    }

    /// <summary>Gets or sets the buckling model.</summary>
    [XmlIgnore]
    [ReadOnly(true)]
    public SifBucklingModel BucklingModel
    {
        get => this.bucklingModel;
        set => this.SetValue(ref this.bucklingModel, value, PropertyChangedFlags.RequiresRefreshing, nameof(this.BucklingModel));
    }

    /// <summary>Gets or sets the panels.</summary>
    [XmlIgnore]
    [ReadOnly(true)]
    public List<EntSGCMn> Panels
    {
        get => this.panels;
        set => this.SetValue(ref this.panels, value, PropertyChangedFlags.RequiresRefreshing, nameof(this.Panels));
    }

    /// <summary>
    /// Retrieves a list of panel definitions from the capacity model.
    /// </summary>
    /// <returns>
    /// A list of panel definitions. Returns null if the capacity model does not contain any panels.
    /// </returns>
    [XmlIgnore]
    [ReadOnly(true)]
    public List<PanelDefinition> PanelDefinitions
    {
        get
        {
            // Wrappers are rebuilt on every get, so callers get new PanelDefinition instances each
            // time. The result is null while no panels have been loaded.
            return this.Panels?
                .Select(p => new PanelDefinition(p))
                .ToList();
        }
    }
    #endregion

    #region Other members

    /// <summary>
    /// Gets the input files used by the capacity model concept.
    /// </summary>
    /// <returns>An enumerable collection of input file paths.</returns>
    public IEnumerable<string> GetInputFiles()
    {
        yield break;
    }

    /// <summary>
    /// Returns an empty enumerable collection of strings. This method is used to get the output files of the CapacityModel.
    /// </summary>
    /// <returns>An empty enumerable collection of strings.</returns>
    public IEnumerable<string> GetOutputFiles()
    {
        yield break;
    }

    /// <summary>
    /// Retrieves the data sources associated with the CapacityModel. Empty result.
    /// </summary>
    public IEnumerable<DataSource> GetDataSources()
    {
        yield break;
    }

    private void OnCapacityModelFileNameChanged(string oldFileName, string capacityModelFileName)
    {
        this.LoadCapacityModel(capacityModelFileName);
    }

    /// <inheritdoc />
    protected override void OnAttachedOverride()
    {
        // Reloads the file when the concept is attached, because BucklingModel and Panels are
        // XmlIgnore and are rebuilt from the stored file name.
        this.LoadCapacityModel(CapacityModelFileName);
    }
    #endregion

    #region ElementModel

    /// <summary>Gets or sets the element model.</summary>
    [DataMember]
    [RequiredReference]
    [Scriptable]
    public Reference<ElementModel> ElementModel
    {
        get
        {
            this.ResolveReference(ref this.elementModel);
            return this.elementModel;
        }

        set
        {
            var oldValue = this.elementModel;
            if (this.SetReference(ref this.elementModel, value, PropertyChangedFlags.RequiresRefreshing | PropertyChangedFlags.RequiresUpdate, nameof(this.ElementModel)))
            {
                this.OnElementModelChanged(oldValue, value);
            }
        }
    }
    #endregion

    #region Utility methods

    private void OnElementModelChanged(Reference<ElementModel> oldValue, Reference<ElementModel> value)
    {
    }
    #endregion

    #region Ulc.CapacityModel

    private void LoadCapacityModel(string capacityModelFilePath)
    {
        // A path that does not exist as given is retried relative to the workspace startup
        // directory.
        if (!File.Exists(capacityModelFilePath))
        {
            if (string.IsNullOrEmpty(this.GetWorkspace()?.StartupDirectory)) return;
            // The retry uses the stored field rather than the argument. After a relative set the
            // two hold the same value.
            capacityModelFilePath = PathUtilities.GetAbsolutePath(this.GetWorkspace().StartupDirectory, this.capacityModelFileName);
        }

        // A missing file returns silently and leaves any earlier BucklingModel and Panels in
        // place.
        if (!File.Exists(capacityModelFilePath)) return;

        var loadBucklingModel = CapacityModelHelper.LoadBucklingModel(capacityModelFilePath);
        var model = loadBucklingModel.Item1;
        this.BucklingModel = model;
        // A null model from the loader clears Panels as well.
        this.Panels = model?.BucklingModels;
    }
    #endregion

    #region Localization

    /// <inheritdoc/>
    public enum LocalizationKeys
    {
        /// <summary>
        /// The execute action.
        /// </summary>
        Execute,
    }
    #endregion
}
