/*
 * Mutable record struct that carries a result point number, a principal stress component and an
 * array of damage values. Deconstruct returns the three values in constructor order.
 */
namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    public record struct ElementDamageResult
    {
        private int resultPointNumber;
        private int principalStressComponent;
        private double[] damageValues;

        public ElementDamageResult(int ResultPointNumber, int PrincipalStressComponent, double[] DamageValues)
        {
            this.resultPointNumber = ResultPointNumber;
            this.principalStressComponent = PrincipalStressComponent;
            // The array is stored by reference, so changes made through the caller's array show
            // here. The generated record equality also compares the array by reference.
            this.damageValues = DamageValues;
        }

        public int ResultPointNumber { readonly get => this.resultPointNumber; set => this.resultPointNumber = value; }

        public int PrincipalStressComponent { readonly get => this.principalStressComponent; set => this.principalStressComponent = value; }

        public double[] DamageValues { readonly get => this.damageValues; set => this.damageValues = value; }

        public readonly void Deconstruct(out int ResultPointNumber, out int PrincipalStressComponent, out double[] DamageValues)
        {
            ResultPointNumber = this.ResultPointNumber;
            PrincipalStressComponent = this.PrincipalStressComponent;
            DamageValues = this.DamageValues;
        }
    }
}
