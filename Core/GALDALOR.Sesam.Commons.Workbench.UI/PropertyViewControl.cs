namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    /// <summary>
    /// Represents the type of property view to display
    /// </summary>
    public enum PropertyViewType
    {
        /// <summary>
        /// Display properties view
        /// </summary>
        PropertiesView,

        /// <summary>
        /// Display results view
        /// </summary>
        ResultsView,
        
        /// <summary>
        /// Display tools view
        /// </summary>
        ToolsView
    }

    /// <summary>
    /// Selects how the 3D view responds to rotation input.
    /// </summary>
    public enum RotationMode
    {
        Trackball,
        Turntable
    }
    
    public enum SelectionMode
    {
        ConceptSelection,
        ElementSelection,
        PointSelection
    }

    /// <summary>
    /// Selects what the workbench does when it starts.
    /// </summary>
    public enum StartupAction
    {
        NoAction,
        NewWorkspace,
        OpenWorkspace,
        OpenRecentWorkspace
    }
    
    /// <summary>
    /// None keeps the default formatting, and Customized applies the user's settings.
    /// </summary>
    public enum NumberFormatOption
    {
        None,
        Customized
    }

    public enum MultipleEditType
    {
        EditBySelected,
        EditByGroup
    }
}
