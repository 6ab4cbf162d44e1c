using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.ConceptCore {
    /// <summary>
    /// The main class for ConceptActions.
    /// </summary>
    public abstract class ConceptAction : IEquatable<ConceptAction> {
        /// <summary>
        /// Actions keyed by owner type; a HashSet drops a second action with the same name, owner
        /// and group.
        /// </summary>
        static readonly Dictionary<Type, HashSet<ConceptAction>> RegisteredConceptActions = new Dictionary<Type, HashSet<ConceptAction>>();

        protected ConceptAction(string name, Type ownerType, Delegate action, Delegate canExecute, string group = "", bool showIcon = false, bool applyToMultipleConcepts = true, Type? localizationType = null, bool localizeName = true, bool applyOnlyOneActionForMultipleConcepts = false) {
            Name = name;
            OwnerType = ownerType;
            LocalizationType = localizationType;
            LocalizeName = localizeName;
            Action = action;
            CanExecute = canExecute;
            Group = group;
            ShowIcon = showIcon;
            ApplyToMultipleConcepts = applyToMultipleConcepts;
            ApplyOnlyOneActionForMultipleConcepts = applyOnlyOneActionForMultipleConcepts;
        }

        /// <summary>
        /// Gets the action delegate, also invoked by the Execute method
        /// </summary>
        public Delegate Action { get; private set; }

        /// <summary>
        /// Gets the can execute delegate, also invoked by the CanExecute method
        /// </summary>
        public Delegate CanExecute { get; private set; }

        /// <summary>
        /// Gets the name of the concept action. Used for localization and should be unique for all models with the same owner type.
        /// Can be used to search for the concept action.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets or sets the type of the localization service which the concept action uses
        /// </summary>
        public Type? LocalizationType { get; set; }

        /// <summary>
        /// Gets or sets a switch determines if the concept action name should use localization
        /// </summary>
        public bool LocalizeName { get; set; }

        /// <summary>
        /// Gets the type which must be matched for this action to be executable. For example, when the OwnerType is <code>typeof(Model)</code>, clicking a <code>Load</code>
        /// will invoke the action. To apply the concept action to all models of type <code>Model</code> use the type of <code>Model</code>. To apply the action to all
        ///  loads use <code>Load</code> etc.
        /// </summary>
        public Type OwnerType { get; }

        /// <summary>
        /// Gets the name of the group (in the context menu) this action belongs to. An empty string means ungrouped.
        /// </summary>
        public string Group { get; private set; }

        /// <summary>
        /// Gets if the concept action has an icon or not
        /// </summary>
        public bool ShowIcon { get; private set; }

        /// <summary>
        /// Gets value if the concept action can be applied to multiple concepts or not
        /// </summary>
        public bool ApplyToMultipleConcepts { get; private set; }

        /// <summary>
        /// Gets value if only one action (of the first concept in the selection) should be executed even 
        /// when ApplyToMultipleConcepts is set to true.
        /// </summary>
        public bool ApplyOnlyOneActionForMultipleConcepts { get; private set; }

        /// <summary>
        /// Gets a list of actions that correspond to the concept type (it's exact type or a base type)
        /// </summary>
        /// <param name="conceptType">the type of the concept to get.</param>
        public static IEnumerable<ConceptAction> GetConceptActions(Type conceptType) {
            // Extract attribute that indicates that actions registered for secondary concepts type should be
            // excluded for the current concept type.
            ExcludeInheritedConceptActionsAttribute? excludeAttribute = conceptType?.GetCustomAttributes(typeof(ExcludeInheritedConceptActionsAttribute), false)
                ?.Cast<ExcludeInheritedConceptActionsAttribute>().FirstOrDefault();

            // Iteration follows dictionary order, so the order of returned actions is not defined
            // by registration.
            foreach (var pair in RegisteredConceptActions) {
                // With the exclude attribute, only actions registered for the exact type and those
                // for base types listed in Except are returned.
                if (excludeAttribute != null) {
                    // If current concept type has no base types registered for actions.
                    if (pair.Key == conceptType) {
                        foreach (var action in pair.Value) {
                            yield return action;
                        }

                        continue;
                    }

                    // Determine if registered concept action is a base type.
                    if (pair.Key.IsAssignableFrom(conceptType) && excludeAttribute.Except.Contains(pair.Key)) {
                        foreach (var action in pair.Value) {
                            yield return action;
                        }
                    }
                } else {
                    // Determine if registered concept action is a base type.
                    if (pair.Key.IsAssignableFrom(conceptType)) {
                        foreach (var action in pair.Value) {
                            yield return action;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Registers a concept action that *may* apply to multiple concepts *if* the concept is added to multiple concepts.
        /// When the method is ran multiple times with a non-empty localizationKey argument, the action will be performed for each
        /// registered action@concept pair. The action's name will be localized to the <code>localizationKey</code> <code>string</code> resource in the locale file corresponding to the model type.
        /// Defaults:
        /// - The canExecuteAction defaults to the canAlwaysExecuteAction which always returns true.
        /// - Applies to multiple concepts by default
        /// - If group key is empty string, empty string @localized in a locale file this value will be applied
        /// - showIcon is set to true by default. (If this action has an icon)
        /// <code>
        /// &lt;g key="ConceptActions" displayName="Concept Actions" text="The action group" description="..." /&gt;
        /// </code>
        /// </summary>
        /// <example>
        /// Register(Strings.ConceptAction_CreateFromSelection, @this =&gt; ConnelsToElementsSetCommand.Execute(@this), connels => true, true, "Connels", true);
        /// </example>
        public static void Register<TOwner>(object localizationKey, Action<TOwner> action, Func<TOwner, bool>? canExecuteAction = null, bool applyToMultipleConcepts = true, object? groupLocalizationKey = null, bool showIcon = true) where TOwner : Concept {
            Register(typeof(TOwner), localizationKey, action, canExecuteAction, applyToMultipleConcepts, groupLocalizationKey, showIcon);
        }

        /// <summary>
        /// Registers a concept action that may apply to multiple concepts ("one to many" relation between selected concepts and the action (but only 1 action per concept)) if the concept is added to multiple concepts.
        /// When the method is ran multiple times with a non-empty localizationKey argument, the action will be performed for each
        /// registered action@concept pair. The action's name will be localized to the <code>localizationKey</code> <code>string</code> resource in the locale file corresponding to the model type.
        /// Defaults:
        /// - The canExecuteAction defaults to the canAlwaysExecuteAction which always returns true.
        /// - Applies to multiple concepts by default
        /// - If group key is empty string, empty string @localized in a locale file this value will be applied
        /// - showIcon is set to true by default. (If this action has an icon)
        /// <code>
        /// &lt;g key="ConceptActions" displayName="Concept Actions" text="The action group" description="..." /&gt;
        /// </code>
        /// </summary>
        /// <example>
        /// Register(Strings.ConceptAction_CreateFromSelection, @this =&gt; ConnelsToElementsSetCommand.Execute(@this), connels => true, true, "Connels", true);
        /// </example>
        public static void Register<TOwner>(object localizationKey, Action<TOwner, IEnumerable<Concept>> action = null, Func<TOwner, IEnumerable<Concept>, bool>? canExecuteAction = null, bool applyToMultipleConcepts = true, object? groupLocalizationKey = null, bool localizeName = true, bool showIcon = true) where TOwner : Concept {
            Register(typeof(TOwner), localizationKey, action, canExecuteAction, applyToMultipleConcepts, groupLocalizationKey, localizeName, showIcon);
        }

        /// <summary>
        /// Registers a concept action that *may* apply to multiple concepts *if* the concept is added to multiple concepts.
        /// When the method is ran multiple times with a non-empty localizationKey argument, the action will be performed for each
        /// registered action@concept pair. The action's name will be localized to the <code>localizationKey</code> <code>string</code> resource in the locale file corresponding to the model type.
        /// Defaults:
        /// - The canExecuteAction defaults to the canAlwaysExecuteAction which always returns true.
        /// - Applies to multiple concepts by default
        /// - If group key is empty string, empty string @localized in a locale file this value will be applied
        /// - showIcon is set to true by default. (If this action has an icon)
        /// <code>
        /// &lt;g key="ConceptActions" displayName="Concept Actions" text="The action group" description="..." /&gt;
        /// </code>
        /// </summary>
        /// <example>
        /// Register(Strings.ConceptAction_CreateFromSelection, @this =&gt; ConnelsToElementsSetCommand.Execute(@this), connels => true, true, "Connels", true);
        /// </example>
        public static void Register<TOwner>(Type? localizationType,
            object localizationKey,
            Action<TOwner> action,
            Func<TOwner, bool>? canExecuteAction = null,
            bool applyToMultipleConcepts = true,
            object? groupLocalizationKey = null,
            bool showIcon = true) {
            var ownerType = typeof(TOwner);
            HashSet<ConceptAction> actions;
            // Also repairs an entry stored as null.
            if (RegisteredConceptActions.ContainsKey(ownerType)) {
                actions = RegisteredConceptActions[ownerType];
                if (actions == null) {
                    actions = new HashSet<ConceptAction>();
                    RegisteredConceptActions[ownerType] = actions;
                }
            } else {
                actions = new HashSet<ConceptAction>();
                RegisteredConceptActions.Add(ownerType, actions);
            }

            // The key's text becomes the action name; a blank name registers nothing and gives no
            // error.
            string name = localizationKey.ToString();
            string groupName = groupLocalizationKey == null ? string.Empty : groupLocalizationKey.ToString();

            if (!string.IsNullOrWhiteSpace(name)) {
                // A duplicate name, owner and group is silently ignored, so the first registration
                // wins.
                actions.Add(new ConceptAction<TOwner>(name, action, canExecuteAction, groupName, showIcon, applyToMultipleConcepts, localizationType));
            }
        }

        /// <summary>
        /// Registers a concept action that may apply to multiple concepts ("one to many" relation between selected concepts and the action (but only 1 action per concept)) if the concept is added to multiple concepts.
        /// When the method is ran multiple times with a non-empty localizationKey argument, the action will be performed for each
        /// registered action@concept pair. The action's name will be localized to the <code>localizationKey</code> <code>string</code> resource in the locale file corresponding to the model type.
        /// Defaults:
        /// - The canExecuteAction defaults to the canAlwaysExecuteAction which always returns true.
        /// - Applies to multiple concepts by default
        /// - If group key is empty string, empty string @localized in a locale file this value will be applied
        /// - showIcon is set to true by default. (If this action has an icon)
        /// <code>
        /// &lt;g key="ConceptActions" displayName="Concept Actions" text="The action group" description="..." /&gt;
        /// </code>
        /// </summary>
        /// <example>
        /// Register(Strings.ConceptAction_CreateFromSelection, @this =&gt; ConnelsToElementsSetCommand.Execute(@this), connels => true, true, "Connels", true);
        /// </example>
        public static void Register<TOwner>(Type localizationType,
            object localizationKey,
            Action<TOwner, IEnumerable<Concept>> action,
            Func<TOwner, IEnumerable<Concept>, bool>? canExecuteAction = null,
            bool applyToMultipleConcepts = true,
            object groupLocalizationKey = null,
            bool localizeName = true,
            bool showIcon = true) {
            var ownerType = typeof(TOwner);
            HashSet<ConceptAction> actions;
            if (RegisteredConceptActions.ContainsKey(ownerType)) {
                actions = RegisteredConceptActions[ownerType];
                if (actions == null) {
                    actions = new HashSet<ConceptAction>();
                    RegisteredConceptActions[ownerType] = actions;
                }
            } else {
                actions = new HashSet<ConceptAction>();
                RegisteredConceptActions.Add(ownerType, actions);
            }

            string name = localizationKey.ToString();
            string groupName = groupLocalizationKey == null ? string.Empty : groupLocalizationKey.ToString();

            if (!string.IsNullOrWhiteSpace(name)) {
                // This overload always sets applyOnlyOneActionForMultipleConcepts, so only the
                // first selected concept's action runs.
                actions.Add(new ConceptAction<TOwner>(name, action, canExecuteAction, groupName, showIcon, applyToMultipleConcepts, localizationType, localizeName, true));
            }
        }

        #region IEquatable

        /// <see cref="IEquatable" />
        public bool Equals(ConceptAction? other) {
            if (other is null) {
                return false;
            }

            if (ReferenceEquals(this, other)) {
                return true;
            }

            // Identity is name, owner type and group; the delegates and flags do not count.
            return other.Name == Name && other.OwnerType == OwnerType && other.Group == Group;
        }

        /// <see cref="IEquatable" />
        public override bool Equals(object? obj) {
            if (obj is null) {
                return false;
            }

            if (ReferenceEquals(this, obj)) {
                return true;
            }

            if (!(obj is ConceptAction)) {
                return false;
            }

            return Equals((ConceptAction)obj);
        }

        /// <see cref="IEquatable" />
        public override int GetHashCode() {
            // Unchecked, so the 397 multiply can wrap around without throwing; it hashes the same
            // fields as Equals.
            unchecked {
                var hashCode = (Name != null ? Name.GetHashCode(true).Int : 0);
                hashCode = (hashCode * 397) ^ (OwnerType != null ? OwnerType.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Group != null ? Group.GetHashCode(true).Int : 0);
                return hashCode;
            }
        }

        #endregion
    }

    /// <summary>
    /// The generic <see cref="ConceptAction" /> which has to be inherited when having other actions except the strongly type's owner,
    ///  ex.. you have ConceptAction&lt;Model&gt;, but you need the action to be for Concept-type.
    /// </summary>
    public class ConceptAction<TOwner> : ConceptAction {
        public ConceptAction(string name, Action<TOwner> action, Func<TOwner, bool>? canExecute, string group = "", bool showIcon = true, bool applyToMultipleConcepts = true, Type? localizationType = null, bool localizeName = true, bool applyOnlyOneActionForMultipleConcepts = false) :
            base(name, typeof(TOwner), action, canExecute, group, showIcon, applyToMultipleConcepts, localizationType, localizeName, applyOnlyOneActionForMultipleConcepts) {
        }

        public ConceptAction(string name, Action<TOwner, IEnumerable<Concept>> action, Func<TOwner, IEnumerable<Concept>, bool>? canExecute, string group = "", bool showIcon = true, bool applyToMultipleConcepts = true, Type? localizationType = null, bool localizeName = true, bool applyOnlyOneActionForMultipleConcepts = false) :
            base(name, typeof(TOwner), action, canExecute, group, showIcon, applyToMultipleConcepts, localizationType, localizeName, applyOnlyOneActionForMultipleConcepts) {
        }
    }

    /// <summary>
    /// This attribute indicates the existing concept type register exclude actions registered for
    /// secondary concepts. Can be used to override the existing actions.
    /// e.g. <see cref="StructureModel" /> has a concept action registered for <see cref="Concept" />, to prevent to override non defined in <see cref="StructureModel" />
    /// actions when switching between models in the view model,
    /// use <see cref="ExcludeInheritedConceptActionsAttribute" /> to implement the own type actions, or add the existing actions if required.
    /// e.g.[ExcludeInheritedConceptActions] will override all actions except actions registered for <see cref="StructureModel" />,
    /// [ExcludeInheritedConceptActions(Except = new[]{typeof(Concept))}] will also include actions registered for <see cref="Concept" />
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ExcludeInheritedConceptActionsAttribute : Attribute {
        /// <summary>
        /// Base types whose actions are still included when inherited actions are excluded; empty
        /// by default.
        /// </summary>
        public Type?[] Except { get; set; } = { };
    }
}
