/*
 * Builds the profile screen in code: summary and logbook tabs, a bottom menu, a progress overlay
 * and an error label, all bound by property name to the binding context.
 */
using System;
using System.Collections.Generic;
using ImageCircle.Forms.Plugin.Abstractions;
using IxdeTia.Convertors;
using IxdeTia.UI;
using Syncfusion.SfChart.XForms;
using Syncfusion.SfPicker.XForms;
using Xamarin.Forms;

namespace IxdeTia.Pages
{
    public partial class UserProfile : MoonContentPage
    {
        private MasterLayout msrLayout;
        private MoonChart chtSummary;
        private MoonExpandableListView LstVwLogbook;

        public UserProfile()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Page resources are searched before application resources, and InitializeComponent
        /// registers the converters there first so later lookups can find them.
        /// </summary>
        private T GetStaticResource<T>(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
            {
                return (T)value;
            }
            Application.Current.Resources.TryGetValue(key, out value);
            return (T)value;
        }

        private void InitializeComponent()
        {
            Resources = new ResourceDictionary
            {
                { "SuffixConverter", new SuffixConverter() },
                { "TabColorConverter", new TabColorConverter() }
            };

            msrLayout = new MasterLayout();
            msrLayout.SetBinding(MasterLayout.MoonLogoCommandProperty, "HomeCommand");
            msrLayout.SetValue(MasterLayout.ShowProgressProperty, false);
            msrLayout.SetValue(MasterLayout.ShowHeaderProperty, (bool?)false);

            var grid = new Grid
            {
                BackgroundColor = GetStaticResource<Color>("Moon.LightGreyColor"),
                Padding = new Thickness(0),
                Margin = new Thickness(0)
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(65) });

            var relativeLayout = new RelativeLayout
            {
                BackgroundColor = GetStaticResource<Color>("Moon.LightGreyColor")
            };
            Grid.SetRow(relativeLayout, 0);

            var headerBox = new BoxView
            {
                BackgroundColor = GetStaticResource<Color>("Moon.GreyColor")
            };
            relativeLayout.Children.Add(headerBox,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.Constant(100));

            var nameLabel = new Label
            {
                Style = GetStaticResource<Style>("Moon.UI.Master.Title"),
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Color.White,
                Margin = new Thickness(17, 0, 0, 0)
            };
            nameLabel.SetBinding(Label.TextProperty, "UserProfile.FullName");
            relativeLayout.Children.Add(nameLabel,
                Constraint.Constant(0),
                Constraint.Constant(10));

            var tabHost = new ContentView
            {
                BackgroundColor = Color.White,
                Margin = new Thickness(8, 0, 8, 8)
            };

            var tabView = new MoonTabView
            {
                Margin = new Thickness(8, 20, 8, 40)
            };
            var tabItems = (ICollection<MoonTabItem>)tabView.GetValue(MoonTabView.TabItemsProperty);

            // Summary tab
            var summaryTab = new MoonTabItem();
            summaryTab.SetValue(MoonTabItem.IsSelectedProperty, true);
            summaryTab.SetValue(MoonTabItem.TextProperty, "SUMMARY");

            var summaryScroll = new ScrollView
            {
                Padding = new Thickness(0, 0, 0, 0),
                Margin = new Thickness(0, 10, 0, 0)
            };

            var summaryStack = new StackLayout
            {
                Padding = new Thickness(0),
                Orientation = StackOrientation.Vertical
            };

            var locationLabel = new Label
            {
                Style = GetStaticResource<Style>("Default.Label"),
                HorizontalOptions = LayoutOptions.Start
            };
            locationLabel.SetBinding(Label.TextProperty, "UserProfile.FullLocation");
            summaryStack.Children.Add(locationLabel);

            var bioLabel = new Label
            {
                Style = GetStaticResource<Style>("Default.Label"),
                HorizontalOptions = LayoutOptions.Start
            };
            bioLabel.SetBinding(Label.TextProperty, "UserProfile.BiographicalInfo");
            bioLabel.SetBinding(VisualElement.IsVisibleProperty, "HasBio");
            summaryStack.Children.Add(bioLabel);

