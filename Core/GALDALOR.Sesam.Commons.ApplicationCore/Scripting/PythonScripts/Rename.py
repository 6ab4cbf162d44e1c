# Helper script of the Python scripting service (written from its callers).


def Rename(concept, name):
    """Renames the concept and returns it."""
    return _environment().Rename(concept, name)
