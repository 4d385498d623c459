/*
 * Tests QuickSIN scoring. In each sentence, the words marked with & can be scored, and scored
 * words are kept as bits in a mask. A point sums its sentences into a score, from which SNR loss
 * and a severity band follow. Word splitting and cloning are also checked, including which parts a
 * clone copies and which it shares.
 */
using System.Linq;
using Common.Data.Aud.Common;
using Common.Data.Aud.QuickSin;
using Common.Data.Common;
using Common.Interfaces.Enums;
using Xunit;

namespace Common.Data.Tests.Models
{
    public class QuickSinTests
    {
        [Fact]
        public void WordMarksSumToScoreAndSnrLoss()
        {
            var session = new Session(ModuleId.Audiometry, Earside.Right, null, null);
            var dataSet = session.GetDataSet<QuickSinDataSet>(TestId.QuickSIN);
            var point = new QuickSinDataPoint { Earside = Earside.Right };
            dataSet.Data.Add(point);
            // The first sentence has four scoreable words and the second has one.
            var first = new QuickSinSentenceData("&A &b &c &d e");
            var second = new QuickSinSentenceData("&F g");
            point.Sentences.Add(first);
            point.Sentences.Add(second);

            // Setting bits 0, 1 and 3 and then clearing bit 1 leaves 0b1001.
            first.SetScore(0, true);
            first.SetScore(1, true);
            first.SetScore(3, true);
            first.SetScore(1, false);
            Assert.Equal(0b1001, first.ScoreMask);
            Assert.True(first.IsScored);
            // Assigning a score of 18 makes index 17 read as scored and index 18 not.
            second.Score = 18;
            Assert.True(second.GetScore(17));
            Assert.False(second.GetScore(18));

            // 2 + 18 = 20. An SNR loss of 5.5 equals 25.5 - 20, which falls in the Mild band.
            Assert.Equal(20, point.Score);
            Assert.Equal(5.5, point.SnrLoss);
            Assert.Equal(QuickSinSeverity.Mild, point.Severity);
            // Clearing the second sentence removes its 18, leaving 2.
            second.Clear();
            Assert.Equal(2, point.Score);
        }

        /// <summary>
        /// Every case fits SNR loss = 25.5 - score: 2.5 is Normal, 3 is Mild, 7 is Moderate and 15
        /// is Severe.
        /// </summary>
        [Theory]
        [InlineData(23, QuickSinSeverity.Normal)]
        [InlineData(22.5, QuickSinSeverity.Mild)]
        [InlineData(18.5, QuickSinSeverity.Moderate)]
        [InlineData(10.5, QuickSinSeverity.Severe)]
        public void SeverityBandsStartAtThreeSevenAndFifteen(double score, QuickSinSeverity severity)
        {
            Assert.Equal(severity, new QuickSinDataPoint { Score = score }.Severity);
        }

        [Fact]
        public void GetWordsSplitsOnSpacesAndReadsMarks()
        {
            // The double space yields an empty word, and mark indices count it, so index 3 is
            // "ran".
            var sentence = new QuickSinSentenceData("&Big  dog &ran");
            sentence.SetScore(3, true);
            var words = sentence.GetWords();

            Assert.Equal(new[] { "Big", "", "dog", "ran" }, words.Select(w => w.Text));
            Assert.Equal(new[] { true, false, false, true }, words.Select(w => w.IsScoreable));
            Assert.Equal(new[] { false, false, false, true }, words.Select(w => w.IsScored));
            // An empty text gives null, not an empty array.
            Assert.Null(QuickSinSentenceData.GetWords(""));
        }

        [Fact]
        public void CloneCopiesSentencesAndSharesTransducerData()
        {
            var point = new QuickSinDataPoint { Level = 70, TransducerData = new TransducerData() };
            var sentence = new QuickSinSentenceData("&One &two");
            sentence.SetScore(1, true);
            point.Sentences.Add(sentence);

            // The clone shares the TransducerData instance but owns its sentences: marking the
            // clone leaves the source's score at 1.
            var clone = (QuickSinDataPoint)point.Clone();
            Assert.Equal(70, clone.Level);
            Assert.Same(point.TransducerData, clone.TransducerData);
            Assert.Equal(0b10, clone.Sentences.Single().ScoreMask);
            Assert.Equal("&One &two", clone.Sentences[0].Text);
            clone.Sentences[0].SetScore(0, true);
            Assert.Equal(1, point.Score);
            Assert.Equal(2, clone.Score);
        }
    }
}
