/*
 * Pairs a file name with a section name as one value key, so two keys with equal strings compare
 * equal and hash alike in dictionaries or sets.
 */
namespace StrikeCore {
    public readonly struct SectionKey : System.IEquatable<SectionKey> {
        public readonly string FileName;
        public readonly string SectionName;


        public SectionKey(string fileName, string sectionName) {
            this.FileName = fileName;
            this.SectionName = sectionName;
        }

        public override bool Equals(object obj) {
            return obj is SectionKey key && this.Equals(key);
        }

        public bool Equals(SectionKey other) {
            return this.FileName == other.FileName && this.SectionName == other.SectionName;
        }

        public override int GetHashCode() {
            unchecked {
                int hash = 17;
                // Both strings are mixed in with the 17/23 multiply-add scheme, so swapping the
                // file and section names gives a different hash.
                hash = hash * 23 + FileName.GetHashCode();
                hash = hash * 23 + SectionName.GetHashCode();

                return hash;
            }
        }

        public override string ToString() {
            return this.FileName + " " + this.SectionName;
        }
    }
}
