using System;

namespace Common.Data.Aud.QuickSin
{
    /// <summary>
    /// SNR value for word description.
    /// Used by Quick SIN list display to explain structure of sentence.
    /// </summary>
    public partial class QuickSinSentenceData
    {
        /// <summary>
        /// Represent structure of sentence in the form: 
        /// word - word score mark, that indicate if word is taken into account for calculation of summarized SNR value.
        /// </summary>
        public struct Word
        {
            public string Text { get; set; }

            public bool IsScoreable { get; set; }
            public bool IsScored { get; set; }
        }


        /// <summary>
        /// Words are split on single spaces, so repeated spaces yield empty words. A leading
        /// '&amp;' marks a scoreable word and is stripped from its text. Returns null for null or
        /// empty text.
        /// </summary>
        public static Word[] GetWords(string text, QuickSinSentenceData sentenceData = null)
        {
            if (string.IsNullOrEmpty(text))
                return null;

            string[] textArray = text.Split(new char[] { ' ' });

            Word[] info = new Word[textArray.Length];

            for (int i = 0; i < textArray.Length; i++)
            {
                var word = textArray[i];

                bool isScoreable = word.StartsWith("&");

                if (isScoreable)
                    word = word.Substring(1);

                info[i] = new Word
                {
                    Text = word,
                    IsScoreable = isScoreable,
                    IsScored = sentenceData?.GetScore(i) ?? false
                };
            }

            return info;
        }
         

        public Word[] GetWords()
        {
            return GetWords(Text, this);
        }

    }
}
