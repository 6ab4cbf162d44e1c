/*
 * Renders a ViewSetting to PNG without an on-screen window. A new scene is built from the
 * settings: an optional input coordinate system, an optional grid, and the models of every visible
 * renderable concept. A fresh VisualizationView is given the background, titles and a camera built
 * from the settings. It is laid out and the bitmap is written to the caller's stream. Every call
 * creates its own factory, model and view, and the view is disposed when the method returns.
 */
using System.IO;
using System.Linq;
using System.Windows;
using OBBEBEX.One.Geometry;
using OBBEBEX.One.Graphics;
using OBBEBEX.One.Graphics.Desktop.C3DC;

using GALDALOR.Sesam.Commons.ConceptCore;

using Material=OBBEBEX.One.Graphics.Material;
using Color=OBBEBEX.One.Graphics.Color;
using OBBEBEX.One.Graphics.Shared.C3DC;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Visualization.C3DC
{

    public class PictureExportService : IPictureExportService
    {

        public void ExportPng(Stream stream, ViewSetting viewSettings, int width, int height, int resolution)
        {
            var factory = new CeetronGraphicsFactory();
            using var view = new VisualizationView();
            // The composite's implementor is cast to ModelImplementor, whose Model is what the
            // view accepts at the assignment below.
            var model = (ModelImplementor)CreateModel(viewSettings, factory).Implementor;

            // Without a gradient, both ends get BackgroundColor, so the background comes out
            // uniform.
            if (viewSettings.BackgroundGradient)
            {
                view.BackgroundBottomColor = viewSettings.BackgroundBottomColor;
                view.BackgroundTopColor = viewSettings.BackgroundTopColor;
            }
            else
            {
                view.BackgroundBottomColor = viewSettings.BackgroundColor;
                view.BackgroundTopColor = viewSettings.BackgroundColor;

            }

            view.Model = model.Model;
            view.Height = height;
            view.Width = width;
            // Arranges the detached view at its desired size so it has a layout before rendering.
            view.Arrange(new Rect(0, 0, view.DesiredSize.Width, view.DesiredSize.Height));


            // Camera coordinates are converted to metres, so a position of 1000 mm on X becomes
            // Point3D(1, 0, 0). The look direction is converted the same way.
            var metre = global::QuantityTypes.Length.Metre;
            var lookFrom = new Point3D(
                viewSettings.CameraPosition.X.ConvertTo(metre),
                viewSettings.CameraPosition.Y.ConvertTo(metre),
                viewSettings.CameraPosition.Z.ConvertTo(metre));
            var lookDirection = new Vector3D(
                viewSettings.LookDirection.X.ConvertTo(metre),
                viewSettings.LookDirection.Y.ConvertTo(metre),
                viewSettings.LookDirection.Z.ConvertTo(metre));

            var camera = new Camera(factory);
            camera.SetView(lookFrom, lookDirection, viewSettings.UpDirection);

            // Orthographic width and clipping distances are passed as raw values without unit
            // conversion; only the field of view is converted, to degrees.
            if (viewSettings.IsOrthographicWidthEnabled)
            {
                camera.SetOrthographicProjection(
                    viewSettings.OrthographicWidth.Value,
                    viewSettings.NearPlaneDistance.Value,
                    viewSettings.FarPlaneDistance.Value);
            }
            else
            {
                camera.SetPerspectiveProjection(
                    viewSettings.FieldOfView.ConvertTo(global::QuantityTypes.Angle.Degree),
                    viewSettings.NearPlaneDistance.Value,
                    viewSettings.FarPlaneDistance.Value);
            }

            view.Title = viewSettings.ViewTitle;
            view.Subtitle = viewSettings.ViewSubtitle;
            view.TitleColor = viewSettings.GetBackgroundContrastColor();
            view.CoordinateSystemLabelColor = viewSettings.GetBackgroundContrastColor();
            view.ShowCoordinateSystem = viewSettings.ShowCoordinateSystem;
            view.Camera = camera;
            view.OnApplyTemplate();

            // NOTE: Following workaround is needed to force a full render cycle (including layout passes) before taking
            // the picture. Should only be needed for gradient background...

            if (viewSettings.BackgroundGradient &&
                !Equals(viewSettings.BackgroundBottomColor, viewSettings.BackgroundTopColor))
            {
                view.ForceRedraw();
            }

            // Writes into the caller's stream without closing it.
            view.ExportBitmap(stream);
        }

        /// <summary>
        /// Builds the scene root. The coordinate system and grid are added directly to the root.
        /// Then two empty sub-composites are added, and concept models are filled into them
        /// afterwards through the references kept here.
        /// </summary>
        private static CompositeModel CreateModel(ViewSetting viewSettings, IGraphicsFactory graphicsFactory)
        {
            var model = new CompositeModel(graphicsFactory);

            var opaqueModel = new CompositeModel(graphicsFactory);
            var transparentModel = new CompositeModel(graphicsFactory);

            // The grid colour is computed even when the grid is hidden.
            var gridColor = GetGridColor(viewSettings);
            if (viewSettings.ShowInputCoordinateSystem)
            {
                AddInputCoordinateSystem(viewSettings, graphicsFactory, model);
            }

            if (viewSettings.ShowGrid)
            {
                AddGrid(viewSettings, graphicsFactory, model, gridColor);
            }

            model.Add(transparentModel);
            model.Add(opaqueModel);

            AddVisibleConcepts(viewSettings, graphicsFactory, opaqueModel, transparentModel);

            return model;
        }

        private static Color GetGridColor(ViewSetting viewSettings)
        {
            var color = viewSettings.GridColor;
            // The Automatic sentinel is replaced by the background contrast colour; any explicit
            // colour is kept as is.
            if (color == Colors.Automatic)
            {
                color = viewSettings.GetBackgroundContrastColor();
            }
            return color;
        }

        private static void AddInputCoordinateSystem(ViewSetting viewSettings, IGraphicsFactory graphicsFactory, CompositeModel model)
        {
            // Sizes pass through ViewSetting.Convert. Axis labels are fixed at X, Y and Z with
            // text size 10. An Automatic label colour falls back to the background contrast
            // colour.
            var coordinateSystemModel = new CoordinateSystemModel(graphicsFactory)
            {
                Length = ViewSetting.Convert(viewSettings.InputCoordinateSystemSize),
                Diameter = ViewSetting.Convert(viewSettings.InputCoordinateSystemDiameter),
                TextColor = (viewSettings.CoordinateSystemLabelColor == Colors.Automatic)
                    ? viewSettings.GetBackgroundContrastColor()
                    : viewSettings.CoordinateSystemLabelColor,
                Background = viewSettings.CoordinateSystemLabelBackground,
                TextSize = 10,
                TextX = "X",
                TextY = "Y",
                TextZ = "Z",
                Title = viewSettings.InputCoordinateSystemLabel,
            };
            model.Add(coordinateSystemModel);
        }

        private static void AddGrid(ViewSetting viewSettings, IGraphicsFactory graphicsFactory, CompositeModel model, Color color)
        {
            var colorMaterial = new ColorMaterial(graphicsFactory, viewSettings.GetBackgroundContrastColor(color));

            // The grid is oriented with its length along the X axis and its up direction along Z.
            // Both faces share one material, so it looks the same from either side.
            var gridModel = new GridModel(graphicsFactory)
            {
                Material = colorMaterial,
                BackMaterial = colorMaterial,
                Width = ViewSetting.Convert(viewSettings.GridWidth),
                Length = ViewSetting.Convert(viewSettings.GridLength),
                LengthDirection = new Vector3D(1, 0, 0),
                UpDirection = new Vector3D(0, 0, 1),
                Thickness = ViewSetting.Convert(viewSettings.GridThickness),
                MajorDistance = ViewSetting.Convert(viewSettings.GridMajorInterval),
                MinorDistance = ViewSetting.Convert(viewSettings.GridMinorInterval),
            };

            model.Add(gridModel);
        }

        private static void AddVisibleConcepts(ViewSetting viewSettings, IGraphicsFactory graphicsFactory, CompositeModel transparentModel, CompositeModel opaqueModel)
        {
            // Empty entries in VisibleConcepts are skipped, and only concepts implementing
            // IRenderable are drawn; every such item must also be a Concept for the cast below.
            foreach (var renderableConcept in viewSettings.VisibleConcepts.Where(c => c.HasValue).Select(c => c.Value).OfType<IRenderable>())
            {
                var concept = (Concept)renderableConcept;

                // Each concept is rendered with its own options and context, so models from one
                // concept never land in another's context.
                var renderOptions = new RenderOptions(viewSettings);
                var renderContext = new RenderContext();

                renderableConcept.Render(graphicsFactory, renderContext, renderOptions);
                // Only untagged models are tagged with the concept; models the concept already
                // tagged keep their own tag.
                foreach (var model in renderContext.Models.Where(m => m.Tag == null))
                {
                    model.Tag = concept;
                }
                foreach (var model in renderContext.TransparentModels)
                {
                    transparentModel.Add(model);
                }
                foreach (var model in renderContext.OpaqueModels)
                {
                    opaqueModel.Add(model);
                }
            }
        }
    }
}
