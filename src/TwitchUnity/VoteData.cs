/*
 * Holds the yes and no vote counts and scores for one voting subject, with totals and the yes
 * share of the score.
 */
namespace TwitchUnity {
    public class VoteData {
        public int yesVotes;
        public int yesScore;
        public int noVotes;
        public int noScore;
        public int totalJoined;
        public string displayName;
        public bool yesVote;

        public int GetTotalVotes { get { return yesVotes + noVotes; } }
        public int GetTotalScore { get { return yesScore + noScore; } }
        /// <summary>
        /// yesScore 3 and noScore 1 give 0.75; with no score at all it returns 0 rather than
        /// dividing by zero.
        /// </summary>
        public float GetCurrentYesRatio {
            get {
                var totalScore = GetTotalScore;
                return (totalScore > 0) ? ((float)yesScore / (float)totalScore) : 0f;
            }
        }

        /// <summary>
        /// Clears only the counts and scores; totalJoined, displayName and yesVote keep their
        /// values.
        /// </summary>
        public void ResetVotes() {
            yesVotes = 0;
            yesScore = 0;
            noVotes = 0;
            noScore = 0;
        }
    }
}
