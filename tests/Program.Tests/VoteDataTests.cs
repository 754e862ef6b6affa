/*
 * With 3 yes votes scored 30 and 1 no vote scored 10, the yes ratio is 0.75, and ResetVotes clears
 * votes and the ratio but keeps totalJoined.
 */
using TwitchUnity;
using Xunit;

namespace Program.Tests
{
    public class VoteDataTests
    {
        [Fact]
        public void YesRatioComesFromScoresAndResetKeepsWhoJoined()
        {
            VoteData votes = new VoteData { yesVotes = 3, yesScore = 30, noVotes = 1, noScore = 10, totalJoined = 4 };
            Assert.Equal(0.75f, votes.GetCurrentYesRatio);

            votes.ResetVotes();

            Assert.Equal(0f, votes.GetCurrentYesRatio);
            Assert.Equal(0, votes.GetTotalVotes);
            Assert.Equal(4, votes.totalJoined);
        }
    }
}
