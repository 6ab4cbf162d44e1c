/*
 * A dialog view model that sets one chosen property to the same value on every object in
 * InstancesToEdit. Choosing a column creates a scratch instance of ItemType and builds a check
 * box, combo box or text box bound to that property on it, so the user's input lands on the
 * scratch object. Save reads the value back by reflection and writes it to each target inside a
 * model transaction and an undo scope, then requests one rendering. Validation errors on the
 * scratch object, exposed through IDataErrorInfo, disable both save commands.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.PresentationCore;
using Microsoft.Xaml.Behaviors;
using PropertyTools.DataAnnotations;
using PropertyTools.Wpf;
using QuantityTypes;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
  public class MultipleEditViewModel : DialogViewModel, IDataErrorInfo
  {
    private enum LocalizationKeys
    {
      MultipleEditInfoLabel,
      EditByGroupInfoLabel,
      Save,
      SaveAndClose,
      SelectColumnHeader,
      SetValueHeader,
      MultipleEditTitle,
      EditByGroupTitle
    }

    private readonly QuantityConverter quantityConverter = new QuantityConverter();
    private readonly IWorkspaceService workspaceService;
    private readonly IRenderingService renderingService;
    private readonly IChangeNotificationService changeNotificationService;

    private LocalColumnDefinition selectedColumn;

    /// <summary>
    /// Set by Save when it catches an exception. SaveAndClose reads it right after calling Save to
    /// decide whether to submit.
    /// </summary>
    private bool saveFailed;

    public MultipleEditViewModel(ILocalizationService localizationService, IPresentationPreferences presentationPreferences, IWorkspaceService workspaceService, IRenderingService renderingService, IChangeNotificationService changeNotificationService, bool includeCancelCommand = true) : base(localizationService, presentationPreferences, includeCancelCommand)
    {
      this.workspaceService = workspaceService;
      this.renderingService = renderingService;
      this.changeNotificationService = changeNotificationService;
      this.MultipleEditType = MultipleEditType.EditBySelected;
      this.Group = string.Empty;

      this.Width = 400;
      this.MinWidth = 300;
      this.MinHeight = 200;
      this.SizeToContent = SizeToContent.Height;

      // Removes whatever commands the base constructor added, so the dialog offers only the
      // commands added below, in this order.
      this.DialogCommands.Clear();

      var title = this.GetLocalizedString<MultipleEditViewModel>(LocalizationKeys.SaveAndClose);
      this.AddDialogCommand(LocalizationKeys.SaveAndClose, new DialogCommand(title, this.SaveAndClose, this.CanSaveAndClose, true, false));
      this.AddDialogCommand(LocalizationKeys.Save, this.Save, this.CanSave);

      this.AddCancelCommand(this.Cancel, this.CanCancel);
    }

    public required ObservableCollection<LocalColumnDefinition> Columns { get; set; }

    /// <summary>
    /// Must have a public parameterless constructor, because the SelectedColumn setter passes it to
    /// Activator.CreateInstance. In an object initializer it must be assigned before
    /// SelectedColumn.
    /// </summary>
    public required Type ItemType { get; set; }

    public MultipleEditType MultipleEditType { get; set; }

    /// <summary>
    /// Counted by InfoLabel on every read. CreateComboBox needs at least one element here when the
    /// column uses ItemsSourceProperty.
    /// </summary>
    public IEnumerable<object> InstancesToEdit { get; set; } = new List<object>();


    public string Group { get; set; }

    /// <summary>
    /// Delegates to the indexer for "EditControl", so the dialog-level error is the first
    /// validation message of the selected property on the scratch object.
    /// </summary>
    public string Error
    {
      get { return ((IDataErrorInfo)this)["EditControl"]; }
    }

    public required LocalColumnDefinition SelectedColumn
    {
      get => this.selectedColumn;
      set
      {
        // SetValue returns true only when the column actually changes. Each change creates a new
        // scratch instance, so a value entered for one column does not carry over to the next.
        if (this.SetValue(ref this.selectedColumn, value))
        {
          this.DummyInstance = Activator.CreateInstance(this.ItemType);
          // The binding path is the bare property name, so the control binds to the same-named
          // property on the scratch instance set as its DataContext.
          var bindingPath = this.selectedColumn.PropertyName;
          var editControl = CreateEditControl(this.selectedColumn, bindingPath);
          editControl.DataContext = this.DummyInstance;
          this.EditControl = editControl;
          // EditControl has a private setter that does not notify, so the change is announced
          // here.
          this.RaisePropertyChanged("EditControl");
        }
      }
    }


    /// <summary>
    /// Stays null until SelectedColumn is first assigned.
    /// </summary>
    public FrameworkElement EditControl { get; private set; } = null!;

    public object? DummyInstance { get; set; }


    public string SelectColumnHeader
    {
      get { return this.GetLocalizedString(LocalizationKeys.SelectColumnHeader); }
    }

    public string InfoLabel
    {
      get
      {
        // For EditBySelected the label receives only the item count. For EditByGroup it also
        // receives the group name. Any other type shows no label.
        var infoLabel = this.MultipleEditType switch
        {
          MultipleEditType.EditBySelected => this.FormatLocalizedString(LocalizationKeys.MultipleEditInfoLabel, this.InstancesToEdit.Count()),
          MultipleEditType.EditByGroup => this.FormatLocalizedString(LocalizationKeys.EditByGroupInfoLabel, this.InstancesToEdit.Count(), this.Group),
          _ => string.Empty,
        };

        return infoLabel;
      }
    }

    public string SetValueHeader
    {
      get { return this.GetLocalizedString(LocalizationKeys.SetValueHeader); }
    }

    string IDataErrorInfo.this[string name]
    {
      get
      {
        // Only the "EditControl" key can report an error, and only when the scratch object is a
        // ValidatableObject. Every other case returns an empty string, which the save commands
        // treat as valid.
        if (name == "EditControl")
        {
          if (this.DummyInstance is ValidatableObject validatableObject)
          {
            return validatableObject.GetFirstErrorMessage(this.SelectedColumn.PropertyName);
          }
        }

        return string.Empty;
      }
    }

    /// <summary>
    /// Only the two known edit types set Title. Any other value leaves the title unchanged.
    /// </summary>
    public void Initialize(MultipleEditType multipleEditType, string group)
    {
      this.MultipleEditType = multipleEditType;
      this.Group = group;

      if (this.MultipleEditType == MultipleEditType.EditBySelected)
      {
        this.Title = this.GetLocalizedString<MultipleEditViewModel>(LocalizationKeys.MultipleEditTitle);
      }

      if (this.MultipleEditType == MultipleEditType.EditByGroup)
      {
        this.Title = this.FormatLocalizedString(LocalizationKeys.EditByGroupTitle, this.Group);
      }
    }

    private static FrameworkElement CreateCheckBoxControl(PropertyDefinition propertyDefinition, string bindingPath)
    {
      FrameworkElement checkBox = new CheckBox();

      checkBox.VerticalAlignment = VerticalAlignment.Center;
      checkBox.HorizontalAlignment = HorizontalAlignment.Left;
      checkBox.SetBinding(ToggleButton.IsCheckedProperty, new Binding(bindingPath));

      return checkBox;
    }

    private static FrameworkElement CreateTextBox(PropertyDefinition propertyDefinition, string bindingPath)
    {
      var textBox = new TextBox();

      textBox.HorizontalAlignment = HorizontalAlignment.Stretch;
      textBox.HorizontalContentAlignment = HorizontalAlignment.Left;
      textBox.MaxLength = propertyDefinition.MaxLength;
      textBox.BorderThickness = new Thickness(1);
      textBox.Margin = new Thickness(1, 1, 0, 0);

      // Converter, culture, parameter and format string all come from the column definition. For
      // IQuantity properties the Converter was set to the quantity converter by CreateEditControl.
      var binding = new Binding(bindingPath)
      {
        Converter = propertyDefinition.Converter,
        ConverterCulture = propertyDefinition.ConverterCulture,
        ConverterParameter = propertyDefinition.ConverterParameter,
        StringFormat = propertyDefinition.FormatString
      };

      textBox.SetBinding(TextBox.TextProperty, binding);

      Interaction.GetBehaviors(textBox).Add(new TextBoxEnterBehavior());

      return textBox;
    }

    /// <summary>
    /// Order matters: a bool property always gets a check box, even when the column has an items
    /// source. A quantity property gets its converter before the combo box or text box is chosen,
    /// but only the text box binding uses that converter.
    /// </summary>
    private FrameworkElement CreateEditControl(LocalColumnDefinition propertyDefinition, string bindingPath)
    {
      var propertyType = propertyDefinition.PropertyType;

      if (TypeHelper.Is(propertyType, typeof(bool)))
      {
        return CreateCheckBoxControl(propertyDefinition, bindingPath);
      }

      if (TypeHelper.Is(propertyType, typeof(IQuantity)))
      {
        // This is assigned onto the column definition object itself, not onto a copy made for this
        // control.
        propertyDefinition.Converter = this.quantityConverter;
      }

      if (propertyDefinition.ItemsSourceProperty != null ||
          propertyDefinition.ItemsSource != null)
      {
        return this.CreateComboBox(propertyDefinition, bindingPath);
      }

      return CreateTextBox(propertyDefinition, bindingPath);
    }

    private FrameworkElement CreateComboBox(LocalColumnDefinition propertyDefinition, string bindingPath)
    {
      var comboBox = new ComboBox
      {
        IsEditable = propertyDefinition.IsEditable,
        Focusable = false,
        Margin = new Thickness(0, 0, -1, -1)
      };

      // An explicit ItemsSource takes precedence over ItemsSourceProperty.
      if (propertyDefinition.ItemsSource != null)
      {
        comboBox.ItemsSource = propertyDefinition.ItemsSource;
      }
      else if (propertyDefinition.ItemsSourceProperty != null)
      {
        //Use the first element to get the property source from if there are multiple selected.
        var firstElement = this.InstancesToEdit.First();
        // Looked up by name on the first instance's runtime type. If the property is missing, pi
        // is null and the combo box gets no items.
        var pi = firstElement.GetType().GetProperty(propertyDefinition.ItemsSourceProperty);
        var ps = pi?.GetValue(firstElement, null) as System.Collections.IEnumerable;
        comboBox.ItemsSource = ps;
      }

      var binding = new Binding(bindingPath)
      {
        NotifyOnSourceUpdated = true
      };

      // An editable combo box writes its free text to the property. A non-editable one writes the
      // selected item.
      comboBox.SetBinding(propertyDefinition.IsEditable ? ComboBox.TextProperty : Selector.SelectedValueProperty, binding);

      return comboBox;
    }


    private bool CanSave()
    {
      // Announcing Error on each availability check keeps the error display in step with the
      // scratch object's current validation state.
      this.RaisePropertyChanged("Error");
      return string.IsNullOrEmpty(this.Error);
    }

    private void Save()
    {
      // Reset first so that a failure in an earlier attempt does not stop a later SaveAndClose
      // from submitting.
      this.saveFailed = false;
      try
      {
        if (this.DummyInstance == null)
        {
          return;
        }

        var propertyName = this.SelectedColumn.PropertyName;
        var propertyToApply = this.DummyInstance.GetType().GetProperty(propertyName);
        // Read once from the scratch object. This single value is then assigned to every target.
        var value = propertyToApply?.GetValue(this.DummyInstance, null);

        var ws = this.workspaceService.GetCurrentWorkspace();
        var undoRedoService = ws.GetUndoRedoService();
        // The model transaction is outermost, rendering is suspended inside it, and the undo scope
        // is innermost. Complete is called innermost first. An exception skips the remaining
        // Complete calls, and the using blocks are disposed before the catch runs.
        using (var tnx = new ModelTransaction(undoRedoService, (IChangeNotificationServiceControl)this.changeNotificationService, this.renderingService))
        {
          using (new RenderingSuspensionScope(this.renderingService))
          {
            using (var undoScope = new UndoTransactionScope(undoRedoService))
            {
              foreach (var item in this.InstancesToEdit)
              {
                var type = item.GetType();
                // Looked up per item on its runtime type, so items without a property of that name
                // are skipped. A value of the wrong type makes SetValue throw, which is caught
                // below.
                var property = type.GetProperty(propertyName);
                property?.SetValue(item, value);
              }

              undoScope.Complete();
            }

            tnx.Complete();
          }
        }

        //Only render the parent of one of the selected elements.
        var changedElement = this.InstancesToEdit.OfType<WorkspaceObject>()
          .Select(x => x.GetAncestor<IRenderable>()).OfType<Concept>().FirstOrDefault();

        // Null when no edited item is a WorkspaceObject with a Concept as its IRenderable
        // ancestor. In that case no rendering is requested.
        if (changedElement != null)
        {
          this.renderingService.RequestRendering(
            new RenderRequestMessage(changedElement, false).WithPreviousSelectionReserved());
        }
      }
      catch (Exception ex)
      {
        // The message box shows the error and the dialog stays open. SaveAndClose sees the flag
        // and does not submit.
        this.saveFailed = true;
        MessageBox.Show(ex.Message);
      }
    }


    private bool CanSaveAndClose()
    {
      // Uses the same validation check as Save.
      return this.CanSave();
    }

    private void SaveAndClose()
    {
      // Save catches its own exceptions, so Submit runs only when the save succeeded.
      this.Save();

      // An early return from Save because DummyInstance is null leaves this flag false, so the
      // dialog still closes.
      if (!this.saveFailed)
      {
        this.Submit();
      }
    }
  }
}
