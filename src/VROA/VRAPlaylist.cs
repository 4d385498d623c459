/*
 * Keeps a named playlist of reward videos and tracks unsaved changes in IsDirty. Renaming the
 * playlist or adding, removing or replacing items in the current collection sets the flag.
 * Construction and deserialization leave it false. The first time a nonempty name is set while
 * FileName is still empty, the name also supplies FileName. The collection setter moves the change
 * handler from the old collection to the new one, so edits mark the playlist dirty only for the
 * collection it holds now.
 */
using System.Collections.Specialized;
using System.Runtime.Serialization;
using Seldavex.MvvmTools.Collections;
using Seldavex.MvvmTools.Helpers.Implementations;
using Newtonsoft.Json;

namespace Common.Data.VROA
{
    public class VRAPlaylist : PropertyChangeHelper
    {
        private string m_playlistName;
        private ObservableCollection<RewardVideoDTO> m_collection;

        public VRAPlaylist()
        {
            RewardVideos = new ObservableCollection<RewardVideoDTO>();
            IsDirty = false;
        }

        /// <summary>
        ///     Playlist name
        /// </summary>
        public string PlaylistName
        {
            get => m_playlistName;
            set
            {
                if (SetProperty(value, ref m_playlistName))
                {
                    IsDirty = true;
                    // FileName is derived only while it is empty, so later renames keep the first
                    // file name.
                    if (!string.IsNullOrEmpty(m_playlistName) && string.IsNullOrEmpty(FileName))
                        FileName = FileHelper.GetSafeFileName(m_playlistName, false);
                }
            }
        }


        public ObservableCollection<RewardVideoDTO> RewardVideos
        {
            get => m_collection;
            set
            {
                // Assigning the same instance again is a no-op, and it does not set IsDirty.
                if (m_collection == value)
                    return;

                // The handler is detached so later edits to the old collection no longer mark this
                // playlist dirty.
                if (m_collection != null)
                    m_collection.CollectionChanged -= OnCollectionChanged;
                m_collection = value;
                if (m_collection != null)
                    m_collection.CollectionChanged += OnCollectionChanged;
            }
        }

        [JsonIgnore]
        public string FileName { get; set; }

        /// <summary>
        ///     Indicates what the data has changed
        /// </summary>
        [JsonIgnore]
        public bool IsDirty { get; set; }


        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            IsDirty = true;
        }

        /// <summary>
        /// Runs after the serializer has filled the object. By then the name setter and any
        /// collection changes have set IsDirty, so it is cleared here.
        /// </summary>
        [OnDeserialized]
        internal void OnDeserialized(StreamingContext context)
        {
            IsDirty = false;
        }
    }
}
