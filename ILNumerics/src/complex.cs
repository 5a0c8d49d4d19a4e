/*
 * Double-precision complex value type for the array library, with public real and imag fields,
 * arithmetic operators, equality, text formatting and elementary functions on principal branches.
 * The implicit conversion from double lets real literals mix with complex operands, as in 1 - a *
 * a or complex p = 1. Abs, Sqrt and Log are the building blocks of Asin, Atan and Pow, so their
 * branch and sign handling carries through to those.
 */
using System;
using System.Globalization;

namespace ILNumerics
{
    public struct complex : IEquatable<complex>
    {
        public double real;
        public double imag;

        public complex(double real, double imag) { this.real = real; this.imag = imag; }

        public static readonly complex i = new complex(0, 1);
        public static readonly complex INF = new complex(double.PositiveInfinity, double.PositiveInfinity);

        public static implicit operator complex(double d) => new complex(d, 0);

        public static complex operator +(complex a, complex b) => new complex(a.real + b.real, a.imag + b.imag);
        public static complex operator -(complex a, complex b) => new complex(a.real - b.real, a.imag - b.imag);
        public static complex operator -(complex a) => new complex(-a.real, -a.imag);
        /// <summary>
        /// Uses (a+bi)(c+di) = (ac - bd) + (ad + bc)i.
        /// </summary>
        public static complex operator *(complex a, complex b) =>
            new complex(a.real * b.real - a.imag * b.imag, a.real * b.imag + a.imag * b.real);

        /// <summary>
        /// For example, 1 / (1 + i) takes the first branch with r = 1 and d = 2, giving 0.5 - 0.5i.
        /// </summary>
        public static complex operator /(complex a, complex b)
        {
            // Smith's method keeps intermediate values in range.
            if (Math.Abs(b.real) >= Math.Abs(b.imag))
            {
                // A real divisor divides each part directly; a zero divisor gives IEEE infinities
                // or NaN.
                if (b.imag == 0) return new complex(a.real / b.real, a.imag / b.real);
                double r = b.imag / b.real, d = b.real + b.imag * r;
                return new complex((a.real + a.imag * r) / d, (a.imag - a.real * r) / d);
            }
            else
            {
                double r = b.real / b.imag, d = b.imag + b.real * r;
                return new complex((a.real * r + a.imag) / d, (a.imag * r - a.real) / d);
            }
        }

        /// <summary>
        /// Compares doubles, so a NaN part makes a value unequal to itself, and 0 equals -0.
        /// </summary>
        public static bool operator ==(complex a, complex b) => a.real == b.real && a.imag == b.imag;
        public static bool operator !=(complex a, complex b) => !(a == b);
        public bool Equals(complex o) => this == o;
        public override bool Equals(object obj) => obj is complex c && this == c;
        public override int GetHashCode() => real.GetHashCode() ^ (imag.GetHashCode() * 31);

        public override string ToString()
        {
            // The sign is taken from imag, including negative zero, so (1.5, -2) prints as 1.5-2i.
            string s = Negative(imag) ? "-" : "+";
            return real.ToString("G6", CultureInfo.CurrentCulture) + s
                + Math.Abs(imag).ToString("G6", CultureInfo.CurrentCulture) + "i";
        }

        /// <summary>
        /// 1 / -0.0 is negative infinity, which tells -0 apart from +0.
        /// </summary>
        static bool Negative(double x) => x < 0 || (x == 0 && 1 / x < 0);

        public static double Abs(complex a)
        {
            double x = Math.Abs(a.real), y = Math.Abs(a.imag);
            // Infinity is checked first because inf / inf below would give NaN.
            if (double.IsInfinity(x) || double.IsInfinity(y)) return double.PositiveInfinity;
            double m = Math.Max(x, y), n = Math.Min(x, y);
            if (m == 0) return 0;
            // Dividing by the larger part keeps the squaring from overflowing. For 3+4i, m = 4 and
            // q = 0.75, giving 4 * 1.25 = 5.
            double q = n / m;
            return m * Math.Sqrt(1 + q * q);
        }

        public static complex Conj(complex a) => new complex(a.real, -a.imag);

