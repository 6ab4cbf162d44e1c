/*
 * A single table column that names one of the parent Table's data fields and stores its header,
 * number format, unit and width. Setting DataField resolves the matching field, rebuilds the
 * cached unit list, and resets Header and Unit from that field. SelectedDataField and Units are
 * cached on first read and refreshed only by OnDataFieldChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using QuantityTypes;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
	public class TableColumn : WorkspaceObject, ITableColumn
	{
		[XmlIgnore, Browsable(false)]
		ITable ITableColumn.ParentTable => ParentTable;

		[XmlIgnore, Browsable(false)]
		public Table ParentTable => this.GetParent() as Table;

		[XmlIgnore, Browsable(false)]
		public IList<DataField> DataFields
		{
			// Returns an empty list while the column is not inside a Table.
			get =>
				ParentTable == null
					? new List<DataField>()
					: this.ParentTable.DataFields;
		}

		private string dataField;

		[Scriptable(true), ItemsSourceProperty(nameof(DataFields)), SelectedValuePath("Title"), DataMember]
		public string DataField
		{
			get => dataField;
			set
			{
				// The batch scope and the undo scope make the field change, and the header and
				// unit changes it triggers, a single step. The undo scope is completed even when
				// the value is unchanged.
				using (new BatchRequestUpdateScope(this))
				using (var undo = BeginUndoScope())
				{
					var oldValue = dataField;
					if (SetValue(ref dataField, value, PropertyChangedFlags.NotifyAfterValueChanged))
						OnDataFieldChanged(oldValue, value);
					undo.Complete();
				}
			}
		}

		private DataField selectedDataField;

		private DataField SelectedDataField
		{
			// The field is matched by Title and cached. A null result is not cached, so the lookup
			// is retried on the next read.
			get => selectedDataField ?? (selectedDataField = this.DataFields.FirstOrDefault(f => f.Title == DataField));
		}

		private Type DataFieldType
		{
			get => SelectedDataField?.Type;
		}

		private IEnumerable<string> units;

		[XmlIgnore, Browsable(false)]
		public IEnumerable<string> Units
		{
			get => units ?? (units = GetUnits());
		}

		[XmlIgnore, Browsable(false)]
		public IQuantity SelectedUnit
		{
			get => GetSelectedUnit();
		}

		[XmlIgnore, Browsable(false)]
		public string PropertyName
		{
			// Falls back to the raw DataField text when no field matches.
			get => SelectedDataField == null ? DataField : SelectedDataField.Name;
		}

		public string GetFormattedHeader()
		{
			// For example, with ShowUnit on, a Header of "Force" and a Unit of "kN" give "Force
			// [kN]".
			return ParentTable.ShowUnit && !string.IsNullOrWhiteSpace(Unit) ? $"{Header} [{Unit}]" : Header;
		}


		private void OnDataFieldChanged(string oldValue, string value)
		{
			// The handler exits early without services, a parent Table or a workspace, and the
			// cached field and units then keep their previous values.
			if (!AreServicesInitialized())
				return;
			if (ParentTable == null)
				return;
			var workspace = GetWorkspace();
			if (workspace == null)
				return;
			selectedDataField = DataFields.FirstOrDefault(f => f.Title == value);
			units = GetUnits();
			if (SelectedDataField != null)
			{
				this.Header = string.IsNullOrWhiteSpace(SelectedDataField.Description) ? SelectedDataField.Name : SelectedDataField.Description;
				// Only quantity-typed fields get a default display unit; other fields get none.
				this.Unit = typeof(QuantityTypes.IQuantity).IsAssignableFrom(DataFieldType) ? workspace.GetUnitProvider().GetDisplayUnit(this.DataFieldType) : null;
			}
			else
			{
				// An unmatched field clears both the header and the unit.
				Header = string.Empty;
				Unit = null;
			}
			RaisePropertyChanged(nameof(Units));
			RaisePropertyChanged(nameof(Unit));
			RaisePropertyChanged(nameof(Header));
		}

		private IEnumerable<string> GetUnits()
		{
			var workspace = this.GetWorkspace();

			if (workspace == null)
				return null;

			if (DataFieldType == null)
				return null;

			// Only quantity types have a unit list; every other case returns null.
			if (typeof(QuantityTypes.IQuantity).IsAssignableFrom(DataFieldType))
				return workspace.GetUnits(DataFieldType);
			return null;
		}

		private IQuantity GetSelectedUnit()
		{
			var workspace = GetWorkspace();
			if (workspace == null)
				return null;
			if (ParentTable == null)
				return null;
			if (DataFieldType != null)
			{
				// The success flag is not checked; whatever the provider writes to quantity is
				// returned.
				workspace.GetUnitProvider().TryGetUnit(DataFieldType, Unit, out var quantity);
				return quantity;
			}
			return null;
		}

		private string header;

		[Scriptable(true), DataMember]
		public string Header
		{
			get => header;
			set => SetValue(ref header, value, PropertyChangedFlags.NotifyAfterValueChanged);
		}

		private string format;

		[Scriptable(true), DataMember, NumberFormat]
		public string Format
		{
			get => format;
			set => SetValue(ref format, value, PropertyChangedFlags.NotifyAfterValueChanged);
		}

		private string unit;
		[Scriptable(true), ItemsSourceProperty(nameof(Units)), DataMember]
		public string Unit
		{
			get => unit;
			set => SetValue(ref unit, value, PropertyChangedFlags.NotifyAfterValueChanged);
		}

		private Nullable<Double> width;

		[Scriptable(true), DataMember]
		public Nullable<Double> Width
		{
			get => width;
			set => SetValue(ref width, value, PropertyChangedFlags.NotifyAfterValueChanged);
		}
	}
}
