# Helper script of the Python scripting service (written from its callers).


def SaveWorkspace():
    """Saves the current workspace."""
    _environment().SaveWorkspace()
