/*
 * Holds a wizard step's title, the action that performs it and a predicate saying whether it can
 * run, all fixed at construction.
 */
using System;

namespace OBVATO.Business.Model
{
	public class WizardStep : OBVATO.Utilities.JCBaseModel
	{
		public WizardStep(string title, Action doStep, Func<bool> canDoStep)
		{
			StepTitle = title;
			DoStep = doStep;
			CanDoStep = canDoStep;
		}

		public string StepTitle { get; private set; }
		public Action DoStep { get; private set; }
		public Func<bool> CanDoStep { get; private set; }

	}
}
