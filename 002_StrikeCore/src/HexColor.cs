/*
 * Represents an immutable 24-bit RGB color that can be built from unit-range floats, from raw
 * bytes or from a '#'-prefixed hex string, and can be written back out as a six-digit hex string.
 * StringUtils parses and formats each two-character pair, so FromHexString and ToHexString use the
 * same digit layout. Equality and hashing compare all three channels.
 */
using System;

namespace StrikeCore {
    public readonly struct HexColor : IEquatable<HexColor> {
        public readonly byte Red;
        public readonly byte Green;
        public readonly byte Blue;

        public HexColor(float red, float green, float blue) {
            if(red > 1.0f || red < 0f) {
                throw new ArgumentException("Argument red must be in the range 0.0f - 1.0f");
            }

            if(green > 1.0f || green < 0f) {
                throw new ArgumentException("Argument green must be in the range 0.0f - 1.0f");
            }

            if(blue > 1.0f || blue < 0f) {
                throw new ArgumentException("Argument blue must be in the range 0.0f - 1.0f");
            }

            // Scaling truncates toward zero, so 1.0f maps to 255, while 0.5f gives 127.5 and
            // stores 127.
            this.Red = (byte)(red * 255);
            this.Green = (byte)(green * 255);
            this.Blue = (byte)(blue * 255);
        }

        public HexColor(byte red, byte green, byte blue) {
            this.Red = red;
            this.Green = green;
            this.Blue = blue;
        }

        public static HexColor FromHexString(string hexStr) {
            var hex = hexStr.AsSpan();

            if(hex[0] != '#') {
                throw new ArgumentException("Argument hexStr string must start with # character");
            }

            var nl = hex.Length - 1;

            // nl counts the digits after '#'. A count of 2 gives red only, 4 gives red and green,
            // and 6 gives all three. Counts of 0, 1, 3 and 5 are rejected. Longer strings are
            // accepted, and any digits past the sixth are ignored.
            if(nl <= 1 || nl == 3 || nl == 5) {
                throw new ArgumentException("Argument hexStr Invalid string length");
            }

            hex = hex.Slice(1);
            // Channels that the string does not cover stay 0, so '#ff' yields red 255, green 0 and
            // blue 0.
            byte red = 0;
            byte green = 0;
            byte blue = 0;

            if(nl >= 2) {
                red = StringUtils.HexPairToByte(hex.Slice(0, 2));
            }

            if(nl >= 4) {
                green = StringUtils.HexPairToByte(hex.Slice(2, 2));
            }

            if(nl >= 6) {
                blue = StringUtils.HexPairToByte(hex.Slice(4, 2));
            }

            return new HexColor(red, green, blue);
        }

        public static string ToHexString(HexColor color, bool includeHash = true) {
            // The buffer always holds the hash plus six digits. Leaving out the hash only slices
            // off the first character.
            Span<char> hex = stackalloc char[7];
            hex[0] = '#';
            (hex[1], hex[2]) = StringUtils.ByteToHexChars(color.Red);
            (hex[3], hex[4]) = StringUtils.ByteToHexChars(color.Green);
            (hex[5], hex[6]) = StringUtils.ByteToHexChars(color.Blue);

            return new string(includeHash ? hex : hex.Slice(1));
        }

        public static bool operator ==(HexColor lhs, HexColor rhs) {
            return lhs.Equals(rhs);
        }

        public static bool operator !=(HexColor lhs, HexColor rhs) {
            return !lhs.Equals(rhs);
        }

        public bool Equals(HexColor other) {
            return Red == other.Red && Blue == other.Blue && Green == other.Green;
        }

        public override bool Equals(object obj) {
            // This routes through ==, which calls the typed Equals, so boxed and unboxed
            // comparisons agree.
            return obj is HexColor color && this == color;
        }

        public override int GetHashCode() {
            var hashCode = -257619048;
            unchecked {
                hashCode = hashCode * -1521134295 + Red.GetHashCode();
                hashCode = hashCode * -1521134295 + Blue.GetHashCode();
                hashCode = hashCode * -1521134295 + Green.GetHashCode();
            }

            return hashCode;
        }
    }
}
