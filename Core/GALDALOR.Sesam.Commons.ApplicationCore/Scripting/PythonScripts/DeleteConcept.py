# Helper script of the Python scripting service (written from its callers).


def Delete(concept):
    """Deletes the concept from its workspace."""
    _environment().Delete(concept)
