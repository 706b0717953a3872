/*
 * Maps string page keys to page types and drives a Xamarin.Forms navigation stack with them.
 * Configure fills the key-to-type table, and Initialize supplies the NavigationPage that the
 * lookup, back and removal members read. NavigateTo builds a page by reflection from a registered
 * type and queues a push onto App.Master.Detail. CurrentPageKey reverses the table by the current
 * page's type, and GoBack brackets a pop with before and after events while IsNavigating turns
 * away a second back request. Initialize has to run before any member that reads _navigation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GalaSoft.MvvmLight.Views;
using IxdeTia.Extensions;
using IxdeTia.UI;
using Xamarin.Forms;

namespace IxdeTia
{
    /// <summary>
    /// Each property returns a string equal to its own name, for use as a page key with Configure
    /// and NavigateTo.
    /// </summary>
    public class NavigationPages
    {
        public static string Timer { get { return "Timer"; } }
        public static string Contacts { get { return "Contacts"; } }
        public static string MyLists { get { return "MyLists"; } }
        public static string Moonboard { get { return "Moonboard"; } }
        public static string SharedItems { get { return "SharedItems"; } }
    }

    public class NavigationService : INavigationService
    {
        /// <summary>
        /// Key-to-type table, which also serves as the lock for CurrentPageKey, NavigateTo and
        /// Configure; one type may sit under several keys.
        /// </summary>
        private readonly Dictionary<string, Type> _pagesByKey = new Dictionary<string, Type>();
        private NavigationPage _navigation;

        #region INavigationService Members

        public event System.EventHandler<string> BeforeNavigateBack;
        public event System.EventHandler<string> AfterNavigateBack;

        public bool IsNavigating { get; set; }

        public string PreviousPage
        {
            get; private set;
        }

        public bool PageInStack(System.Type pageType)
        {
            // Compares exact runtime types, so a page whose class derives from pageType does not
            // count as being in the stack.
            return _navigation.Navigation.NavigationStack.FirstOrDefault(it => it.GetType() == pageType).IsNotNull();
        }

        public string CurrentPageKey
        {
            get
            {
                lock (_pagesByKey)
                {
                    if (_navigation.CurrentPage.IsNull())
                    {
                        return null;
                    }

                    var pageType = _navigation.CurrentPage.GetType();

                    if (!_pagesByKey.ContainsValue(pageType))
                    {
                        return null;
                    }

                    // When several keys share this type, whichever of them the dictionary
                    // enumerates first is returned.
                    return _pagesByKey.First(p => p.Value == pageType).Key;
                }
            }
        }

        public NavigationPage Navigation => _navigation;

        public async void GoBack()
        {
            if (!IsNavigating)
            {
                RaiseBeforeNavigateBack();
                // The after-event fires while the pop may still run, as the Timer page expects,
                // and IsNavigating stays set until the pop has finished.
                var popping = _navigation.PopAsync();
                RaiseAfterNavigateBack();
                IsNavigating = true;
                try
                {
                    await popping;
                }
                finally
                {
                    IsNavigating = false;
                }
            }
        }

        public void GoHome(bool animated = false)
        {
            // The pop is not awaited, so this returns before the stack is back at its root, and
            // IsNavigating is not touched.
            _navigation.PopToRootAsync(animated);
        }

        public Page GetPage(Type pageType)
        {
            return _navigation.Navigation.NavigationStack.FirstOrDefault(it => it.GetType() == pageType);
        }

        public void Remove(string page)
        {
            // Each page from the bottom of the stack up to the first match is cast to
            // MoonContentPage, so a page of another type before the match throws
            // InvalidCastException; only the first page with the key is removed, and no match
            // leaves the stack unchanged.
            var p = _navigation.Navigation.NavigationStack.FirstOrDefault(it => ((MoonContentPage)it).Key == page);

            if (p.IsNotNull())
            {
                _navigation.Navigation.RemovePage(p);
            }
        }

        public void RemoveLoginFromNavigation()
        {
            // Removes the bottom page of the stack, the one pushed first; an empty stack makes
            // First throw.
            _navigation.Navigation.RemovePage(_navigation.Navigation.NavigationStack.First());
        }

        public void NavigateTo(string pageKey)
        {
            NavigateTo(pageKey, null);
        }

        public void NavigateTo(string pageKey, object parameter)
        {
            // Set before the same-page check, so even a call that ends up doing nothing overwrites
            // PreviousPage with the current key.
            PreviousPage = CurrentPageKey;

            // CurrentPageKey is null when the shown page's type is not registered, so this early
            // return only happens for a registered current page.
            if (pageKey.Equals(CurrentPageKey))
            {
                return;
            }

            lock (_pagesByKey)
            {
                if (!_pagesByKey.ContainsKey(pageKey))
                {
                    throw new ArgumentException(
                        string.Format(
                            "No such page: {0}. Did you forget to call NavigationService.Configure?",
                            pageKey),
                        "pageKey");
                }

                var type = _pagesByKey[pageKey];

                ConstructorInfo constructor;
                object[] parameters;

                // With no parameter a declared constructor without parameters is used; otherwise a
                // one-parameter constructor whose type equals the argument's runtime type exactly,
                // so for a string argument a constructor taking string is chosen but one taking
                // object is not.
                if (parameter == null)
                {
                    constructor = type.GetTypeInfo().DeclaredConstructors.FirstOrDefault(c => !c.GetParameters().Any());

                    parameters = new object[] { };
                }
                else
                {
                    constructor = type.GetTypeInfo().DeclaredConstructors.FirstOrDefault(
                        c =>
                        {
                            var p = c.GetParameters();
                            return p.Count() == 1
                                   && p[0].ParameterType == parameter.GetType();
                        });

                    parameters = new[] { parameter };
                }

                if (constructor == null)
                {
                    throw new InvalidOperationException(
                        "No suitable constructor found for page " + pageKey);
                }

#pragma warning disable 4014
                // The page is built and pushed on the main thread: built on a navigating task, its
                // bindings post their updates to the main thread, which would apply them while the
                // page is still being built. The push goes to App.Master.Detail, not to
                // _navigation, and runs later, so the new page is not on the stack when this
                // method returns.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var page = constructor.Invoke(parameters)
                        as Page;

                    // Only MoonContentPage pages receive their key, and that key is what Remove
                    // later matches on.
                    if (page is MoonContentPage moonPage)
                    {
                        moonPage.Key = pageKey;
                    }

                    await App.Master.Detail.Navigation.PushAsync(page);
                });
#pragma warning restore 4014
            }
        }

        #endregion

        /// <summary>
        /// Registering an existing key again replaces its type instead of throwing.
        /// </summary>
        public void Configure(string pageKey, Type pageType)
        {
            lock (_pagesByKey)
            {
                if (_pagesByKey.ContainsKey(pageKey))
                {
                    _pagesByKey[pageKey] = pageType;
                }
                else
                {
                    _pagesByKey.Add(pageKey, pageType);
                }
            }
        }

        public void RaiseBeforeNavigateBack()
        {
            // GoBack calls this and then RaiseAfterNavigateBack; both pass the current page's
            // class name, or an empty string when no page is shown.
            IsNavigating = true;
            BeforeNavigateBack?.Invoke(this, Navigation.CurrentPage.IsNull() ? string.Empty : Navigation.CurrentPage.GetType().Name);
        }

        public void RaiseAfterNavigateBack()
        {
            IsNavigating = false;
            AfterNavigateBack?.Invoke(this, Navigation.CurrentPage.IsNull() ? string.Empty : Navigation.CurrentPage.GetType().Name);
        }

        /// <summary>
        ///     Initializes this instance.
        /// </summary>
        /// <param name="navigation">The navigation.</param>
        public void Initialize(NavigationPage navigation)
        {
            _navigation = navigation;
        }
    }
}
