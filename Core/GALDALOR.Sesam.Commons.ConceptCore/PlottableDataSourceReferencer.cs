using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    /// <summary>
    /// Plot counterpart of DataSourceReferencer; same rules, but reads GetPlottableDataSources from
    /// an IPlottableDataSourceProvider.
    /// </summary>
    public class PlottableDataSourceReferencer : Observable, IDataSourceInfo, IPlottableDataSourceReferencer
    {
        #region Fields & Properties

        private string itemsSource;
        private Reference<IPlottableDataSourceProvider> source;

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="PlottableDataSourceReferencer"/> class.
        /// </summary>
        public PlottableDataSourceReferencer()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PlottableDataSourceReferencer" /> class from another plottable data source referencer.
        /// </summary>
        /// <param name="referencer">The referencer.</param>
        public PlottableDataSourceReferencer(IPlottableDataSourceReferencer referencer)
        {
            // A null referencer or unset source leaves every type name null.
            if (referencer != null)
            {
                if (referencer.Source.Value != null)
                {
                    SourcePropertyType = referencer.Source.Value.GetType().FullName;
                    // Unlike the table version, a missing items source leaves ItemsSourceType and
                    // SubItemsSourceType null instead of touching them.
                    var source = GetItemsSource(referencer);
                    if (source != null)
                    {
                        ItemsSourceType = source.ItemTypeName;

                        // HasSubItems implies the selected source has group items, so
                        // GetSubItemsSource can dereference them.
                        if (referencer.HasSubItems)
                        {
                            // Left null if no group item is named SubItemsSource.
                            SubItemsSourceType = GetSubItemsSource(referencer)?.ItemTypeName;
                        }
                    }
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the items sources.
        /// </summary>
        /// <value>The items sources.</value>
        /// <remarks> This property has been marked as XmlIgnore in order not to show up in the property grid.</remarks>
        [XmlIgnore]
        [System.ComponentModel.Browsable(false)]
        public IList<DataSource> ItemsSources => Source.Value == null
            ? new DataSource[0]
            : Source
                .Value
                .GetPlottableDataSources()
                .Where(x => x.ItemTypeName == ItemsSourceType)
                .ToReadOnlyCollection();

        /// <summary>
        /// Gets the sub items sources.
        /// </summary>
        /// <value>The sub items sources.</value>
        /// <remarks> This property has been marked as XmlIgnore in order not to show up in the property grid.</remarks>
        [XmlIgnore]
        [System.ComponentModel.Browsable(false)]
        public IList<string> SubItemsSourceKeys
        {
            // Empty list when no source is selected or it has no group items; otherwise names
            // filtered by SubItemsSourceType.
            get
            {
                var itemsSources = GetSelectedItemsSource();
                return
                    (itemsSources == null || itemsSources.GroupItems == null)
                        ? new string[0]
                        : itemsSources.GroupItems
                            .Where(x => x.ItemTypeName == SubItemsSourceType)
                            .Select(g => g.Name)
                            .ToList();
            }
        }

        /// <summary>
        /// Gets the selected items sources.
        /// </summary>
        /// <remarks> This property has been marked as XmlIgnore in order not to show up in the property grid.</remarks>
        [XmlIgnore]
        public Reference<IPlottableDataSourceProvider> Source
        {
            // Assigning raises ItemsSources change so the grid reloads the choice list.
            get => source;
            set
            {
                // Stored as given; readers such as AreAllItemsSet dereference it, so it has to be
                // assigned before they are read.
                source = value;
                OnSourceChanged();
            }
        }

        /// <summary>
        /// Gets or sets the items source.
        /// </summary>
        /// <value>The items source.</value>
        /// <remarks> This property has been marked as XmlIgnore in order not to show up in the property grid.</remarks>
        [XmlIgnore]
        [ItemsSourceProperty("ItemsSources")]
        [SelectedValuePath("Name")]
        public string ItemsSource
        {
            get => itemsSource;
            set
            {
                // Selection drives SubItemsSourceKeys and HasSubItems, so both are raised.
                itemsSource = value;
                OnItemsSourceChanged();
            }
        }

        /// <summary>
        /// Gets or sets the sub items source.
        /// </summary>
        /// <value>The sub items source.</value>
        /// <remarks> This property has been marked as XmlIgnore in order not to show up in the property grid.</remarks>
        [XmlIgnore]
        [ItemsSourceProperty("SubItemsSourceKeys")]
        [VisibleBy("HasSubItems")]
        public string SubItemsSource { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance has sub-items.
        /// </summary>
        /// <value><c>true</c> if this instance has sub-items; otherwise, <c>false</c>.</value>
        /// <remarks> This property has been marked as XmlIgnore in order not to show up in the property grid.</remarks>
        [XmlIgnore]
        [System.ComponentModel.Browsable(false)]
        public bool HasSubItems
        {
            // Needs a source, some grouped source in the provider, and group items on the
            // currently selected one.
            get
            {
                if(!Source.HasValue)
                    return false;
                if (!Source.Value.GetPlottableDataSources().Any(s => s.GroupItems != null))
                    return false;
                if (!ItemsSources.Any(c => c.Name == ItemsSource && c.GroupItems != null))
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Indicates that all properties are set or not. Important when checking if the data is ready or not.
        /// </summary>
        [XmlIgnore]
        [System.ComponentModel.Browsable(false)]
        public bool AreAllItemsSet
        {
            // Data counts as ready only with a source, a non-blank selection, and a sub item when
            // sub items apply.
            get
            {
                if (Source.Value == null)
                    return false;
                if (string.IsNullOrWhiteSpace(ItemsSource))
                    return false;
                if (HasSubItems && string.IsNullOrWhiteSpace(SubItemsSource))
                    return false;
                return true;
            }
        }

        [XmlIgnore]
        [System.ComponentModel.Browsable(false)]
        public bool AutoUpdateFieldsOnSourceChanged { get; set; }

        /// <summary>
        /// Gets the items source.
        /// </summary>
        /// <param name="referencer">The referencer.</param>
        /// <returns></returns>
        private static DataSource GetItemsSource(IPlottableDataSourceReferencer referencer)
        {
            // Null when the source is unset or no plottable source has the selected name.
            if (referencer == null || !referencer.Source.HasValue)
                return null;
            var dataSources = referencer.Source.Value.GetPlottableDataSources();
            // Materialised so the provider is enumerated once for both checks.
            var plottableDataSources = dataSources.ToList();
            return plottableDataSources.All(x => x.Name != referencer.ItemsSource)
                ? null
                : plottableDataSources.First(x => x.Name == referencer.ItemsSource);
        }

        /// <summary>
        /// Gets the sub items source.
        /// </summary>
        /// <param name="referencer">The referencer.</param>
        /// <returns></returns>
        private static DataSource GetSubItemsSource(IPlottableDataSourceReferencer referencer)
        {
            // Callers must first ensure the items source exists and has group items.
            var dataSource = GetItemsSource(referencer).GroupItems.ToList();
            return dataSource.All(x => x.Name != referencer.SubItemsSource)
                ? null
                : dataSource.First(x => x.Name == referencer.SubItemsSource);
        }

        /// <summary>
        /// Name-only lookup; ItemsSourceType is not checked here.
        /// </summary>
        private DataSource GetSelectedItemsSource()
        {
            if (!Source.HasValue)
                return null;
            var values = Source.Value.GetPlottableDataSources();
            return values?.FirstOrDefault(s => s.Name == ItemsSource);
        }

        #endregion

        #region Property Change Notification

        /// <summary>
        /// Raised so the sub item list and its visibility refresh after each selection change.
        /// </summary>
        private void OnItemsSourceChanged()
        {
            RaisePropertyChanged("SubItemsSourceKeys");
            RaisePropertyChanged("HasSubItems");
        }

        private void OnSourceChanged()
        {
            RaisePropertyChanged("ItemsSources");
        }

        #endregion

        /// <summary>
        /// These three type names are the persisted part; the selections themselves are not
        /// written.
        /// </summary>
        [DataMember]
        public string SourcePropertyType { get; set; }

        [DataMember]
        public string ItemsSourceType { get; set; }

        [DataMember]
        public string SubItemsSourceType { get; set; }
    }
}
