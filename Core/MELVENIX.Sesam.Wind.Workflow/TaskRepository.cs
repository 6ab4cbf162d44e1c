/*
 * Builds the execution pipelines for wind-analysis jobs. A static registry maps string task IDs to
 * WindAnalysisTaskDefinition objects, each carrying a factory that, when invoked, assembles a
 * CompositeExecutableTask out of ConditionalTask<SesamWindLoadcase> steps. Each step pairs a
 * predicate on the load case with the tool task to run, so one pipeline shape serves many load
 * cases and the load case's flags decide which steps apply. GetTaskDefinition looks up a
 * definition and also stores the requested number of extra postprocessing passes in a static
 * field, which the two WaveWind factories read when they are later invoked. Every factory logs its
 * start and the resulting step names, and appends a cleanup step last.
 */
namespace MELVENIX.Sesam.Wind.Workflow
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using MELVENIX.Sesam.Wind.Logger;
    using OBBEBEX.One.TaskExecution.ExecutionModel;
    using GALDALOR.Sesam.ExecutionModel;
    using GALDALOR.Sesam.Wind.ExecutionModel;
    using GALDALOR.Sesam.Wind.ExecutionModel.Tasks.SesamCore;
    using SesamWindModel;

    /// <summary>
    /// Holds only static state, so the registry and the extra-pass count are shared by every
    /// caller.
    /// </summary>
    public static class TaskRepository
    {
        /// <summary>
        /// Public IDs used as the registry keys; callers pass these to GetTaskDefinition, which
        /// also compares against two of them to decide whether extra postprocessing passes apply.
        /// </summary>
        public const string WaveWindLoadCaseAnalysisTask = "WaveWindLoadCaseAnalysisTask";
        public const string WaveWindLoadCasePileSoilAnalysisTask = "WaveWindLoadCasePileSoilAnalysisTask";
        public const string WaveWindLoadCaseLoadFactorsAnalysisTask = "WaveWindLoadCaseLoadFactorsAnalysisTask";
        public const string SuperElementLoadCaseAnalysisTask = "SuperElementLoadCaseAnalysisTask";
        public const string SuperElementCalmSeaGravityTask = "SuperElementCalmSeaGravityTask";
        public const string BladedToSinConverterTask = "BladedToSinConverterTask";
        public const string VtsToInterfaceConverterTask = "VtsToInterfaceConverterTask";
        public const string BHawCToInterfaceConverterTask = "BHawCToInterfaceConverterTask";
        public const string FloatingAnalysisTask = "FloatingAnalysisTask";
        public const string FloatingAnalysisResponseReconstructionTask = "FloatingAnalysisResponseReconstructionTask";
        public const string FloatingPrecomputeUnitResponseTask = "FloatingPrecomputeUnitResponseTask";

        /// <summary>
        /// Used by ReportStartingTaskCreation and ReportTaskCreation for debug output.
        /// </summary>
        private static readonly ISWiMLog Log;
        /// <summary>
        /// Keyed by task ID with the default string comparer, so lookups are ordinal and
        /// case-sensitive.
        /// </summary>
        private static readonly Dictionary<string, WindAnalysisTaskDefinition> TaskDefinitions;

        /// <summary>
        /// Set by every GetTaskDefinition call and read by CreateStandardAnalysisTask and
        /// CreateLoadFactorsAnalysisTask at the moment their factory runs, not when the definition
        /// was fetched; a factory invoked after a later GetTaskDefinition call sees that later
        /// count.
        /// </summary>
        private static int noOfAdditionalFrameworkTasks;

        /// <summary>
        /// Runs once before first use of the class, so the built-in IDs are registered before
        /// AddTaskDefinition or GetTaskDefinition can touch the dictionary.
        /// </summary>
        static TaskRepository()
        {
            // Inside the static constructor GetCurrentMethod returns the type initializer, whose
            // DeclaringType is TaskRepository, so the logger is created for this class.
            Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType!);

            // For each built-in entry the same text is passed as both the first and the second
            // constructor argument.
            TaskDefinitions = new Dictionary<string, WindAnalysisTaskDefinition>();
            var description = "WaveWind Load Case";
            TaskDefinitions.Add(WaveWindLoadCaseAnalysisTask, new WindAnalysisTaskDefinition(description, description, CreateStandardAnalysisTask));
            description = "WaveWind with Pile Soil Load Case";
            TaskDefinitions.Add(WaveWindLoadCasePileSoilAnalysisTask, new WindAnalysisTaskDefinition(description, description, CreatePileSoilAnalysisTask));
            description = "WaveWind with Load Factors Load Case";
            TaskDefinitions.Add(WaveWindLoadCaseLoadFactorsAnalysisTask, new WindAnalysisTaskDefinition(description, description, CreateLoadFactorsAnalysisTask));
            description = "Superelement Loadcase";
            // The superelement and calm-sea-gravity IDs share CreateBHawCAnalysisTask; which of
            // its steps apply is decided only by the load case flags.
            TaskDefinitions.Add(SuperElementLoadCaseAnalysisTask, new WindAnalysisTaskDefinition(description, description, CreateBHawCAnalysisTask));
            description = "CalmSeaGravity Load Case";
            TaskDefinitions.Add(SuperElementCalmSeaGravityTask, new WindAnalysisTaskDefinition(description, description, CreateBHawCAnalysisTask));
            description = "Bladed to SIN Converter";
            TaskDefinitions.Add(BladedToSinConverterTask, new WindAnalysisTaskDefinition(description, description, CreateBladedToSinConverterTask));
            description = "VTS/Flex5 to .interface Converter";
            TaskDefinitions.Add(VtsToInterfaceConverterTask, new WindAnalysisTaskDefinition(description, description, CreateVtsToInterfaceConverterTask));
            description = "BHawC to .interface Converter";
            TaskDefinitions.Add(BHawCToInterfaceConverterTask, new WindAnalysisTaskDefinition(description, description, CreateBHawCToInterfaceConverterTask));
            description = "Floating Analysis";
            TaskDefinitions.Add(FloatingAnalysisTask, new WindAnalysisTaskDefinition(description, description, CreateFloatingAnalysisTask));
            description = "Floating Analysis Response Reconstruction";
            TaskDefinitions.Add(FloatingAnalysisResponseReconstructionTask, new WindAnalysisTaskDefinition(description, description, CreateFloatingResponseReconstructionAnalysisTask));
            description = "Floating Analysis Precompute Unit Response";
            TaskDefinitions.Add(FloatingPrecomputeUnitResponseTask, new WindAnalysisTaskDefinition(description, description, CreateFloatingPrecomputeUnitResponseTask));
        }

        /// <summary>
        /// Registers a caller-supplied factory; Dictionary.Add throws ArgumentException when the
        /// name is already present, including any built-in ID, so a name can be registered only
        /// once. Unlike the built-ins, the name rather than the description is passed as the first
        /// constructor argument.
        /// </summary>
        public static void AddTaskDefinition(string name, string description, Func<IExecutableTask> taskFactory)
        {
            TaskDefinitions.Add(name, new WindAnalysisTaskDefinition(name, description, taskFactory));
        }

        /// <summary>
        /// Returns the definition for an ID, throwing ArgumentException for unknown IDs.
        /// numberOfAdditionalFrameworkTasks only changes the WaveWind standard and load-factors
        /// pipelines; for every other ID it is recorded but no other factory here reads it.
        /// </summary>
        public static WindAnalysisTaskDefinition GetTaskDefinition(string taskDefinitionId, int numberOfAdditionalFrameworkTasks = 0)
        {
            if (!TaskDefinitions.ContainsKey(taskDefinitionId))
            {
                throw new ArgumentException($"Task definition '{taskDefinitionId}' not registered", nameof(taskDefinitionId));
            }

            // Stored before any return path, so even a lookup for an unrelated ID resets the count
            // used by the next WaveWind factory invocation; e.g.
            // GetTaskDefinition(WaveWindLoadCaseAnalysisTask, 2) followed by
            // GetTaskDefinition(FloatingAnalysisTask) leaves the count at 0 when the first
            // definition's factory later runs.
            noOfAdditionalFrameworkTasks = numberOfAdditionalFrameworkTasks;

            // With a zero count, or with an ID other than the two WaveWind IDs, the registered
            // definition object is returned as is.
            if (numberOfAdditionalFrameworkTasks == 0 ||
                (taskDefinitionId != WaveWindLoadCaseAnalysisTask && taskDefinitionId != WaveWindLoadCaseLoadFactorsAnalysisTask))
            {
                return TaskDefinitions[taskDefinitionId];
            }

            // For a non-zero count a fresh definition is built with the same factory as the
            // registered one but with "WaveWind Load Case" as both texts; the factory itself takes
            // the count from the static field, not from this object.
            if (taskDefinitionId == WaveWindLoadCaseLoadFactorsAnalysisTask)
            {
                return new WindAnalysisTaskDefinition(
                    "WaveWind Load Case",
                    "WaveWind Load Case",
                    CreateLoadFactorsAnalysisTask);
            }

            return new WindAnalysisTaskDefinition(
                "WaveWind Load Case",
                "WaveWind Load Case",
                CreateStandardAnalysisTask);
        }

        /// <summary>
        /// Standard WaveWind pipeline: Wajac, wind merge, seismic merge, one Sestra variant, one
        /// postprocessing variant, then any extra postprocessing passes and cleanup. It has 8 + 2n
        /// steps for n extra passes, e.g. 12 steps when n is 2.
        /// </summary>
        private static IExecutableTask CreateStandardAnalysisTask()
        {
            ReportStartingTaskCreation(nameof(CreateStandardAnalysisTask));

            // Paired predicates exclude each other: UseMultipleLoadsFiles picks SestraTask or
            // MLFSestraTask, and CodeCheckWithSesamCore picks FrameworkTask or
            // SesamCoreFixedUlsPostProcessingTask, so at most one step of each pair applies to a
            // given load case. The base postprocessing pass uses jnl file index 0.
            List<IExecutableTask> tasks =
            [
                new ConditionalTask<SesamWindLoadcase>
                {
                    // The predicate is only stored here; no load case exists at build time, so the
                    // same composite can later be evaluated against any load case.
                    If = loadCase => loadCase.RunWajac,
                    Then = new WajacTask()
                    {
                    }
                },
                new ConditionalTask<SesamWindLoadcase>
                {
                    If = loadCase => loadCase.RunMerger,
                    Then = new WindMergeTask
                    {
                    }
                },
                new ConditionalTask<SesamWindLoadcase>
                {
                    If = loadCase => loadCase.RunSeismicAccelerationMerger,
                    Then = new SeismicAccelerationMergeTask
                    {
                    }
                },
                new ConditionalTask<SesamWindLoadcase>
                {
                    If = loadCase => loadCase.RunSestra && !loadCase.UseMultipleLoadsFiles,
                    Then = new SestraTask
                    {
                        Name = "Run Sestra, no Splice"
                    }
                },
                new ConditionalTask<SesamWindLoadcase>
                {
                    If = loadCase => loadCase.RunSestra && loadCase.UseMultipleLoadsFiles,
                    Then = new MLFSestraTask
                    {
                        Name = "Run Sestra (multiple loads files)"
                    }
                },
                new ConditionalTask<SesamWindLoadcase>
                {
                    If = loadCase => loadCase.RunPostProcessing && !loadCase.Model.ProjectSettings.CodeCheckWithSesamCore,
                    Then = new FrameworkTask
                    {
                        NumberOfFrameworkJnlFileToUse = 0
                    }
                },
                new ConditionalTask<SesamWindLoadcase>
                {
                    If = loadCase => loadCase.RunPostProcessing && loadCase.Model.ProjectSettings.CodeCheckWithSesamCore,
                    Then = new SesamCoreFixedUlsPostProcessingTask
                    {
                        NumberOfSesamCoreJnlFileToUse = 0
                    }
                }
            ];

            // Add aditional tasks for project files and postprocessing
            for (var i = 0; i < noOfAdditionalFrameworkTasks; i++)
            {
               // Each extra pass adds one Framework and one SesamCore step with the same exclusive
               // predicates as the base pair; i + 1 is evaluated at once in the object
               // initializer, not inside the lambda, so with n = 2 the jnl file indices are 1 and
               // 2.
               tasks.Add(
                    new ConditionalTask<SesamWindLoadcase>
                    {
                        If = loadCase => loadCase.RunPostProcessing && !loadCase.Model.ProjectSettings.CodeCheckWithSesamCore,
                        Then = new FrameworkTask
                        {
                            NumberOfFrameworkJnlFileToUse = i + 1
                        }
                    });
               // Framework and SesamCore steps interleave per pass, giving the order Framework 1,
               // SesamCore 1, Framework 2, SesamCore 2.
               tasks.Add(
                   new ConditionalTask<SesamWindLoadcase>
                   {
                       If = loadCase => loadCase.RunPostProcessing && loadCase.Model.ProjectSettings.CodeCheckWithSesamCore,
                       Then = new SesamCoreFixedUlsPostProcessingTask
                       {
                           NumberOfSesamCoreJnlFileToUse = i + 1
                       }
                   });
            }

            // Clean Up
            tasks.Add(CleanUpTask());

            // Only logs the inner task names; the returned composite does not depend on it.
            ReportTaskCreation(tasks);

            // The spread copies the list into an array for the CompositeExecutableTask
            // constructor, keeping the list order.
            return new CompositeExecutableTask([.. tasks]);
        }

        /// <summary>
        /// Load-factors variant of the WaveWind pipeline: a Wajac buoyancy run and an optional
        /// static-load-case Sestra run precede the usual Wajac, merge and Sestra steps, SIN files
        /// are merged after Sestra, and postprocessing is split into a first-perm-load pass and a
        /// conditional second-perm-load pass. It has 13 + 4n steps for n extra passes, e.g. 17
        /// steps when n is 1.
        /// </summary>
        private static IExecutableTask CreateLoadFactorsAnalysisTask()
        {
            ReportStartingTaskCreation(nameof(CreateLoadFactorsAnalysisTask));

            // A mutable list because the extra passes are appended after the fixed steps.
            var tasks = new List<IExecutableTask>();

            tasks.Add(new ConditionalTask<SesamWindLoadcase>
            {
                If = loadCase => loadCase.RunWajac,
                Then = new StaticLoadCaseBuoyancyWajacTask()
                {
                    Name = "Run Wajac Buoyancy",
                }
            });

            // Needs both RunSestra and RunUlsStaticLoadCase, and sits after the buoyancy Wajac
            // step in the list.
            tasks.Add(new ConditionalTask<SesamWindLoadcase>
            {
                If = loadCase => loadCase.RunSestra && loadCase.RunUlsStaticLoadCase,
                Then = new StaticLoadCaseSestraTask
                {
                    Name = "Static Loadcase Sestra Task",
                }
            });

            // The regular Wajac step follows both static-load-case steps.
            tasks.Add(new ConditionalTask<SesamWindLoadcase>
            {
                If = loadCase => loadCase.RunWajac,
                Then = new WajacTask()
                {
                }
            });

            tasks.Add(new ConditionalTask<SesamWindLoadcase>
            {
                If = loadCase => loadCase.RunMerger,
                Then = new WindMergeTask()
                {
                }
            });

            tasks.Add(new ConditionalTask<SesamWindLoadcase>
            {
                If = loadCase => loadCase.RunSeismicAccelerationMerger,
                Then = new SeismicAccelerationMergeTask
                {
                    Name = "Merge seismic data"
                }
            });

            tasks.Add(new ConditionalTask<SesamWindLoadcase>
            {
                If = loadCase => loadCase.RunSestra && !loadCase.UseMultipleLoadsFiles,
                Then = new SestraTask
                {
                    Name = "Run Sestra, no Splice (legacy)"
                }
            });

            tasks.Add(new ConditionalTask<SesamWindLoadcase>
            {
                If = loadCase => loadCase.RunSestra && loadCase.UseMultipleLoadsFiles,
                Then = new MLFSestraTask
                {
                    Name = "Run Sestra (multiple loads files)"
                }
            });

            // Gated on RunSestra alone and placed after both Sestra variants, so it follows either
            // the single or the multiple loads file path.
            tasks.Add(new ConditionalTask<SesamWindLoadcase>
            {
                If = loadCase => loadCase.RunSestra,
                Then = new SinMergeTask
                {
                    Name = "Merge SIN files"
                }
            });

            // The base first-perm-load passes use jnl file index 0; the Framework step sets
            // IsUlsRunWithFirstPermLoad explicitly while the SesamCore step only clears the
            // second-perm flag.
            tasks.Add(new ConditionalTask<SesamWindLoadcase>
            {
                If = loadCase => loadCase.RunPostProcessing && !loadCase.Model.ProjectSettings.CodeCheckWithSesamCore,
                Then = new FrameworkTask
                {
                    NumberOfFrameworkJnlFileToUse = 0,
                    IsUlsRunWithFirstPermLoad = true,
                    IsUlsRunWithSecondPermLoad = false
                }
            });

            tasks.Add(new ConditionalTask<SesamWindLoadcase>
            {
                If = loadCase => loadCase.RunPostProcessing && loadCase.Model.ProjectSettings.CodeCheckWithSesamCore,
                Then = new SesamCoreFixedUlsPostProcessingTask
                {
                    NumberOfSesamCoreJnlFileToUse = 0,
                    IsUlsRunWithSecondPermLoad = false
                }
            });

            // The second-perm-load passes need CannotApplyfPermWhenThereIsADirectResultInputFile
            // to hold, and leave the jnl file index at its default because none is assigned here.
            tasks.Add(new ConditionalTask<SesamWindLoadcase>
            {
                If = loadCase => CannotApplyfPermWhenThereIsADirectResultInputFile(loadCase) && !loadCase.Model.ProjectSettings.CodeCheckWithSesamCore,
                Then = new FrameworkTask
                {
                    IsUlsRunWithFirstPermLoad = false,
                    IsUlsRunWithSecondPermLoad = true
                }
            });

            // Split on CodeCheckWithSesamCore like the first-perm pair, so at most one second-perm
            // step applies.
            tasks.Add(new ConditionalTask<SesamWindLoadcase>
            {
                If = loadCase => CannotApplyfPermWhenThereIsADirectResultInputFile(loadCase) && loadCase.Model.ProjectSettings.CodeCheckWithSesamCore,
                Then = new SesamCoreFixedUlsPostProcessingTask
                {
                    IsUlsRunWithSecondPermLoad = true
                }
            });

            // Add aditional tasks for project files and postprocessing
            for (var i = 0; i < noOfAdditionalFrameworkTasks; i++)
            {
                // Each extra pass adds four steps in the order Framework first perm, Framework
                // second perm, SesamCore first perm, SesamCore second perm, all with jnl file
                // index i + 1 fixed at construction.
                tasks.Add(
                    new ConditionalTask<SesamWindLoadcase>
                    {
                        If = loadCase => loadCase.RunPostProcessing && !loadCase.Model.ProjectSettings.CodeCheckWithSesamCore,
                        Then = new FrameworkTask
                            {
                                NumberOfFrameworkJnlFileToUse =i+1,
                                IsUlsRunWithFirstPermLoad = true,
                                IsUlsRunWithSecondPermLoad = false
                            }
                    });
                tasks.Add(
                    new ConditionalTask<SesamWindLoadcase>
                    {

                        If = loadCase => CannotApplyfPermWhenThereIsADirectResultInputFile(loadCase) && !loadCase.Model.ProjectSettings.CodeCheckWithSesamCore,
                        Then = new FrameworkTask
                        {
                            NumberOfFrameworkJnlFileToUse =i+1,
                            IsUlsRunWithFirstPermLoad = false,
                            IsUlsRunWithSecondPermLoad = true
                        }
                    });
                tasks.Add(
                    new ConditionalTask<SesamWindLoadcase>
                    {
                        If = loadCase => loadCase.RunPostProcessing && loadCase.Model.ProjectSettings.CodeCheckWithSesamCore,
                        Then = new SesamCoreFixedUlsPostProcessingTask
                        {
                            NumberOfSesamCoreJnlFileToUse = i+1,
                            IsUlsRunWithSecondPermLoad = false
                        }
                    });
                // Unlike the base second-perm SesamCore step, these carry an explicit jnl file
                // index, e.g. 1 for the first extra pass.
                tasks.Add(
                    new ConditionalTask<SesamWindLoadcase>
                    {
                        If = loadCase => CannotApplyfPermWhenThereIsADirectResultInputFile(loadCase) && loadCase.Model.ProjectSettings.CodeCheckWithSesamCore,
                        Then = new SesamCoreFixedUlsPostProcessingTask
                        {
                            NumberOfSesamCoreJnlFileToUse = i+1,
                            IsUlsRunWithSecondPermLoad = true
                        }
                    });
            }

            // Clean Up
            tasks.Add(CleanUpTask());

            ReportTaskCreation(tasks);

            return new CompositeExecutableTask([.. tasks]);
        }

        /// <summary>
        /// Decides whether a separate second-perm-load postprocessing pass is wanted:
        /// postprocessing must be on, the gravity or buoyancy load factor entry of the combination
        /// must yield exactly two values, and the run must not use a direct result input file. For
        /// example, a gravity entry yielding two values with postprocessing on and no direct result
        /// input file gives true; one value for both entries gives false.
        /// </summary>
        private static bool CannotApplyfPermWhenThereIsADirectResultInputFile(SesamWindLoadcase loadCase)
        {
            // The && short-circuits, so Combination is only read when RunPostProcessing is set and
            // the buoyancy entry is parsed only when the gravity entry does not give two values; a
            // null Combination at that point throws a NullReferenceException, since the
            // null-forgiving operator adds no check.
            return loadCase.RunPostProcessing &&
                   (ModelFileAccess.GetListOfEntriesAsDouble(loadCase.Combination!.LoadFactorGravity, 1).Count == 2 ||
                    ModelFileAccess.GetListOfEntriesAsDouble(loadCase.Combination.LoadFactorBuoyancy, 1).Count == 2) &&
                   loadCase.RunWillNotUseDirectResultInputFile();
        }

        /// <summary>
        /// Pile-soil pipeline: Wajac, wind merge, seismic merge, Gensod, Splice, Framework
        /// postprocessing and cleanup, seven steps in all. It ignores the extra-pass count and has
        /// no SesamCore branch, so postprocessing uses FrameworkTask with jnl file index 0 whatever
        /// CodeCheckWithSesamCore holds.
        /// </summary>
        private static IExecutableTask CreatePileSoilAnalysisTask()
        {
            ReportStartingTaskCreation(nameof(CreatePileSoilAnalysisTask));

            IExecutableTask[] tasks =
            [
                new ConditionalTask<SesamWindLoadcase>
                {
                    // No Sestra step is listed in this pipeline; Gensod and Splice follow the
                    // merge steps directly.
                    If = loadCase => loadCase.RunWajac,
                    Then = new WajacTask()
                    {
                    }
                },
                new ConditionalTask<SesamWindLoadcase>
                {
                    If = loadCase => loadCase.RunMerger,
                    Then = new WindMergeTask()
                    {
                    }
                },
                new ConditionalTask<SesamWindLoadcase>
                {
                    If = loadCase => loadCase.RunSeismicAccelerationMerger,
                    Then = new SeismicAccelerationMergeTask()
                    {
                    }
                },
                new ConditionalTask<SesamWindLoadcase>
                {
                    If = loadCase => loadCase.RunGensod,
                    Then = new GensodTask
                    {
                    }
                },
                new ConditionalTask<SesamWindLoadcase>
                {
                    If = loadCase => loadCase.RunSplice,
                    Then = new SpliceTask
                    {
                    },
                },
                new ConditionalTask<SesamWindLoadcase>
                {
                    If = loadCase => loadCase.RunPostProcessing,
                    Then = new FrameworkTask
                    {
                        NumberOfFrameworkJnlFileToUse = 0
                    }
                },
                CleanUpTask()
            ];

            ReportTaskCreation(tasks);

            // An array needs no spread and is passed to the composite directly.
            return new CompositeExecutableTask(tasks);
        }

        /// <summary>
        /// Serves both superelement IDs. The Wajac and Sestra conversion steps are gated on
        /// RunConversionToBHawC with the usual single versus multiple loads file split, then two
        /// independent Wajac/Sestra pairs follow, one for the eigenvalue load case and one for the
        /// calm-sea-gravity load case.
        /// </summary>
        private static IExecutableTask CreateBHawCAnalysisTask()
        {
            ReportStartingTaskCreation(nameof(CreateBHawCAnalysisTask));

            IExecutableTask[] tasks =
            [
                new ConditionalTask<SesamWindLoadcase>
                {
                    // The eigenvalue pair reuses CalmSeaGravityBHawCLoadCaseTask for its Wajac
                    // step; it differs from the calm-sea-gravity Wajac step only in its Name and
                    // its RunBHawCEigenvalueLoadCase predicate.
                    If = loadCase => loadCase.RunConversionToBHawC,
                    Then = new WajacForBHawCTask()
                    {
                    }
                },
                new ConditionalTask<SesamWindLoadcase>
                {
                    If = loadCase => loadCase.RunSeismicAccelerationMerger,
                    Then = new SeismicAccelerationMergeTask()
                    {
                    }
                },
                new ConditionalTask<SesamWindLoadcase>
                {
                    If = loadCase => loadCase.RunConversionToBHawC && !loadCase.UseMultipleLoadsFiles,
                    Then = new SestraForBHawCTask
                    {
                    }
                },
                new ConditionalTask<SesamWindLoadcase>
                {
                    If = loadCase => loadCase.RunConversionToBHawC && loadCase.UseMultipleLoadsFiles,
                    Then = new MLFSestraForBHawCTask()
                },
                new ConditionalTask<SesamWindLoadcase>
                {
                    If = loadCase => loadCase.RunBHawCEigenvalueLoadCase,
                    Then = new CalmSeaGravityBHawCLoadCaseTask
                    {
                        Name = "Run Superelement Eigenvalue Wajac Loadcase"
                    }
                },
                new ConditionalTask<SesamWindLoadcase>
                {
                    If = loadCase => loadCase.RunBHawCEigenvalueLoadCase,
                    Then = new SestraBHawCEigenValueLoadCaseTask
                    {
                        Name = "Run Superelement Eigenvalue Sestra Loadcase"
                    }
                },
                new ConditionalTask<SesamWindLoadcase>
                {
                    If = loadCase => loadCase.RunCalmSeaGravityBHawCLoadCase,
                    Then = new CalmSeaGravityBHawCLoadCaseTask
                    {
                        Name = "Run Superelement Special Wajac Loadcase"
                    }
                },
                new ConditionalTask<SesamWindLoadcase>
                {
                    If = loadCase => loadCase.RunCalmSeaGravityBHawCLoadCase,
                    Then = new SestraCalmSeaGravityBHawCLoadCaseTask
                    {
                        Name = "Run Superelement Special Sestra Loadcase"
                    }
                },
                CleanUpTask()
            ];

            ReportTaskCreation(tasks);

            return new CompositeExecutableTask(tasks);
        }

        /// <summary>
        /// Each converter pipeline is one conditional conversion step plus cleanup, so a load case
        /// without the matching Run flag only reaches the cleanup check.
        /// </summary>
        private static IExecutableTask CreateBladedToSinConverterTask()
        {
            ReportStartingTaskCreation(nameof(CreateBladedToSinConverterTask));
            IExecutableTask[] tasks =
            [
                new ConditionalTask<SesamWindLoadcase>
                {
                    If = loadCase => loadCase.RunBladedToSinConverter,
                    Then = new BladedToSinConverterTask
                    {
                        Name = "Convert Bladed To SIN"
                    }
                },
                CleanUpTask()
            ];
            ReportTaskCreation(tasks);
            return new CompositeExecutableTask(tasks);
        }

        /// <summary>
        /// Same two-step shape as the Bladed converter, gated on RunVtsToInterfaceConverter.
        /// </summary>
        private static IExecutableTask CreateVtsToInterfaceConverterTask()
        {
            ReportStartingTaskCreation(nameof(CreateVtsToInterfaceConverterTask));
            IExecutableTask[] tasks =
            [
                new ConditionalTask<SesamWindLoadcase>
                {
                    If = loadCase => loadCase.RunVtsToInterfaceConverter,
                    Then = new VtsToInterfaceConverterTask
                    {
                        Name = "Convert VTS/Flex To .interface"
                    }
                },
                CleanUpTask()
            ];
            ReportTaskCreation(tasks);
            return new CompositeExecutableTask(tasks);
        }

        /// <summary>
        /// Same two-step shape again, gated on RunBHawCToInterfaceConverter.
        /// </summary>
        private static IExecutableTask CreateBHawCToInterfaceConverterTask()
        {
            ReportStartingTaskCreation(nameof(CreateBHawCToInterfaceConverterTask));
            IExecutableTask[] tasks =
            [
                new ConditionalTask<SesamWindLoadcase>
                {
                    If = loadCase => loadCase.RunBHawCToInterfaceConverter,
                    Then = new BHawCToInterfaceConverterTask
                    {
                        Name = "Convert BHawC To .interface"
                    }
                },
                CleanUpTask()
            ];
            ReportTaskCreation(tasks);
            return new CompositeExecutableTask(tasks);
        }

        /// <summary>
        /// Floating pipeline: four Wasim steps, each gated by its own flag, then at most one of
        /// three steps chosen by RunSestra and RunPostProcessing. Sestra alone gives SestraTask,
        /// both give SesamCoreFatigueAnalysisTask, postprocessing alone gives
        /// SesamCorePostprocessingTask, and neither adds nothing before cleanup.
        /// </summary>
        private static IExecutableTask CreateFloatingAnalysisTask()
        {
            ReportStartingTaskCreation(nameof(CreateFloatingAnalysisTask));

            IExecutableTask[] tasks =
            [
                new ConditionalTask<SesamWindLoadcase>
                    {
                        If = loadCase => loadCase.RunFloatingWasimSetup,
                        Then = new WasimSetupTask()
                        {
                        }
                    },
                    new ConditionalTask<SesamWindLoadcase>
                    {
                        If = loadCase => loadCase.RunFloatingWasimSolve,
                        Then = new WasimSolveTask()
                        {
                        }
                    },
                    new ConditionalTask<SesamWindLoadcase>
                    {
                        If = loadCase => loadCase.RunFloatingWasimSnapshots,
                        Then = new WasimSnapshotsTask()
                        {
                        }
                    },
                    new ConditionalTask<SesamWindLoadcase>
                    {
                        If = loadCase => loadCase.RunFloatingWasimStru,
                        Then = new WasimStruTask()
                        {
                        }
                    },
                    new ConditionalTask<SesamWindLoadcase>
                    {
                        If = loadCase => loadCase.RunSestra && !loadCase.RunPostProcessing,
                        Then = new SestraTask()
                        {
                        }
                    },
                    new ConditionalTask<SesamWindLoadcase>
                    {
                        If = loadCase => loadCase.RunSestra && loadCase.RunPostProcessing,
                        Then = new SesamCoreFatigueAnalysisTask()
                        {
                        }
                    },
                    new ConditionalTask<SesamWindLoadcase>
                    {
                        If = loadCase => !loadCase.RunSestra && loadCase.RunPostProcessing,
                        Then = new SesamCorePostprocessingTask()
                        {
                        }
                    },
                    CleanUpTask()
            ];

            ReportTaskCreation(tasks);

            return new CompositeExecutableTask(tasks);
        }

        /// <summary>
        /// Repeats the four Wasim steps of the floating pipeline, then response reconstruction
        /// takes the place of the Sestra and postprocessing steps.
        /// </summary>
        private static IExecutableTask CreateFloatingResponseReconstructionAnalysisTask()
        {
            ReportStartingTaskCreation(nameof(CreateFloatingResponseReconstructionAnalysisTask));

            IExecutableTask[] tasks =
            [
                new ConditionalTask<SesamWindLoadcase>
                    {
                        // A missing General section gives false through ?? false for the
                        // reconstruction step, so that step is skipped rather than throwing.
                        If = loadCase => loadCase.RunFloatingWasimSetup,
                        Then = new WasimSetupTask()
                        {
                        }
                    },
                    new ConditionalTask<SesamWindLoadcase>
                    {
                        If = loadCase => loadCase.RunFloatingWasimSolve,
                        Then = new WasimSolveTask()
                        {
                        }
                    },
                    new ConditionalTask<SesamWindLoadcase>
                    {
                        If = loadCase => loadCase.RunFloatingWasimSnapshots,
                        Then = new WasimSnapshotsTask()
                        {
                        }
                    },
                    new ConditionalTask<SesamWindLoadcase>
                    {
                        If = loadCase => loadCase.RunFloatingWasimStru,
                        Then = new WasimStruTask()
                        {
                        }
                    },
                    new ConditionalTask<SesamWindLoadcase>
                    {
                        If = loadCase => loadCase.Model.General?.ShallRunResponseReconstruction ?? false ,
                        Then = new SesamCoreResponseReconstructionTask()
                        {
                        }
                    },
                    CleanUpTask()
            ];

            ReportTaskCreation(tasks);

            return new CompositeExecutableTask(tasks);
        }

        private static IExecutableTask CreateFloatingPrecomputeUnitResponseTask()
        {
            ReportStartingTaskCreation(nameof(CreateFloatingPrecomputeUnitResponseTask));

            IExecutableTask[] tasks =
            [
                new ConditionalTask<SesamWindLoadcase>
                {
                    // As in the reconstruction pipeline, a missing General section yields false,
                    // leaving only the cleanup check.
                    If = loadCase => loadCase.Model.General?.ShallRunPrecomputeUnitResponse ?? false,
                    Then = new SesamCorePreComputeUnitResponseTask()
                    {
                    }
                },
                CleanUpTask()
            ];

            ReportTaskCreation(tasks);

            return new CompositeExecutableTask(tasks);
        }

        /// <summary>
        /// Returns a new instance per call, so each pipeline has its own cleanup step. The inner
        /// task type is written fully qualified because inside this class the simple name
        /// CleanUpTask refers to this method.
        /// </summary>
        private static ConditionalTask<SesamWindLoadcase> CleanUpTask()
        {
            // Cleanup is skipped when CleanUpData is null, even if RunCleanUp is set.
            return new ConditionalTask<SesamWindLoadcase>
            {
                If = loadCase => loadCase.RunCleanUp && loadCase.CleanUpData != null,
                Then = new GALDALOR.Sesam.Wind.ExecutionModel.Tasks.CleanUpTask()
                {
                }
            };
        }

        /// <summary>
        /// Writes the same line to the debug log and to the console.
        /// </summary>
        private static void ReportStartingTaskCreation(string taskName)
        {
            Log.Debug($"Started {taskName}");
            Console.WriteLine($"Started {taskName}");
        }

        /// <summary>
        /// Builds a summary of the inner task names. Each element is cast to
        /// ConditionalTask&lt;SesamWindLoadcase&gt; and its Then to ExecutableTaskBase; if any cast
        /// or Name read throws, the catch writes a console notice and the message keeps its default
        /// with empty parentheses, so logging never fails the factory.
        /// </summary>
        private static void ReportTaskCreation(IEnumerable<IExecutableTask> tasks)
        {
            // Default kept when name extraction fails.
            string message = $"Created {nameof(CompositeExecutableTask)}().";
            try
            {
                // Names are joined with "; " in step order; e.g. the Bladed converter pipeline
                // starts with "Convert Bladed To SIN" followed by the cleanup task's name.
                message = $"Created {nameof(CompositeExecutableTask)}({string.Join("; ", tasks.Select(a => ((ExecutableTaskBase)((ConditionalTask<SesamWindLoadcase>)a).Then).Name))})";
            }
            catch
            {
                // Only the console gets this notice; the log still receives the default message
                // below.
                Console.WriteLine("Failed to parse composite task sub-component names!");
            }

            Log.Debug(message);
            Console.WriteLine(message);
        }
    }
}
