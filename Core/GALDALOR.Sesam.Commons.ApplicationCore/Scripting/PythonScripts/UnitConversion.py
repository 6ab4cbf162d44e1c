# Helper script of the Python scripting service (written from its callers): quantities with units.
# The service binds __quantity_provider__ before running this script.


def Unit(symbol):
    """The unit quantity of a symbol, e.g. 2.5 * Unit('m')."""
    return __quantity_provider__.FindUnit(symbol)