            var bioSeparator = new MoonShape
            {
                Color = GetStaticResource<Color>("Moon.OrangeColor"),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            bioSeparator.SetValue(MoonShape.SizeProperty, 1);
            summaryStack.Children.Add(bioSeparator);

            var totalLabel = new Label
            {
                Style = GetStaticResource<Style>("Default.Label"),
                HorizontalOptions = LayoutOptions.Start
            };
            totalLabel.SetBinding(Label.TextProperty, new Binding("UserProfile.LogbookSummary.Total", stringFormat: "Total MoonBoard problems climbed: {0}"));
            totalLabel.SetBinding(VisualElement.IsVisibleProperty, "UserHasLogbookSummary");
            summaryStack.Children.Add(totalLabel);

            var highestGradeLabel = new Label
            {
                Style = GetStaticResource<Style>("Default.Label"),
                HorizontalOptions = LayoutOptions.Start
            };
            highestGradeLabel.SetBinding(Label.TextProperty, new Binding("UserProfile.LogbookSummary.HighestGrade", stringFormat: "Highest grade climbed: {0}"));
            highestGradeLabel.SetBinding(VisualElement.IsVisibleProperty, "UserHasLogbookSummary");
            summaryStack.Children.Add(highestGradeLabel);

            var highestProblemLabel = new Label
            {
                Style = GetStaticResource<Style>("Default.Label"),
                HorizontalOptions = LayoutOptions.Start
            };
            highestProblemLabel.SetBinding(Label.TextProperty, new Binding("HighestProblem.Name", stringFormat: "Problem: {0}"));
            highestProblemLabel.SetBinding(VisualElement.IsVisibleProperty, "UserHasLogbookSummary");
            summaryStack.Children.Add(highestProblemLabel);

            var tryItButton = new MoonButton
            {
                Text = "TRY IT",
                BackgroundColor = GetStaticResource<Color>("Moon.LightGreyColor"),
                TextColor = GetStaticResource<Color>("Moon.GreyColor")
            };
            tryItButton.SetBinding(VisualElement.IsVisibleProperty, "UserHasLogbookSummary");
            tryItButton.SetBinding(Button.CommandProperty, "TryHighestProblemCommand");
            summaryStack.Children.Add(tryItButton);

            var benchmarksTopSeparator = new MoonShape
            {
                Color = GetStaticResource<Color>("Moon.OrangeColor"),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            benchmarksTopSeparator.SetValue(MoonShape.SizeProperty, 1);
            benchmarksTopSeparator.SetBinding(VisualElement.IsVisibleProperty, "UserHasLogbookSummary");
            summaryStack.Children.Add(benchmarksTopSeparator);

            var benchmarksHeader = new StackLayout
            {
                Padding = new Thickness(0),
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.White,
                Margin = new Thickness(0)
            };
            benchmarksHeader.SetBinding(VisualElement.IsVisibleProperty, "UserHasLogbookSummary");
            benchmarksHeader.Children.Add(new Image { Source = "benchmark.png" });
            benchmarksHeader.Children.Add(new Label
            {
                Text = "LOGBOOK - BENCHMARKS",
                Style = GetStaticResource<Style>("Default.Label"),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            });
            summaryStack.Children.Add(benchmarksHeader);

            var benchmarksBottomSeparator = new MoonShape
            {
                Color = GetStaticResource<Color>("Moon.OrangeColor"),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            benchmarksBottomSeparator.SetValue(MoonShape.SizeProperty, 1);
            benchmarksBottomSeparator.SetBinding(VisualElement.IsVisibleProperty, "UserHasLogbookSummary");
            summaryStack.Children.Add(benchmarksBottomSeparator);

            var rankLabel = new Label
            {
                Style = GetStaticResource<Style>("Default.Label"),
                HorizontalOptions = LayoutOptions.Start
            };
            rankLabel.SetBinding(Label.TextProperty, new Binding(
                "UserProfile.MoonBoardGlobalRanking.GlobalRanking",
                converter: GetStaticResource<IValueConverter>("SuffixConverter"),
                stringFormat: "Rank, {0}"));
            summaryStack.Children.Add(rankLabel);

            var scoreLabel = new Label
            {
                Style = GetStaticResource<Style>("Default.Label"),
                HorizontalOptions = LayoutOptions.Start
            };
            scoreLabel.SetBinding(Label.TextProperty, new Binding("UserProfile.MoonBoardGlobalRanking.Score", stringFormat: "{0:n0} points"));
            summaryStack.Children.Add(scoreLabel);

            var rankingTotalLabel = new Label
            {
                Style = GetStaticResource<Style>("Default.Label"),
                HorizontalOptions = LayoutOptions.Start
            };
            rankingTotalLabel.SetBinding(Label.TextProperty, new Binding("UserProfile.MoonBoardGlobalRanking.Total", stringFormat: "{0} problems climbed"));
            summaryStack.Children.Add(rankingTotalLabel);

            var chartSeparator = new MoonShape
            {
                Color = GetStaticResource<Color>("Moon.OrangeColor"),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            chartSeparator.SetValue(MoonShape.SizeProperty, 1);
            chartSeparator.SetBinding(VisualElement.IsVisibleProperty, "UserHasLogbookSummary");
            summaryStack.Children.Add(chartSeparator);

            chtSummary = new MoonChart
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 200
            };
            chtSummary.SetBinding(VisualElement.IsVisibleProperty, "UserHasLogbookSummary");
            chtSummary.ChartBehaviors.Add(new ChartZoomPanBehavior
            {
                EnableSelectionZooming = false,
                EnableZooming = true,
                EnableDoubleTap = false,
                EnablePanning = true
            });
            chtSummary.ChartBehaviors.Add(new ChartTooltipBehavior
            {
                BorderWidth = 1,
                Duration = 5,
                BorderColor = GetStaticResource<Color>("Moon.GreyColor")
            });
            chtSummary.PrimaryAxis = new CategoryAxis
            {
                LabelRotationAngle = -90,
                Interval = 1
            };
            var secondaryAxis = new NumericalAxis
            {
                Interval = 5
            };
            secondaryAxis.SetBinding(NumericalAxis.MaximumProperty, "SummaryMax");
            chtSummary.SecondaryAxis = secondaryAxis;
            chtSummary.Legend = new ChartLegend { IsVisible = false };

            var summarySeries = new StackingColumnSeries
            {
                XBindingPath = "Name",
                YBindingPath = "Value",
                EnableTooltip = true,
                EnableAnimation = true,
                TooltipTemplate = new DataTemplate(new SummaryTooltipTemplate().LoadDataTemplate)
            };
            summarySeries.SetBinding(ChartSeries.ItemsSourceProperty, "LogbookSummary");
            chtSummary.Series.Add(summarySeries);

            var flashesSeries = new StackingColumnSeries
            {
                XBindingPath = "Name",
                YBindingPath = "Value",
                EnableAnimation = true,
                Color = GetStaticResource<Color>("Moon.OrangeColor"),
                StrokeColor = Color.White,
                StrokeWidth = 1,
                EnableTooltip = true,
                DataMarker = new ChartDataMarker { ShowLabel = false },
                TooltipTemplate = new DataTemplate(new FlashesTooltipTemplate().LoadDataTemplate)
            };
            flashesSeries.SetBinding(ChartSeries.ItemsSourceProperty, "LogbookFlashes");
            chtSummary.Series.Add(flashesSeries);

            var secondTriesSeries = new StackingColumnSeries
            {
                XBindingPath = "Name",
                YBindingPath = "Value",
                EnableAnimation = true,
                Color = Color.Green,
                StrokeColor = Color.White,
                StrokeWidth = 1,
                EnableTooltip = true,
                DataMarker = new ChartDataMarker { ShowLabel = false },
                TooltipTemplate = new DataTemplate(new SecondTriesTooltipTemplate().LoadDataTemplate)
            };
            secondTriesSeries.SetBinding(ChartSeries.ItemsSourceProperty, "LogbookSecondTries");
            chtSummary.Series.Add(secondTriesSeries);

            var thirdTriesSeries = new StackingColumnSeries
            {
                XBindingPath = "Name",
                YBindingPath = "Value",
                EnableAnimation = true,
                Color = Color.Yellow,
                StrokeColor = Color.White,
                StrokeWidth = 1,
                EnableTooltip = true,
                DataMarker = new ChartDataMarker { ShowLabel = false },
                TooltipTemplate = new DataTemplate(new ThirdTriesTooltipTemplate().LoadDataTemplate)
            };
            thirdTriesSeries.SetBinding(ChartSeries.ItemsSourceProperty, "LogbookThirdTries");
            chtSummary.Series.Add(thirdTriesSeries);

            var moreTriesSeries = new StackingColumnSeries
            {
                XBindingPath = "Name",
                YBindingPath = "Value",
                EnableAnimation = true,
                Color = Color.Red,
                StrokeColor = Color.White,
                StrokeWidth = 1,
                EnableTooltip = true,
                DataMarker = new ChartDataMarker { ShowLabel = false },
                TooltipTemplate = new DataTemplate(new MoreTriesTooltipTemplate().LoadDataTemplate)
            };
            moreTriesSeries.SetBinding(ChartSeries.ItemsSourceProperty, "LogbookMoreThanThreeTries");
            chtSummary.Series.Add(moreTriesSeries);

            summaryStack.Children.Add(chtSummary);

            var problemsByUserButton = new MoonButton
            {
                BackgroundColor = GetStaticResource<Color>("Moon.LightGreyColor"),
                TextColor = GetStaticResource<Color>("Moon.GreyColor")
            };
            problemsByUserButton.SetBinding(Button.TextProperty, new Binding("UserProfile.Firstname", stringFormat: "Problems set by {0}"));
            problemsByUserButton.SetBinding(VisualElement.IsVisibleProperty, "UserHasSetProblems");
            problemsByUserButton.SetBinding(Button.CommandProperty, "ProblemsByUserCommand");
            summaryStack.Children.Add(problemsByUserButton);

            summaryScroll.Content = summaryStack;
            summaryTab.SetValue(MoonTabItem.ContentProperty, summaryScroll);
            tabItems.Add(summaryTab);

            // Logbook tab
            var logbookTab = new MoonTabItem();
            logbookTab.SetValue(MoonTabItem.TextProperty, "LOGBOOK");

            var logbookStack = new StackLayout
            {
                Margin = new Thickness(0, 10, 0, 0),
                Spacing = 10,
                Orientation = StackOrientation.Vertical
            };

            var lastSessionLabel = new Label
            {
                Style = GetStaticResource<Style>("Default.Label"),
                HorizontalOptions = LayoutOptions.Start
            };
            lastSessionLabel.SetBinding(Label.TextProperty, "UserProfile.LastSessionText");
            logbookStack.Children.Add(lastSessionLabel);

            var noLogbookLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Style = GetStaticResource<Style>("Default.Label"),
                TextColor = GetStaticResource<Color>("Moon.GreyColor")
            };
            noLogbookLabel.SetBinding(Label.TextProperty, new Binding("UserProfile.Firstname", stringFormat: "{0} has not recorded any climbs yet."));
            noLogbookLabel.SetBinding(VisualElement.IsVisibleProperty, "HasNoLogbook");
            logbookStack.Children.Add(noLogbookLabel);

            LstVwLogbook = new MoonExpandableListView
            {
                BackgroundColor = Color.White,
                HasUnevenRows = true,
                IsGroupingEnabled = true,
                SeparatorVisibility = SeparatorVisibility.Default,
                RowHeight = 170,
                VerticalOptions = LayoutOptions.FillAndExpand,
                SeparatorColor = GetStaticResource<Color>("Moon.LightGreyColor"),
                GroupHeaderTemplate = new DataTemplate(new LogbookGroupHeaderTemplate().LoadDataTemplate),
                ItemTemplate = new DataTemplate(new LogbookItemTemplate().LoadDataTemplate)
            };
            LstVwLogbook.SetValue(MoonListView.AllowsSelectionProperty, true);
            LstVwLogbook.SetBinding(MoonListView.SelectedCommandProperty, "ProblemSelectedCommand");
            LstVwLogbook.SetBinding(ListView.ItemsSourceProperty, "LastLogbookEntry");
            LstVwLogbook.SetValue(MoonListView.ViewTypeProperty, MoonListView.ViewTypes.LogbookView);
            logbookStack.Children.Add(LstVwLogbook);

            logbookTab.SetValue(MoonTabItem.ContentProperty, logbookStack);
            tabItems.Add(logbookTab);

            tabHost.Content = tabView;
            relativeLayout.Children.Add(tabHost,
                Constraint.Constant(0),
                Constraint.Constant(40),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => parent.Height));

            var profileImageSource = new UriImageSource
            {
                CacheValidity = TimeSpan.FromDays(1),
                CachingEnabled = true
            };
            profileImageSource.SetBinding(UriImageSource.UriProperty, "UserProfile.ImageUrl");

            var profileImage = new CircleImage
            {
                FillColor = GetStaticResource<Color>("Moon.OrangeColor"),
                Aspect = Aspect.AspectFill,
                Margin = new Thickness(0, 0, 15, 0),
                HorizontalOptions = LayoutOptions.End,
                BorderColor = Color.White,
                BorderThickness = 1f,
                WidthRequest = 60,
                HeightRequest = 60,
                Source = profileImageSource
            };
            relativeLayout.Children.Add(profileImage,
                Constraint.RelativeToParent(parent => parent.X),
                Constraint.Constant(8),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.Constant(60));

            grid.Children.Add(relativeLayout);

            var menu = new MoonMenu
            {
                VerticalOptions = LayoutOptions.End
            };
            menu.SetValue(MoonMenu.MenuHeightRequestProperty, 65d);
            Grid.SetRow(menu, 1);
            var menuItems = (ICollection<MoonMenuItem>)menu.GetValue(MoonMenu.ItemsProperty);

            var backItem = new MoonMenuItem();
            backItem.SetValue(MoonMenuItem.HasLabelProperty, true);
            backItem.SetValue(MoonMenuItem.ItemTypeProperty, MoonMenuItem.MenuItemType.Goback);
            backItem.SetBinding(Button.CommandProperty, "GobackCommand");
            backItem.CommandParameter = "True";
            backItem.SetValue(MoonRoundButton.ImagePaddingProperty, 5);
            menuItems.Add(backItem);

            var refreshItem = new MoonMenuItem();
            refreshItem.SetValue(MoonMenuItem.HasLabelProperty, true);
            refreshItem.SetValue(MoonMenuItem.ItemTypeProperty, MoonMenuItem.MenuItemType.Refresh);
            refreshItem.SetBinding(Button.CommandProperty, "RefreshCommand");
            refreshItem.CommandParameter = "True";
            refreshItem.SetValue(MoonRoundButton.ImagePaddingProperty, 5);
            menuItems.Add(refreshItem);

            grid.Children.Add(menu);

            var progressView = new MoonProgressView
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White
            };
            progressView.SetValue(MoonProgressView.MessageProperty, "Please wait...");
            Grid.SetRow(progressView, 0);
            Grid.SetRowSpan(progressView, 2);
            progressView.SetBinding(MoonProgressView.ShowProperty, "ShowProgress");
            grid.Children.Add(progressView);

            var errorLabel = new Label
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = GetStaticResource<Style>("Default.Label"),
                TextColor = GetStaticResource<Color>("Moon.GreyColor"),
                BackgroundColor = Color.White
            };
            Grid.SetRow(errorLabel, 0);
            errorLabel.SetBinding(Label.TextProperty, "ErrorMessage");
            errorLabel.SetBinding(VisualElement.IsVisibleProperty, "HasError");
            grid.Children.Add(errorLabel);

            msrLayout.SetValue(MasterLayout.ContentProperty, grid);
            Content = msrLayout;
        }
    }
}
