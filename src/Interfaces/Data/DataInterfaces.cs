using System;
using System.ComponentModel;
using System.IO;
using Common.Data.Aud.Common;
using Common.Interfaces.Enums;

namespace Common.Interfaces.Data
{
    public interface IData : INotifyPropertyChanged, ICloneable
    {
    }

    public interface IObservableData : IData
    {
        bool IsReadOnly { get; }
        bool HasData { get; }
        bool HasNewData { get; set; }
        bool IsModified { get; set; }
    }

    public interface IDataSet : IObservableData
    {
        TestId TestId { get; }
    }

    public interface IBaseAudiometryCurveData : IData
    {
        TransducerData TransducerData { get; }
    }

    public interface IVngCurveData : IData
    {
    }

    public interface ISessionData : IObservableData
    {
        ModuleId ModuleId { get; }
        Earside Earside { get; }
        DateTime CreationDate { get; set; }
    }

    public interface ISession : ISessionData
    {
        IClient Client { get; set; }
        bool IsInDatabase { get; }

        /// <summary>
        /// The session's data set for a test, created empty on first request.
        /// </summary>
        T GetDataSet<T>(TestId testId) where T : class, IDataSet;

        bool Save(bool asNew = false);
        void SaveBackup(Stream stream);
        bool LoadBackup(Stream stream);
    }

    public interface IJournalData : IObservableData
    {
        DateTime CreateDate { get; set; }
        byte[] TextData { get; set; }
        void CopyTo(IJournalData journal);
    }

    public static class ModuleIdExtensions
    {
        private static readonly Earside[] s_bothSlot = { Earside.Both };

        /// <summary>
        /// The ear slots a module keeps sessions in; every module here keeps both ears in one session.
        /// </summary>
        public static Earside[] EarsideForSessions(this ModuleId moduleId) => s_bothSlot;

        /// <summary>
        /// The module whose sessions hold this module's data; each module here stores its own.
        /// </summary>
        public static ModuleId DataSaveIn(this ModuleId moduleId) => moduleId;
    }

    public interface IJournal : IJournalData
    {
        IClient Client { get; set; }
        bool Save();
    }
}
