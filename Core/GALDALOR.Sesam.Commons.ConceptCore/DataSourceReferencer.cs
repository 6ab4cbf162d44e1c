using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;


namespace GALDALOR.Sesam.Commons.ConceptCore
{
    /// <summary>
    /// Points at one named data source of a provider, plus an optional sub item inside it. Only the
    /// type names are persisted; the live source and selections are XmlIgnore.
    /// </summary>
    public class DataSourceReferencer : Observable, IDataSourceInfo, IDataSourceReferencer
    {
        #region Fields & Properties

        private string itemsSource;
        private Reference<IDataSourceProvider> source;

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="DataSourceReferencer"/> class.
        /// </summary>
        public DataSourceReferencer()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataSourceReferencer" /> class from another data source referencer.
        /// </summary>
        /// <param name="referencer">The referencer.</param>
        public DataSourceReferencer(IDataSourceReferencer referencer)
        {
            // A null referencer gives an empty instance, like the default constructor.
            if (referencer != null)
            {
                if (referencer.Source.Value != null)
                {
                    // Records type names only, so a template can be matched later against a
                    // provider of the same shape.
                    SourcePropertyType = referencer.Source.Value.GetType().FullName;
                    // Null when the referencer's ItemsSource names no source of its provider.
                    ItemsSourceType = GetItemsSource(referencer)?.ItemTypeName;

                    if (referencer.HasSubItems)
                    {
                        // GetSubItemsSource dereferences the items source without a null check, so
                        // this relies on HasSubItems having already found a matching source with
                        // group items.
                        SubItemsSourceType = GetSubItemsSource(referencer)?.ItemTypeName;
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
                .GetDataSources()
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
            // Lists the names of the group items in the selected source whose type matches
            // SubItemsSourceType; empty when nothing is selected or the source has no groups.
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
        public Reference<IDataSourceProvider> Source
        {
            // Getter callers such as ItemsSources dereference this reference, so it has to be
            // assigned before they are read.
            get => source;
            set
            {
                // Replacing the source changes the candidate list, so the grid is told to re-query
                // ItemsSources.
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
                // A new selection changes which sub items exist and whether they are shown.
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
            // True only when the provider has grouped sources at all and the selected source has
            // group items.
            get
            {
                if(!Source.HasValue)
                    return false;
                // Quick check across all sources before the filtered ItemsSources list is built.
                if(!Source.Value.GetDataSources().Any(s => s.GroupItems != null))
                    return false;
                if(!ItemsSources.Any(c => c.Name == ItemsSource && c.GroupItems != null))
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Gets or sets the column to draw from the data source.
        /// </summary>
        /// <remarks> This property has been marked as XmlIgnore in order not to show up in the property grid.</remarks>
        [XmlIgnore]
        [System.ComponentModel.Browsable(false)]
        public IList Columns { get; set; }

        /// <summary>
        /// Indicates that all properties are set or not. Important when checking if the data is ready or not.
        /// </summary>
        [XmlIgnore]
        [System.ComponentModel.Browsable(false)]
        public bool AreAllItemsSet
        {
            // Readiness check: source, a non-blank selection, and a sub item only when one is
            // offered.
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
        /// Matches by name only and ignores ItemsSourceType; returns null when nothing matches.
        /// </summary>
        private DataSource GetSelectedItemsSource()
        {
            if (!Source.HasValue)
                return null;
            var values = Source.Value.GetDataSources();
            return values?.FirstOrDefault(s => s.Name == ItemsSource);
        }

        /// <summary>
        /// Gets the items source.
        /// </summary>
        /// <param name="referencer">The referencer.</param>
        /// <returns></returns>
        private static DataSource GetItemsSource(IDataSourceReferencer referencer)
        {
            // Returns null rather than throwing when the name matches no source.
            if (referencer == null || !referencer.Source.HasValue)
                return null;
            var dataSources = referencer.Source.Value.GetDataSources();
            // The provider is queried once and materialised so it is not enumerated twice.
            return dataSources.ToList().All(x => x.Name != referencer.ItemsSource)
                ? null
                : dataSources.First(x => x.Name == referencer.ItemsSource);
        }

        /// <summary>
        /// Gets the sub items source.
        /// </summary>
        /// <param name="referencer">The referencer.</param>
        /// <returns></returns>
        private static DataSource GetSubItemsSource(IDataSourceReferencer referencer)
        {
            // The caller has to ensure the items source exists and has group items, otherwise this
            // throws.
            var dataSource = GetItemsSource(referencer).GroupItems.ToList();
            return dataSource.All(x => x.Name != referencer.SubItemsSource)
                ? null
                : dataSource.First(x => x.Name == referencer.SubItemsSource);
        }

        #endregion

        #region Property Change Notification

        private void OnItemsSourceChanged()
        {
            // Both properties are computed from ItemsSource, so bindings must refresh them on
            // every change.
            RaisePropertyChanged("SubItemsSourceKeys");
            RaisePropertyChanged("HasSubItems");
        }

        private void OnSourceChanged()
        {
            // HasSubItems and SubItemsSourceKeys also depend on the source but are not raised
            // here.
            RaisePropertyChanged("ItemsSources");
        }

        #endregion

        /// <summary>
        /// Full type name of the provider class, captured by the copy constructor.
        /// </summary>
        [DataMember]
        public string SourcePropertyType { get; set; }

        [DataMember]
        public string ItemsSourceType { get; set; }

        [DataMember]
        public string SubItemsSourceType { get; set; }
    }
}
