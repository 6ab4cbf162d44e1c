/*
 * Stores the options of a 3D visualization view (camera, background, grid, labels) and tracks
 * which workspace concepts are visible, half visible or hidden in that view. Visibility is kept in
 * two serialized reference lists, VisibleConcepts and HalfVisibleConcepts, whose
 * collection-changed handlers copy each edit into matching hash sets under one lock and publish a
 * ConceptVisibilityChangedMessage, so lookups read the sets while persistence uses the lists.
 * SetVisibility marks the target concept, and its descendants when propagating or when the state
 * is half visible. It then climbs through the renderable ancestors, deriving each parent's state
 * from its children's states combined with the state carried up from below. Deletion messages feed
 * the same climb with the deleted concept left out, and the static Convert overloads translate
 * between unit-carrying quantities and plain metre or degree numbers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml.Serialization;
using MELVENIX.Sesam.Telemetry.Logger;
using OBBEBEX.One.Geometry;
using OBBEBEX.One.Graphics;
using OBBEBEX.Sigma.ApplicationCore;
using OBBEBEX.Sigma.ApplicationCore.Logging;
using OBBEBEX.Sigma.ApplicationCore.Logging.Telemetry;
using OBBEBEX.Sigma.ConceptCore.ViewSettings;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.Quantities;
using QuantityTypes;
using Color = GALDALOR.Sesam.Commons.ConceptCore.Color;
using Point3D = OBBEBEX.One.Geometry.Point3D;
using Vector3D = OBBEBEX.One.Geometry.Vector3D;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    /// <summary>
    ///     ViewSetting allows defining how a concept (and its subtree.
    /// </summary>
    [RequiredParent(typeof(ViewSettingsFolder))]
    public partial class ViewSetting : CompositeConcept, IOpenable, IPictureProvider, IVisualizationSettings
    {
        /// <summary>
        /// Backing field of the obsolete ShowViewCube property; nothing else in this class reads
        /// it.
        /// </summary>
        private bool showViewCube;

        /// <summary>
        ///     Maintains a hash set representation of the <see cref="VisibleConcepts" /> list for quick lookup.
        /// </summary>
        private readonly HashSet<Concept> visibleConceptHashSet = [];

        /// <summary>
        /// Maintains a hash set representation of the <see cref="HalfVisibleConcepts" /> list for quick lookup.
        /// </summary>
        private readonly HashSet<Concept> halfVisibleConceptHashSet = [];

        /// <summary>
        /// Resolved on demand by the GlobalCoordinateSystemProvider getter; its Value may be null
        /// when no provider is chosen.
        /// </summary>
        private Reference<IProvidesGlobalTransform> globalCoordinateSystemProvider;
        /// <summary>
        /// Created on first access of VisibleConcepts, which also attaches the handler that mirrors
        /// edits into visibleConceptHashSet, so code should go through the property rather than
        /// this field.
        /// </summary>
        private ReferentialList<Concept> visibleConcepts;

        /// <summary>
        /// Contains references to concepts that are only half visible.
        /// This is used to indicate that a concept is visible, but not fully, such as when a parent concept is partially visible.
        /// </summary>
        private ReferentialList<Concept> halfVisibleConcepts;

        /// <summary>
        /// Bounds and fallback used by GetSafePointDivisionsValue. Values below the minimum fall
        /// back to the default of 6, not to 2, while values above 20 are clamped to 20.
        /// </summary>
        public const int DefaultSphereDivisions = 6;
        public const int MaxSphereDivisions = 20;
        public const int MinSphereDivisions = 2;
        /// <summary>
        /// Only ever assigned through the clamped setter or from DefaultSphereDivisions, so it
        /// stays within 2 to 20.
        /// </summary>
        private int pointDivisions;

        /// <summary>
        /// Guards the visible hash set and the visible list edits that mirror into it. The half
        /// visible hash set is read and written under this lock as well.
        /// </summary>
        private readonly object visibleConceptsLock = new();

        /// <summary>
        ///     Creates an instance of ViewSetting.
        /// </summary>
        public ViewSetting()
        {
            // Only the point divisions get a value here; the camera, color, grid and label fields
            // set by the other constructor keep their type defaults.
            this.pointDivisions = DefaultSphereDivisions;
        }

        /// <summary>
        ///     Creates an instance of ViewSetting with the given parent and name.
        /// </summary>
        /// <param name="parent">The parent of the new ViewSetting.</param>
        /// <param name="name">The name of the new ViewSetting.</param>
        public ViewSetting(CompositeConcept parent, string name)
            : base(parent, name)
        {
            // Position and look direction are built from the preference defaults, with every
            // component in metres; Direction3D components are lengths, which is why
            // Convert(Direction3D) also converts them to metres.
            this.cameraPosition = new(PreferenceDefaults.DefaultCameraPosition.X, PreferenceDefaults.DefaultCameraPosition.Y, PreferenceDefaults.DefaultCameraPosition.Z, Length.Metre);
            this.lookDirection = new(PreferenceDefaults.DefaultLookDirection.X, PreferenceDefaults.DefaultLookDirection.Y, PreferenceDefaults.DefaultLookDirection.Z, Length.Metre);
            // The up direction is a plain vector with no unit, unlike the look direction.
            this.upDirection = PreferenceDefaults.DefaultUpDirection;
            this.cameraType = CameraType.Perspective;
            // The default angle must stay inside the 10 to 180 degree range that FieldOfView
            // declares.
            this.fieldOfView = PreferenceDefaults.DefaultFieldOfView * Angle.Degree;
            this.orthographicWidth = PreferenceDefaults.DefaultOrthographicWidth * Length.Metre;
            // The far plane at one million metres must exceed the near plane at 0.1 metre, because
            // FarPlaneDistance is validated against NearPlaneDistance.
            this.farPlaneDistance = 1000000 * Length.Metre;
            this.nearPlaneDistance = 0.1 * Length.Metre;
            // Automatic is one of the two values that GetBackgroundContrastColor(Color) replaces
            // with a contrast color.
            this.viewTitleColor = Colors.Automatic;
            // With a solid black background, IsBackgroundDark sees an HSV value of 0, below 0.5,
            // so GetBackgroundContrastColor returns white.
            this.backgroundGradient = false;
            this.backgroundColor = Colors.Black;
            this.backgroundTopColor = Colors.DarkGray;
            this.backgroundBottomColor = Colors.Black;
            // Both the main and the input coordinate systems are shown by default; the input
            // system has 3 m axes that are 0.5 m thick.
            this.showCoordinateSystem = true;
            this.showInputCoordinateSystem = true;
            this.inputCoordinateSystemLabel = "Input system";
            this.inputCoordinateSystemSize = 3 * Length.Metre;
            this.inputCoordinateSystemDiameter = 0.5 * Length.Metre;
            this.coordinateSystemLabelColor = Colors.Automatic;
            this.coordinateSystemLabelBackground = Colors.Transparent;
            // The grid starts hidden, covering 100 m by 100 m with a major line every 10 m and a
            // minor line every 1 m, giving ten major spans along each side.
            this.showGrid = false;
            this.gridColor = Colors.Automatic;
            this.gridWidth = 100 * Length.Metre;
            this.gridLength = 100 * Length.Metre;
            this.gridMajorInterval = 10 * Length.Metre;
            this.gridMinorInterval = 1 * Length.Metre;
            this.gridThickness = 0.04 * Length.Metre;
            // GetDiameter multiplies by this scale, so a thickness of 2 gives 0.2 m, which is
            // returned as 0.2.
            this.lineThicknessScale = 0.1 * Length.Metre;
            this.labelColor = Colors.Black;
            // Null means no label background and no label border, which the Optional attribute on
            // both properties allows.
            this.labelBackground = null;
            this.labelBorderColor = null;
            // The billboard height is a relative plain number, whereas the spatial label height
            // below is a Length.
            this.billboardLabelHeight = 10;
            this.billboardLabelDepthOffset = 0.1 * Length.Metre;
            this.labelPinColor = Colors.Black;
            this.spatialLabelHeight = 1 * Length.Metre;
            this.maxNumberOfLabels = 10000;
            this.pointDivisions = DefaultSphereDivisions;
        }

        /// <summary>
        /// Gets the visibility state of the given concept.
        /// </summary>
        /// <param name="concept">The concept to check.</param>
        /// <returns>A <see cref="Visibility"/> object representing the visibility state of the concept.</returns>
        public Visibility GetConceptVisibilityState(Concept concept)
        {
            // A null concept is reported as hidden without taking the lock.
            if (concept == null)
            {
                return Visibility.Hidden;
            }
            bool isVisible = this.IsConceptVisible(concept);
            bool isHalfVisible = this.IsConceptHalfVisible(concept);

            // A concept that sits in both lists is reported as HalfVisible, because the half
            // visible check wins. SetHalfVisibleButDoNotRemoveFromVisible produces that combined
            // state for parents.
            if (isVisible && !isHalfVisible)
            {
                return Visibility.Visible;
            }
            else if (isHalfVisible)
            {
                return Visibility.HalfVisible;
            }
            else
            {
                // Also reached for concepts that are not IRenderable, since both checks require
                // that interface.
                return Visibility.Hidden;
            }
        }
        /// <summary>
        ///     The length unit that is used internally.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public static Length LengthUnit => Length.Metre;

        /// <summary>
        ///     Contains available providers for the global coordinate system.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public IEnumerable<IProvidesGlobalTransform> GlobalCoordinateSystemProviders
        {
            get
            {
                // Each call builds a new list from the workspace's descendants.
                var providers = new List<IProvidesGlobalTransform>();

                var workspace = GetWorkspace();
                if (workspace != null)
                {
                    providers.AddRange(workspace.GetDescendants<IProvidesGlobalTransform>());
                }

                // The trailing null entry stands for having no provider, so the list has at least
                // one item even when there is no workspace.
                providers.Add(null);

                return providers;
            }
        }

        /// <summary>
        /// These flags depend on BackgroundGradient and CameraType; the setters of those two
        /// properties raise change notifications for them.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public bool IsBackgroundBottomColorEnabled => this.BackgroundGradient;

        [Browsable(false)]
        [XmlIgnore]
        public bool IsBackgroundColorEnabled => !this.BackgroundGradient;

        [Browsable(false)]
        [XmlIgnore]
        public bool IsBackgroundTopColorEnabled => this.BackgroundGradient;

        [Browsable(false)]
        [XmlIgnore]
        public bool IsFieldOfViewEnabled => this.CameraType == CameraType.Perspective;

        [Browsable(false)]
        [XmlIgnore]
        public bool IsOrthographicWidthEnabled => this.CameraType == CameraType.Orthographic;

        [XmlArrayItem("Reference")]
        [XmlArray]
        [DataMember]
        [Scriptable(false)]
        public ReferentialList<Concept> VisibleConcepts
        {
            // Created on first read with this concept as owner and the property name, and the
            // handler is attached before any item can be added. That order lets every later Add or
            // Remove reach visibleConceptHashSet.
            get
            {
                if (this.visibleConcepts != null)
                {
                    return this.visibleConcepts;
                }

                this.visibleConcepts = new ReferentialList<Concept>(this, nameof(this.VisibleConcepts));
                this.visibleConcepts.CollectionChanged += this.VisibleConceptsCollectionChanged;
                return this.visibleConcepts;
            }
        }

        [XmlArrayItem("Reference")]
        [XmlArray]
        [DataMember]
        [Scriptable(false)]
        public ReferentialList<Concept> HalfVisibleConcepts
        {
            // Same lazy creation as VisibleConcepts, wired to the handler that keeps
            // halfVisibleConceptHashSet in sync.
            get
            {
                if (this.halfVisibleConcepts != null)
                {
                    return this.halfVisibleConcepts;
                }

                this.halfVisibleConcepts = new ReferentialList<Concept>(this, nameof(this.HalfVisibleConcepts));
                this.halfVisibleConcepts.CollectionChanged += this.HalfVisibleConceptsCollectionChanged;
                return this.halfVisibleConcepts;
            }
        }

        /// <summary/>
        [Obsolete]
        [DataMember]
        [Scriptable(false)]
        [XmlIgnore]
        public bool ShowViewCube
        {
            get => this.showViewCube;
            set => this.SetValue(ref this.showViewCube, value);
        }

        /// <summary>
        ///     Gets or sets the global coordinate system provider.
        /// </summary>
        [DataMember]
        [ItemsSourceProperty(nameof(GlobalCoordinateSystemProviders))]
        [Scriptable(false)]
        public Reference<IProvidesGlobalTransform> GlobalCoordinateSystemProvider
        {
            get
            {
                // The reference is resolved on every read, so a provider identified only by id is
                // looked up when first needed.
                this.ResolveReference(ref this.globalCoordinateSystemProvider);
                return this.globalCoordinateSystemProvider;
            }
            // Changing the provider is flagged as affecting concept visualization.
            set => this.SetReference(ref this.globalCoordinateSystemProvider, value, PropertyChangedFlags.AffectsConceptVisualization);
        }

        /// <summary>
        /// Converts a Position3D to a Point3D with units consistent with the ViewSetting.
        /// </summary>
        /// <param name="point">The point to convert.</param>
        /// <returns>A Point3D where the X, Y, and Z values are consistent with the ViewSetting.</returns>
        public static Point3D Convert(Position3D point)
        {
            // An undefined position becomes the origin instead of failing.
            if (Position3D.IsUndefined(point))
            {
                return new Point3D(0, 0, 0);
            }
            
            // Each component is expressed in metres, so a component of 250 cm becomes 2.5.
            var unitIndependantX = point.X.ConvertTo(ViewSetting.LengthUnit);
            var unitIndependantY = point.Y.ConvertTo(ViewSetting.LengthUnit);
            var unitIndependantZ = point.Z.ConvertTo(ViewSetting.LengthUnit);
            return new Point3D(unitIndependantX, unitIndependantY, unitIndependantZ);
        }

        /// <summary>
        /// Converts a Direction3D to a Vector3D with units consistent with the ViewSetting.
        /// </summary>
        /// <param name="dir">The direction to convert.</param>
        /// <returns>A Vector3D where the X, Y, and Z values are consistent with the ViewSetting.</returns>
        public static Vector3D Convert(Direction3D dir)
        {
            // An undefined direction becomes the zero vector; the components are lengths and are
            // converted to metres just as for positions.
            if (Direction3D.IsUndefined(dir))
            {
                return new Vector3D(0, 0, 0);
            }

            var unitIndependantX = dir.X.ConvertTo(ViewSetting.LengthUnit);
            var unitIndependantY = dir.Y.ConvertTo(ViewSetting.LengthUnit);
            var unitIndependantZ = dir.Z.ConvertTo(ViewSetting.LengthUnit);
            return new Vector3D(unitIndependantX, unitIndependantY, unitIndependantZ);
        }

        /// <summary/>
        public static Position3D Convert(Point3D point)
        {
            // Inverse of Convert(Position3D): each plain number is taken as metres. A round trip
            // keeps the coordinates, except that an undefined position comes back as the origin.
            return new Position3D(point.X * ViewSetting.LengthUnit, point.Y * ViewSetting.LengthUnit, point.Z * ViewSetting.LengthUnit);
        }


        /// <summary>
        /// Nullable overload; the result for a missing length is whatever ConvertOrDefault yields
        /// in metres.
        /// </summary>
        public static double Convert(Length? length) => length.ConvertOrDefault(ViewSetting.LengthUnit);

        /// <summary>
        /// Converts a Length to a double with units consistent with the ViewSetting.
        /// </summary>
        /// <param name="length">The length to convert.</param>
        /// <returns>A double with units consistent with the ViewSetting.</returns>
        public static double Convert(Length length) => length.ConvertTo(ViewSetting.LengthUnit);

        /// <summary/>
        public static Direction3D Convert(Vector3D dir)
        {
            // Inverse of Convert(Direction3D): each plain component is taken as a length in
            // metres.
            return new Direction3D(dir.X * ViewSetting.LengthUnit, dir.Y * ViewSetting.LengthUnit, dir.Z * ViewSetting.LengthUnit);
        }

        /// <summary>
        /// Angles are returned in degrees, unlike lengths, so a quarter turn gives 90.
        /// </summary>
        public static double Convert(Angle angle)
        {
            return angle.ConvertTo(Angle.Degree);
        }

        /// <summary>
        ///     Returns the safe divisions value based on the given <see cref="PointDivisions" /> value.
        /// </summary>
        public static int GetSafePointDivisionsValue(int value)
        {
            // Examples: 1 gives 6 (the default, not the minimum), 2 gives 2, 12 gives 12 and 25
            // gives 20.
            return value < MinSphereDivisions ? DefaultSphereDivisions : value > MaxSphereDivisions ? MaxSphereDivisions : value;
        }
        
        /// <summary>
        ///     The number of divisions that each sphere is divided into. The higher the number of divisions, the more triangles will be generated for
        ///     each sphere. Note that this applies to all spheres, but endpoints use a higher value to be prioritized. Possible values are between 2
        ///     and 20.
        /// </summary>
        [DataMember]
        [Range(MinSphereDivisions, MaxSphereDivisions)]
        [Scriptable(true)]
        public int PointDivisions
        {
            get => this.pointDivisions;
            // The value is clamped before SetValue, so an out-of-range assignment still raises a
            // change with the corrected value, flagged as affecting both visualization and
            // geometry.
            set => this.SetValue(ref this.pointDivisions, GetSafePointDivisionsValue(value), PropertyChangedFlags.AffectsConceptVisualization | PropertyChangedFlags.AffectsGeometry);
        }


        /// <summary>
        ///     Checks if the view can be opened.
        /// </summary>
        public bool CanOpen()
        {
            // A view setting can always be opened.
            return true;
        }

        /// <summary>
        ///     Returns the color that contrasts with the background color.
        /// </summary>
        public Color GetBackgroundContrastColor()
        {
            // Returns white on a dark background and black on a light one, following
            // IsBackgroundDark.
            return this.IsBackgroundDark() ? Colors.White : Colors.Black;
        }

        /// <summary>
        ///     Calculates thickness using the scale factor.
        /// </summary>
        public double GetDiameter(double thickness)
        {
            // The thickness scales the LineThicknessScale length, and the result is returned in
            // metres: a thickness of 3 with the default 0.1 m scale gives 0.3.
            return ViewSetting.Convert(thickness * this.LineThicknessScale);
        }

        /// <summary>
        /// Returns true if the color of the top of the background is dark.
        /// </summary>
        public bool IsBackgroundDark()
        {
            // With a gradient, the HSV brightness values of the top and bottom colors are
            // averaged: values of 0.8 and 0.1 average 0.45, so the background counts as dark.
            if (this.BackgroundGradient)
            {
                var topHsv = ((OBBEBEX.One.Graphics.Color)this.BackgroundTopColor).ToHsv();
                var bottomHsv = ((OBBEBEX.One.Graphics.Color)this.BackgroundBottomColor).ToHsv();
                var value = (topHsv.Value + bottomHsv.Value) / 2;
                return value < 0.5;
            }
            // Without a gradient, only the solid background color is considered, and an HSV value
            // below 0.5 counts as dark.
            var hsv = ((OBBEBEX.One.Graphics.Color)this.BackgroundColor).ToHsv();
            return hsv.Value < 0.5;
        }

        /// <summary>
        ///     Returns the color that contrasts with the background color or the given color, if it is not undefined or automatic.
        /// </summary>
        public Color GetBackgroundContrastColor(Color c)
        {
            // Both sides are cast to the graphics Color for comparison; any explicit color,
            // including transparent, is returned unchanged.
            if ((OBBEBEX.One.Graphics.Color)c != Colors.Undefined && (OBBEBEX.One.Graphics.Color)c != Colors.Automatic)
            {
                return c;
            }
            // This rule follows IsBackgroundDark, which considers the gradient setting.
            return this.GetBackgroundContrastColor();
        }

        /// <summary>
        /// Returns true when every concept the search visits is visible, false when every one is
        /// hidden, and null when they differ. It also returns null when the predicate is never
        /// called.
        /// </summary>
        public bool? IsCompositeConceptVisible(CompositeConcept concept)
        {
            bool? state = null;
            concept.Find(c =>
            {
                bool isVisible = this.IsConceptVisible(c);
                // On the first mismatch the state is reset to null and true is returned to end the
                // search, so a mix such as visible, visible, hidden ends with null.
                if (state.HasValue && state.Value != isVisible)
                {
                    state = null;
                    return true;
                }
                else
                {
                    state = isVisible;
                    return false;
                } 
            });
            return state;
        }
        /// <summary>
        ///     Returns whether a concept is visible.
        /// </summary>
        /// <param name="concept">The concept to check visibility for.</param>
        /// <returns><c>true</c> if the concept is visible; otherwise, <c>false</c>.</returns>
        public bool IsConceptVisible(Concept concept)
        {
            lock (this.visibleConceptsLock)
            {
                // A concept that is not IRenderable is reported as not visible even if it is in
                // the set.
                return concept is IRenderable && this.visibleConceptHashSet.Contains(concept);
            }
        }

        /// <summary>
        /// Determines whether the specified concept is half-visible.
        /// </summary>
        /// <param name="concept">The concept to check.</param>
        /// <returns><c>true</c> if the concept is half-visible; otherwise, <c>false</c>.</returns>
        public bool IsConceptHalfVisible(Concept concept)
        {
            lock (this.visibleConceptsLock)
            {
                return concept is IRenderable && this.halfVisibleConceptHashSet.Contains(concept);
            }
        }

        /// <summary>
        ///     Retrieves a collection of visible concepts.
        /// </summary>
        /// <returns>An <see cref="IEnumerable{Concept}" /> representing the currently visible concepts.</returns>
        public IEnumerable<Concept> GetVisibleConcepts()
        {
            // Only the fully visible set is copied; concepts that are only in the half visible
            // list are not included.
            lock (this.visibleConceptsLock)
            {
                // Returns a copy taken under the lock, so later changes do not affect it.
                return this.visibleConceptHashSet.ToList();
            }
        }

        /// <inheritdoc />
        public void Open()
        {
            // Opening through IOpenable counts as user initiated, while the workspace-opened path
            // uses the default of false.
            this.OpenVisualizationView(true);
        }

        /// <summary>
        ///     The current view setting will be used to open a visualization view.
        /// </summary>
        public void OpenVisualizationView(bool isUserInitiated = false)
        {
            // The view is not opened here; a message is published for whatever listens to
            // OpenVisualizationViewMessage.
            this.EventAggregator.Publish(new OpenVisualizationViewMessage(this, isUserInitiated));
        }

        /// <summary>
        ///     Sets the visibility state of the given concept. If the concept is a composite concept, it will also propagate the visibility state to
        ///     its children. If the concept does not support three state visibility, it will be set to visible or hidden based on the given
        ///     visibility state.
        /// </summary>
        /// <param name="concept">The concept to set the visibility state for.</param>
        /// <param name="visibility">The visibility state to set. Must not be <see cref="Visibility.HalfVisible" /></param>
        /// <param name="propagateVisibilities">
        ///     Whether to propagate the visibility to children and parents.
        ///     If false, only the given concept will be affected
        /// </param>
        /// <param name="showSelection">
        /// If true, the visibility of the parent will be updated to reflect the visibility of the selected concept,
        /// even if multiple concepts within the selection and the model have different visibility states.This parameter only
        /// affects methods involved in updating the visibility hierarchy (e.g. setting visibility of children concepts,
        /// or other methods that call the aforementioned method(s) in one way or another).
        /// </param>
        /// <exception cref="ArgumentException">
        ///     If <paramref name="visibility" /> is <see cref="Visibility.HalfVisible" />
        ///     but the concept does not support three state visibility.
        /// </exception>
        public void SetVisibility(Concept concept, Visibility visibility, bool propagateVisibilities = true, bool showSelection = false, CompositeConcept explicitParent = null, bool updateDueToDelete = false)
        {
            // The HalfVisible check runs before the IRenderable check. A null or non-renderable
            // concept asked to be HalfVisible therefore throws when it lacks the attribute,
            // whereas for the other states it is simply ignored.
            var supportsThreeStateVisibility = GetSupportThreeStateVisibility(concept);
            var isHalfVisible = visibility == Visibility.HalfVisible;
            var isHidden = visibility == Visibility.Hidden;
            if (visibility == Visibility.HalfVisible && !supportsThreeStateVisibility)
            {
                throw new ArgumentException("Visibility cannot be set to HalfVisible if the concept does not support three state visibility.", nameof(visibility));
            }

            if (!(concept is IRenderable))
            {
                return;
            }

            if (isHalfVisible)
            {
                // A type whose attribute forbids explicit half visibility gets its subtree hidden
                // instead.
                var attribute = concept.GetType().GetCustomAttribute<ThreeStateVisibilityAttribute>();
                if (attribute != null && attribute.ExplicitHalfVisibilityNotAllowed)
                {
                    SetHiddenRecursively(concept);
                }
                else
                {
                    // Half visible requests always recurse into children, whatever
                    // propagateVisibilities says.
                    SetHalfVisibleRecursively(concept);
                }
            }
            else if (isHidden)
            {
                // Hidden and visible requests touch descendants only when propagating; otherwise
                // only the concept's own list membership changes.
                if (propagateVisibilities)
                {
                    SetHiddenRecursively(concept);
                }
                else
                {
                    SetHidden(concept);
                }
            }
            else
            {
                if (propagateVisibilities)
                {
                    SetVisibleRecursively(concept);

                }
                else
                {
                    SetVisible(concept);

                }
            }

            // Ancestors are recalculated only when propagating. explicitParent replaces
            // concept.GetParent() as the starting point, which the deletion path uses to pass the
            // parent it already knows.
            if (propagateVisibilities)
            {
                UpdateParentsVisibilityStateRecursively(concept, explicitParent, visibility, false, showSelection);
            }
        }

        /// <summary>
        /// Sets the visibility state of the given concepts.
        /// </summary>
        /// <param name="concepts">The concepts to set the visibility state for.</param>
        /// <param name="visibilityState">The new visibility state to set</param>
        public void SetVisibility(IEnumerable<Concept> concepts, Visibility visibilityState, bool showSelection = false)
        {
            this.ExecuteWithUndoRedoSuspend(() =>
            {
                // Non-renderable items are filtered out and the sequence is materialized before
                // any visibility is changed; every item is propagated, so ancestors are
                // recalculated once per item.
                foreach (var concept in concepts.Where(c => c is IRenderable).ToArray())
                {
                    // showSelection is passed through, which affects how visual container parents
                    // are shown.
                    SetVisibility(concept, visibilityState, true, showSelection, null, false);
                }
            });
        }

        /// <summary>
        /// Shows all concepts in the workspace.
        /// </summary>
        public void ShowAll()
        {
            // The whole walk is wrapped in a timed telemetry event. Each renderable gets its own
            // propagating SetVisibility call and undo/redo suspension, so an ancestor is
            // recalculated once for every descendant visited.
            using (this.TelemetryLogger.LogMethodCalledTimedEvent(nameof(this.ShowAll), this.GetType().Name))
            {
                this.GetWorkspace().ForAll<IRenderable>(c =>
                           {
                               this.ExecuteWithUndoRedoSuspend(() => { this.SetVisibility((Concept)c, Visibility.Visible); });
                           });
            }
        }

        /// <summary>
        /// Hides all visible concepts in the workspace.
        /// </summary>
        public void HideAll()
        {
            // Returns without logging or walking the workspace when no concept is fully visible.
            lock (this.visibleConceptsLock)
            {
                if (this.visibleConceptHashSet.Count == 0)
                {
                    return;
                }
            }

            using (this.TelemetryLogger.LogMethodCalledTimedEvent(nameof(this.HideAll), this.GetType().Name))
            {
                this.GetWorkspace().ForAll<IRenderable>(c =>
                                   {
                                       this.ExecuteWithUndoRedoSuspend(() => { this.SetVisibility((Concept)c, Visibility.Hidden); });
                                   });
            }
        }

        /// <summary>
        /// Toggles the visibility of all visible concepts in the workspace.
        /// </summary>
        public void ShowComplement()
        {
            // ToggleVisibility only flips membership in the visible list; it neither recurses,
            // updates parents nor touches the half visible list.
            using (this.TelemetryLogger.LogMethodCalledTimedEvent(nameof(this.ShowComplement), this.GetType().Name))
            {
                this.GetWorkspace().ForAll<IRenderable>(c =>
                                   {
                                       this.ExecuteWithUndoRedoSuspend(() => { this.ToggleVisibility((Concept)c); });
                                   });
            }
        }

        /// <summary>
        /// Shows the selection only, hiding all other concepts.
        /// </summary>
        /// <param name="selection">The selection to show.</param>
        public void ShowSelectionOnly(IEnumerable<IConcept> selection)
        {
            // The set removes duplicate selections before anything is shown.
            var selectionSet = new HashSet<IConcept>(selection);

            this.ExecuteWithUndoRedoSuspend(() =>
                       {
                           // Every renderable is hidden first, with propagation, so the later show
                           // calls start from an all-hidden state.
                           foreach (var c in this.GetWorkspace().FindAll<IRenderable>())
                           {
                               this.SetVisibility((Concept)c, Visibility.Hidden);
                           }

                           foreach (var c in selectionSet)
                           {
                               // showSelection lets a functional container whose children are all
                               // shown become half visible instead of visible (see
                               // HandleAllSiblingsVisible). Every selected item must be a Concept,
                               // or the cast throws.
                               this.SetVisibility((Concept)c, Visibility.Visible, showSelection: true);
                           }
                       });
        }

        public override void OnReferenceStateChanged(WorkspaceObject source)
        {
            base.OnReferenceStateChanged(source);

            // Any IProvidesGlobalTransform whose reference state changes becomes the provider,
            // rebuilt from its Id.
            if (source is IProvidesGlobalTransform)
            {
                this.GlobalCoordinateSystemProvider = Reference<IProvidesGlobalTransform>.Parse(source.Id);
            }
        }

        /// <summary/>
        public IProvidesGlobalTransform GetGlobalTransformProvider()
        {
            // Returns null when no provider is set.
            return this.GlobalCoordinateSystemProvider.Value;
        }

        /// <inheritdoc />
        void IPictureProvider.Export(Stream stream, int width, int height, int resolution)
        {
            // If no export service is found for the key, nothing is written to the stream.
            this.GetVisualizationService().GetPictureExportService("C3DC")?.ExportPng(stream, this, width, height, resolution);
        }

        protected override void OnAttachedOverride()
        {
            base.OnAttachedOverride();

            // Subscribe to concept deletions so we can clean up visibility state for deleted concepts.
            this.Subscribe<ConceptDeletingMessage>(this.HandleConceptDeleting);
            // Concept deletion is handled in two stages: cleanup while the concept is still being
            // deleted, and a second cleanup after deletion during undo or redo.
            this.Subscribe<ConceptDeletedMessage>(this.HandleConceptDeleted);
            this.Subscribe<WorkspaceChangedMessage>(this.HandleWorkspaceChanged);
        }

        protected override IEnumerable<object> GetDependencies()
        {
            // The only dependency reported is the provider itself, which may be null.
            yield return this.GlobalCoordinateSystemProvider.Value;
        }

        protected override void OnDeserialized()
        {
            base.OnDeserialized();

            // Fills the lookup sets directly from the loaded lists without publishing visibility
            // messages; references that do not resolve are left out.
            foreach (var r in this.VisibleConcepts)
            {
                if (r.HasValue)
                {
                    lock (this.visibleConceptsLock)
                    {
                        this.visibleConceptHashSet.Add(r.Value);
                    }
                }
            }

            foreach (var r in this.HalfVisibleConcepts)
            {
                if (r.HasValue)
                {
                    lock (this.visibleConceptsLock)
                    {
                        this.halfVisibleConceptHashSet.Add(r.Value);
                    }
                }
            }
        }

        protected override void Update(CancellationToken cancellationToken)
        {
            base.Update(cancellationToken);

            // On each update the provider is announced as visible, whether or not it is in the
            // visible list; it must be a Concept for the cast to succeed.
            var gt = this.GetGlobalTransformProvider();
            if (gt != null)
            {
                this.EventAggregator.Publish(new ConceptVisibilityChangedMessage { Sender = this, Concept = (Concept)gt, IsVisible = true });
            }
        }

        protected virtual void HandleConceptAdded(ConceptAddedMessage message)
        {
        }

        protected virtual void HandleConceptDeleting(ConceptDeletingMessage message)
        {
            // The parent is read from the concept before deletion completes and is passed on as
            // the explicit start of the parent walk.
            var concept = message.Concept as Concept;
            var compositeParent = message.Concept.GetParent() as CompositeConcept;

            CleanupConceptVisibilityAndGlobalCoordinateSystem(concept, compositeParent);
        }

        /// <summary>
        /// Handles the concept deleted event. This happens after the concept has been deleted.
        /// </summary>
        protected virtual void HandleConceptDeleted(ConceptDeletedMessage message)
        {
            var undoRedoService = this.GetUndoRedoService();
            // Outside undo and redo, deletion cleanup has already run in HandleConceptDeleting, so
            // ordinary deletions stop here.
            if (undoRedoService == null || (!undoRedoService.IsInUndoScope && !undoRedoService.IsInRedoScope))
            {
                return;
            }

            // A concept that was neither visible nor half visible has nothing to clean up.
            if (!this.IsConceptVisible(message.Concept) && !this.IsConceptHalfVisible(message.Concept))
            {
                return;
            }

            // After deletion the parent comes from the message rather than from the concept.
            var compositeParent = message.Parent as CompositeConcept;

            CleanupConceptVisibilityAndGlobalCoordinateSystem(message.Concept, compositeParent);
        }

        private void CleanupConceptVisibilityAndGlobalCoordinateSystem(Concept concept, CompositeConcept compositeParent)
        {
            // Hide the concept, and its children if it's a composite concept.
            concept?.FindAll<IRenderable>().ForEach(r => this.SetVisibility((Concept)r, Visibility.Hidden, true, false, compositeParent, true));
            // updateDueToDelete leaves the deleted concept out of each parent's children. For
            // example, a parent whose only remaining children are hidden is then judged on those
            // children alone.
            UpdateParentsVisibilityStateRecursively(concept, compositeParent, Visibility.Hidden, true, false);

            // If the global coordinate system provider is the concept, re-open the visualization view.
            // This is a bit of a brute force approach, but it's the best we can do without the concept itself being alive for preceding events to handle cleanup.
            if (this.GlobalCoordinateSystemProvider.HasValue)
            {
                if (this.GlobalCoordinateSystemProvider.Value.Equals(concept))
                {
                    this.OpenVisualizationView(false);
                }
            }
        }

        private static bool GetSupportThreeStateVisibility(Concept concept)
        {
            // The attribute is read from the runtime type; a null concept or a type without the
            // attribute does not support three state visibility.
            var attribute = concept?.GetType().GetCustomAttribute<ThreeStateVisibilityAttribute>();
            return attribute != null && attribute.ThreeStateVisibility;
        }

        private void ToggleVisibility(Concept concept)
        {
            // Unlike SetVisibility, which silently ignores non-renderable concepts, toggling one
            // throws.
            if (!(concept is IRenderable))
            {
                throw new InvalidOperationException("Visibility can only be set for IRenderable concepts.");
            }

            lock (this.visibleConceptsLock)
            {
                // The collection-changed handler takes the same lock again on this thread, which
                // Monitor allows, and updates the hash set.
                if (this.visibleConceptHashSet.Contains(concept))
                {
                    this.VisibleConcepts.Remove(concept);
                }
                else
                {
                    this.VisibleConcepts.Add(concept);
                }
            }
        }

        private void SetHiddenRecursively(Concept concept)
        {
            // Children are processed before the concept itself. Only three-state or composite
            // concepts are descended into, and children that are not Concept are skipped;
            // SetHidden ignores any non-renderable concept reached on the way.
            if (GetSupportThreeStateVisibility(concept) || concept is CompositeConcept)
            {
                foreach (var child in concept.GetChildren())
                {
                    if (child is Concept c)
                    {
                        SetHiddenRecursively(c);
                    }
                }
            }
            SetHidden(concept);
        }

        private void SetHalfVisibleRecursively(Concept concept)
        {
            // Here the concept is marked before its children, and leaves without three state
            // support are left unchanged. SetHalfVisible also needs the attribute, so a composite
            // without it is descended into but not marked itself.
            if (GetSupportThreeStateVisibility(concept) || concept is CompositeConcept)
            {
                this.SetHalfVisible(concept);
                foreach (var child in concept.GetChildren())
                {
                    if (child is Concept c)
                    {
                        SetHalfVisibleRecursively(c);
                    }
                }
            }
        }

        private void SetVisibleRecursively(Concept concept)
        {
            // Same descent rule as SetHiddenRecursively, with the concept marked after its
            // children.
            if (GetSupportThreeStateVisibility(concept) || concept is CompositeConcept)
            {
                foreach (var child in concept.GetChildren())
                {
                    if (child is Concept c)
                    {
                        SetVisibleRecursively(c);
                    }
                }
            }
            SetVisible(concept);
        }

        private void SetVisible(Concept concept)
        {
            if (!(concept is IRenderable))
            {
                return;
            }
            // The Contains checks keep the lists free of duplicates; a concept ends up only in the
            // visible list.
            if (!this.VisibleConcepts.Contains(concept))
            {
                this.VisibleConcepts.Add(concept);
            }
            if (this.HalfVisibleConcepts.Contains(concept))
            {
                this.HalfVisibleConcepts.Remove(concept);
            }
        }

        private void SetHalfVisible(Concept concept)
        {
            // Only renderable concepts with three state support can be half visible; such a
            // concept is moved out of the visible list.
            if (!(concept is IRenderable) || !GetSupportThreeStateVisibility(concept))
            {
                return;
            }

            if (this.VisibleConcepts.Contains(concept))
            {
                this.VisibleConcepts.Remove(concept);
            }
            if (!this.HalfVisibleConcepts.Contains(concept))
            {
                this.HalfVisibleConcepts.Add(concept);
            }
        }

        /// <summary>
        /// Leaves visible membership alone, producing the both-lists state that
        /// HandleParentWithoutChildren and HandleAllSiblingsVisible treat as a visible parent with
        /// a half visible mark. Unlike the other setters, it does not check IRenderable.
        /// </summary>
        private void SetHalfVisibleButDoNotRemoveFromVisible(Concept concept)
        {
            if (!this.HalfVisibleConcepts.Contains(concept))
            {
                this.HalfVisibleConcepts.Add(concept);
            }
        }

        /// <summary>
        /// Only drops the half visible mark; the concept ends up visible only if it is already in
        /// the visible list.
        /// </summary>
        private void SetVisibleButRemoveFromHalfVisible(Concept concept)
        {
            if (this.HalfVisibleConcepts.Contains(concept))
            {
                this.HalfVisibleConcepts.Remove(concept);
            }
        }

        /// <summary>
        /// Removes the concept from both lists; a concept in neither list is left unchanged.
        /// </summary>
        private void SetHidden(Concept concept)
        {
            if (!(concept is IRenderable))
            {
                return;
            }

            if (this.VisibleConcepts.Contains(concept))
            {
                this.VisibleConcepts.Remove(concept);
            }
            if (this.HalfVisibleConcepts.Contains(concept))
            {
                this.HalfVisibleConcepts.Remove(concept);
            }
        }

        private void HalfVisibleConceptsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Until services are initialized, edits are neither mirrored nor published;
            // OnDeserialized fills the set from the list.
            if (!this.AreServicesInitialized())
                return;

            if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace)
            {
                foreach (Reference<Concept> item in e.NewItems)
                {
                    lock (this.visibleConceptsLock)
                    {
                        this.halfVisibleConceptHashSet.Add(item.Value);
                    }
                    // Half visible entries are published as visible with ShouldRequeue false,
                    // while the visible list publishes with ShouldRequeue true.
                    this.EventAggregator.Publish(new ConceptVisibilityChangedMessage { Sender = this, Concept = item.Value, IsVisible = true, ShouldRequeue = false });
                }
            }

            if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace)
            {
                foreach (Reference<Concept> item in e.OldItems)
                {
                    lock (this.visibleConceptsLock)
                    {
                        this.halfVisibleConceptHashSet.Remove(item.Value);
                    }
                    this.EventAggregator.Publish(new ConceptVisibilityChangedMessage { Sender = this, Concept = item.Value, IsVisible = false, ShouldRequeue = false });
                }
            }
        }

        private void VisibleConceptsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Same early exit as the half visible handler; OnDeserialized covers the initial load.
            if (!this.AreServicesInitialized())
                return;

            if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace)
            {
                foreach (Reference<Concept> item in e.NewItems)
                {
                    // Unresolved references are skipped, so the set holds only resolved concepts.
                    if (item.HasValue)
                    {
                        lock (this.visibleConceptsLock)
                        {
                            this.visibleConceptHashSet.Add(item.Value);
                        }
                        this.EventAggregator.Publish(new ConceptVisibilityChangedMessage { Sender = this, Concept = item.Value, IsVisible = true, ShouldRequeue = true });
                    }
                }
            }

            if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace)
            {
                foreach (Reference<Concept> item in e.OldItems)
                {
                    if (item.HasValue)
                    {
                        lock (this.visibleConceptsLock)
                        {
                            this.visibleConceptHashSet.Remove(item.Value);
                        }
                        // Removal publishes IsVisible false for the concept, even if it is still
                        // in the half visible list.
                        this.EventAggregator.Publish(new ConceptVisibilityChangedMessage { Sender = this, Concept = item.Value, IsVisible = false, ShouldRequeue = true });
                    }
                }
            }
        }

        private void HandleWorkspaceChanged(WorkspaceChangedMessage message)
        {
            // Opens the view automatically only when a workspace is opened and OpenWhenLoaded is
            // set.
            if (message.Action == WorkspaceChangeAction.Opened && this.OpenWhenLoaded)
            {
                this.OpenVisualizationView();
            }
        }

        private ValidationResult ValidateLookDirection(string propertyName, object value)
        {
            const double threshold = 0.0001;
            // Rejects an undefined direction, or one whose three components are all under 0.0001 m
            // in magnitude; for example (0.00005, 0, 0) m fails, while (0.001, 0, 0) m passes.
            if ((Math.Abs(this.LookDirection.X.ConvertTo(LengthUnit)) < threshold && Math.Abs(this.LookDirection.Y.ConvertTo(LengthUnit)) < threshold && Math.Abs(this.LookDirection.Z.ConvertTo(LengthUnit)) < threshold) || this.LookDirection.Equals(Direction3D.Undefined))
            {
                return this.CreateLocalizedValidationResult(LocalizationKeys.InvalidLookDirection);
            }

            return ValidationResult.Success;
        }

        private static bool IsNonVisualContainerParent(Concept parent)
        {
            // A Marker implementation kind marks a container that is not drawn itself.
            var parentAttribute = parent.GetType().GetCustomAttribute<RenderableImplementationAttribute>();
            return parentAttribute != null && parentAttribute.Kind == RenderableImplementationKind.Marker;
        }

        private static bool IsVisualContainerParent(Concept parent)
        {
            // A Functional implementation kind marks a container that is drawn itself, whose own
            // list membership is kept when it also gets a half visible mark.
            var parentAttribute = parent.GetType().GetCustomAttribute<RenderableImplementationAttribute>();
            return parentAttribute != null && parentAttribute.Kind == RenderableImplementationKind.Functional;
        }

        private static Visibility CombineVisibilities(Visibility siblingsVisibility, Visibility childVisibility)
        {
            // Only matching Hidden or matching Visible inputs keep their state; for example
            // Visible with Hidden, or anything with HalfVisible, gives HalfVisible.
            return siblingsVisibility switch
            {
                Visibility.Hidden when childVisibility == Visibility.Hidden     => Visibility.Hidden, // (False False)
                Visibility.Visible when childVisibility == Visibility.Visible   => Visibility.Visible,// (True True)
                _                                                               => Visibility.HalfVisible  // Any mixed visibility -> HalfVisible
            };
        }

        /// <summary>
        /// Renderable siblings are kept as single entries, even when they are composites.
        /// Non-renderable composites are replaced by their renderable descendants, and anything
        /// else is dropped: [renderable A, non-renderable composite F holding R1 and R2, plain N]
        /// becomes [A, R1, R2].
        /// </summary>
        private static List<Concept> GetAllRenderableSiblingsAndDescendants(List<Concept> siblings)
        {
            var allSiblings = new List<Concept>(siblings.Count);
            foreach (var s in siblings)
            {
                if (s is IRenderable r)
                {
                    allSiblings.Add(s);
                    continue;
                }
                
                if (s is CompositeConcept composite)
                {
                    foreach(var descendant in composite.FindAll<IRenderable>())
                    {
                        if(descendant is Concept descendantConcept)
                        {
                            allSiblings.Add(descendantConcept);
                        }
                    }
                }
            }
            return allSiblings;
        }

        private void UpdateParentsVisibilityStateRecursively(Concept concept, CompositeConcept currentParent, Visibility visibility, bool updateDueToDelete = false, bool showSelection = false)
        {
            // Starts from the explicit parent when one is given, otherwise from the concept's own
            // parent.
            currentParent ??= concept.GetParent();
            var currentDescendantVisibility = visibility;

            while (currentParent != null)
            {
                // Non-renderable ancestors are skipped without changing the carried visibility.
                if (!(currentParent is IRenderable))
                {
                    currentParent = currentParent.GetParent();
                    continue;
                }
                // The concept itself counts as one of its parent's children, except during
                // deletion, when it is excluded.
                var siblings = currentParent.Children.Where(c => !updateDueToDelete || c != concept).ToList();
                if (siblings.Count == 0)
                {
                    // Reached when the deleted concept was the parent's only child.
                    currentDescendantVisibility = HandleParentWithoutChildren(currentParent, currentDescendantVisibility);
                    currentParent = currentParent.GetParent();
                    continue;
                }
                // The state returned for this parent becomes the carried state for the next
                // ancestor up.
                currentDescendantVisibility = UpdateParentVisibilityBasedOnSiblings(currentParent, siblings, currentDescendantVisibility, updateDueToDelete, showSelection);
                currentParent = currentParent.GetParent();
            }
        }
        
        private Visibility HandleParentWithoutChildren(Concept parent, Visibility currentVisibility)
        {
            // A parent in both lists is reduced to plainly visible.
            if (this.IsConceptHalfVisible(parent) && this.IsConceptVisible(parent))
            {
                this.SetVisibleButRemoveFromHalfVisible(parent);
                return Visibility.Visible;
            }

            if (this.IsConceptVisible(parent))
            {
                // A visible functional container stays visible after losing its last child, and
                // takes a half visible mark only when half visibility is carried up. A visible
                // parent of any other kind falls through and is hidden.
                if (IsVisualContainerParent(parent))
                {
                    switch (currentVisibility)
                    {
                        case Visibility.Hidden:
                            this.SetVisible(parent);
                            return Visibility.Visible;
                        case Visibility.HalfVisible:
                            this.SetHalfVisibleButDoNotRemoveFromVisible(parent);
                            return Visibility.HalfVisible;
                        case Visibility.Visible:
                        default:
                            this.SetVisible(parent);
                            return Visibility.Visible;
                    }
                }
            }
            else if (currentVisibility == Visibility.Visible)
            {
                // A parent that is not visible becomes visible only when visibility is carried up;
                // otherwise it is hidden.
                this.SetVisible(parent);
                return Visibility.Visible;
            }

            this.SetHidden(parent);
            return Visibility.Hidden;
        }

        private Visibility UpdateParentVisibilityBasedOnSiblings(Concept parent, List<Concept> siblings, Visibility currentVisibility, bool updateDueToDelete, bool showSelection)
        {
            if (siblings == null || siblings.Count == 0)
            {
                return currentVisibility;
            }

            // States are compared over the flattened list, so a non-renderable folder contributes
            // its renderable descendants instead of itself.
            var allSiblings = GetAllRenderableSiblingsAndDescendants(siblings);
            if (allSiblings.Count == 0)
            {
                return currentVisibility;
            }

            bool firstVisible = this.IsConceptVisible(allSiblings[0]);

            // When every entry shares the same full visibility flag, the branch below decides; any
            // disagreement goes to the mixed case.
            if (allSiblings.All(s => this.IsConceptVisible(s) == firstVisible))
            {
                if (firstVisible)
                {
                    if (updateDueToDelete)
                    {
                        bool firstHalfVisible = this.IsConceptHalfVisible(allSiblings[0]);
                        // During deletion, the carried state is ignored; the result is HalfVisible
                        // when every remaining entry is half visible, otherwise Visible.
                        var deletedVisibility = allSiblings.All(s => this.IsConceptHalfVisible(s) == firstHalfVisible) && firstHalfVisible ? Visibility.HalfVisible : Visibility.Visible;
                        return HandleUniformSiblingVisibility(parent, true, deletedVisibility, allSiblings, showSelection);
                    }

                    // Outside deletion, all visible siblings give Visible only when Visible was
                    // carried up; any other carried state gives HalfVisible.
                    var allSiblingsAreVisibleCombinedVisibility = CombineVisibilities(Visibility.Visible, currentVisibility);
                    return this.HandleUniformSiblingVisibility(parent, true, allSiblingsAreVisibleCombinedVisibility, allSiblings, showSelection);
                }

                {
                    bool firstHalfVisible = this.IsConceptHalfVisible(allSiblings[0]);

                    if (allSiblings.All(s => this.IsConceptHalfVisible(s) == firstHalfVisible))
                    {
                        var childVisibleState = firstHalfVisible ? Visibility.HalfVisible : Visibility.Hidden;
                        // The child state here is never Visible, so the combination is only Hidden
                        // or HalfVisible, and the call below goes to HandleAllSiblingsNotVisible.
                        var combinedVisibilityState = CombineVisibilities(childVisibleState, currentVisibility);

                        return this.HandleUniformSiblingVisibility(parent, combinedVisibilityState == Visibility.Visible, combinedVisibilityState, allSiblings, showSelection);
                    }
                }

                // Entries that are all hidden but differ in their half visible marks count as
                // mixed.
                var allSiblingsAreNotVisibleCombinedVisibility = CombineVisibilities(Visibility.HalfVisible, currentVisibility);
                return this.HandleMixedSiblingVisibility(parent, allSiblingsAreNotVisibleCombinedVisibility);
            }

            // Example: a parent P with children A and B, where A is set visible and B stays
            // hidden. The mix combines to HalfVisible, so P gets a half visible mark and
            // HalfVisible is carried upward.
            var mixedSiblingsVisibility = CombineVisibilities(Visibility.HalfVisible, currentVisibility);
            return this.HandleMixedSiblingVisibility(parent, mixedSiblingsVisibility);
        }

        private Visibility HandleMixedSiblingVisibility(Concept parent, Visibility combinedVisibility)
        {
            // The parent keeps any visible membership it has, which GetConceptVisibilityState
            // still reports as HalfVisible.
            this.SetHalfVisibleButDoNotRemoveFromVisible(parent);
            return combinedVisibility;
        }

        private Visibility HandleUniformSiblingVisibility(Concept parent, bool allSiblingsAreVisible, Visibility currentVisibility, List<Concept> siblings, bool showSelectionOnly)
        {
            if (!allSiblingsAreVisible)
            {
                return HandleAllSiblingsNotVisible(parent, currentVisibility, siblings);
            }

            return HandleAllSiblingsVisible(parent, currentVisibility, showSelectionOnly);
        }

        private Visibility HandleAllSiblingsVisible(Concept parent, Visibility currentVisibility, bool showSelectionOnly)
        {
            // A half visible state coming from below marks the parent; a parent that is already
            // visible keeps its visible entry as well.
            if (currentVisibility == Visibility.HalfVisible)
            {
                if (this.IsConceptVisible(parent))
                {
                    this.SetHalfVisibleButDoNotRemoveFromVisible(parent);
                }
                else
                {
                    this.SetHalfVisible(parent);
                }
                return Visibility.HalfVisible;
            }

            if (currentVisibility == Visibility.Hidden)
            {
                bool isHalfVisible = this.IsConceptHalfVisible(parent);
                bool isVisible = this.IsConceptVisible(parent);

                // A hidden state coming from below leaves a half visible parent unchanged and adds
                // the mark to a visible one.
                if (isHalfVisible)
                {
                    return Visibility.HalfVisible;
                }

                if (isVisible)
                {
                    this.SetHalfVisibleButDoNotRemoveFromVisible(parent);
                    return Visibility.HalfVisible;
                }
            }

            if (IsVisualContainerParent(parent))
            {
                bool isVisible = this.IsConceptVisible(parent);
                bool isHalfVisible = this.IsConceptHalfVisible(parent);

                // A functional container in both lists becomes plainly visible, and one with only
                // the half visible mark keeps it.
                if (isVisible && isHalfVisible)
                {
                    this.SetVisibleButRemoveFromHalfVisible(parent);
                    return Visibility.Visible;
                }

                if (isHalfVisible)
                {
                    return Visibility.HalfVisible;
                }

                // During ShowSelectionOnly, a functional container that was hidden becomes half
                // visible instead of visible when its children are shown.
                if (!isVisible && showSelectionOnly)
                {
                    this.SetHalfVisible(parent);
                    return Visibility.HalfVisible;
                }
            }

            // Any other case makes the parent visible and removes any half visible mark.
            this.SetVisible(parent);
            return Visibility.Visible;
        }

        private Visibility HandleAllSiblingsNotVisible(Concept parent, Visibility currentVisibility, List<Concept> siblings)
        {
            switch (currentVisibility)
            {
                case Visibility.Visible:
                    this.SetHalfVisible(parent);
                    return Visibility.HalfVisible;
                case Visibility.HalfVisible:
                    // A visible functional container keeps its visible entry; any other parent
                    // moves to half visible only.
                    if (this.IsConceptVisible(parent) && IsVisualContainerParent(parent))
                    {
                        this.SetHalfVisibleButDoNotRemoveFromVisible(parent);
                    }
                    else
                    {
                        this.SetHalfVisible(parent);
                    }
                    return Visibility.HalfVisible;
                case Visibility.Hidden:
                    // A hidden state coming from below is resolved against the siblings' marks.
                    return HandleHiddenVisibilityForNotVisibleSiblings(parent, siblings);
                default:
                    return currentVisibility;
            }
        }

        private Visibility HandleHiddenVisibilityForNotVisibleSiblings(Concept parent, List<Concept> siblings)
        {
            if (IsNonVisualContainerParent(parent))
            {
                // For a Marker container, siblings that differ in their half visible marks make it
                // half visible; otherwise it is hidden.
                var anySiblingHalfVisible = siblings.Any(this.IsConceptHalfVisible);
                var anySiblingNotHalfVisible = siblings.Any(s => !this.IsConceptHalfVisible(s));

                if (anySiblingHalfVisible && anySiblingNotHalfVisible)
                {
                    this.SetHalfVisible(parent);
                    return Visibility.HalfVisible;
                }
                this.SetHidden(parent);
                return Visibility.Hidden;
            }

            bool isVisible = this.IsConceptVisible(parent);
            bool isHalfVisible = this.IsConceptHalfVisible(parent);
            bool isHalfVisibleButNotVisible = isHalfVisible && isVisible;
            bool isHalfVisibleOrVisible = isVisible || isHalfVisible;

            // A parent in both lists keeps its marks and reports HalfVisible.
            if (isHalfVisibleButNotVisible)
            {
                return Visibility.HalfVisible;
            }

            // With a single sibling: a parent with only the half visible mark is hidden, while a
            // visible parent gains the mark and reports HalfVisible.
            if (siblings.Count == 1 && isHalfVisibleOrVisible)
            {
                if (isHalfVisible)
                {
                    this.SetHidden(parent);
                    return Visibility.Hidden;
                }
                this.SetHalfVisibleButDoNotRemoveFromVisible(parent);
                return Visibility.HalfVisible;
            }
            // Any other parent here is removed from both lists.
            SetHidden(parent);
            return Visibility.Hidden;
        }

        /// <summary>
        /// Key passed to CreateLocalizedValidationResult when the look direction is rejected.
        /// </summary>
        private enum LocalizationKeys
        {
            InvalidLookDirection,
        }
    }
}
