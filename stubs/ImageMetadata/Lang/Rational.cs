// Replacement for MiroVel.ImageMetadata (not served): a rational EXIF value.
using System;

namespace MiroVel.ImageMetadata.Lang
{
    /// <summary>
    /// 分数值, 文字形式为 "分子/分母"
    /// </summary>
    public class Rational
    {
        private readonly long numerator;
        private readonly long denominator;

        public Rational(long numerator, long denominator)
        {
            this.numerator = numerator;
            this.denominator = denominator;
        }

        /// <summary>
        /// 从 ToString() 的文字还原
        /// </summary>
        public Rational(string value)
        {
            string[] parts = value.Split('/');
            numerator = long.Parse(parts[0]);
            denominator = parts.Length > 1 ? long.Parse(parts[1]) : 1;
        }

        public override string ToString()
        {
            return numerator + "/" + denominator;
        }
    }
}
