# Helper script of the Python scripting service (written from its callers).


def CloseWorkspace():
    """Closes the current workspace."""
    _environment().CloseWorkspace()
