/*
 * Data-contract pairing of a command id with a result object. The command field carries no
 * DataMember, so after deserialization Command is null and only CommandId remains.
 */
using System.Runtime.Serialization;

namespace MELVENIX.Sesam.Core.FatigueAnalysis;

[DataContract]
public class CommandResult
{
    [DataMember]
    public string CommandId { get; set; }
    [DataMember]
    public object Result { get; set; }

    IExecutionAction command;

    public CommandResult() { }

    public CommandResult(IExecutionAction command, object result)
    {
        this.command = command;
        Result = result;
        CommandId = command.Id;
    }

    public IExecutionAction Command => command;
}
