/*
 * Renders a ViewSetting offscreen to a PNG stream. ExportPng builds a WPF camera from the settings
 * and lights a Viewport3D with a directional light along the look direction plus white ambient
 * light. It adds the visual built by GetCurrentModel, lets the dispatcher catch up, then renders
 * with the brush from GetBackground and encodes the result. GetCurrentModel renders into fresh
 * models on every call, so nothing carries over between exports.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Windows.Threading;

using OBBEBEX.One.Geometry;
using OBBEBEX.One.Graphics;
using OBBEBEX.One.Graphics.Desktop.Wpf;

using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.Quantities;

using QuantityTypes;

using Point3D = OBBEBEX.One.Geometry.Point3D;
using Vector3D = OBBEBEX.One.Geometry.Vector3D;
using Color = System.Windows.Media.Color;
using Colors = System.Windows.Media.Colors;
using RenderOptions = GALDALOR.Sesam.Commons.ConceptCore.RenderOptions;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Visualization.Wpf
{

  public class PictureExportService : IPictureExportService
  {

    public void ExportPng(Stream stream, ViewSetting viewSettings, int width, int height, int resolution)
    {
      // Stays null when CameraType is neither Perspective nor Orthographic; the viewport then has
      // no camera, and no directional light is added below.
      ProjectionCamera camera = null;

      Length lengthUnit = Length.Metre;
      // Position and look direction are converted to metres. The clip distances and orthographic
      // width take .Value as stored, and the field of view is converted to degrees.
      Point3D location = new Point3D(viewSettings.CameraPosition.X.ConvertTo(lengthUnit), viewSettings.CameraPosition.Y.ConvertTo(lengthUnit), viewSettings.CameraPosition.Z.ConvertTo(lengthUnit));
      Vector3D vector = new Vector3D(viewSettings.LookDirection.X.ConvertTo(lengthUnit), viewSettings.LookDirection.Y.ConvertTo(lengthUnit), viewSettings.LookDirection.Z.ConvertTo(lengthUnit));
      switch(viewSettings.CameraType)
      {
        case CameraType.Perspective:
          camera = new PerspectiveCamera {
            Position = location.ToMedia3D(),
            LookDirection = vector.ToMedia3D(),
            UpDirection = viewSettings.UpDirection.ToMedia3D(),
            FarPlaneDistance = viewSettings.FarPlaneDistance.Value,
            NearPlaneDistance = viewSettings.NearPlaneDistance.Value,
            FieldOfView = viewSettings.FieldOfView.ConvertTo(Angle.Degree)
          };
          break;

        case CameraType.Orthographic:
          camera = new OrthographicCamera {
            Position = location.ToMedia3D(),
            LookDirection = vector.ToMedia3D(),
            UpDirection = viewSettings.UpDirection.ToMedia3D(),
            FarPlaneDistance = viewSettings.FarPlaneDistance.Value,
            NearPlaneDistance = viewSettings.NearPlaneDistance.Value,
            Width = viewSettings.OrthographicWidth.Value
          };
          break;
      }

      Viewport3D viewport3D = new Viewport3D {
        Camera = camera
      };
      // Layout runs at a fixed 800 by 800 size; the bitmap size comes separately from width and
      // height, passed to RenderBitmap.
      viewport3D.Measure(new System.Windows.Size(800, 800));
      viewport3D.Arrange(new Rect(0, 0, 800, 800));

      Model3DGroup group = new Model3DGroup();
      // The light shines along the camera's look direction, so surfaces facing the viewer are lit;
      // the ambient light below keeps the other sides from rendering black.
      if(camera != null)
        group.Children.Add(new DirectionalLight(Colors.White, camera.LookDirection));

      viewport3D.Children.Add(new ModelVisual3D {
        Content = group
      });

      Model3DGroup ambientGroup = new Model3DGroup();
      ambientGroup.Children.Add(new AmbientLight(Colors.White));
      viewport3D.Children.Add(new ModelVisual3D {
        Content = ambientGroup
      });

      // The direct cast throws InvalidCastException if the implementor is not a ModelImplementor;
      // a null VisualElement is skipped.
      Visual3D visual3D = ((ModelImplementor)GetCurrentModel(viewSettings).Implementor).VisualElement;

      if(visual3D != null && !viewport3D.Children.Contains(visual3D))
      {
        viewport3D.Children.Add(visual3D);
      }

      // Invoking an empty action at Background priority blocks until the dispatcher has processed
      // queued work of higher priority, such as layout, before rendering.
      viewport3D.Dispatcher.Invoke(() => { }, DispatcherPriority.Background);

      BitmapSource source = viewport3D.RenderBitmap(width, height, GetBackground(viewSettings));

      PngBitmapEncoder encoder = new PngBitmapEncoder();
      encoder.Frames.Add(BitmapFrame.Create(source));

      encoder.Save(stream);
      // Rewinds so the caller can read the PNG from the start; a stream that cannot seek throws
      // here.
      stream.Seek(0, SeekOrigin.Begin);
    }

    private static Color Convert(OBBEBEX.One.Graphics.Color c)
    {
      return Color.FromArgb(c.A, c.R, c.G, c.B);
    }


    private CompositeModel GetCurrentModel(ViewSetting viewSettings)
    {
      WpfGraphicsFactory factory = new WpfGraphicsFactory();
      CompositeModel masterModel = new CompositeModel(factory);
      CompositeModel transparentModel = new CompositeModel(factory);
      CompositeModel opaqueModel = new CompositeModel(factory);

      // Opaque models go into the master model before transparent ones, so they come first among
      // its children.
      masterModel.Add(opaqueModel);
      masterModel.Add(transparentModel);

      foreach(var concept in viewSettings.VisibleConcepts.Where(c => c.HasValue).Select(c => c.Value))
      {
        IRenderable renderable = concept as IRenderable;
        if(renderable != null)
        {
          // Options and context are created per concept, so each context's lists hold only that
          // concept's output.
          RenderOptions options = new RenderOptions(viewSettings);
          RenderContext context = new RenderContext();
          renderable.Render(factory, context, options);

          // set tag on all models where it is not already set
          foreach(Model model in context.Models.Where(m => m.Tag == null))
            model.Tag = concept;

          // Tags that Render set itself are kept; each model then joins the group matching the
          // context list that holds it.
          foreach(Model model in context.TransparentModels)
            transparentModel.Add(model);

          foreach(Model model in context.OpaqueModels)
            opaqueModel.Add(model);
        }
      }
      return masterModel;
    }

    private System.Windows.Media.Brush GetBackground(ViewSetting viewSettings)
    {
      // Vertical gradient in relative coordinates: offset 0 at the top edge takes
      // BackgroundTopColor and offset 1 at the bottom takes BackgroundBottomColor, so a row
      // halfway down gets an even blend.
      if(viewSettings.BackgroundGradient)
      {
        LinearGradientBrush brush = new LinearGradientBrush {
          StartPoint = new System.Windows.Point(0, 0),
          EndPoint = new System.Windows.Point(0, 1)
        };
        brush.GradientStops.Add(new GradientStop(Convert(viewSettings.BackgroundTopColor), 0));
        brush.GradientStops.Add(new GradientStop(Convert(viewSettings.BackgroundBottomColor), 1));
        return brush;
      }
      else
      {
        return new SolidColorBrush(Convert(viewSettings.BackgroundColor));
      }
    }

  }

}
