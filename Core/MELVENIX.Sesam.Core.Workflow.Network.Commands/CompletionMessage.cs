/*
 * Empty marker type; its arrival makes a reduction node reduce its cache.
 */
namespace MELVENIX.Sesam.Core.Workflow.Network.Commands;

public class CompletionMessage;
