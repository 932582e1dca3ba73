/*
 * Builds the wizard screen in code as a two-column grid, with a list of steps on the left and a
 * panel for the current step on the right. Every binding is resolved by name against the view's
 * DataContext, which must provide Steps, CurrentStep, BackCommand and NextCommand. The main panel
 * shows CurrentStep, and the data templates registered here choose which page builder to use from
 * the runtime type of that step view model. Converters go into the view's resources before the
 * bindings that look them up by key.
 */
using System;
using System.Collections.Concurrent;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.Converters;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views;

public partial class WizardView : UserControl
{
    private void BuildLayout()
    {
        // Binding to the resource observable rather than reading the value once means the flow
        // direction updates whenever the "LocFlow" resource changes.
        this.Bind(FlowDirectionProperty, this.GetResourceObservable("LocFlow"));

        // The step icon binding below fetches "Presentation" from Resources with an `as` cast, so
        // it would get a null converter if these entries were added later or left out.
        Resources.Add("IsTechnicalText", new IsTechnicalTextConverter());
        Resources.Add("PersianAwareDisplayText", new PersianAwareDisplayTextConverter());
        Resources.Add("Presentation", new PresentationConverter());

        // Each template ignores its data argument and builds a fresh page, and the presenter makes
        // the step view model that page's DataContext, so the page's own bindings resolve against
        // that step.
        DataTemplates.Add(new FuncDataTemplate<LanguageStepViewModel>((_, _) => BuildLanguagePicker()));
        DataTemplates.Add(new FuncDataTemplate<WelcomeStepViewModel>((_, _) => BuildRulesStep()));
        DataTemplates.Add(new FuncDataTemplate<DisksStepViewModel>((_, _) => BuildDiskSelectionPage()));
        DataTemplates.Add(new FuncDataTemplate<CamerasStepViewModel>((_, _) => BuildCamerasStep()));
        DataTemplates.Add(new FuncDataTemplate<LicenseStepViewModel>((_, _) => BuildLicenseStep()));
        DataTemplates.Add(new FuncDataTemplate<AdminStepViewModel>((_, _) => BuildPasswordAndTimeZoneStep()));
        DataTemplates.Add(new FuncDataTemplate<FinishStepViewModel>((_, _) => BuildProgressPanel()));

        // Column 0 holds the 300-pixel side panel and column 1 takes all remaining width for the
        // main panel.
        var root = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("300,*"),
            Classes = { "wizard-root" }
        };
        Adapt.SetCollapse(root, "phone:1");
        Adapt.SetRows(root, "Auto,*");

        var stepsList = new ItemsControl
        {
            ItemsPanel = new FuncTemplate<Panel?>(BuildStepsPanel),
            ItemTemplate = new FuncDataTemplate<WizardStepViewModel>((_, _) => BuildStepItem())
        };
        // Each item in Steps is rendered by BuildStepItem, which expects a WizardStepViewModel.
        stepsList.Bind(ItemsControl.ItemsSourceProperty, new Binding("Steps"));

        var sidePanel = new Border
        {
            Classes = { "glass", "phone-hide" },
            Padding = new Thickness(24, 24, 24, 24),
            Margin = new Thickness(0, 0, 20, 0),
            Child = stepsList
        };
        root.Children.Add(sidePanel);

        var stepIcon = new Symbol { Classes = { "large" } };
        // The icon geometry comes from the title text, passed through the Presentation converter
        // with "step-icon" as its parameter, so it changes whenever CurrentStep or its Title
        // changes.
        stepIcon.Bind(Symbol.DataProperty, new Binding("CurrentStep.Title")
        {
            Converter = Resources["Presentation"] as IValueConverter,
            ConverterParameter = "step-icon"
        });

        var titleText = new TextBlock { Classes = { "title" } };
        titleText.Bind(TextBlock.TextProperty, new Binding("CurrentStep.Title"));

        var subtitleText = new TextBlock { Classes = { "subtitle" } };
        subtitleText.Bind(TextBlock.TextProperty, new Binding("CurrentStep.Subtitle"));

        var titleStack = new StackPanel { Spacing = 4 };
        Grid.SetColumn(titleStack, 1);
        titleStack.Children.Add(titleText);
        titleStack.Children.Add(subtitleText);

        var header = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,*"),
            ColumnSpacing = 16,
            Margin = new Thickness(0, 0, 0, 24)
        };
        DockPanel.SetDock(header, Dock.Top);
        header.Children.Add(new Border
        {
            Classes = { "icon-badge", "large" },
            Child = stepIcon
        });
        header.Children.Add(titleStack);

        var backIcon = new Symbol();
        // The ?. and as operators leave the icon empty rather than throwing if there is no current
        // application, the key is missing or the resource is not a Geometry.
        backIcon.SetValue(Symbol.DataProperty, Application.Current?.FindResource("IconClose") as Geometry);

        var backContent = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };
        backContent.Children.Add(backIcon);
        backContent.Children.Add(new TextBlock
        {
            Text = "قبلی",
            VerticalAlignment = VerticalAlignment.Center
        });

        var backButton = new Button { Classes = { "ghost" }, Content = backContent };
        backButton.Bind(Button.CommandProperty, new Binding("BackCommand"));

        var nextIcon = new Symbol { Classes = { "small" } };
        nextIcon.SetValue(Symbol.DataProperty, Application.Current?.FindResource("IconCheck") as Geometry);

        var nextText = new TextBlock();
        nextText.Bind(TextBlock.TextProperty, new Binding("CurrentStep.NextLabel"));

        var nextContent = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };
        nextContent.Children.Add(nextIcon);
        nextContent.Children.Add(nextText);

        var nextButton = new Button { Classes = { "primary" }, Content = nextContent };
        // The footer's three columns put the back button in column 0, a stretching gap in the
        // middle and the next button in column 2, so the two buttons sit at opposite ends.
        Grid.SetColumn(nextButton, 2);
        nextButton.Bind(Button.CommandProperty, new Binding("NextCommand"));

        var footer = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto"),
            Margin = new Thickness(0, 22, 0, 0)
        };
        DockPanel.SetDock(footer, Dock.Bottom);
        footer.Children.Add(backButton);
        footer.Children.Add(nextButton);

        var stepContent = new ContentControl();
        stepContent.Bind(ContentControl.ContentProperty, new Binding("CurrentStep"));

        // The header and footer dock by their attached Dock values, while stepContent, added last,
        // fills the remaining space because a DockPanel fills with its last child by default, so
        // this add order matters.
        var mainDock = new DockPanel();
        mainDock.Children.Add(header);
        mainDock.Children.Add(footer);
        mainDock.Children.Add(stepContent);

        var mainPanel = new Border { Classes = { "glass" }, Child = mainDock };
        Grid.SetColumn(mainPanel, 1);
        root.Children.Add(mainPanel);

        Content = root;
    }
}
