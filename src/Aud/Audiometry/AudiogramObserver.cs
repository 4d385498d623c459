/*
 * Turns every change in an audiometry curve into one AudiogramChangedEvent. It subscribes to the
 * curve's CollectionChanged and to PropertyChanged on each data point, and keeps those per-point
 * subscriptions in step as points are added, removed or replaced. Swapping CurveData moves all
 * subscriptions from the old curve to the new one and then raises the event once. Listeners
 * therefore watch this one object instead of the collection and each of its elements.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using Seldavex.MvvmTools.Helpers.Implementations;

namespace Common.Data.Aud.Audiometry
{
    /// <summary>
    /// Carries no detail of what changed; the sender is the observer itself.
    /// </summary>
    public delegate void AudiogramObserverEvent(object sender);

    public class AudiogramObserver : PropertyChangeHelper
    {
        #region Variables.

        private AudiometryCurveData m_curveData;

        #endregion

        public AudiogramObserver(AudiometryCurveData curveData)
        {
            // Goes through the setter so the first curve and its points get subscribed. This also
            // raises the event once, before any handler can be attached.
            CurveData = curveData;
        }

        public event AudiogramObserverEvent AudiogramChangedEvent;

        protected virtual void OnChanged()
        {
            AudiogramChangedEvent?.Invoke(this);
        }

        public AudiometryCurveData CurveData
        {
            get { return m_curveData; }

            set
            {
                // Same instance: nothing is done, so handlers are not attached twice and no event
                // is raised.
                if (m_curveData == value)
                    return;

                // Handlers are detached from the old curve and each of its points first, so the
                // old curve stops notifying this observer.
                if (m_curveData != null)
                {
                    m_curveData.CollectionChanged -= OnCurveDataCollectionChanged;

                    foreach (var data in m_curveData)
                    {
                        data.PropertyChanged -= OnAudiometryDataPointPropertyChanged;
                    }
                }

                m_curveData = value;

                if (m_curveData != null)
                {
                    m_curveData.CollectionChanged += OnCurveDataCollectionChanged;

                    foreach (var data in m_curveData)
                    {
                        data.PropertyChanged += OnAudiometryDataPointPropertyChanged;
                    }
                }

                // Raised after every swap, including a swap to null.
                OnChanged();
            }
        }

        private void OnAudiometryDataPointPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            OnChanged();
        }

        private void OnCurveDataCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            // Each case adjusts point subscriptions and then jumps to Move, which raises the event
            // exactly once. Any other action throws ArgumentOutOfRangeException.
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (var item in args.NewItems)
                    {
                        ((AudiometryDataPoint)item).PropertyChanged += OnAudiometryDataPointPropertyChanged;
                    }
                    // Add only subscribes the new points; nothing is unsubscribed.
                    goto case NotifyCollectionChangedAction.Move;

                case NotifyCollectionChangedAction.Remove:
                    if (args.OldItems != null)
                        foreach (var item in args.OldItems)
                        {
                            ((AudiometryDataPoint)item).PropertyChanged -= OnAudiometryDataPointPropertyChanged;
                        }
                    goto case NotifyCollectionChangedAction.Move;

                case NotifyCollectionChangedAction.Replace:
                    if (args.OldItems != null)
                        foreach (var item in args.OldItems)
                        {
                            ((AudiometryDataPoint)item).PropertyChanged -= OnAudiometryDataPointPropertyChanged;
                        }
                    if (args.NewItems != null)
                        foreach (var item in args.NewItems)
                        {
                            ((AudiometryDataPoint)item).PropertyChanged += OnAudiometryDataPointPropertyChanged;
                        }
                    goto case NotifyCollectionChangedAction.Move;

                case NotifyCollectionChangedAction.Reset:
                    // For Reset, handlers are removed only from points listed in OldItems. When
                    // the event carries no OldItems, points from before the reset keep their
                    // handler.
                    if (args.OldItems != null)
                        foreach (var item in args.OldItems)
                        {
                            ((AudiometryDataPoint)item).PropertyChanged -= OnAudiometryDataPointPropertyChanged;
                        }
                    if (args.NewItems != null)
                        foreach (var item in args.NewItems)
                        {
                            ((AudiometryDataPoint)item).PropertyChanged += OnAudiometryDataPointPropertyChanged;
                        }
                    goto case NotifyCollectionChangedAction.Move;

                case NotifyCollectionChangedAction.Move:
                    OnChanged();
                    break;

                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }
    }
}
