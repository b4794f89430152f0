/*
 * Holds the settings shared by the administration option classes: cancellation, two flags, a step
 * length and a progress sink. The step and the progress sink start with usable defaults, so
 * callers need not set them.
 */
using FendaVia.Em2s;
using System;
using System.Threading;

namespace Lordetro.Em2s.Application.Web.API.Dat;

internal abstract class TimeSeriesAdministrationOptionsBase
{
	/// <summary>
	/// Ignores every report, so code can call Progress without first checking that a sink was
	/// supplied.
	/// </summary>
	private sealed class DummyProgress : IProgress
	{
		public void Report(decimal? value, string? operation)
		{
		}
	}

	private TimeSpan? step;
	private IProgress progress;

	protected TimeSeriesAdministrationOptionsBase()
	{
		step = TimeSpan.FromDays(7);
		progress = new DummyProgress();
	}

	public bool ExecuteImmediatelySchedulableActivities
	{
		get;
		set;
	}

	public bool DeletePreviousDataSamples
	{
		get;
		set;
	}

	public CancellationToken CancellationToken
	{
		get;
		set;
	}

	public TimeSpan? Step
	{
		get
		{
			return step;
		}
		set
		{
			ValidationHelper.HasNoMillisecond(value, nameof(Step));
			step = value;
		}
	}

	public IProgress Progress
	{
		get
		{
			return progress;
		}
		set
		{
			ValidationHelper.IsNotNull(value, nameof(value));
			progress = value;
		}
	}
}
