/*
 * A property attribute that records the card types the property refers to. The params constructor
 * keeps the given array, so passing no arguments yields an empty array.
 */
using System;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [AttributeUsage(AttributeTargets.Property)]
    internal sealed class InputRefAttribute : Attribute
    {
        private readonly Type[] _typesOfCards;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="typesOfCards">The types of cards.</param>
        public InputRefAttribute(params Type[] typesOfCards)
        {
            _typesOfCards = typesOfCards;
        }

        public Type[] TypesOfCards
        {
            get { return _typesOfCards; }
        }
    }
}
