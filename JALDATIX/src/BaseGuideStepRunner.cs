/*
 * Base runner for one guide step: holds the step row and a finished flag that IsFinished returns,
 * while the begin, end and event hooks do nothing unless overridden.
 */
using UnityEngine;

public class BaseGuideStepRunner
{
	public TableGuideStep step;
	public bool stepFinished;

	public BaseGuideStepRunner (TableGuideStep step)
	{
		this.step = step;
	}

	public virtual bool IsFinished (BaseGuider baseGuider)
	{
		return this.stepFinished;
	}

	public virtual void OnStepBegan(BaseGuider baseGuider)
	{
	}

	public virtual void OnStepEnded(BaseGuider baseGuider)
	{
	}

	public virtual void OnStepEvent(BaseGuider baseGuider, GuideEvent msg)
	{
	}
}
