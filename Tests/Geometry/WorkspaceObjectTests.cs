/*
 * Checks two helpers of concept code: the reference list a workspace builds for a concept type,
 * and a ValidationMethod attribute that calls the method it names for the property.
 */
using GALDALOR.Sesam.Commons.ConceptCore;
using Xunit;

namespace Tests.Geometry;

/// <summary>060's WorkspaceObject over a workspace with concepts.</summary>
[Collection("UnitProvider.Default")]
public class WorkspaceObjectTests
{
    [Fact]
    public void ReferenceListForAVisibleListHoldsEveryConceptThenTheEmptyReference()
    {
        var workspace = new Workspace();
        var rao = new Plot(workspace, "Rao");
        var motion = new Plot(workspace, "Motion");

        // includeEmpty appends the null reference through 025's ListExtensions.Concat.
        var references = workspace.CreateReferenceList<Plot>().ToList();

        // The plots come in the order they were made, with the empty reference last.
        Assert.Equal([rao, motion, null], references.Select(r => r.Value));
    }

    [Fact]
    public void ValidationMethodWithOneStringParameterGetsTheNameOfTheValidatedNumber()
    {
        var results = new List<System.ComponentModel.DataAnnotations.ValidationResult>();

        // Validates the value 3 for Count on a Counted instance; the attribute's method decides
        // the result.
        var valid = System.ComponentModel.DataAnnotations.Validator.TryValidateProperty(3, new(new Counted()) { MemberName = nameof(Counted.Count) }, results);

        Assert.False(valid);
        // The method got "Count" as its propertyName, giving "Count" + " is checked".
        Assert.Equal("Count is checked", Assert.Single(results).ErrorMessage);
    }

    public class Counted
    {
        [ValidationMethod(nameof(ValidateCount))]
        public int Count { get; set; }

        /// <summary>
        /// A non-null ValidationResult means failure, so every value fails here.
        /// </summary>
        private System.ComponentModel.DataAnnotations.ValidationResult ValidateCount(string propertyName) => new(propertyName + " is checked");
    }
}
