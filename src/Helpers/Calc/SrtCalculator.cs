/*
 * Computes a 50%-score level, exposed as Srt, from a SpeechRecognitionCurveData using one of four
 * methods: last scored point, best scored point, linear interpolation between points bracketing
 * 50%, or shifting the point nearest 50% along a norm curve. The calculator listens to the curve's
 * collection changes, to selected curve properties and to the properties of each point, and
 * recalculates on any relevant change. Changing the method or the norm curve also recalculates.
 * Each result is written back to the curve unless it is read-only, and Dispose detaches all
 * listeners.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Common.Data.Aud.Speech;
using Common.Data.Aud.Speech.SpeechRecognition;
using Common.Interfaces.Enums;
using Seldavex.MvvmTools.Collections;
using Seldavex.MvvmTools.Helpers.Implementations;

namespace Common.Data.Helpers.Calc
{
	public class SrtCalculator : PropertyChangeHelper, IDisposable
	{
		private SpeechRecognitionCurveData m_curveData;
		private SrtCalculationMethod m_srtCalculationMethod = SrtCalculationMethod.LastScored;
		private SrtScore m_srtScore;
		/// <summary>
		/// Rebuilt by every calculation; it holds the points the current result was derived from.
		/// </summary>
		private readonly List<SpeechDataPoint> m_pointsUsedInCalculation = new List<SpeechDataPoint>();
		private CollectionElementPropertyObserver<SpeechDataPoint> m_pointObserver;
		/// <summary>
		/// Only the first curve of the list passed to the constructor is kept.
		/// </summary>
		private List<System.Windows.Point> m_normCurve;
		/// <summary>
		/// Cached level at which the norm curve reaches 50%, needed by the norm-curve method.
		/// </summary>
		private double? m_normCurve50;

		public SrtCalculator() { }

		public SrtCalculator(SrtCalculationMethod method, List<List<System.Windows.Point>> normCurve = null)
			: this(method, srtCurve: null, normCurve) { }

		public SrtCalculator(SrtCalculationMethod method, SpeechRecognitionCurveData srtCurve, List<List<System.Windows.Point>> normCurve = null)
		{
			m_srtCalculationMethod = method;
			// The norm curve and its 50% level are set before CurveData, because assigning
			// CurveData triggers the first calculation.
			m_normCurve = normCurve?.FirstOrDefault();
			m_normCurve50 = FindNormLevel(50);
			CurveData = srtCurve;
		}

		/// <summary>
		/// Returns the level at which the norm curve reaches the given score, using Calc.FindPoint
		/// with scores as Y and levels as X. Returns null when no norm curve is set.
		/// </summary>
		public double? FindNormLevel(double score)
		{
			if (m_normCurve == null) return null;

			return Calc.FindPoint(m_normCurve, score, i => m_normCurve[i].Y, i => m_normCurve[i].X);
		}

		public SrtCalculationMethod SrtCalculationMethod
		{
			get => m_srtCalculationMethod;
			set
			{
				if (value == m_srtCalculationMethod) return;
				m_srtCalculationMethod = value;
				CalculateSrt();
				OnPropertyChanged();
			}
		}

		public double? Score => m_srtScore?.Score;
		public double? Level => m_srtScore?.Level;
		public double? MaskingLevel => m_srtScore?.MaskingLevel;
		public bool IsMasked => MaskingLevel.HasValue;
		public AudStatus Status => m_srtScore?.Status ?? default;

		public SrtScore Srt
		{
			get { return m_srtScore; }
			private set
			{
				// Reference comparison, so every recalculation that builds a new SrtScore raises
				// notifications.
				if (value == m_srtScore) return;
				// Levels below 0 or above 120 are discarded only for results whose status is like
				// valid; other statuses keep their level as is.
				if(value?.Status.IsLikeValid() ?? false)
				{
					if (value.Level < 0) value= null;
					else if (value.Level > 120) value= null;
				}
				m_srtScore = value;

				// Pushes the result into the curve unless the curve is read-only or absent.
				if (m_curveData?.IsReadOnly == false) m_curveData.SrtScore = Srt;

				OnPropertyChanged();
				OnPropertyChanged(nameof(Score));
				OnPropertyChanged(nameof(Level));
				OnPropertyChanged(nameof(MaskingLevel));
				OnPropertyChanged(nameof(IsMasked));
				OnPropertyChanged(nameof(Status));
			}
		}

		private void SetSrt(SpeechDataPoint point)
		{
			// A like-valid point below 50% gives no result, while a point with any other status is
			// kept regardless of its score.
			if (point == null || point.GetScore() < 50 && point.Status.IsLikeValid()) Srt = null;
			else SetSrt(point.Level, point.GetScore(), point.MaskingLevel, point.GetRealCount(), point.Status);
		}

		/// <summary>
		/// Stamps the result with the current method and the given word count.
		/// </summary>
		private void SetSrt(double level, double score, double? maskingLevel, int? wordCount = null, AudStatus status = AudStatus.Valid) =>
			Srt = new SrtScore(level, score, maskingLevel, status) { Method = m_srtCalculationMethod, WordCount = wordCount };

		public SpeechRecognitionCurveData CurveData
		{
			get { return m_curveData; }
			set
			{
				if (value == m_curveData) return;
				// Detaches the old observer and handlers before attaching to the new curve, so
				// only one curve can trigger recalculation.
				m_pointObserver?.Dispose();
				m_pointObserver = null;
				if (m_curveData != null)
				{
					m_curveData.CollectionChanged -= OnCurveDataCollectionChanged;
					m_curveData.PropertyChanged -= OnCurveDataPropertyChanged;
				}
				m_curveData = value;
				if (m_curveData != null)
				{
					m_curveData.CollectionChanged += OnCurveDataCollectionChanged;
					m_curveData.PropertyChanged += OnCurveDataPropertyChanged;
					// Watches property changes on each point in the curve.
					m_pointObserver = new CollectionElementPropertyObserver<SpeechDataPoint>(CurveData, OnSpeechDataPointPropertyChanged);
				}
				CalculateSrt();
				OnPropertyChanged();
			}
		}

		public List<SpeechDataPoint> PointsUsedInCalculation => m_pointsUsedInCalculation;

		/// <summary>
		/// Only changes that affect score, level, status, count or masking trigger recalculation.
		/// </summary>
		private void OnSpeechDataPointPropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			switch (args.PropertyName)
			{
				case nameof(SpeechDataPoint.Count):
				case nameof(SpeechDataPoint.Status):
				case nameof(SpeechDataPoint.Score):
				case nameof(SpeechDataPoint.Level):
				case nameof(SpeechDataPoint.MaskingLevel):
					CalculateSrt();
					break;
			}
		}

		private void OnCurveDataCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
		{
			CalculateSrt();
		}

		private void OnCurveDataPropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			switch (args.PropertyName)
			{
				case nameof(SpeechRecognitionCurveData.CurrentDataPoint):
				case nameof(SpeechRecognitionCurveData.LastScoredDataPoint):
				case nameof(SpeechRecognitionCurveData.IsAided):
				case nameof(SpeechRecognitionCurveData.Earside):
					CalculateSrt();
					break;
			}
		}

		private void CalculateSrt()
		{
			// Cleared before any method runs, so the list never mixes points from an earlier
			// result.
			m_pointsUsedInCalculation.Clear();

			if (m_curveData == null)
			{
				Srt = null;
				return;
			}

			switch (m_srtCalculationMethod)
			{
				case SrtCalculationMethod.LastScored:
					CalcLastScored();
					break;
				case SrtCalculationMethod.BestScored:
					CalcBestScored();
					break;
				case SrtCalculationMethod.Approximate:
					CalcApproximate();
					break;
				case SrtCalculationMethod.ApproximateByNormCurve:
					CalcByNormCurve();
					break;
				// An unknown method leaves the previous result in place.
				default:
					return;
			}
		}

		private void CalcLastScored()
		{
			// Falls back to the first point when nothing has been scored yet.
			var point = CurveData.LastScoredDataPoint ?? CurveData.FirstOrDefault();
			if (point == null)
			{
				Srt = null;
				return;
			}
			// Example: a last scored point at 40% with a valid status gives no result, while one
			// at 60% gives its own level and score.
			if (point.GetScore() >= 50 || point.Status.IsInvalid())
			{
				m_pointsUsedInCalculation.Add(point);
				SetSrt(point);
				return;
			}
			Srt = null;
		}

		private void CalcBestScored()
		{
			SpeechDataPoint point = null;
			// Takes the highest-scored point that is not invalid; for tied scores the later one in
			// curve order wins.
			var scorePoints = CurveData.Where(x => !x.Status.IsInvalid());
			point = scorePoints.OrderBy(x => x.Score).LastOrDefault();

			// If that best score is under 50%, an invalid point is used only when the curve holds
			// exactly one point.
			if (point == null || point.Score < 50)
				point = CurveData.Count == 1
							? CurveData.FirstOrDefault(x => x.Status.IsInvalid())
							: null;

			if (point != null)
			{
				m_pointsUsedInCalculation.Add(point);
				SetSrt(point);
				return;
			}
			Srt = null;
		}

		private void CalcApproximate()
		{
			if (CurveData == null || CurveData.Count == 0)
			{
				Srt = null;
				return;
			}

			// A single point counts only when it scores exactly 50% or is invalid, since
			// interpolation needs a pair.
			if (CurveData.Count == 1)
			{
				var point = CurveData.First();
				var score = point.GetScore();
				if (score == 50 || point.Status.IsInvalid())
				{
					m_pointsUsedInCalculation.Add(point);
					SetSrt(point);
					return;
				}
				Srt = null;
				return;
			}

			SpeechDataPoint point1 = null;
			SpeechDataPoint point2 = null;
			double? score1 = null;
			double? score2 = null;

			// Walks the scored points as a sliding pair, stopping at an exact 50% hit or as soon as
			// the second score passes 50, so the pair brackets the threshold.
			foreach (var point in CurveData)
			{
				// Unscored points are skipped entirely and never become part of the pair.
				if (!point.HasScore()) continue;
				if (point1 == null)
				{
					point1 = point;
					if (point1.HasScore())
					{
						score1 = point1.GetScore();
						if (score1 == 50)
						{
							m_pointsUsedInCalculation.Clear();
							m_pointsUsedInCalculation.Add(point1);
							SetSrt(point1);
							return;
						}
					}
				}
				else if (point2 == null)
				{
					point2 = point;
					if (point2.HasScore()) score2 = point2.GetScore();
				}
				else
				{
					point1 = point2;
					point2 = point;
					score1 = score2;
					if (point2.HasScore()) score2 = point2.GetScore();
				}

				if (score2 == 50)
				{
					m_pointsUsedInCalculation.Clear();
					m_pointsUsedInCalculation.Add(point2);
					SetSrt(point2);
					return;
				}

				if (score2 > 50) break;
			}

			// Only a pair on both sides of 50% gives a result; no level is extrapolated.
			if (score1 != null && score2 != null && (score1 - 50) * (score2 - 50) < 0)
			{
				// Example: point1 at level 30 scoring 40% and point2 at level 40 scoring 60% give
				// a = 10 / 20 = 0.5 and result = 0.5 × 10 + 30 = 35.
				var a = (point2.Level - point1.Level) / (score2.Value - score1.Value); // Level / Score
				var result = (a * (50 - score1.Value) + point1.Level);
				// Only results strictly between 0 and 120 are kept. The masking level comes from
				// point1, and a word count is reported only when both points have one.
				if (result > 0 && result < 120)
				{
					m_pointsUsedInCalculation.Add(point1);
					m_pointsUsedInCalculation.Add(point2);
					SetSrt(result, 50, point1.MaskingLevel, point1.GetRealCount().HasValue && point2.GetRealCount().HasValue ? point1.GetRealCount() + point2.GetRealCount() : null);
				}
				else Srt = null;
			}
			else
			{
				Srt = null;
			}
		}

		private void CalcByNormCurve()
		{
			if (CurveData == null || CurveData.Count == 0 || !m_normCurve50.HasValue || m_normCurve == null)
			{
				Srt = null;
				return;
			}

			// Picks the point whose score is nearest 50%; on ties the earlier point is kept
			// because the comparison is strict.
			SpeechDataPoint pointClosestToScore50 = null;
			double minDif = double.MaxValue, dif;
			foreach (var point in CurveData)
			{
				dif = Math.Abs(50 - point.GetScore());
				if (dif < minDif)
				{
					minDif = dif;
					pointClosestToScore50 = point;
				}
			}

			// A nearest score more than 20 points from 50% gives no result.
			if (pointClosestToScore50 == null || minDif > 20)
			{
				Srt = null;
				return;
			}
			var score = pointClosestToScore50.GetScore();
			var normLevel = FindNormLevel(score);

			if (normLevel != null)
			{
				m_pointsUsedInCalculation.Add(pointClosestToScore50);
				var level = pointClosestToScore50.Level;
				// Example: a point at level 40 scoring 70%, with the norm curve reaching 70% at
				// level 25 and 50% at level 20, gives dl = -5 and a result at level 35.
				var dl = m_normCurve50 - normLevel;
				var newLevel = level + dl;
				SetSrt(newLevel.Value, 50, pointClosestToScore50.MaskingLevel, m_pointsUsedInCalculation.Sum(p => p.GetCount()));
			}
			else Srt = null;
		}

		/// <summary>
		/// Detaches all listeners but keeps the CurveData reference.
		/// </summary>
		public void Dispose()
		{
			if (m_pointObserver != null)
			{
				m_pointObserver.Dispose();
				m_pointObserver = null;
			}
			if (m_curveData != null)
			{
				m_curveData.CollectionChanged -= OnCurveDataCollectionChanged;
				m_curveData.PropertyChanged -= OnCurveDataPropertyChanged;
			}
		}

		public List<System.Windows.Point> NormCurve
		{
			get => m_normCurve;
			set
			{
				if (value == m_normCurve) return;
				m_normCurve = value;
				// The 50% level is refreshed before recalculating, since the norm-curve method
				// reads it.
				NormCurve50 = FindNormLevel(50);
				CalculateSrt();
				OnPropertyChanged();
			}
		}

		public double? NormCurve50
		{
			get => m_normCurve50;
			set => SetProperty(value, ref m_normCurve50);
		}
	}
}
