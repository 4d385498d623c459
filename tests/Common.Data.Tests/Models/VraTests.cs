/*
 * Checks VRAPlaylist's file name, its IsDirty tracking and its JSON round trip, and the equality
 * of RewardVideoDTO. It also checks that a VROADataSet keeps its test log through session JSON,
 * and that a clone shares that log list but copies its curves. Video derives both the path and the
 * URI from the name, so two videos with the same name and default file size compare equal.
 */
using System;
using System.Linq;
using Common.Data.Aud.Audiometry;
using Common.Data.Common;
using Common.Data.VROA;
using Common.Interfaces.Enums;
using Newtonsoft.Json;
using Seldavex.MvvmTools.Collections;
using Xunit;

namespace Common.Data.Tests.Models
{
    public class VraTests
    {
        [Fact]
        public void PlaylistNamesItsFileSafelyAndTracksChanges()
        {
            var playlist = new VRAPlaylist();
            Assert.False(playlist.IsDirty);
            playlist.PlaylistName = "Kids: cars/trains?";
            // The ':', '/' and '?' characters each become '_' while the space stays, so "Kids:
            // cars/trains?" gives "Kids_ cars_trains_".
            Assert.Equal("Kids_ cars_trains_", playlist.FileName);
            Assert.True(playlist.IsDirty);
            playlist.PlaylistName = "Other";
            // The file name is fixed by the first name given, and renaming the playlist does not
            // change it.
            Assert.Equal("Kids_ cars_trains_", playlist.FileName);

            playlist.IsDirty = false;
            playlist.RewardVideos.Add(Video("a.mp4"));
            Assert.True(playlist.IsDirty);
            var old = playlist.RewardVideos;
            playlist.RewardVideos = new ObservableCollection<RewardVideoDTO>();
            playlist.IsDirty = false;
            old.Add(Video("b.mp4"));
            // Only the collection the playlist currently holds marks it dirty; edits to the
            // collection it replaced are ignored.
            Assert.False(playlist.IsDirty);

            playlist.RewardVideos.Add(Video("c.mp4"));
            var read = JsonConvert.DeserializeObject<VRAPlaylist>(JsonConvert.SerializeObject(playlist));
            // A freshly read playlist is clean. Its file name comes from the stored name "Other",
            // not from the earlier file name.
            Assert.False(read.IsDirty);
            Assert.Equal("Other", read.FileName);
            Assert.Equal("c.mp4", read.RewardVideos.Single().RewardVideoName);
        }

        [Fact]
        public void RewardVideosDifferOnNameOrFileSize()
        {
            var video = Video("a.mp4");
            // The same name with the default size is equal. A different name, or a file size of 1,
            // is not. Comparing with null gives false, even for an empty DTO.
            Assert.True(video.Equals(Video("a.mp4")));
            Assert.False(video.Equals(Video("b.mp4")));
            var other = Video("a.mp4");
            other.FileSize = 1;
            Assert.False(video.Equals(other));
            Assert.False(video.Equals(null));
            Assert.False(new RewardVideoDTO().Equals(null));
        }

        [Fact]
        public void VroaDataSetKeepsItsTestLogThroughJsonAndSharesItWithAClone()
        {
            using var dataPath = new TempDataPath();
            var session = new Session(ModuleId.Vroa, Earside.Both, null, null);
            var dataSet = session.GetDataSet<VROADataSet>(TestId.VROA);
            var curve = dataSet.CreateCurve();
            curve.Add(new AudiometryDataPoint(1000, 30, AudStatus.Ok));
            dataSet.Data.Add(curve);
            dataSet.TestLogData.Add("start");
            dataSet.TestLogData.Add("reward");

            var read = new VROADataSet();
            JsonConvert.PopulateObject(JsonConvert.SerializeObject(dataSet, Session.JsonSettings), read, Session.JsonSettings);
            Assert.Equal(new[] { "start", "reward" }, read.TestLogData);
            Assert.Equal(30, read.Single().Single().Level);

            var clone = (VROADataSet)dataSet.Clone();
            // The clone holds the same TestLogData list as the original, so a log entry added
            // through either one shows in both. Its curve, however, is a new object.
            Assert.Same(dataSet.TestLogData, clone.TestLogData);
            Assert.NotSame(curve, clone.Single());
        }

        private static RewardVideoDTO Video(string name)
        {
            return new RewardVideoDTO { RewardVideoName = name, RewardVideoPath = "/videos/" + name, RewardVideoPathUri = new Uri("file:///videos/" + name) };
        }
    }
}
