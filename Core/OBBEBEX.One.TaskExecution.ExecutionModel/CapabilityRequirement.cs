/*
 * Decides whether a task processing capability satisfies what a task asks for. The abstract base
 * only fixes the Matches test. The named requirement compares capability names, and the versioned
 * requirement adds inclusive version bounds, where a null bound leaves that side open.
 */
using System;
using Allegro.TaskExecution;

namespace OBBEBEX.One.TaskExecution.ExecutionModel
{
    public abstract class CapabilityRequirement : ITaskProcessingCapabilityRequirement
    {
        public abstract bool Matches(ITaskProcessingCapability capability);
    }

    public class NamedCapabilityRequirement : CapabilityRequirement
    {
        private string requiredCapabilityName;

        public string RequiredCapabilityName
        {
            get => requiredCapabilityName;
            set => requiredCapabilityName = value;
        }

        public override bool Matches(ITaskProcessingCapability capability)
        {
            // String == is ordinal and case-sensitive, so "Solver" does not match "solver".
            return capability.Name == RequiredCapabilityName;
        }
    }

    public class VersionedCapabilityRequirement : NamedCapabilityRequirement
    {
        private Version minVersion;
        private Version maxVersion;

        public Version MaxVersion
        {
            get => maxVersion;
            set => maxVersion = value;
        }

        public Version MinVersion
        {
            get => minVersion;
            set => minVersion = value;
        }

        public override bool Matches(ITaskProcessingCapability capability)
        {
            // Both bounds are inclusive: with MinVersion 1.2 and MaxVersion 2.0, a capability at
            // 1.5 matches and one at 2.1 does not.
            return base.Matches(capability)
                && (MinVersion == null || capability.SupportedVersion >= MinVersion)
                && (MaxVersion == null || capability.SupportedVersion <= MaxVersion);
        }
    }
}
