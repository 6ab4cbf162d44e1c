/*
 * Contract for objects that activate their options through one parameterless call.
 */
namespace MELVENIX.ApplicationVersionManager.Core.Log
{
    interface IOptionHandler
    {
        void ActivateOptions();
    }
}
