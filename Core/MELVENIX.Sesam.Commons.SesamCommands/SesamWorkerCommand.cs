using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;

using GALDALOR.Sesam.Commons.ExecutionModel;

namespace MELVENIX.Sesam.Commons.SesamCommands;

/// <summary>
/// Abstract class to be inherited by all Sesam Commands.
/// </summary>
public abstract class SesamWorkerCommand<T> : ExecutableCommandBase where T : SesamExecutableContext, new()
{
    /// <summary>
    /// Gets or sets the template input file.
    /// </summary>
    /// <value>
    /// The template input file.
    /// </value>
    [DataMember]
    public string TemplateInputFile { get; set; }

    /// <summary>
    /// Gets or sets the name of the input file.
    /// </summary>
    /// <value>
    /// The name of the input file.
    /// </value>
    [DataMember]
    public string InputFileName { get; set; }

    /// <summary>
    /// Gets or sets the name of the fem file.
    /// </summary>
    /// <value>
    /// The name of the fem file.
    /// </value>
    [DataMember]
    public string FemFileName { get; set; }

    /// <summary>
    /// Gets or sets the parameters. 
    /// </summary>
    /// <value>
    /// The parameters.
    /// </value>
    [DataMember]
    public Dictionary<string, string> Parameters { get; set; }

        
    /// <summary>
    /// Generates the input file from string content.
    /// </summary>
    /// <param name="directory">The directory.</param>
    /// <param name="fileName">Name of the file.</param>
    /// <param name="content">The content.</param>
    /// <returns>The full path to the generated file.</returns>
    protected string GenerateFileFromContent(string directory, string fileName, string content)
    {
        // Overwrites any existing file of the same name.
        string filePath = Path.Combine(directory, fileName);
        File.WriteAllText(filePath, content);
        return filePath;
    }

    /// <inheritdoc />
    public override object GetTaskInput(object data = null)
    {
        // A template is only filled when both the template name and the parameters are set;
        // otherwise no input file is written and only the context is returned.
        if (TemplateInputFile != null && Parameters != null)
        {
            Console.WriteLine($"Updating template file {TemplateInputFile} in folder {GetWorkingDirectory()} with parameters {string.Join(", ", Parameters.Select(x => { return x.Key + "=" + x.Value; }))}.");
            // The template is read from the working directory, so a relative TemplateInputFile is
            // resolved there, not against the process directory.
            var inputFileContent = InputFile.FillTemplate(File.ReadAllText(Path.Combine(GetWorkingDirectory(), TemplateInputFile)), Parameters);
            // The filled file is written to the working directory under InputFileName, overwriting
            // an earlier one.
            GenerateFileFromContent(GetWorkingDirectory(), InputFileName, inputFileContent);
            Console.WriteLine($"{InputFileName} written");
        }

        // The context carries the arguments and resolved working directory to the task; new T() is
        // allowed by the constraint on T.
        return new T
        {
            Arguments = this.Arguments,
            WorkingDirectory = this.GetWorkingDirectory()
        };
    }

    /// <inheritdoc />
    public override object GetTaskResult(object data = null)
    {
        return null;
    }
}
