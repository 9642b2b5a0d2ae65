// Stand-in for Rg.Plugins.Popup: PopupNavigation.Instance, a real popup stack. A pushed page gets
// the Application as its parent (bindings, resources) and appears as Xamarin.Forms pages do
// (Page.SendAppearing, which also raises Application.PageAppearing); a removed page disappears
// (Page.SendDisappearing) and loses that parent. Nothing is drawn: animations complete at once.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        static readonly IPopupNavigation instance = new PopupNavigationImplementation();

        public static IPopupNavigation Instance
        {
            get { return instance; }
        }

        sealed class PopupNavigationImplementation : IPopupNavigation
        {
            readonly List<PopupPage> stack = new List<PopupPage>();
            readonly ReadOnlyCollection<PopupPage> readOnlyStack;

            public PopupNavigationImplementation()
            {
                readOnlyStack = stack.AsReadOnly();
            }

            public IReadOnlyList<PopupPage> PopupStack
            {
                get { return readOnlyStack; }
            }

            public Task PushAsync(PopupPage page, bool animate = true)
            {
                return OnMainThread(async () =>
                {
                    if (page == null)
                        throw new ArgumentNullException(nameof(page));
                    if (stack.Contains(page))
                        throw new InvalidOperationException("The popup page is on the popup stack already.");

                    stack.Add(page);
                    if (page.Parent == null && Application.Current != null)
                        page.Parent = Application.Current;
                    page.SendAppearing();
                    if (animate && page.Animation != null)
                        await page.Animation.Appearing(page.Content, page);
                    page.SendAppearingAnimationEnd();
                });
            }

            public Task PopAsync(bool animate = true)
            {
                return OnMainThread(() =>
                {
                    if (stack.Count == 0)
                        throw new InvalidOperationException("There is no popup page on the popup stack.");
                    return Remove(stack[stack.Count - 1], animate);
                });
            }

            public Task PopAllAsync(bool animate = true)
            {
                return OnMainThread(async () =>
                {
                    if (stack.Count == 0)
                        throw new InvalidOperationException("There is no popup page on the popup stack.");
                    // Top first; a page that an earlier one's hooks removed already is skipped.
                    var pages = new List<PopupPage>(stack);
                    for (int i = pages.Count - 1; i >= 0; i--)
                    {
                        if (stack.Contains(pages[i]))
                            await Remove(pages[i], animate);
                    }
                });
            }

            public Task RemovePageAsync(PopupPage page, bool animate = true)
            {
                return OnMainThread(() =>
                {
                    if (page == null)
                        throw new ArgumentNullException(nameof(page));
                    if (!stack.Contains(page))
                        throw new InvalidOperationException("The popup page is not on the popup stack.");
                    return Remove(page, animate);
                });
            }

            async Task Remove(PopupPage page, bool animate)
            {
                page.SendDisappearingAnimationBegin();
                if (animate && page.Animation != null)
                    await page.Animation.Disappearing(page.Content, page);
                // Two removals of one page may have run up to here; the first one removes it.
                if (!stack.Remove(page))
                    return;
                page.SendDisappearing();
                if (page.Parent != null && page.Parent == Application.Current)
                    page.Parent = null;
            }

            /// <summary>
            /// The pages' lifecycle runs on the main thread where there is one (after Forms.Init,
            /// the thread of the main looper); called from another thread, the work is posted there.
            /// </summary>
            static Task OnMainThread(Func<Task> work)
            {
                bool invokeRequired;
                try
                {
                    invokeRequired = Device.IsInvokeRequired;
                }
                catch (InvalidOperationException)
                {
                    // Forms.Init has not run: there are no platform services and no main thread.
                    invokeRequired = false;
                }
                return invokeRequired ? Device.InvokeOnMainThreadAsync(work) : work();
            }
        }
    }
}
