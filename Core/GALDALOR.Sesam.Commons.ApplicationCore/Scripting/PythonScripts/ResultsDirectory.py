# Helper script of the Python scripting service (written from its callers).


def ResultsDirectory(concept):
    """The folder that a concept writes its result files to."""
    return concept.GetPhysicalPath()
