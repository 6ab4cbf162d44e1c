# Helper script of the Python scripting service (written from its callers): the reference
# function that recorded scripts use.


def FindConcept(path):
    """The concept at the workspace path, e.g. FindConcept("/Workspace/Folder/Plot")."""
    return _environment().Reference(path)
