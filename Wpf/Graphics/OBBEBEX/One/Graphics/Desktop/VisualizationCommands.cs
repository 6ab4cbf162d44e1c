/*
 * Defines routed camera commands with function-key gestures and binds them to a visualization
 * view. BindVisualizationCommands attaches handlers to the view's own CommandBindings, so the keys
 * reach them when keyboard focus is inside that element; each handler ends in FitModelToView with
 * the given animation time.
 */
namespace OBBEBEX.One.Graphics.Desktop;

public static class VisualizationCommands
{
    public static RoutedCommand BottomViewCommand { get; }

    public static RoutedCommand FrontViewCommand { get; }

    public static RoutedCommand OtherSideViewCommand { get; }

    public static RoutedCommand RearViewCommand { get; }

    public static RoutedCommand ResetCameraCommand { get; }

    public static RoutedCommand SideViewCommand { get; }

    public static RoutedCommand TopViewCommand { get; }

    public static RoutedCommand FitModelToViewCommand { get; }

    /// <summary>
    /// Gestures: F5 resets, F6 to F8 give front, side and top, Alt with the same keys gives rear,
    /// other side and bottom, and F9 fits the model.
    /// </summary>
    static VisualizationCommands()
    {
        VisualizationCommands.ResetCameraCommand = new();
        VisualizationCommands.FrontViewCommand = new();
        VisualizationCommands.SideViewCommand = new();
        VisualizationCommands.TopViewCommand = new();
        VisualizationCommands.RearViewCommand = new();
        VisualizationCommands.OtherSideViewCommand = new();
        VisualizationCommands.BottomViewCommand = new();
        VisualizationCommands.FitModelToViewCommand = new();
        VisualizationCommands.ResetCameraCommand.InputGestures.Add(new KeyGesture(Key.F5));
        VisualizationCommands.FrontViewCommand.InputGestures.Add(new KeyGesture(Key.F6));
        VisualizationCommands.SideViewCommand.InputGestures.Add(new KeyGesture(Key.F7));
        VisualizationCommands.TopViewCommand.InputGestures.Add(new KeyGesture(Key.F8));

        VisualizationCommands.RearViewCommand.InputGestures.Add(new KeyGesture(Key.F6, ModifierKeys.Alt));
        VisualizationCommands.OtherSideViewCommand.InputGestures.Add(new KeyGesture(Key.F7, ModifierKeys.Alt));
        VisualizationCommands.BottomViewCommand.InputGestures.Add(new KeyGesture(Key.F8, ModifierKeys.Alt));
        VisualizationCommands.FitModelToViewCommand.InputGestures.Add(new KeyGesture(Key.F9));
    }

    public static void BindVisualizationCommands(this IVisualizationView view, int animationTime = 200)
    {
        // The view must be a UIElement; otherwise this cast throws InvalidCastException.
        UIElement uiElement = (UIElement)view;
        uiElement.CommandBindings.Add(new CommandBinding(FitModelToViewCommand, delegate
        {
            view.FitModelToView(animationTime);
        }));
        uiElement.CommandBindings.Add(new CommandBinding(ResetCameraCommand, delegate
        {
            // Restores a perspective projection with 45 as first argument while keeping the
            // current near and far plane distances.
            view.Camera.SetPerspectiveProjection(45, view.Camera.NearPlaneDistance, view.Camera.FarPlaneDistance);
            // Can't use camera.DefaultDirection here since the model might not be initialized yet
            view.FitModelToView(new(-1, 1, -1), Vector3D.UnitZ, animationTime);
        }));
        // Pressing the same view twice flips it: when the current normalized look direction
        // already matches the requested one, the opposite direction is used.
        Action<Vector3D, Vector3D> setOrToggleView = delegate (Vector3D lookDirection, Vector3D upVector)
        {
            var oldLookDirection = view.Camera.LookDirection;
            oldLookDirection = oldLookDirection.Normalized() - lookDirection;
            // Example: camera looking along (0,0,-1) and TopView requested gives a difference of
            // zero, below 0.001, so the view turns to (0,0,1), the same as BottomView.
            if (oldLookDirection.LengthSquared < 0.001)
            {
                lookDirection *= -1;
            }
            view.FitModelToView(lookDirection, upVector, animationTime);
        };
        uiElement.CommandBindings.Add(new CommandBinding(TopViewCommand, delegate
        {
            // Top and bottom keep +Y up, since a +Z up vector would be parallel to their look
            // direction.
            setOrToggleView(new(0, 0, -1), new(0, 1, 0));
        }));
        uiElement.CommandBindings.Add(new CommandBinding(FrontViewCommand, delegate
        {
            // Front looks along -X and rear along +X; the side views use -Y and +Y, all with +Z
            // up.
            setOrToggleView(new(-1, 0, 0), new(0, 0, 1));
        }));
        uiElement.CommandBindings.Add(new CommandBinding(SideViewCommand, delegate
        {
            setOrToggleView(new(0, -1, 0), new(0, 0, 1));
        }));
        uiElement.CommandBindings.Add(new CommandBinding(RearViewCommand, delegate
        {
            setOrToggleView(new(1, 0, 0), new(0, 0, 1));
        }));
        uiElement.CommandBindings.Add(new CommandBinding(OtherSideViewCommand, delegate
        {
            setOrToggleView(new(0, 1, 0), new(0, 0, 1));
        }));
        uiElement.CommandBindings.Add(new CommandBinding(BottomViewCommand, delegate
        {
            setOrToggleView(new(0, 0, 1), new(0, 1, 0));
        }));
    }
}
