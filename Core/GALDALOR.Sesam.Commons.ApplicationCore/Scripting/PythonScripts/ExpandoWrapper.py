# Helper script of the Python scripting service (written from its callers): the wrapper class
# that BindWrappedVariable puts around a .NET dictionary-like object (an ExpandoObject), so that
# its entries read as attributes, e.g. dlc.Name.


class ExpandoWrapper(object):
    def __init__(self, values):
        object.__setattr__(self, "_values", values)

    def __getattr__(self, name):
        values = object.__getattribute__(self, "_values")
        if values.ContainsKey(name):
            return values[name]
        raise AttributeError(name)

    def __setattr__(self, name, value):
        object.__getattribute__(self, "_values")[name] = value
