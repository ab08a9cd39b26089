/*
 * Base for tutorial steps: the title and the info card text, plus the continue button's action.
 */
using System;
using Xamarin.Forms;

namespace ZenleRo.Forms
{
	public class TutorialView : ContentView
	{
		public string Title, Text;
		public Action ButtonAction;
		protected TutorialPage TutorialPage;


		public TutorialView(TutorialPage tutorialPage)
		{
			TutorialPage = tutorialPage;
		}
	}
}
