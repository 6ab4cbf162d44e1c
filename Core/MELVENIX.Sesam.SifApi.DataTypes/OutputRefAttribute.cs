using System;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// AllowMultiple lets one property list several output card types, one attribute per type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    internal sealed class OutputRefAttribute : Attribute
    {
        private readonly Type _typeOfCard;

        /// <summary>
        /// Initializes a new instance of the <see cref="OutputRefAttribute" /> class.
        /// </summary>
        /// <param name="type">The type.</param>
        public OutputRefAttribute(Type type)
        {
            _typeOfCard = type;
        }

        /// <summary>
        /// Gets the type of card.
        /// </summary>
        /// <value>
        /// The type of card.
        /// </value>
        public Type TypeOfCard { get { return _typeOfCard; } }
    }
}
