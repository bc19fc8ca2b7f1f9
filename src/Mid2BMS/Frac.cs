using System;

namespace Mid2BMS
{
    /// <summary>
    /// A fraction n/d kept in lowest terms with a positive denominator: a position inside a bar
    /// (0 is the bar's start) or seconds per beat (60/BPM).
    /// </summary>
    public class Frac : IComparable<Frac>
    {
        public long n;
        public long d;

        public Frac(long n, long d)
        {
            long g = Gcd(Math.Abs(n), Math.Abs(d));
            if (g == 0)
            {
                g = 1;
            }
            if (d < 0)
            {
                g = -g;
            }
            this.n = n / g;
            this.d = d / g;
        }

        static long Gcd(long a, long b)
        {
            while (b != 0)
            {
                long r = a % b;
                a = b;
                b = r;
            }
            return a;
        }

        public int CompareTo(Frac other)
        {
            return (n * other.d).CompareTo(other.n * d);
        }

        public static implicit operator Frac(int value)
        {
            return new Frac(value, 1);
        }

        public static explicit operator double(Frac f)
        {
            return (double)f.n / f.d;
        }

        public static double operator *(Frac f, double value)
        {
            return (double)f * value;
        }
    }
}
