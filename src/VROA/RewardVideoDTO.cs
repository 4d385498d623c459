/*
 * Holds a reward video's name, path, path URI and optional file size, and compares two instances
 * field by field. The name and URI setters raise change notices through the base helper.
 */
using System;
using Seldavex.MvvmTools.Helpers.Implementations;
using Newtonsoft.Json;

namespace Common.Data.VROA
{
    public class RewardVideoDTO : PropertyChangeHelper
    {
        private string m_rewardVideoName;
        private string m_rewardVideoPath;
        private Uri m_rewardVideoPathUri;

        /// <summary>
        ///     Reward video name
        /// </summary>
        public string RewardVideoName
        {
            get => m_rewardVideoName;
            set => SetProperty(value, ref m_rewardVideoName);
        }

        /// <summary>
        ///     Reward video path
        /// </summary>
        public string RewardVideoPath
        {
            get => m_rewardVideoPath;
            // Unlike the name and URI, setting the path raises no change notice.
            set => m_rewardVideoPath = value;
        }

        public Uri RewardVideoPathUri
        {
            get => m_rewardVideoPathUri;
            set => SetProperty(value, ref m_rewardVideoPathUri);
        }

        /// <summary>
        ///     File size
        /// </summary>
        [JsonIgnore]
        public long? FileSize { get; set; }

        /// <summary>
        /// All four values must match, FileSize included. FileSize is ignored by JSON, so a
        /// deserialized copy has a null size and differs from an instance whose size was set. Uri's
        /// == operator compares by value, not by reference.
        /// </summary>
        public bool Equals(RewardVideoDTO r)
        {
            // A null r is never equal.
            return r != null && (Equals(m_rewardVideoName, r?.m_rewardVideoName) &&
                    Equals(m_rewardVideoPath, r?.m_rewardVideoPath) &&
                    RewardVideoPathUri == r?.RewardVideoPathUri &&
                    Equals(FileSize, r.FileSize));
        }
    }
}