        // Principal root: real part >= 0; the sign of a zero imaginary part picks the side of the cut.
        public static complex Sqrt(complex a)
        {
            // A zero argument keeps the sign of its imaginary part.
            if (a.real == 0 && a.imag == 0) return new complex(0, a.imag);
            double t = Math.Sqrt((Math.Abs(a.real) + Abs(a)) / 2);
            if (a.real >= 0) return new complex(t, a.imag / (2 * t));
            // For -4 + 0i, t = 2 and the result is 0 + 2i; with a -0 imaginary part it is 0 - 2i.
            return new complex(Math.Abs(a.imag) / (2 * t), Negative(a.imag) ? -t : t);
        }

        public static complex Exp(complex a)
        {
            double e = Math.Exp(a.real);
            // A real argument keeps its imaginary zero and its sign. This also avoids infinity
            // times sin 0 giving NaN when e overflows.
            if (a.imag == 0) return new complex(e, a.imag);
            return new complex(e * Math.Cos(a.imag), e * Math.Sin(a.imag));
        }

        /// <summary>
        /// The angle comes from Math.Atan2, so the cut lies on the negative real axis and the sign
        /// of a zero imaginary part picks its side.
        /// </summary>
        public static complex Log(complex a) => new complex(Math.Log(Abs(a)), Math.Atan2(a.imag, a.real));

        public static complex Sin(complex a) =>
            new complex(Math.Sin(a.real) * Math.Cosh(a.imag), Math.Cos(a.real) * Math.Sinh(a.imag));

        public static complex Cos(complex a) =>
            new complex(Math.Cos(a.real) * Math.Cosh(a.imag), -Math.Sin(a.real) * Math.Sinh(a.imag));

        public static complex Tan(complex a)
        {
            // The arguments of sinh and cosh below are 2 * imag and near overflow for large imag,
            // while tan is already ±i to double precision, so that limit is returned.
            if (Math.Abs(a.imag) > 350) return new complex(0, Math.Sign(a.imag));
            double d = Math.Cos(2 * a.real) + Math.Cosh(2 * a.imag);
            return new complex(Math.Sin(2 * a.real) / d, Math.Sinh(2 * a.imag) / d);
        }

        // asin z = -i log(iz + sqrt(1 - z*z)); asin(x > 1) = pi/2 - i acosh(x), the limit for a
        // lossy n + ik (rho/n then has Im < 0): cos of it is +i sinh, so fields beyond total
        // internal reflection decay (the program's d3 and R, T rely on that side).
        public static complex Asin(complex a)
        {
            // iz is (-imag, real). Multiplying the logarithm x + iy by -i gives y - ix.
            complex s = Sqrt(1 - a * a);
            complex l = Log(new complex(-a.imag + s.real, a.real + s.imag));
            return new complex(l.imag, -l.real);
        }

        // atan z = (i/2) (log(1 - iz) - log(1 + iz)), principal value.
        public static complex Atan(complex a)
        {
            // 1 - iz is (1 + imag, -real) and 1 + iz is (1 - imag, real); multiplying d by i/2
            // gives (-d.imag / 2, d.real / 2).
            complex d = Log(new complex(1 + a.imag, -a.real)) - Log(new complex(1 - a.imag, a.real));
            return new complex(-d.imag / 2, d.real / 2);
        }

        public static complex Pow(complex a, complex b)
        {
            // Integer exponents up to 64 in magnitude use repeated squaring and avoid Log. For n =
            // 5 (binary 101), r picks up a and a^4. An exponent of 0 returns 1, even for a zero
            // base.
            if (b.imag == 0 && b.real == Math.Round(b.real) && Math.Abs(b.real) <= 64)
            {
                int n = (int)Math.Abs(b.real);
                complex r = 1, p = a;
                for (; n > 0; n >>= 1, p = p * p)
                    if ((n & 1) != 0) r = r * p;
                return b.real < 0 ? 1 / r : r;
            }
            // A zero base gives 0 for a positive real exponent part and NaN otherwise, since
            // Log(0) is not finite.
            if (a.real == 0 && a.imag == 0) return b.real > 0 ? new complex(0, 0) : new complex(double.NaN, double.NaN);
            // All other cases take the principal value through Log.
            return Exp(b * Log(a));
        }
    }
}
