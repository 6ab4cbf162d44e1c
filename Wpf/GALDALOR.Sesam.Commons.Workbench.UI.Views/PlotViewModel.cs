/*
 * Shows the plot of the current concept and offers a toolbar to convert it or export it. PlotModel
 * is rebuilt from the concept whenever the concept is replaced, one of its properties changes, or
 * a render request names it. A concept that is not IPlottable gives a null PlotModel, and that
 * disables Export. Export writes the current PlotModel to a file chosen in a save dialog, in a
 * format picked from the file's extension.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Input;
using MELVENIX.Sesam.Telemetry.Logger.Interfaces;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.PresentationCore;
using OxyPlot;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
    /// <summary>
    /// View model for <see cref="PlotView"/>.
    /// </summary>
    public class PlotViewModel : DocumentViewModel
    {
        private readonly IPlotExportService plotExportService;
        private readonly ISaveFileDialogService saveFileDialogService;
        private readonly ITelemetryLogger telemetryLogger;
        /// <summary>
        /// Null when there is no plottable concept. CanExport relies on this.
        /// </summary>
        private PlotModel plotModel;

        public PlotViewModel(
            ILocalizationService localizationService,
            IEventAggregator eventAggregator,
            IViewManager viewManager,
            ISaveFileDialogService saveFileDialogService,
            IPlotExportService plotExportService,
            ITelemetryLogger telemetryLogger) : base(localizationService, viewManager, eventAggregator)
        {
            this.saveFileDialogService = saveFileDialogService;
            this.plotExportService = plotExportService;
            this.telemetryLogger = telemetryLogger;

            Title = this.GetLocalizedString(LocalizationKeys.Title);

            CreateToolBar();

            // Without an event aggregator, no subscription is made, so render requests never
            // refresh this plot.
            if (eventAggregator != null)
            {
                Subscribe<PlotRenderRequestMessage>(HandleRenderRequest);
            }
        }

        public PlotModel PlotModel
        {
            get => plotModel;
            set => SetValue(ref plotModel, value);
        }

        public IEnumerable<ToolBarItemViewModel> ToolBarItems { get; private set; }

        protected override void ConceptPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            base.ConceptPropertyChanged(sender, propertyChangedEventArgs);
            UpdatePlotModel();
        }

        protected override void OnConceptChanged(IConcept oldValue, IConcept newValue)
        {
            base.OnConceptChanged(oldValue, newValue);
            // Falls back to the localized default title when no concept is set.
            Title = Concept != null ? Concept.Name : this.GetLocalizedString(LocalizationKeys.Title);
            UpdatePlotModel();
        }

        private bool CanExport()
        {
            return PlotModel != null;
        }

        private void CreateToolBar()
        {
            // ToolBarItems is taken from this toolbar once, at construction. Buttons added later
            // would not appear.
            var toolbar = new ToolBarViewModel(this, this, telemetryLogger);

            toolbar.AddButton(LocalizationKeys.SaveAsPlot, CreatePlot, CanCreatePlot, Key.None, ModifierKeys.None, LocalizationKeys.SaveAsPlot, LocalizationKeys.SaveAsPlotDescription);
            toolbar.AddButton(LocalizationKeys.ExportPlot, Export, CanExport, Key.None, ModifierKeys.None, LocalizationKeys.ExportPlot, LocalizationKeys.ExportPlotDescription);

            ToolBarItems = toolbar.Items;
        }

        private void Export()
        {
            // The concept must be a Concept, for its folder and name, and also IPlottable.
            if (Concept is Concept concept && Concept is IPlottable && PlotModel != null)
            {
                // The dialog opens in the concept's folder with "<Name>.png" proposed. For
                // example, a concept named Stress gives Stress.png.
                saveFileDialogService.InitialDirectory = concept.GetPhysicalPath();
                saveFileDialogService.DefaultExtension = ".png";
                saveFileDialogService.Filter = this.GetLocalizedString(LocalizationKeys.ExportFilter);
                saveFileDialogService.FileName = concept.Name + ".png";

                // A null dialog result is treated as cancel.
                if (saveFileDialogService.ShowDialog() ?? false)
                {
                    if (saveFileDialogService.FileName == null)
                    {
                        return;
                    }

                    var ext = Path.GetExtension(saveFileDialogService.FileName);
                    // Lower-casing lets "Result.SVG" match the ".svg" case.
                    ext = ext.ToLower();
                    // The file is created or truncated before the extension is checked. The using
                    // block disposes the stream after the export.
                    using (var stream = File.Create(saveFileDialogService.FileName))
                    {
                        switch (ext)
                        {
                            case ".pdf":
                                {
                                    // PDF and SVG both get 15 by 10, the same 3:2 ratio as the 900
                                    // by 600 PNG.
                                    plotExportService.ExportPdf(stream, PlotModel, 15, 10);
                                    break;
                                }
                            case ".svg":
                                {
                                    plotExportService.ExportSvg(stream, PlotModel, 15, 10);
                                    break;
                                }
                            case ".png":
                                {
                                    plotExportService.ExportPng(stream, PlotModel, 900, 600, 96);
                                    break;
                                }
                        }
                    }
                }
            }
        }

        private void CreatePlot()
        {
            // Does nothing unless the concept can convert itself to a plot concept.
            if (Concept is IPlotConverter plotRenderer)
            {
                plotRenderer.CreatePlotConcept();
            }
        }

        private bool CanCreatePlot()
        {
            // Enabled only for converters that are not already a Plot.
            return Concept is IPlotConverter plotRenderer && plotRenderer is not Plot;
        }

        private void UpdatePlotModel()
        {
            // A null concept, or one that is not IPlottable, sets PlotModel to null, so Export
            // turns off.
            PlotModel = (Concept as IPlottable)?.GetPlotModel();
        }

        private void HandleRenderRequest(PlotRenderRequestMessage message)
        {
            // Requests for any other plot are ignored.
            if (message.Plot == Concept)
            {
                UpdatePlotModel();
            }
        }

        #region LocalizationKeys

        /// <summary>
        /// These names are looked up as localized strings for the title, the toolbar labels and
        /// descriptions, and the export filter.
        /// </summary>
        public enum LocalizationKeys
        {
            ExportPlot,
            ExportPlotDescription,
            Title,
            ExportFilter,
            SaveAsPlot,
            SaveAsPlotDescription,
        }

        #endregion
    }
}
