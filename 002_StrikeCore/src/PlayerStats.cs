/*
 * Collects a player's per-song counters as public fields and derives totals from them. TotalScore
 * adds the solo score, IsFC requires a non-zero combo equal to totalNotes, and Accuracy truncates
 * a percentage into a byte.
 */
namespace StrikeCore
{
    public class PlayerStats
    {
        public int score;
        public int soloScore;

        public int combo;
        public int overstrums;

        public int noteScore;
        public int sustainScore;
        public int comboScore;

        public int starPowerScore;

        public int notesHit;
        public int totalNotes;

        public int starPowersHit;
        public int totalStarPowers;
        public int starPowerAccrued;

        public int activations;
        public int timeInSP;

        public int fretsBetweenNotes;
        public int ghostNotes;
        public int ghostNotesTotal;

        public int accentNotes;
        public int accentNotesTotal;

        public int chartBaseScore;

        public SectionNotesInfo[] sectionNotesInfo;
        public int stars;

        public bool versusWinner;

        public bool isRemotePlayer;

        public int TotalScore => score + soloScore;

        public bool IsFC => combo == totalNotes && combo > 0;

        /// <summary>
        /// With 2 of 3 notes hit, 2/3*100 is 66.67, which the cast cuts to 66; with no notes the
        /// result is 0.
        /// </summary>
        public byte Accuracy => (byte) (totalNotes > 0 ? (float) notesHit / totalNotes * 100 : 0);

        public string AccuracyString => $"{Accuracy}%";

        public float AvgMultiplier
        {
            get
            {
                if (score <= 0)
                {
                    return 0f;
                }

                // Only score is checked before this float division; for example, score 3000 over
                // chartBaseScore 1500 gives 2.0.
                return (float) score / chartBaseScore;
            }
        }
    }
}
