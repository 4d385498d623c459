/*
 * Checks that a VO data set's images come back from session JSON as bitmaps of their original
 * size, with their side and label. It also checks that JpegConverter takes its quality from
 * Settings/VoSettings.json under the data path and falls back to 90 when that file is absent.
 * TempDataPath gives each test its own data path, so a settings file written in one test does not
 * reach another. Jpeg compares converters by the JSON text they write for the same picture.
 */
using System.Drawing;
using System.IO;
using Common.Data.Common;
using Common.Data.Helpers;
using Common.Data.Vo;
using Common.Interfaces.Enums;
using Newtonsoft.Json;
using Xunit;

namespace Common.Data.Tests.Models
{
    public class VoTests
    {
        [Fact]
        public void ImagesOfAVoDataSetComeBackAsBitmapsOfTheSameSize()
        {
            using var dataPath = new TempDataPath();
            var session = new Session(ModuleId.Vo, Earside.Both, null, null);
            var dataSet = session.GetDataSet<VoDataSet>(TestId.VoDataSet);
            dataSet.Data.Add(new VoDataImage { Earside = Earside.Left, Label = "L", Image = Picture(40, 30) });
            dataSet.Data.Add(new VoDataImage { Earside = Earside.Right, Label = "R", Image = Picture(20, 10) });

            var read = new VoDataSet();
            JsonConvert.PopulateObject(JsonConvert.SerializeObject(dataSet, Session.JsonSettings), read, Session.JsonSettings);
            Assert.Equal(2, read.Count);
            Assert.Equal(new Size(40, 30), read.Data[0].Image.Size);
            Assert.Equal(new Size(20, 10), read.Data[1].Image.Size);
            Assert.Equal(Earside.Right, read.Data[1].Earside);
            Assert.Equal("R", read.Data[1].Label);
        }

        [Fact]
        public void JpegQualityComesFromVoSettingsOrDefaultsToNinety()
        {
            using var dataPath = new TempDataPath();
            var picture = Picture(40, 30);
            // Before any settings file exists, the parameterless converter writes the same text as
            // a converter with quality 90.
            Assert.Equal(Jpeg(picture, new JpegConverter(90)), Jpeg(picture, new JpegConverter()));

            Directory.CreateDirectory(Path.Combine(dataPath.FullPath, "Settings"));
            // This file is written before the next converter is made, and that converter then
            // matches one with quality 10.
            File.WriteAllText(Path.Combine(dataPath.FullPath, "Settings", "VoSettings.json"), "{\"JpeqQuality\":10}");
            var low = Jpeg(picture, new JpegConverter());
            Assert.Equal(Jpeg(picture, new JpegConverter(10)), low);
            // Quality 10 produces shorter JSON than quality 90 for the same picture.
            Assert.True(low.Length < Jpeg(picture, new JpegConverter(90)).Length);
        }

        private static string Jpeg(Bitmap picture, JpegConverter converter)
        {
            return JsonConvert.SerializeObject(picture, converter);
        }

        private static Bitmap Picture(int width, int height)
        {
            var bitmap = new Bitmap(width, height);
            // The modulo keeps each channel in 0..255. At x = 10, y = 3 the colour is (114, 159,
            // 74), so neighbouring pixels differ and the compression has real content to work on.
            for (var x = 0; x < width; x++)
                for (var y = 0; y < height; y++)
                    bitmap.SetPixel(x, y, Color.FromArgb(x * 37 % 256, y * 53 % 256, (x * y * 11) % 256));
            return bitmap;
        }
    }
}
