namespace GALDALOR.Commons.ModelCore
{
    using System;

    /// <summary>
    /// Invalidate3DView equals AffectsRender | AffectsResults, so testing it with HasFlag is true
    /// only when both bits are set.
    /// </summary>
    [Flags]
    public enum PropertyChangedFlags
    {
        /// <summary>
        /// No special flags
        /// </summary>
        None = 0,

        /// <summary>
        /// Changing property will mean we need to invalidate computed submodel config 
        /// and refresh visualization
        /// </summary>
        AffectsRender = 1,

        /// <summary>
        /// Calculation results in SoS are invalidated because of the property change
        /// </summary>
        AffectsResults = 2,

        /// <summary>
        /// This flag means that the property change will result in a re-render of both the 3D view or a base model overview
        /// </summary>
        Invalidate3DView = 3,

        /// <summary>
        /// By default validation is enabled for all properties.
        /// </summary>
        NoValidation = 8,

        AffectsConceptVisualization = 16,

        AffectsGeometry = 32,

        Refresh = 64,

        ResultInvalidChange = 128,

        NoAutoUpdate = 256,

        SkipHistoryChanges = 512,

        NotifyAfterValueChanged = 1024,

        Meaning = 2048
    }

    public enum ScriptableMode
    {
        /// <summary>
        /// The default value of this enum.
        /// </summary>
        OptOut,
        OptIn,
        ReadProperties
    }

    public enum DimensionType
    {
        Columns,
        Rows
    }

    public enum UndoCommandType
    {
        AppendCommand,
        RemoveCommand
    }
    
    /// <summary>
    /// Defines the state of the notification worker.
    /// </summary>
    public enum NotificationWorkerState
    {
        /// <summary>
        /// Worker does not perform any activity.
        /// </summary>
        Inactive,

        /// <summary>
        /// Active or processing updates.
        /// </summary>
        Active,

        /// <summary>
        /// Stopping and can not accept new notifications.
        /// </summary>
        Stopping,
        
        /// <summary>
        /// Suspended. Notifications are processed only after the worker is resumed.
        /// </summary>
        Suspended
    }
    
    /// <summary>
    /// The observable table changed action
    /// </summary>
    public enum NotifyTableChangedAction
    {
        AddRow,
        RemoveRow,
        AddColumn,
        RemoveColumn,
        Reset,
        ReplaceElement
    }
}
