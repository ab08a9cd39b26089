/*
 * Shows one tutorial step: a course picker for a single subject, with explanatory title and text.
 * When its button runs, the step creates the next tutorial view underneath itself and fades its
 * own card. It then shrinks onto that view's card, removes itself and reveals the new view, so
 * these steps must stay in this order.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenleRo.Forms
{
    public class CourseSelectionTutorialView : TutorialView
    {
        public CourseSelectionTutorialView(TutorialPage tutorialPage) : base(tutorialPage)
        {
            Title = "Kursauswahl - Deutsch";
            Text = "Um Deinen Stundenplan zu erstellen, musst du zunächst deine Kurse auswählen.\nWähle bitte deinen Deutsch-Kurs aus.\nWenn du dir bei deinem Kurs nicht sicher bist, kannst du auch auf einen möglichen Kurs gedrückt halte. Dann wird dir der Stundenplan des jeweiligen Kurses angezeigt.";
            Content = new ChangeCoursePage("Deutsch", null)
            {
                Margin = 4
            };


            ButtonAction = async () =>
            {
                SubjectsView subjectsView = new SubjectsView(tutorialPage);
                // Index 0 places the new view first in the grid's children, so it is drawn beneath
                // this step and this step animates on top of it.
                tutorialPage.ContentGrid.Children.Insert(0, subjectsView);

                tutorialPage.SetView(subjectsView);

                ((CardView)Content).Content.FadeTo(0, 200, Easing.CubicIn);
                Content.FadeTo(0.5, 250, Easing.CubicIn);

                // Moves and resizes this step to the bounds of the next view's card, so it appears
                // to collapse into that card. The await keeps the removal below from running
                // before the animation ends.
                await this.LayoutTo(subjectsView.GermanCardView.Bounds, 400, Easing.CubicOut);
                tutorialPage.ContentGrid.Children.Remove(this);

                // Runs only after this step has left the grid, so the new view is revealed with
                // nothing covering it.
                subjectsView.Show();
            };
        }
    }
}
