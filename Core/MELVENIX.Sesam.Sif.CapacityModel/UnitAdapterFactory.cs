/*
 * Creates IUnitAdapter instances as UnitAdapterQuantityTypes. They use either the quantity type
 * settings passed in or settings made by SettingQuantityTypesFactory.Create.
 */
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    public static class UnitAdapterFactory
    {
        public static IUnitAdapter Create( ISettingQuantityTypes settingQuantityTypes )
        {
            return new UnitAdapterQuantityTypes( settingQuantityTypes );
        }
        public static IUnitAdapter Create( )
        {
            return new UnitAdapterQuantityTypes( SettingQuantityTypesFactory.Create( ) );
        }
    }
}
