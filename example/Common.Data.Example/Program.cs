/*
 * Main walks through a typical use of the library. It fills a right-ear audiogram in a new
 * session, reads a pure-tone average and an articulation index before and after moving one
 * threshold, and builds a word recognition curve. It then writes a backup of the session, waits
 * for it, and reads it into a second empty session to show that the thresholds come back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Common.Data.Aud.Audiometry;
using Common.Data.Aud.Speech;
using Common.Data.Aud.WordRecognition;
using Common.Data.Common;
using Common.Data.Helpers;
using Common.Data.Helpers.Calc;
using Common.Interfaces.Data;
using Common.Interfaces.Enums;
using Common.SuiteTools;
using Seldavex.MvvmTools.Collections;

namespace Common.Data.Example
{
    /// <summary>
    /// Uses the library as a program of the suite would: an audiogram with its pure-tone average and
    /// articulation index, a word recognition score, and a session backup written and read back.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            // The backup folder at the end of Main is built under this path.
            SuiteProps.Configuration.DataPath = Path.Combine(Path.GetTempPath(), "Common.Data.Example");
            // With a null data row the session reads nothing from the store and starts empty.
            var session = new Session(ModuleId.Audiometry, Earside.Both, null, null);

            // GetDataSet creates the audiometry data set on the first request and keeps it under
            // its test.
            var audiogram = session.GetDataSet<AudiometryDataSet>(TestId.Audiometry);
            var right = audiogram.CreateCurve();
            right.Earside = Earside.Right;
            // The two arrays pair up by index, so 250 Hz goes with 15 dB HL and 8000 Hz with 60 dB
            // HL.
            int[] frequencies = { 250, 500, 1000, 2000, 4000, 8000 };
            int[] levels = { 15, 20, 25, 35, 50, 60 };
            // The curve's Add keeps frequency order, and these frequencies already ascend, so
            // index i of the curve is frequency i.
            for (int i = 0; i < frequencies.Length; i++)
                right.Add(new AudiometryDataPoint(frequencies[i], levels[i], AudStatus.Ok));
            audiogram.Data.Add(right);

            // At these three frequencies the curve's levels are 20, 25 and 35 dB HL.
            var pta = new PTACalculator(new ObservableCollection<int> { 500, 1000, 2000 }, right);
            var ai = new AICalculator(right);
            Console.WriteLine($"Right ear PTA (500, 1000, 2000 Hz): {pta.PTAValue} dB HL");
            Console.WriteLine($"Right ear articulation index: {ai.AIValue:0.000}");
            // Index 1 is the 500 Hz point because the curve is in frequency order, so its level
            // goes from 20 to 40.
            right[1].Level = 40;
            Console.WriteLine($"After 500 Hz moves to 40 dB HL: PTA {pta.PTAValue} dB HL, AI {ai.AIValue:0.000}");

            var wordRecognition = session.GetDataSet<WordRecognitionDataSet>(TestId.WR);
            var curve = wordRecognition.CreateCurve();
            curve.Earside = Earside.Right;
            // Each weight after the level becomes one word of the point, so this 40 dB point holds
            // four words weighted 1, 0, 0, 1.
            curve.Add(Point(40, 1, 0, 0, 1));
            curve.Add(Point(60, 1, 1, 1, 0));
            wordRecognition.Data.Add(curve);
            var wr = new WrCalculator(WrCalculationMethod.Max, 50, curve);
            Console.WriteLine($"Word recognition (max): {curve.WrScore.Score:0}% at {curve.WrScore.Level} dB HL");

            using (var backup = new BackupHelper(new AsyncObservableCollection<ISession> { session }, "example",
                                                 Path.Combine(SuiteProps.Configuration.DataPath, "Backup")))
            {
                backup.Backup();
                // Polls HasBackup every 50 ms for at most 100 tries, about five seconds, and goes
                // on whether or not a backup appeared.
                for (int i = 0; i < 100 && !backup.HasBackup; i++)
                    Thread.Sleep(50);
                // A fresh session of the same module and ear side receives the backup.
                var recovered = new Session(ModuleId.Audiometry, Earside.Both, null, null);
                backup.LoadBackup(new List<ISession> { recovered });
                var recoveredCurve = recovered.GetDataSet<AudiometryDataSet>(TestId.Audiometry).Data[0];
                Console.WriteLine($"Backup read back: {recoveredCurve.Count} thresholds, PTA {PTACalculator.CalculatePTA(new[] { 500, 1000, 2000 }, recoveredCurve)} dB HL");
            }
        }

        /// <summary>
        /// Builds a speech point at the given level with one word per weight, in the order the
        /// weights are given.
        /// </summary>
        private static SpeechDataPoint Point(int level, params double[] weights)
        {
            var point = new SpeechDataPoint { Level = level };
            foreach (var weight in weights)
                point.Add(new SpeechWord(null, weight));
            return point;
        }
    }
}
