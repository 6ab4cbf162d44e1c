/*
 * A workspace concept that builds a table from a chosen data source. The user picks a provider
 * (Source), one of its named data sources (ItemsSource) and, when that source has group items, a
 * group (SubItemsSource). DataFields resolves that chain through GetItemsSource and
 * GetActualDataSource, then returns either the source's declared fields or fields built from the
 * items' property descriptors. Columns are TableColumn objects that each name a field, and columns
 * naming "Splitter" divide the table into blocks. While AutoUpdateFieldsOnSourceChanged is on,
 * changing a selection clears the columns, and changes that alter the output publish a
 * RefreshTableViewMessage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore.ConceptModel;
using QuantityTypes;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
	[RequiredParent(typeof(TablesFolder))]
	[ExportAsTemplate]
	[ReferencableConcept]
	public class Table : Concept, IContainsResults, IOpenable, IUpdatable, ITable
	{
		static Table()
		{
			// Registers the two actions for the type once: each enum key is paired with the method
			// to run and the predicate that decides whether the action is offered.
			ConceptAction.Register<Table>(LocalizationKeys.GenerateAllColumns, x => x.GenerateAllColumns(), x => x.CanGenerateAllColumns());
			ConceptAction.Register<Table>(LocalizationKeys.OpenTableView, x => x.Open(), x => x.CanOpen());
		}

		public Table()
		{
			// Both constructors turn auto-update on, so selection changes clear the columns unless
			// a caller turns it off.
			autoUpdateFieldsOnSourceChanged = true;
		}

		public Table(CompositeConcept parent, string name)
			: base(parent, name)
		{
			autoUpdateFieldsOnSourceChanged = true;
		}

		public static int MaxColumnNumberForWordTable
		{
			get => 63;
		}

		public IEnumerable<IDataSourceProvider> DataSources
		{
			// Lists every provider in the workspace; when SourcePropertyType is set, only
			// providers whose exact runtime full type name matches are kept, and a blank value
			// keeps all of them.
			get => GetWorkspace().FindAll<IDataSourceProvider>().Where(s => string.IsNullOrWhiteSpace(SourcePropertyType) || s.GetType().FullName == SourcePropertyType).ConcatNull().ToList();
		}

		private RelationalList<TableColumn> columns;

		[Scriptable, DependsOn(nameof(ItemsSource))]
		public RelationalList<TableColumn> Columns
		{
			get
			{
				// The list is created on first access. Its handler refreshes the view only when
				// columns are removed; adding columns raises no refresh here.
				if (columns == null)
				{
					columns = new RelationalList<TableColumn>(this, nameof(Columns), true);
					columns.CollectionChanged += (sender, args) =>
					{
						if (args.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
							RefreshTableView();
					};
				}
				return columns;
			}
		}

		private Reference<IDataSourceProvider> source;

		[Scriptable, ItemsSourceProperty(nameof(DataSources)), RequiredReference, DataMember]
		public Reference<IDataSourceProvider> Source
		{
			get
			{
				ResolveReference(ref source);
				return source;
			}
			set
			{
				// OnSourceChanged runs as part of the assignment, and the dependent properties are
				// notified only when SetReferenceWithDependencies reports a change.
				if (SetReferenceWithDependencies(
					ref source, value, nameof(Source),
					PropertyChangedFlags.NotifyAfterValueChanged, OnSourceChanged))
				{
					RaisePropertyChanged(nameof(IsFlipped));
					RaisePropertyChanged(nameof(ItemsSources));
					RaisePropertyChanged(nameof(ItemsSource));
					RaisePropertyChanged(nameof(DataFields));
					RaisePropertyChanged(nameof(SubItemsSourceKeys));
					RaisePropertyChanged(nameof(SubItemsSource));
					RaisePropertyChanged(nameof(HasSubItems));
					RaisePropertyChanged(nameof(AreResultsUpToDate));
				}
			}
		}

		private string itemsSource;

		/// <summary>
		/// Gets or sets the items source.
		/// </summary>
		[ItemsSourceProperty(nameof(ItemsSources)), SelectedValuePath("Name"), Scriptable, DependsOn(nameof(Source)), Required, DataMember]
		public string ItemsSource
		{
			get => itemsSource;
			set
			{
				// OnItemsSourceChanged runs during the set; the dependent notifications follow
				// only when the value actually changed.
				if (SetValueWithDependencies(ref itemsSource, value, nameof(ItemsSource), PropertyChangedFlags.None, OnItemsSourceChanged))
				{
					RaisePropertyChanged(nameof(DataFields));
					RaisePropertyChanged(nameof(SubItemsSourceKeys));
					RaisePropertyChanged(nameof(SubItemsSource));
					RaisePropertyChanged(nameof(HasSubItems));
					RaisePropertyChanged(nameof(IsFlipped));
					RaisePropertyChanged(nameof(AreResultsUpToDate));
				}
			}
		}

		/// <summary>
		/// Gets the items
		/// </summary>
		[XmlIgnore]
		public IList<DataSource> ItemsSources
		{
			get
			{
				// Returns an empty array when no provider is chosen. Otherwise the provider's
				// sources are filtered by ItemTypeName when ItemsSourceType is set.
				if (!Source.HasValue)
					return new DataSource[0];
				return Source.Value.GetDataSources().Where(d => string.IsNullOrWhiteSpace(ItemsSourceType) || d.ItemTypeName == ItemsSourceType).ToReadOnlyCollection();
			}
		}

		private string subItemsSource;

		[ItemsSourceProperty(nameof(SubItemsSourceKeys)), VisibleBy(nameof(HasSubItems)), Scriptable, DependsOn(nameof(ItemsSource)), DataMember]
		public string SubItemsSource
		{
			get => subItemsSource;
			set
			{
				// The old value is captured before SetValue overwrites it, so the handler can
				// compare old and new. Unlike the other two selections, the auto-update check for
				// this one is made here rather than inside the handler.
				var oldValue = subItemsSource;
				if (SetValue(ref subItemsSource, value, PropertyChangedFlags.NotifyAfterValueChanged))
				{
					RaisePropertyChanged(nameof(DataFields));
					RaisePropertyChanged(nameof(IsFlipped));

					if (AutoUpdateFieldsOnSourceChanged)
						OnSubItemsSourceChanged(oldValue, value);
				}
			}
		}

		private bool autoUpdateFieldsOnSourceChanged;

		/// <summary>
		/// Gets or sets whether the columns are cleared when the source changes.
		/// </summary>
		[Browsable(false), XmlIgnore, DataMember, Scriptable(false)]
		public bool AutoUpdateFieldsOnSourceChanged
		{
			get => autoUpdateFieldsOnSourceChanged;
			set => SetValue(ref autoUpdateFieldsOnSourceChanged, value, PropertyChangedFlags.None);
		}

		[XmlIgnore, Browsable(false)]
		public IList<string> SubItemsSourceKeys
		{
			get
			{
				var sources = GetItemsSource();
				// Returns an empty list when there is no matching items source or it has no group
				// items.
				if (sources == null || sources.GroupItems == null)
					return new string[0];
				return sources.GroupItems.Where(s => string.IsNullOrWhiteSpace(SubItemsSourceType) || s.ItemTypeName == SubItemsSourceType).Select(g => g.Name).ToList();
			}
		}

		[Browsable(false), XmlIgnore]
		public bool HasSubItems
		{
			get
			{
				// True only when the provider has at least one source with group items and the
				// selected ItemsSource is itself one of those sources.
				if (Source.HasValue && Source.Value.GetDataSources().Any(s => s.GroupItems != null))
					return ItemsSources.Any(c => c.Name == ItemsSource && c.GroupItems != null);
				return false;
			}
		}

		[Browsable(false), XmlIgnore]
		public IList<DataField> DataFields
		{
			get
			{
				// Declared fields are returned unchanged. The reflected path below runs only when
				// the resolved source declares no fields.
				var actualDataSource = GetActualDataSource();
				if (actualDataSource != null && actualDataSource.DataFields != null)
					return actualDataSource.DataFields;
				var dataFields = new List<DataField>();
				var items = GetActualItems();
				if (items == null)
					return dataFields;
				foreach (var propertyDescriptor in items.GetDataSourcePropertyDescriptors())
				{
					var name = propertyDescriptor.Name;
					var description = propertyDescriptor.Description;
					// A DescriptionAttribute on the property overrides the descriptor's own
					// description.
					var descriptionAttribute = propertyDescriptor.Attributes.OfType<DescriptionAttribute>().FirstOrDefault();
					if (descriptionAttribute != null)
						description = descriptionAttribute.Description;
					// Nullable types are unwrapped, so an int? property becomes int, and unit
					// lookup sees the underlying type.
					Type type = Nullable.GetUnderlyingType(propertyDescriptor.PropertyType) ?? propertyDescriptor.PropertyType;
					dataFields.Add(new DataField(name, description, type));
				}
				// A splitter pseudo-field is offered so users can pick it as a column, and the
				// list is sorted by name. This happens only on the reflected path.
				dataFields.Add(new SplitterDataField());
				return dataFields.OrderBy(x => x.Name).ToReadOnlyCollection();
			}
		}

		[XmlIgnore, Browsable(false)]
		public bool AreAllItemsSet
		{
			// Requires a provider and an items source. A sub-source is required only when the
			// chosen items source has group items.
			get => Source.Value != null && !string.IsNullOrWhiteSpace(ItemsSource) && (!HasSubItems || !string.IsNullOrWhiteSpace(SubItemsSource));
		}

		[XmlIgnore, Browsable(false)]
		public string SourcePropertyType
		{
			get;
			set;
		}

		[XmlIgnore, Browsable(false)]
		public string ItemsSourceType
		{
			get;
			set;
		}

		[XmlIgnore, Browsable(false)]
		public string SubItemsSourceType
		{
			get;
			set;
		}

		private string title;

		[DataMember, Scriptable]
		public string Title
		{
			get => title;
			set => SetValue(ref title, value, PropertyChangedFlags.None);
		}

		private bool showUnit;

		[DataMember, Scriptable]
		public bool ShowUnit
		{
			get => showUnit;
			set
			{
				if (SetValue(ref showUnit, value, PropertyChangedFlags.NotifyAfterValueChanged))
					RaisePropertyChanged(nameof(Columns));
			}
		}

		private bool isFlipped;

		[DataMember, Scriptable, TableFlipValidation]
		public bool IsFlipped
		{
			get => isFlipped;
			set
			{
				if (SetValue(ref isFlipped, value, PropertyChangedFlags.NotifyAfterValueChanged))
					RaisePropertyChanged(nameof(CanDuplicateFirstColumn));
			}
		}

		private bool duplicateFirstColumn;

		[DataMember, Scriptable, EnableBy(nameof(CanDuplicateFirstColumn))]
		public bool DuplicateFirstColumn
		{
			get => duplicateFirstColumn;
			set => SetValue(ref duplicateFirstColumn, value, PropertyChangedFlags.NotifyAfterValueChanged);
		}

		public bool CanDuplicateFirstColumn
		{
			// For example, the columns A, Splitter, B form two blocks, so this is true unless the
			// table is flipped.
			get => GetColumnBlocks().Count > 1 && !IsFlipped;
		}

		public void Open()
		{
			EventAggregator.Publish(new OpenDocumentViewMessage(this));
		}

		public bool CanOpen()
		{
			return true;
		}

		public void Save()
		{
			//Intentionally left blank, the table must be updated by code
		}

		public override void OnReferenceStateChanged(WorkspaceObject sourceConcept)
		{
			base.OnReferenceStateChanged(sourceConcept);

			// Re-parses the provider's id into a new reference and goes through the Source setter,
			// so the usual change handling and notifications run.
			if (sourceConcept is IDataSourceProvider)
				Source = Reference<IDataSourceProvider>.Parse(sourceConcept.Id);
		}

		public DataSource GetItemsSource()
		{
			if (!Source.HasValue)
				return null;

			var itemsSources = Source.Value.GetDataSources();
			if (itemsSources == null)
				return null;

			// Matches by exact name and returns null when no source has that name.
			return itemsSources.FirstOrDefault(s => s.Name == ItemsSource);
		}

		public DataSource GetActualDataSource()
		{
			var dataSource = GetItemsSource();
			if (dataSource == null)
				return null;
			// Falls back to the items source itself when there are no sub-items, no sub-source is
			// selected, or the source has no groups. Otherwise it returns the group with the
			// matching name, or null if that name is no longer present.
			if (!HasSubItems || SubItemsSource == null || dataSource.GroupItems == null)
				return dataSource;
			return dataSource.GroupItems.FirstOrDefault(g => g.Name == SubItemsSource);
		}

		public IList<ITableColumn> GetColumns()
		{
			return Columns.Cast<ITableColumn>().ToArray();
		}

		public IList<IList<TableColumn>> GetColumnBlocks()
		{
			var tableBlockList = new List<IList<TableColumn>>();
			var tableColumnList = new List<TableColumn>();
			// Trace: A, Splitter, Splitter, B, C, Splitter gives [[A], [B, C]]. Leading, repeated
			// and trailing splitters produce no empty blocks.
			foreach (var column in this.Columns)
			{
				if (string.CompareOrdinal(column.DataField, "Splitter") == 0)
				{
					if (tableColumnList.Count != 0)
						tableBlockList.Add(tableColumnList);
					tableColumnList = new List<TableColumn>();
					continue;
				}
				tableColumnList.Add(column);
			}
			if (tableColumnList.Count != 0)
				tableBlockList.Add(tableColumnList);
			return tableBlockList;
		}

		public IList GetActualItems()
		{
			var actualDataSource = GetActualDataSource();
			if (actualDataSource != null)
				return actualDataSource.Items;
			return null;
		}

		public void GenerateAllColumns()
		{
			using (var undo = new UndoTransactionScope(this.GetUndoRedoService()))
			{
				// All columns are rebuilt in one undoable step. Each column is added before its
				// DataField is set, so the column's change handler can find its parent Table.
				// Header and Unit are then assigned explicitly after that handler has run.
				Columns.Clear();
				foreach (var dataField in DataFields.Where(d => d.Name != "Splitter"))
				{
					var scrnOutputColumn = new TableColumn();
					Columns.Add(scrnOutputColumn);
					// Columns store the field's Title, which matches the Title-based lookup in
					// TableColumn.
					scrnOutputColumn.DataField = dataField.Title;
					scrnOutputColumn.Header = string.IsNullOrWhiteSpace(dataField.Description) ? dataField.Name : dataField.Description;
					scrnOutputColumn.Unit = GetDisplayUnit(dataField.Type);
				}
				undo.Complete();
			}
			// Notifications are raised after the undo transaction has closed.
			RaisePropertyChanged(nameof(Columns));
			RaisePropertyChanged(nameof(CanDuplicateFirstColumn));
		}

		public void GenerateColumns(IEnumerable<string> columnList)
		{
			// A null list leaves the existing columns untouched. Fields are matched by Name and
			// added in DataFields order, not in the order of columnList.
			if (columnList == null)
				return;

			using (var undo = new UndoTransactionScope(this.GetUndoRedoService()))
			{
				Columns.Clear();
				foreach (var dataField1 in from f in DataFields where columnList.Contains(f.Name) && f.Name != "Splitter" select f)
				{
					var scrnOutputColumn = new TableColumn();
					this.Columns.Add(scrnOutputColumn);
					scrnOutputColumn.DataField = dataField1.Title;
					scrnOutputColumn.Header = string.IsNullOrWhiteSpace(dataField1.Description) ? dataField1.Name : dataField1.Description;
					scrnOutputColumn.Unit = GetDisplayUnit(dataField1.Type);
				}
				undo.Complete();
			}
			RaisePropertyChanged(nameof(Columns));
			RaisePropertyChanged(nameof(CanDuplicateFirstColumn));
		}

		private string GetDisplayUnit(Type fieldType)
		{
			// Returns null when the table is not attached to a workspace.
			if (GetWorkspace() == null)
				return null;
			return GetWorkspace().GetDisplayUnit(fieldType);
		}

		private void OnSourceChanged(Reference<IDataSourceProvider> oldValue, Reference<IDataSourceProvider> value)
		{
			if (!AutoUpdateFieldsOnSourceChanged)
				return;

			// A first assignment made while columns already exist keeps those columns. Any other
			// assignment of a value clears them, and so does clearing the reference.
			if (!oldValue.HasValue && value.HasValue && Columns.Count != 0)
				return;
			if (value.HasValue)
				Columns.Clear();
			if (oldValue.HasValue && !value.HasValue)
				Columns.Clear();
		}

		private void OnItemsSourceChanged(string oldValue, string value)
		{
			if (AutoUpdateFieldsOnSourceChanged)
			{
				// The same first-assignment rule applies here. Otherwise the columns are cleared
				// and the view refreshed only when the name differs.
				if (oldValue == null && value != null && Columns.Count != 0)
					return;
				if (oldValue != value)
				{
					Columns.Clear();
					this.RefreshTableView();
				}
			}
		}

		private void OnSubItemsSourceChanged(string oldValue, string value)
		{
			// Nothing happens while no provider is chosen.
			if (!Source.HasValue)
				return;
			if (oldValue != value)
			{
				Columns.Clear();
				this.RefreshTableView();
			}
		}

		private enum LocalizationKeys
		{
			GenerateAllColumns,
			OpenTableView,
		}

		private bool CanGenerateAllColumns()
		{
			// Offered as soon as an ItemsSource name is set; whether a provider is chosen is not
			// checked here.
			return !string.IsNullOrWhiteSpace(ItemsSource);
		}

		protected override IEnumerable<object> GetDependencies()
		{
			// The provider comes first, followed by each column in order.
			yield return Source.Value;
			foreach (var column in Columns)
				yield return column;
		}

		#region IUpdatable

		/// <summary>
		/// Nothing is cached, so there is nothing to invalidate.
		/// </summary>
		void IUpdatable.Invalidate()
		{
			//Intentionally left blank, is always calculated on the fly
		}

		/// <summary>
		/// After the base update, listeners re-read AreResultsUpToDate and the open view is
		/// refreshed.
		/// </summary>
		void IUpdatable.Update(System.Threading.CancellationToken cancellationToken)
		{
			base.Update(cancellationToken);
			RaisePropertyChanged(nameof(AreResultsUpToDate));
			RefreshTableView();
		}

		#endregion

		internal void RefreshTableView()
		{
			var eventAggregator = GetEventAggregator();
			// The refresh is skipped when there is no event aggregator or the concept has errors.
			if (eventAggregator != null && !HasErrors)
			{
				eventAggregator.Publish(new RefreshTableViewMessage(this));
				RaisePropertyChanged(nameof(CanDuplicateFirstColumn));
			}
		}

		public bool AreResultsUpToDate
		{
			get
			{
				// False only when a provider and an items source are chosen and the provider
				// implements IContainsResults and reports false. Providers without that interface
				// count as up to date.
				return (!Source.HasValue || string.IsNullOrWhiteSpace(this.ItemsSource) || (Source.Value as IContainsResults)?.AreResultsUpToDate != false);
			}
		}
	}
}
