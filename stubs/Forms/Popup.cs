// Stand-in for Rg.Plugins.Popup (not served): popup pages on a stack of their own, pushed over the
// app's main page, with the navigation extensions the app calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

namespace Rg.Plugins.Popup.Enums
{
    public enum MoveAnimationOptions { Center, Left, Right, Top, Bottom }
}

namespace Rg.Plugins.Popup.Animations
{
    public interface IPopupAnimation
    {
    }

    public class ScaleAnimation : IPopupAnimation
    {
        public uint DurationIn { get; set; } = 200;

        /// <summary>
        /// The library uses both positions for the popup's entry and exit movement. This stub
        /// ignores them.
        /// </summary>
        public ScaleAnimation(Enums.MoveAnimationOptions positionIn, Enums.MoveAnimationOptions positionOut)
        {
        }
    }
}

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public bool CloseWhenBackgroundIsClicked { get; set; } = true;
        public IPopupAnimation Animation { get; set; }
        public event EventHandler BackgroundClicked;
    }
}

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        public static PopupNavigation Instance { get; } = new PopupNavigation();

        readonly List<PopupPage> popupStack = new List<PopupPage>();
        public IReadOnlyList<PopupPage> PopupStack => popupStack.ToList();

        /// <summary>Raised after a popup is put on or taken off the stack (the platform shows it).</summary>
        public event EventHandler Changed;

        /// <summary>
        /// The animate flag is ignored and the task has already completed. The library's PushAsync
        /// completes only after the platform has shown the popup and its animation has run.
        /// </summary>
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            page.Parent = Application.Current?.MainPage;
            popupStack.Add(page);
            page.SendAppearing();
            Changed?.Invoke(this, EventArgs.Empty);
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            if (popupStack.Count == 0)
                throw new IndexOutOfRangeException("No Page in PopupStack");
            return RemovePageAsync(popupStack[popupStack.Count - 1], animate);
        }

        public async Task PopAllAsync(bool animate = true)
        {
            if (popupStack.Count == 0)
                throw new IndexOutOfRangeException("No Page in PopupStack");
            foreach (var page in popupStack.ToList())
                await RemovePageAsync(page, animate);
        }

        /// <summary>
        /// Removal here only raises Appearing and Disappearing on the page and clears its Parent.
        /// It runs no animation and no platform work.
        /// </summary>
        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            if (!popupStack.Remove(page))
                throw new InvalidOperationException("The page has not been pushed yet or has been removed already");
            page.SendDisappearing();
            page.Parent = null;
            Changed?.Invoke(this, EventArgs.Empty);
            return Task.CompletedTask;
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtension
    {
        public static Task PushPopupAsync(this INavigation sender, PopupPage page, bool animate = true)
        {
            return PopupNavigation.Instance.PushAsync(page, animate);
        }

        public static Task PopPopupAsync(this INavigation sender, bool animate = true)
        {
            return PopupNavigation.Instance.PopAsync(animate);
        }

        public static Task PopAllPopupAsync(this INavigation sender, bool animate = true)
        {
            return PopupNavigation.Instance.PopAllAsync(animate);
        }
    }
}
