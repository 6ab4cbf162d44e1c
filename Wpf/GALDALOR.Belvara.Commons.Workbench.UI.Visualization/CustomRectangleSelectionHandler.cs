/*
 * A drag gesture handler records the start point, then redraws a screen rectangle on every drag
 * update. On completion it hides the rectangle and, unless the rectangle is empty, clears the
 * current selection and hit-tests parts inside it. The hits are reduced to the first result,
 * children of a polygon tagged "SelectionModel" are skipped, and each remaining hit goes to the
 * nearest ISelectionHost up its parent chain. A static field shares the last host across all
 * instances. The first non-empty part selection read back from that host is split into id arrays
 * for the view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBBEBEX.One.Geometry;
using GALDALOR.Sesam.Commons.Workbench.UI.Visualization;
using OBBEBEX.One.Graphics;

namespace GALDALOR.Belvara.Commons.Workbench.UI.Visualization
{
  /// <summary>
  /// Implements object selection by a selection rectangle drawn on the screen
  /// </summary>
  public class CustomRectangleSelectionHandler : DragGestureHandler
  {
    /// <summary>
    /// Caps both the rectangle hits requested from the hit test and the vertex indices kept in the
    /// reduced result.
    /// </summary>
    private const int MaximumNumberOfHits = 5000;

    /// <summary>
    /// Shared by every instance and kept between gestures: a gesture that reaches a different host
    /// clears this one first, and ProcessHits reads the final selection from it.
    /// </summary>
    private static ISelectionHost latestSelectionHost;
    private readonly VisualizationViewModel visualizationViewModel;

    public RectangleSelectionMode SelectionMode { get; set; }

    protected Rectangle SelectionRectangle { get; set; }

    protected Point Start { get; set; }

    protected Point End { get; set; }

    public CustomRectangleSelectionHandler(VisualizationViewModel visualizationViewModel)
    {
      // The mode is combined with Start and End by SelectionUtils.GetHitMode when the gesture
      // completes.
      this.SelectionMode = RectangleSelectionMode.CompletelyContained;
      this.visualizationViewModel = visualizationViewModel;
    }

    /// <summary>
    /// Handles the starting event
    /// </summary>
    /// <param name="sender">The visualization canvas</param>
    /// <param name="args">The gesture context</param>
    public override void Starting(IVisualizationView sender, Args args)
    {
      base.Starting(sender, args);

      this.Start = args.Position;
      this.SelectionRectangle = RectangleFromPoints(args.Position, args.Position);
    }

    /// <summary>
    /// Handles the delta event. Updates and shows the selection rectangle.
    /// </summary>
    /// <param name="sender">The visualization canvas</param>
    /// <param name="args">The gesture context</param>
    public override void Delta(IVisualizationView sender, Args args)
    {
      base.Delta(sender, args);

      this.End = args.Position;
      // The rectangle spans from the inherited StartPosition to the current pointer position.
      this.SelectionRectangle = RectangleFromPoints(this.StartPosition, args.Position);

      sender.ShowRectangle(this.SelectionRectangle);
    }

    /// <summary>
    /// Handles the completed event
    /// </summary>
    /// <param name="sender">The visualization canvas</param>
    /// <param name="args">The gesture context</param>
    public override void Completed(IVisualizationView sender, Args args)
    {
      base.Completed(sender, args);

      // Hiding comes before the size check, so the rectangle is removed even when nothing is
      // selected.
      sender.HideRectangle();

      // A degenerate rectangle ends the gesture here, leaving the existing selection untouched.
      if (this.SelectionRectangle.Width <= 0 || this.SelectionRectangle.Height <= 0)
      {
        return;
      }

      // Both selection stores are cleared before hit testing, whatever the modifier.
      sender.SelectionManager.ClearSelection();
      this.visualizationViewModel?.ClearSelectedParts();

      var modifier = SelectionUtils.GetModifier(args.Modifiers);

      var options = new HitTestOptions
      {
        RectangleHitMode = SelectionUtils.GetHitMode(this.SelectionMode, this.Start, this.End),
        MaximumRectangleHits = MaximumNumberOfHits
      };

      // The order matters: hit test, reduce, hand hits to hosts, then read the hosts' resulting
      // selection back.
      var partHits = sender.PartHitTest(this.SelectionRectangle, options);
      var partResult = ReduceHitTestResults(partHits);
      HandlePartHits(sender, partResult, modifier);
      ProcessHits();
    }

    /// <summary>
    /// Keeps only the first result and copies just its Model and its last MaximumNumberOfHits
    /// vertex indices; for 7000 indices, 2000 to 6999 survive, and null indices become an empty
    /// array.
    /// </summary>
    private static PartHitTestResult[] ReduceHitTestResults(IEnumerable<PartHitTestResult> results)
    {
      var result = results.FirstOrDefault();

      if (result == null)
      {
        return [];
      }

      var reducedResult = new PartHitTestResult
      {
        Model = result.Model,
        VertexIndices = result.VertexIndices?.TakeLast(MaximumNumberOfHits).ToArray() ?? []
      };

      var reducedResults = new List<PartHitTestResult> { reducedResult };

      return reducedResults.ToArray();
    }

    private void ProcessHits()
    {
      // With no host, the view model keeps the cleared selection from Completed.
      if (latestSelectionHost == null)
      {
        return;
      }

      IList<(int solutionId, int modelId, int partId)> selection = null; 
      foreach (var selectionHandler in latestSelectionHost.SelectionHandlers)
      {
        if(selectionHandler.PartSelection == null)
          continue;

        // A handler whose information is not a list of these tuples leaves selection null.
        selection = selectionHandler.PartSelection.GetSelectedInformation() as IList<(int solutionId, int modelId, int partId)>;
        if (selection != null && selection.Count > 0)
        {
          break;
        }
      }

      // The three arrays stay index-aligned; the selection (1,2,3),(1,2,4) gives solutions [1,1],
      // models [2,2] and parts [3,4].
      var result = selection?.Select(e => e.solutionId) ?? [];
      var solutionIds = result;
      result = selection?.Select(e => e.modelId) ?? [];
      var modelIds = result;
      result = selection?.Select(e => e.partId) ?? [];
      var partIds = result;

      this.visualizationViewModel?.SetSelectedParts(solutionIds.ToArray(), modelIds.ToArray(), partIds.ToArray());

    }

    private static void HandlePartHits(IVisualizationView sender, IEnumerable<PartHitTestResult> hits, SelectionModifier modifier)
    {
      // Only arrays are processed, which ReduceHitTestResults always returns.
      if (hits is not PartHitTestResult[] results)
      {
        return;
      }

      var partHits = results.Where(h => !IsSelectionModel(h.Model)).ToArray();
      foreach (var partHit in partHits)
      {
        var selectionHost = GestureHandlerHelper.GetPartModelHost(partHit.Model);
        // A hit with no host sets the shared host to null, so that hit is dropped.
        if (latestSelectionHost != selectionHost)
        {
          if (latestSelectionHost != null)
            latestSelectionHost.ClearSelection();
          latestSelectionHost = selectionHost;
        }

        latestSelectionHost?.SelectPart(partHit, modifier, sender.SelectionManager);
      }
    }


    /// <summary>
    /// Is the parent of the model a selection model ??  
    /// </summary>
    /// <param name="model">The model to check</param>
    /// <returns>Returns true if the parent is a selection model, otherwise false</returns>
    private static bool IsSelectionModel(Model model)
    {
      // Only the direct parent is checked; deeper ancestors tagged "SelectionModel" do not count.
      var pModel = model.Parent as PolygonModel;
      if ((pModel != null) && ((string)pModel.Tag == "SelectionModel"))
        return true;
      return false;
    }

    /// <summary>
    /// Returns a rectangle based on two points
    /// </summary>
    /// <param name="p1">One point</param>
    /// <param name="p2">The other point</param>
    /// <returns>The rectangle</returns>
    private static Rectangle RectangleFromPoints(Point p1, Point p2)
    {
      // Using the minimum and maximum corners gives the same rectangle for any drag direction:
      // (10,40) and (30,5) give corners (10,5) and (30,40).
      return new Rectangle(Math.Min(p1.X, p2.X), Math.Min(p1.Y, p2.Y), Math.Max(p1.X, p2.X), Math.Max(p1.Y, p2.Y));
    }
  }
}
