/*
 * Computes Bessel functions of the first kind J_nu for an integer order and a real or complex
 * argument. Arguments with magnitude up to 20 use the power series with 100 terms. Larger
 * arguments use the asymptotic expansion with 20 terms, with A supplying its coefficients. The
 * real overload takes the complex path and keeps the real part.
 */
using MathNet.Numerics;
using System;
using System.Numerics;

namespace ZALNERO.Spirit.SpiritHardware.WidebandCalibration
{
    public class Bessel
    {
        private const int DefaultIterationsSmallValues = 100;
        private const int DefaultIterationsLargeValues = 20;
        private const int SmallValueLimit = 20;

        public static double BesselJ(int nu, double x)
        {
            return BesselJ(nu, new Complex(x, 0)).Real;
        }

        public static Complex BesselJ(int nu, Complex z)
        {
            if (IsSmall(z))
            {
                return BesselJSmall(nu, z, DefaultIterationsSmallValues);
            }
            return BesselJLarge(nu, z, DefaultIterationsLargeValues);
        }

        private static bool IsSmall(Complex value)
        {
            return value.Magnitude <= SmallValueLimit;
        }

        private static Complex BesselJSmall(int nu, Complex x, int iterations = DefaultIterationsSmallValues)
        {
            // The series is J_nu(x) = (x/2)^nu · Σ (−x²/4)^k / (k!·(nu+k)!); at the last term nu+k
            // reaches nu+99.
            var BeginTerm = (x / 2).Power(nu);
            var Sum = new Complex(0, 0);
            for (var k = 0; k < iterations; k++)
            {
                var NumeratorFactorial = ((0 - (x.Power(2))) / 4).Power(k);
                var DenominatorFactorial = SpecialFunctions.Factorial(k);
                var ExponentFactorial = SpecialFunctions.Factorial(nu + k);
                Sum = Sum + (NumeratorFactorial / DenominatorFactorial / ExponentFactorial);
            }
            return BeginTerm * Sum;
        }

        private static Complex BesselJLarge(int nu, Complex z, int iterations = DefaultIterationsLargeValues)
        {
            if (z.Real < 0)
            {
                // Uses J_nu(−z) = (−1)^nu·J_nu(z) so that the expansion is evaluated in the right
                // half-plane.
                return Math.Pow(-1, nu) * BesselJLarge(nu, -z, iterations);
            }
            var phi = z - new Complex(nu * Math.PI / 2 + Math.PI / 4, 0);
            var ProductTerm = (new Complex(2 / Math.PI, 0) / z).Power(0.5);
            var Sum1 = new Complex(0, 0);
            var Sum2 = new Complex(0, 0);
            for (var k = 0; k < iterations; k++)
            {
                // Sum1 and Sum2 are the even and odd parts of the expansion, combined as
                // sqrt(2/(πz))·(cos φ·Sum1 − sin φ·Sum2) with φ = z − nuπ/2 − π/4.
                Sum1 = Sum1 + new Complex(Math.Pow(-1, k) * A(2 * k, nu), 0) / (z.Power(2 * k));
                Sum2 = Sum2 + new Complex(Math.Pow(-1, k) * A(2 * k + 1, nu), 0) / (z.Power(2 * k + 1));
            }
            var sinSum = Trig.Cos(phi) * Sum1;
            var cosSum = Trig.Sin(phi) * Sum2;
            return ProductTerm * (sinSum - cosSum);
        }

        private static double A(int k, int nu)
        {
            if (k == 0)
            {
                return 1;
            }
            double ANumerator = 1;
            for (int i = 1; i <= k; i++)
            {
                // The coefficient is Π(4nu² − (2i−1)²) / (k!·8^k). For nu = 0 this gives A(1) =
                // −1/8 and A(2) = (−1)(−9)/(2·64) = 9/128.
                ANumerator = ANumerator * (4 * nu * nu - Math.Pow(2 * i - 1, 2));
            }
            return ANumerator / SpecialFunctions.Factorial(k) / Math.Pow(8, k);
        }
    }
}
