# Helper script of the Python scripting service (written from its callers).


def Paste(target):
    """Pastes the copied concepts into the target composite concept."""
    _environment().Paste(target)
