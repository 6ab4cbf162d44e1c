# Helper script of the Python scripting service (written from its callers).


def Copy(concept, target=None, index=-1):
    """Copies the concept to the clipboard, or into the target composite concept at the index."""
    if target is None:
        _environment().Copy(concept)
    else:
        _environment().Copy(concept, target, index)
